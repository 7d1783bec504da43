/*
 * Holds the file an export wrote and the number of records fetched for it.
 */
using System.IO;

namespace UVTMain
{
    public class TransactionExportResult
    {
        public FileInfo ExportedFile { get; set; }
        public int ExportedRecordCount { get; set; }
        public TransactionExportResult()
        {
        }

        
    }
}

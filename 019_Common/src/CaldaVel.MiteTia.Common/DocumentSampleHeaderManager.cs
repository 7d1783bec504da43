using System;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Reads the header (name, reader, document type, timestamp and content descriptions) of document samples.
    /// </summary>
    public static class DocumentSampleHeaderManager
    {
        /// <summary>
        /// Reads the header of a document sample file or sample directory.
        /// </summary>
        /// <param name="source">The sample file or directory.</param>
        /// <returns>The sample header, or null when the file is not a document sample.</returns>
        public static IDocumentSampleHeader Load(string source)
        {
            return DocumentSampleManager.Load(source);
        }
    }
}

/*
 * Holds one saved export setup stored through LiteDB under its ObjectId key: where and in what
 * format to export which fields, which result filters apply, an optional default date window, and
 * creation, change and last-export timestamps.
 */
using LiteDB;
using System;

namespace UVTMain
{
   public class ExportTemplate
    {
        public ExportTemplate()
        {
            
        }

        public ObjectId _id { get; set; }

        public string Name { get; set; }

        public string SaveToLocation { get; set; }

        public string ExportFormat { get; set; }

        public string Fields { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }

        public DateTime LastExportedOn { get; set; }

        public Enums.enumSettingsFilters Filters { get; set; }

        public bool runSinceLastExport { get; set; }

        public DateTime? defaultStart { get; set; }

        public DateTime? defaultEnd { get; set; }
    }
}

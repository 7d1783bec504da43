using System;

namespace UVTMain.Panels
{
    /// <summary>
    /// What the export worker is asked to export: the template and the date range.
    /// </summary>
    public class exportDTO
    {
        /// <summary>
        /// Unset start or end stays at DateTime.MinValue; nothing here checks their order.
        /// </summary>
        public string tid { get; set; }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
    }
}

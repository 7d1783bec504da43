/*
 * Records the number of bytes transferred for one day and one CustomerExperienceType. It
 * serializes to XML through IXmlSerializable as three attributes on a FileTransferInfo element,
 * with the date reduced to year, month and day.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace CaldaVel.EnterpriseServices
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Obfuscation(Exclude = true)]
    [XmlRoot("FileTransferInfo")]
    public sealed class FileTransferInfo : IXmlSerializable
    {
        internal FileTransferInfo(DateTime date, CustomerExperienceType type)
        {
            // The time of day is dropped, so a value at 15:30 becomes midnight of the same day,
            // matching the day-only format that WriteXml writes and ReadXml parses.
            Date = date.Date;
            Type = type;
        }
        private FileTransferInfo()
        {
        }
        /// <summary>
        /// IXmlSerializable implementations are expected to return null here.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }
        public void ReadXml(XmlReader reader)
        {
            // If the current element has another name, the properties keep their defaults and the
            // reader still moves past the node.
            if (reader.MoveToContent() == XmlNodeType.Element && String.Compare(reader.LocalName, "FileTransferInfo", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // retrieve the element attributes.
                Date = DateTime.ParseExact(reader["Date"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                // Enum.Parse is case-sensitive here and accepts the names that Type.ToString()
                // writes, and also numeric strings.
                Type = (CustomerExperienceType)Enum.Parse(typeof(CustomerExperienceType), reader["Type"]);
                // A missing TotalBytes attribute gives null, which Convert.ToInt64 turns into 0,
                // while a missing Date or Type attribute makes its parse call throw.
                TotalBytes = Convert.ToInt64(reader["TotalBytes"], CultureInfo.InvariantCulture);
            }
            // read the element, whether the element has attributes or is empty.
            reader.Read();
        }
        public void WriteXml(XmlWriter writer)
        {
            // Only attributes are written, because the serializer has already opened the element,
            // and the invariant culture keeps the output readable by ReadXml on any machine.
            writer.WriteAttributeString("Date", Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Type", Type.ToString());
            writer.WriteAttributeString("TotalBytes", TotalBytes.ToString(CultureInfo.InvariantCulture));
        }
        [XmlAttribute("Date")]
        public DateTime Date { get; private set; }
        /// <summary>
        /// TotalBytes is the only property with a public setter, so the count can be updated after
        /// construction while Date and Type stay fixed.
        /// </summary>
        [XmlAttribute("TotalBytes")]
        public long TotalBytes { get; set; }
        [XmlAttribute("Type")]
        public CustomerExperienceType Type { get; private set; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [Obfuscation(Exclude = true)]
        private string DebuggerDisplay
        {
            get
            {
                return String.Format(CultureInfo.InvariantCulture, "Date = {0}, Type = {1}, Total Bytes = {2}", Date, Type, TotalBytes);
            }
        }
    }
}

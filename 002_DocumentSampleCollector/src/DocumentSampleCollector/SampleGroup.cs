/*
 * Holds a named, time-stamped bucket of document samples. Its label, the order of its samples and
 * how it compares to other groups all depend on the SortBy mode set on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.Common;

namespace DocumentSampleCollector
{
    sealed class SampleGroup : IComparable<SampleGroup>
    {
        #region Data

        /// <summary>
        /// Filled directly by callers; Samples reads it through an ordering, never in stored order.
        /// </summary>
        internal IList<IDocumentSample> samples = new List<IDocumentSample>();

        #endregion

        public SampleGroup(string name, DateTime timestamp)
        {
            Name = name;
            Timestamp = timestamp;
        }

        #region Properties

        public SortBy SortBy { get; set; }

        public string DisplayString
        {
            get
            {
                string name = null;
                switch (SortBy)
                {
                    case SortBy.ByDate:
                        name = Timestamp.Date.ToString(System.Globalization.CultureInfo.CurrentCulture);
                        break;
                    case SortBy.ByDocumentType:
                        name = Name.Trim();
                        break;
                    case SortBy.ByCaptureLocation:
                        name = Name.Trim();
                        break;
                }
                // Blank or whitespace-only names, and any SortBy value not listed above, show the
                // Unknown resource text.
                return string.IsNullOrEmpty(name) ? Properties.Resources.Unknown : name;
            }
        }

        public string Name { get; private set; }

        public DateTime Timestamp { get; private set; }

        public IEnumerable<IDocumentSample> Samples
        {
            get
            {
                // Document-type groups list the newest sample first; every other mode orders
                // samples by document type.
                return this.SortBy == SortBy.ByDocumentType ? samples.OrderByDescending(it => it.Timestamp) : samples.OrderBy(it => it.DocumentType);
            }
        }

        #endregion

        #region IComparable<SampleGroup> Members

        /// <summary>
        /// Declared explicitly, so it is reached only through IComparable&lt;SampleGroup&gt;, as in
        /// a default sort, and only this group's SortBy decides the result. By date, groups stamped
        /// 09:00 and 17:00 on the same day compare equal.
        /// </summary>
        int IComparable<SampleGroup>.CompareTo(SampleGroup other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            switch (SortBy)
            {
                case SortBy.ByDate:
                    return Timestamp.Date.CompareTo(other.Timestamp.Date);

                case SortBy.ByDocumentType:
                case SortBy.ByCaptureLocation:
                    return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);

                default:
                    return 0;
            }
        }

        #endregion
    }
}

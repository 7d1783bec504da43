/*
 * Decodes the body of a BER object identifier into dotted numeric form and looks up a readable
 * name for it. The constructor does all of the decoding once. Name is resolved lazily from an
 * embedded resource table, which is loaded on first use and shared by every instance through a
 * static list. ToString shows both parts, or only the bare dotted form when no name is known.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Text;

namespace RevealID.ViewModel.Data
{
    /// <summary>
    /// Represents ASN.1 object ID.
    /// </summary>
    sealed class Asn1Oid
    {
        /// <summary>
        /// Maps a dotted identifier to its name; it stays null until the first Name access fills it
        /// from the resource set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static SortedList<string, string> _objectIds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _identifier;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;

        /// <summary>
        /// Creates a new instance of ASN.1 object ID.
        /// </summary>
        /// <param name="oid"> OID encoded as byte array. </param>
        public Asn1Oid(byte[] oid)
        {
            StringBuilder builder = new StringBuilder();

            int value = 0;
            // Each subidentifier is base-128, with the high bit marking that more bytes follow.
            // For 2A 86 48 this yields 42, then (6 << 7) | 0x48 = 840, giving 1.2.840.
            for (int i = 0; i < oid.Length; i++)
            {
                value = (value << 7) | (oid[i] & 0x7f);

                // ITU T-Rec X.690 08/2015, sec 8.9.3.8
                if ((oid[i] & 0x80) != 0x80)
                {
                    // The first subidentifier packs two arcs as first * 40 + second, so 42 splits
                    // into 1 and 2.
                    if (builder.Length == 0)
                        builder.AppendFormat("{0}.{1}", value / 40, value % 40);
                    else
                        builder.AppendFormat(".{0}", value);

                    value = 0;
                }
            }

            _identifier = builder.ToString();
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
                return string.Format("{0} ({1})", Name, Identifier);
            else
                return string.Format("({0})", _identifier);
        }

        #region Properties
        public string Identifier
        {
            get { return _identifier; }
        }

        public string Name
        {
            get
            {
                // Lazy loading of the resource with only numeric identifiers
                lock (this)
                {
                    // Null means the name has not been looked up yet. A miss stores an empty
                    // string, so the dictionary is searched only once per instance.
                    if (_name == null)
                    {
                        if (_objectIds == null)
                        {
                            _objectIds = new SortedList<string, string>();

                            ResourceSet set = new ResourceManager("RevealID.ViewModel.Document.Data.Resources.Asn1Oids", typeof(Asn1Oid).Assembly)
                                .GetResourceSet(CultureInfo.InvariantCulture, true, false);

                            foreach (System.Collections.DictionaryEntry item in set)
                                _objectIds.Add((string)item.Key, (string)item.Value);
                        }

                        // Try to find known object ID name in the dictionary
                        if (!_objectIds.TryGetValue(_identifier, out _name))
                            _name = string.Empty;
                    }
                }

                return _name;
            }
        }
        #endregion
    }
}

/*
 * Wraps one Issuer row as an object array whose slots follow the static column list, and reads
 * each property by looking up its column's position. Two issuers are equal when their ids match,
 * and the hash code is built from the id so that it agrees with that equality. The display name
 * comes from IssuerResource rows. They are loaded on first use and matched to
 * LanguageManager.Lang, falling back through parent cultures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    [DebuggerDisplay("Name = {" + nameof(FullName) + "}")]
    public sealed class Issuer : IEquatable<Issuer>
    {
        #region Static Fields

        /// <summary>
        /// Column names in row order; each property finds its slot with IndexOf, so this order must
        /// match the order of the values in the data array.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;

        #endregion

        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IssuerResource _resource;

        #endregion

        #region Static Constructors

        static Issuer()
        {
            _columns = new List<string>();
            _columns.AddRange(new string[] {
                "id",
                "type",
                "code",
                "alt_codes",
                "geographic_region",
                "valid" });
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The array must have exactly one value per column, six in all, or ArgumentException is
        /// thrown.
        /// </summary>
        private Issuer(object[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }

            if (_columns.Count != data.Length)
            {
                throw new ArgumentException();
            }

            _data = data;
        }

        #endregion

        #region Public Methods

        public bool Equals(Issuer other)
        {
            return other != null && Id == other.Id;
        }

        #endregion

        #region Operators

        public static bool operator ==(Issuer obj1, Issuer obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return false;
            }

            return obj1.Equals(obj2);
        }

        public static bool operator !=(Issuer obj1, Issuer obj2)
        {
            return !(obj1 == obj2);
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            return obj != null && obj is Issuer && Id == ((Issuer)obj).Id;
        }

        public override int GetHashCode()
        {
            // Formats the id into a string and hashes that string, so equal ids give equal hashes.
            // For example, id 7 hashes the text "Issuer;Id=7".
            return String.Format("Issuer;Id={0}", Id).GetHashCode();
        }

        #endregion

        #region Properties

        public string[] AlternateCodes
        {
            get
            {
                // A null column comes back as DBNull and yields an empty array. Otherwise the text
                // is split on commas, for example "AB,CD" gives ["AB", "CD"]; an empty stored
                // string gives one empty element.
                object value = _data[_columns.IndexOf("alt_codes")];
                if (Convert.IsDBNull(value))
                {
                    return new string[0];
                }
                else
                {
                    return ((string)value).Split(',');
                }
            }
        }

        public string Code
        {
            get { return (string)_data[_columns.IndexOf("code")]; }
        }

        public string FullName
        {
            // For example Name "Alpha" and Code "XY" give "Alpha (XY)". When Name is null,
            // String.Format renders it as empty, giving " (XY)".
            get { return String.Format("{0} ({1})", Name, Code); }
        }

        public GeographicRegion GeographicRegion
        {
            get { return (GeographicRegion)_data[_columns.IndexOf("geographic_region")]; }
        }

        public IssuerType IssuerType
        {
            get { return (IssuerType)_data[_columns.IndexOf("type")]; }
        }

        public string Name
        {
            get
            {
                var resource = Resource;
                // Null when no resource matched the current culture or any of its parent cultures.
                if (resource == null) { return null; }

                return resource.Name;
            }
        }

        public bool Valid
        {
            get { return (bool)_data[_columns.IndexOf("valid")]; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Id
        {
            get { return (int)_data[_columns.IndexOf("id")]; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IssuerResource Resource
        {
            get
            {
                // Locking on the instance makes concurrent first reads run the lookup once and
                // share the result.
                lock (this)
                {
                    // A found resource is kept, so a later change of LanguageManager.Lang does not
                    // change this issuer's Name. A miss leaves the field null, so the lookup runs
                    // again on the next read.
                    if (_resource == null)
                    {
                        var items = IssuerResourceManager.GetIssuerResourcesById(this.Id);

                        CultureInfo culture = CultureInfo.GetCultureInfo(LanguageManager.Lang);
                        // Walks up the culture chain until a resource's LCID matches. For example
                        // fr-CA tries fr-CA, then fr, then the invariant culture. The loop stops
                        // at the invariant culture, whose Parent is itself, so it cannot run
                        // forever.
                        while (true)
                        {
                            _resource = items.FirstOrDefault(it => it.Culture.LCID == culture.LCID);
                            if (_resource != null || culture == CultureInfo.InvariantCulture)
                            {
                                break;
                            }

                            culture = culture.Parent;
                        }
                    }
                    return _resource;
                }
            }
        }

        #endregion
    }
}

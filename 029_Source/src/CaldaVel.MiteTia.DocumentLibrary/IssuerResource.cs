/*
 * Wraps one IssuerResource row, a localized name for one issuer in one culture. The row is an
 * object array read by column position. The key is the pair of the issuer id and the culture id,
 * so equality and the hash code use both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class IssuerResource : IEquatable<IssuerResource>
    {
        #region Static Fields

        /// <summary>
        /// Column order of the data array; id holds the issuer's id and culture_id holds a Windows
        /// LCID.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;

        #endregion

        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        #endregion

        #region Static Constructors

        static IssuerResource()
        {
            _columns = new List<string>();
            _columns.AddRange(new string[] { "id", "culture_id", "name" });
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The array must hold exactly three values, or ArgumentException is thrown.
        /// </summary>
        private IssuerResource(object[] data)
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

        public bool Equals(IssuerResource other)
        {
            // One issuer has one row per culture, so only the id and the culture together identify
            // a row.
            return other != null && Id == other.Id && CultureId == other.CultureId;
        }

        #endregion

        #region Operators

        public static bool operator ==(IssuerResource obj1, IssuerResource obj2)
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

        public static bool operator !=(IssuerResource obj1, IssuerResource obj2)
        {
            return !(obj1 == obj2);
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            return obj != null && obj is IssuerResource && Id == ((IssuerResource)obj).Id && CultureId == ((IssuerResource)obj).CultureId;
        }

        public override int GetHashCode()
        {
            // For example id 3 with culture 1033 hashes "IssuerResource;Id=3,CultureId=1033",
            // which matches the two-field equality.
            return String.Format("IssuerResource;Id={0},CultureId={1}", Id, CultureId).GetHashCode();
        }

        #endregion

        #region Properties

        public CultureInfo Culture
        {
            // Builds a CultureInfo from the stored LCID on each read; Issuer.Resource compares
            // this LCID while it walks the culture chain.
            get { return CultureInfo.GetCultureInfo(CultureId); }
        }

        public string Name
        {
            get { return (string)_data[_columns.IndexOf("name")]; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int CultureId
        {
            get { return (int)_data[_columns.IndexOf("culture_id")]; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Id
        {
            get { return (int)_data[_columns.IndexOf("id")]; }
        }

        #endregion
    }
}

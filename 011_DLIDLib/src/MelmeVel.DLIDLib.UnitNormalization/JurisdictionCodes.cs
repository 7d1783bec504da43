/*
 * Wraps a string of jurisdiction codes and an optional description as a value type. The
 * constructor removes two table substrings from the codes, trims them, and unwraps them when they
 * start and end with table-defined delimiters. The description is stored as given. Equality and
 * hashing cover both fields ordinally. ToString gives a table placeholder when there are no codes,
 * the bare codes when there is no description, and otherwise the description followed by the codes
 * between table delimiters.
 */
namespace MelmeVel.DLIDLib.UnitNormalization
{
    using App.DriverLicensing;
    using System;

    public struct JurisdictionCodes : IEquatable<JurisdictionCodes>
    {
        private string m_Codes;
        private string m_Description;
        /// <summary>
        /// Both fields are null here. The one-argument constructor stores "" as the description
        /// even for null input, so it never yields a value equal to Empty.
        /// </summary>
        public static readonly JurisdictionCodes Empty;
        internal JurisdictionCodes(string strInputStr) : this(strInputStr, string.Empty)
        {
        }

        internal JurisdictionCodes(string strInputStr, string strDescription)
        {
            this.m_Codes = null;
            this.m_Description = null;
            if (strInputStr != null)
            {
                // Removes every occurrence of both table strings, not only leading or trailing
                // ones.
                this.m_Codes = strInputStr.Replace(StringTable.GetString(5578), "").Trim();
                this.m_Codes = this.m_Codes.Replace(StringTable.GetString(10245), "").Trim();
            }
            // A null input skips this step and leaves Codes null.
            if (this.m_Codes != null && ((this.m_Codes.StartsWith(StringTable.GetString(14426)) && this.m_Codes.EndsWith(StringTable.GetString(14429))) || (this.m_Codes.StartsWith(StringTable.GetString(14426)) && this.m_Codes.EndsWith(StringTable.GetString(14452)))))
            {
                // Keeps the text from index 1 up to the next occurrence of the opening string,
                // searched from index 1 on. That occurrence must exist, or Substring gets a
                // negative length and throws.
                this.m_Codes = this.m_Codes.Substring(1, this.m_Codes.IndexOf(StringTable.GetString(14426), 1) - 1);
            }
            this.m_Description = strDescription;
        }

        public string Codes
        {
            get
            {
                return this.m_Codes;
            }
        }

        public string Description
        {
            get
            {
                return this.m_Description;
            }
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            if (this.m_Codes != null)
            {
                hashCode ^= this.m_Codes.GetHashCode();
            }
            if (this.m_Description != null)
            {
                hashCode ^= this.m_Description.GetHashCode();
            }
            return hashCode;
        }

        public bool Equals(JurisdictionCodes other)
        {
            return (object.Equals(this.m_Codes, other.m_Codes) && object.Equals(this.m_Description, other.m_Description));
        }

        public static bool operator ==(JurisdictionCodes x, JurisdictionCodes y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(JurisdictionCodes x, JurisdictionCodes y)
        {
            return !x.Equals(y);
        }

        public override string ToString()
        {
            string str;
            // Null or empty codes give the placeholder even when a description is set.
            if (string.IsNullOrEmpty(this.m_Codes))
            {
                str = StringTable.GetString(14409);
            }
            else if (string.IsNullOrEmpty(this.m_Description))
            {
                str = this.m_Codes;
            }
            else
            {
                str = this.m_Description + StringTable.GetString(14418) + this.m_Codes + StringTable.GetString(14423);
            }
            return str;
        }
    }
}

/*
 * Holds a localized name and description for a field type in one culture, read from a row ordered
 * like the static column list. Identity is the pair of id and culture id, so one id can carry one
 * resource per culture. Culture is resolved from the numeric culture id on each access.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class FieldResource : IEquatable<FieldResource> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private object[] _data;

		static FieldResource() {
			_columns = new List<string>();
			_columns.AddRange(new string[] { "id", "culture_id", "name", "description" });
		}

		private FieldResource(object[] data) {
			if (data == null) {
				throw new ArgumentNullException();
			}
			if (_columns.Count != data.Length) {
				throw new ArgumentException();
			}
			_data = data;
		}

		/// <summary>
		/// Both parts of the key must match; the same Id with a different CultureId is not equal.
		/// </summary>
		public bool Equals(FieldResource other) { return(other != null) && Id == other.Id && CultureId == other.CultureId; }
		public static bool operator==(FieldResource obj1, FieldResource obj2) {
			if ((object)obj1 == (object)obj2) { return true; }
			if (null == (object)obj1 || null == (object)obj2) { return false; }
			return obj1.Equals(obj2);
		}
		public static bool operator!=(FieldResource obj1, FieldResource obj2) { return !(obj1 == obj2); }
		public override bool Equals(object obj) { return(obj != null) && (obj is FieldResource) && Id == ((FieldResource)obj).Id && CultureId == ((FieldResource)obj).CultureId; }
		/// <summary>
		/// For example, Id 5 with CultureId 7 hashes "FieldResource;Id=5,CultureId=7", which agrees
		/// with Equals on both parts.
		/// </summary>
		public override int GetHashCode() { return string.Format("FieldResource;Id={0},CultureId={1}", Id, CultureId).GetHashCode(); }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]internal int Id { get { return((int)_data[_columns.IndexOf("id")]); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]internal int CultureId { get { return((int)_data[_columns.IndexOf("culture_id")]); } }
		/// <summary>
		/// Builds the culture from the stored number on each call. GetCultureInfo throws
		/// CultureNotFoundException for a number with no matching culture.
		/// </summary>
		public CultureInfo Culture { get { return CultureInfo.GetCultureInfo(CultureId); } }
		/// <summary>
		/// A database null description becomes null, while Name is cast directly.
		/// </summary>
		public string Description { get { var value = _data[_columns.IndexOf("description")]; return Convert.IsDBNull(value) ? null : (string)value; } }
		public string Name { get { return (string)_data[_columns.IndexOf("name")]; } }

	}
}

#pragma warning restore CS1591

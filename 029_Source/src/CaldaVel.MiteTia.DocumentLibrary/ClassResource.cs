/*
 * Holds one localized name for a class type as a row of id, culture id and name values. Every
 * culture's entry for the same class type shares the id, so equality and hashing combine Id with
 * CultureId. Culture turns the stored LCID back into a CultureInfo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class ClassResource : IEquatable<ClassResource>
	{
		static ClassResource()
		{
			_columns = new List<String>();
			_columns.AddRange(new[] { "id", "culture_id", "name" });
		}

		/// <summary>
		/// The array must match _columns in length and order: id, culture_id, name.
		/// </summary>
		private ClassResource(Object[] data)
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

		public bool Equals(ClassResource other)
		{
			return !Object.ReferenceEquals(other, null) && this.Id == other.Id && this.CultureId == other.CultureId;
		}

		public static Boolean operator ==(ClassResource obj1, ClassResource obj2)
		{
			if (Object.ReferenceEquals(obj1, obj2))
			{
				return true;
			}
			if (Object.ReferenceEquals(obj1, null) || Object.ReferenceEquals(obj2, null))
			{
				return false;
			}
			return obj1.Equals(obj2);
		}

		public static Boolean operator !=(ClassResource obj1, ClassResource obj2)
		{
			return !(obj1 == obj2);
		}

		public override Boolean Equals(Object obj)
		{
			return !Object.ReferenceEquals(obj, null) && obj is ClassResource && this.Id == ((ClassResource)obj).Id && this.CultureId == ((ClassResource)obj).CultureId;
		}

		public override Int32 GetHashCode()
		{
			// Both keys appear in the text, for example "ClassResource;Id=4,CultureId=1031", so
			// two cultures of one type hash differently, just as Equals tells them apart.
			return String.Format("ClassResource;Id={0},CultureId={1}", this.Id, this.CultureId).GetHashCode();
		}

		public CultureInfo Culture
		{
			get
			{
				// CultureId holds an LCID, so GetCultureInfo rebuilds the culture from that
				// number.
				return CultureInfo.GetCultureInfo(CultureId);
			}
		}

		public String Name
		{
			get
			{
				return (String)_data[_columns.IndexOf("name")];
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Int32 CultureId
		{
			get
			{
				return (Int32)_data[_columns.IndexOf("culture_id")];
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Int32 Id
		{
			get
			{
				return (Int32)_data[_columns.IndexOf("id")];
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<String> _columns;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Object[] _data;
	}
}

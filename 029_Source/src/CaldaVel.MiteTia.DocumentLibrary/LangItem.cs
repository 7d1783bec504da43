/*
 * Holds a mutable name, culture name and id, and is compared and hashed by the id alone.
 */
#pragma warning disable CS1591

using System;
using System.Globalization;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	public class LangItem : IEquatable<LangItem>
	{
		private string _cultureInfoName;
		private int    _id;
		private string _name;

		public override string ToString()
		{
			return "Name: " + _name + "   CultureInfo Name: " + _cultureInfoName + "ID: " + _id;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
		
			var id = obj as LangItem;
			if ((object) id == null)
			{
				return false;
			}
		
			// Name and culture name are ignored, so two items with the same id but different names
			// are equal.
			return Equals(id);
		}

		public override int GetHashCode()
		{
			// The id itself is the hash. Changing Id while the item sits in a hash-based
			// collection leaves it filed under the old value.
			return _id;
		}

		public bool Equals(LangItem other)
		{
			if ((object) other == null)
			{
				return false;
			}

			return _id.Equals(other._id);
		}

		public static bool operator ==(LangItem obj1, LangItem obj2)
		{
			// The reference check runs first, so two nulls compare equal.
			if ((object) obj1 == (object) obj2)
			{
				return true;
			}

			if (null == (object) obj1 || null == (object) obj2)
			{
				return false;
			}

			return obj1.Equals(obj2);
		}

		public static bool operator !=(LangItem obj1, LangItem obj2)
		{
			return !(obj1 == obj2);
		}

		public string CultureInfoName
		{
			get => _cultureInfoName;
			set => _cultureInfoName = value;
		}

		public string Name
		{
			get => _name;
			set => _name = value;
		}

		public int Id
		{
			get => _id;
			set => _id = value;
		}
	}
}

#pragma warning restore CS1591

/*
 * Represents a document class row and supplies its display name in the current language. Resource
 * fetches every localized ClassResource for the id and walks from the culture given by
 * LanguageManager.Lang up through its parent cultures. The walk stops when a resource matches or
 * the invariant culture is reached. DisplayName returns the found resource's name, or null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class ClassType : IEquatable<ClassType>
	{
		static ClassType()
		{
			_columns = new List<String>();
			_columns.AddRange(new[] { "id", "document_class" });
		}

		private ClassType(Object[] data)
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

		public bool Equals(ClassType other)
		{
			// other != null goes through the overloaded == operator, which settles null by
			// reference checks before it calls back into Equals.
			return other != null && this.Id == other.Id;
		}

		public static Boolean operator ==(ClassType obj1, ClassType obj2)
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

		public static Boolean operator !=(ClassType obj1, ClassType obj2)
		{
			return !(obj1 == obj2);
		}

		public override Boolean Equals(Object obj)
		{
			return !Object.ReferenceEquals(obj, null) && obj is ClassType && this.Id == ((ClassType)obj).Id;
		}

		public override Int32 GetHashCode()
		{
			return String.Format("ClassType;Id={0}", this.Id).GetHashCode();
		}

		public string DisplayName
		{
			get
			{
				CaldaVel.MiteTia.DocumentLibrary.ClassResource classResource = this.Resource;
				// Null comes back when no culture along the parent chain has a resource.
				return (classResource != null ? classResource.Name : null);
			}
		}

		public DocumentClass DocumentClass
		{
			get
			{
				return (DocumentClass)_data[_columns.IndexOf("document_class")];
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Int32 Id
		{
			get
			{
				return (Int32)_data[_columns.IndexOf("id")];
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CaldaVel.MiteTia.DocumentLibrary.ClassResource Resource
		{
			get
			{
				lock (this)
				{
					if (_resource == null)
					{
						IEnumerable<CaldaVel.MiteTia.DocumentLibrary.ClassResource> resources = ClassResourceManager.GetClassResourcesById(Id);
						var culture = CultureInfo.GetCultureInfo(LanguageManager.Lang);
						while (true)
						{
							// For example, with culture de-CH the search tries de-CH, then de,
							// then the invariant culture, and keeps the first resource whose LCID
							// matches.
							_resource = resources.FirstOrDefault(it => it.Culture.LCID == culture.LCID);
							if (_resource != null || ReferenceEquals(culture, CultureInfo.InvariantCulture))
							{
								break; // We've found one or the invariant culture doesn't contain one.
							}
							culture = culture.Parent;
						}
					}
					// When no culture matches, _resource stays null, so every later access repeats
					// the query and the walk.
					return _resource;
				}
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<String> _columns;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Object[] _data;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CaldaVel.MiteTia.DocumentLibrary.ClassResource _resource;
	}
}

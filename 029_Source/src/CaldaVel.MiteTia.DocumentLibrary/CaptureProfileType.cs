/*
 * Holds one stored capture profile row as a raw object array whose slots follow a fixed static
 * column list. It exposes read-only typed views of side, spectrum and axis, plus a settable Active
 * flag. Equality and hashing use the id column alone. Changing Active marks the instance as
 * modified. CaptureProfileTypeManager.SaveChanges writes the flag back and then calls
 * ResetModified to clear it.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Diagnostics;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	[DebuggerDisplay("Name = {Name}")]
	public sealed class CaptureProfileType : IEquatable<CaptureProfileType> {
		/// <summary>
		/// Column names in the order the data array must follow. Each property finds its slot with
		/// IndexOf, so "active" maps to index 4.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private object[] _data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _modified;

		static CaptureProfileType() {
			_columns = new List<string>();
			_columns.AddRange(new string[] { "id", "document_side", "light_spectrum", "light_axis", "active" });
		}

		/// <summary>
		/// Private, so no code outside this class can construct it with new. The length check keeps
		/// every IndexOf result a valid index into data.
		/// </summary>
		private CaptureProfileType(object[] data) {
			if (data == null) {
				throw new ArgumentNullException();
			}
			if (_columns.Count != data.Length) {
				throw new ArgumentException();
			}
			_data = data;
		}

		public bool Equals(CaptureProfileType other) { return(other != null) && Id == other.Id; }
		public static bool operator==(CaptureProfileType obj1, CaptureProfileType obj2) {
			if ((object)obj1 == (object)obj2) { return true; }
			if (null == (object)obj1 || null == (object)obj2) { return false; }
			return obj1.Equals(obj2);
		}
		public static bool operator!=(CaptureProfileType obj1, CaptureProfileType obj2) { return !(obj1 == obj2); }
		public override bool Equals(object obj) { return(obj != null) && (obj is CaptureProfileType) && Id == ((CaptureProfileType)obj).Id; }
		/// <summary>
		/// Hashes a string built from the id, so Equal instances always hash alike; Id 7 gives
		/// "CaptureProfileType;Id=7".
		/// </summary>
		public override int GetHashCode() { return string.Format("CaptureProfileType;Id={0}", Id).GetHashCode(); }

		internal void ResetModified() {
			lock (this) {
				_modified = false;
			}
		}

		public bool Active {
			get {
				lock (this) {
					return(bool)_data[_columns.IndexOf("active")];
				}
			}
			set {
				lock (this) {
					// Compares before writing, so assigning the value already held leaves
					// _modified false and SaveChanges skips the row. The nested Active read
					// re-enters the same lock, which C# allows on one thread.
					if (Active != value) {
						_data[_columns.IndexOf("active")] = value;
						_modified = true;
					}
				}
			}
		}

		public DocumentSide DocumentSide { get { return((DocumentSide)_data[_columns.IndexOf("document_side")]); } }
		public DocumentLighting.LightAxis LightAxis { get { return((DocumentLighting.LightAxis)_data[_columns.IndexOf("light_axis")]); } }
		public DocumentLighting.LightSpectrum LightSpectrum { get { return((DocumentLighting.LightSpectrum)_data[_columns.IndexOf("light_spectrum")]); } }
		/// <summary>
		/// Joins side, spectrum and axis with hyphens, in that order.
		/// </summary>
		public string Name { get { return string.Format("{0}-{1}-{2}", DocumentSide, LightSpectrum, LightAxis); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]internal int Id { get { return((int)_data[_columns.IndexOf("id")]); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]internal bool IsModified { get { lock (this) { return _modified; } } }

	}
}

#pragma warning restore CS1591

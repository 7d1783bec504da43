/*
 * Wraps one capture profile row as an array of column values and fetches its document and its
 * profile type lazily through their managers. Side, lighting and name are not held in the row but
 * read through the referenced CaptureProfileType, so the first access to any of them triggers a
 * type lookup. Equality and hashing use only the id column. Export writes either a full
 * description or a short reference into an XML element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	[DebuggerDisplay("Name = {Name}")]
	public sealed class CaptureProfile : IEquatable<CaptureProfile>
	{
		static CaptureProfile()
		{
			_columns = new List<String>();
			_columns.AddRange(new[] { "id", "document_id", "type_id" });
		}

		/// <summary>
		/// The array must hold one value per entry in _columns, in the same order; for example {5,
		/// 12, 3} means id 5, document 12 and type 3.
		/// </summary>
		private CaptureProfile(Object[] data)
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

		public bool Equals(CaptureProfile other)
		{
			return !Object.ReferenceEquals(other, null) && this.Id == other.Id;
		}

		public static Boolean operator ==(CaptureProfile obj1, CaptureProfile obj2)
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

		public static Boolean operator !=(CaptureProfile obj1, CaptureProfile obj2)
		{
			return !(obj1 == obj2);
		}

		public override Boolean Equals(Object obj)
		{
			return !Object.ReferenceEquals(obj, null) && obj is CaptureProfile && this.Id == ((CaptureProfile)obj).Id;
		}

		public override Int32 GetHashCode()
		{
			// Hashing the formatted text, for example "CaptureProfile;Id=5", keeps the hash
			// consistent with Equals, which compares ids only.
			return String.Format("CaptureProfile;Id={0}", this.Id).GetHashCode();
		}

		public Boolean Active
		{
			get
			{
				return CaptureProfileType.Active;
			}
		}

		public Document Document
		{
			get
			{
				// Locking the instance makes the null check and the lookup one step, so concurrent
				// callers share a single fetched Document.
				lock (this)
				{
					if (_document == null)
					{
						_document = DocumentManager.GetDocumentById((Int32)_data[_columns.IndexOf("document_id")]);
					}
					return _document;
				}
			}
		}

		public DocumentSide DocumentSide
		{
			get
			{
				return CaptureProfileType.DocumentSide;
			}
		}

		public CaldaVel.MiteTia.Common.DocumentLighting.LightAxis LightAxis
		{
			get
			{
				return CaptureProfileType.LightAxis;
			}
		}

		public CaldaVel.MiteTia.Common.DocumentLighting.LightSpectrum LightSpectrum
		{
			get
			{
				return CaptureProfileType.LightSpectrum;
			}
		}

		public string Name
		{
			get
			{
				return CaptureProfileType.Name;
			}
		}

		internal void Export(XElement element)
		{
			Export(element, false);
		}

		internal void Export(XElement element, Boolean reference)
		{
			XElement captureProfile = new XElement("CaptureProfile");
			element.Add(captureProfile);
			// A reference gives the profile name and adds documentId only when the owning document
			// differs from the id attribute on the XML root, so references within the same
			// document stay short.
			if (reference)
			{
				captureProfile.SetAttributeValue("name", this.Name);
				XName name = XName.Get("id");
				String documentId = this.Document.DocumentId.ToString("B");
				if (element.Document.Root.Attribute(name).Value != documentId)
				{
					captureProfile.SetAttributeValue("documentId", documentId);
				}
			}
			else
			{
				// The full form records side, spectrum and axis but no name or id.
				captureProfile.SetAttributeValue("documentSide", this.DocumentSide);
				captureProfile.SetAttributeValue("lightSpectrum", this.LightSpectrum);
				captureProfile.SetAttributeValue("lightAxis", this.LightAxis);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Int32 Id
		{
			get
			{
				// Values are found by column name through _columns, so reordering that list
				// changes which array slot each property reads.
				return (Int32)_data[_columns.IndexOf("id")];
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CaptureProfileType CaptureProfileType
		{
			get
			{
				lock (this)
				{
					if (_captureProfileType == null)
					{
						_captureProfileType = CaptureProfileTypeManager.GetCaptureProfileTypeById((Int32)_data[_columns.IndexOf("type_id")]);
					}
					return _captureProfileType;
				}
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly List<String> _columns;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Object[] _data;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Document _document;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CaptureProfileType _captureProfileType;
	}
}

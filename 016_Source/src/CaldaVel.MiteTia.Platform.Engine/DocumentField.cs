/*
 * Wraps a library field definition with the value, reliability, recognized text, references and
 * region found for it on a document, and converts it to the SDK's field type. CloneForSDK passes
 * plain values through directly. A Bitmap value is moved into shared memory instead, created on
 * the first call and reused after that. DocumentFieldCollection owns its fields: clearing,
 * removing or disposing it disposes them, and it can look a field up by its library field.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
	// DocumentField represents a field that is on one of the document images
	public class DocumentField : IDisposable
	{
		private DocumentRegionText m_Text = new DocumentRegionText();
		private ListDictionary m_Subfields = new ListDictionary();
		private System.Collections.ArrayList m_References = new System.Collections.ArrayList();
		private Rectangle m_RegionOfInterest = Rectangle.Empty;

		public DocumentField(CaldaVel.MiteTia.DocumentLibrary.Field libraryField)
		{
			if (libraryField == null)
				throw new CaldaVelException("Cannot construct DocumentField with null field");

			m_LibraryField = libraryField;

			// Every field starts with the First data source; the internal setter can change it
			// later.
			DataSource = SDK.TransactionDocument.DocumentDataSource.First;
		}

		public void Dispose()
		{
			// Releases the value when it is disposable, the region text and any shared memory made
			// by CloneForSDK, then drops all references, so the field cannot be converted or
			// identified again after this.
			if ((m_Value != null) && (m_Value is IDisposable))
				((IDisposable) m_Value).Dispose();

			if (m_Text != null)
				m_Text.Dispose();

			if (m_SharedMemory != null)
				m_SharedMemory.Dispose();

			m_Text = null;
			m_Id = null;
			m_LibraryField = null;
			m_Value = null;
			m_SharedMemory = null;

			GC.SuppressFinalize(this);
		}

		private string m_Id;
		/// <summary>
		/// Gets the locally-unique identifier for instances of this field
		/// </summary>
		/// <value>The identifier.</value>
		public string Id
		{
			get
			{
				if (m_Id == null)
				{
					// The Id is built on first read from the library field's hash code in the
					// first four bytes and zeros elsewhere. Fields wrapping the same library field
					// object therefore produce the same Id, and the Id stays fixed once computed.
					m_Id = new Guid(m_LibraryField.GetHashCode(), 0, 0, new byte[8]).ToString();                    
				}
				return m_Id;
			}
		}

		private DocumentLibrary.Field m_LibraryField;
		public DocumentLibrary.Field LibraryField
		{
			get
			{
				return m_LibraryField;
			}
		}

		private Object m_Value;
		public Object Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				m_Value = value;
			}
		}

		private double m_Reliability;
		public double Reliability
		{
			get
			{
				return m_Reliability;
			}
			set
			{
				m_Reliability = value;
			}
		}

		internal SDK.TransactionDocument.DocumentDataSource DataSource { get; set; }

		public ListDictionary Subfields
		{
			get
			{
				return m_Subfields;
			}
		}

		public DocumentRegionText Text
		{
			get
			{
				return m_Text;
			}
			set
			{
				m_Text = value;
			}
		}

		// Represents a list of references (references to other resolved documents other than this one)
		public System.Collections.ArrayList References
		{
			get
			{
				return m_References;
			}
		}

		/// <summary>
		/// Gets or sets the region of interest associated with this field.
		/// </summary>
		/// <value>The region of interest.</value>
		public Rectangle RegionOfInterest
		{
			get
			{
				return m_RegionOfInterest;
			}
			set
			{
				m_RegionOfInterest = value;
			}
		}

		private SDK.SharedMemory m_SharedMemory;

		public SDK.TransactionDocument.DocumentField CloneForSDK()
		{
			// A Bitmap value is copied into shared memory only on the first call, and later calls
			// reuse that copy, so changes made to the bitmap after the first call are not
			// exported.
			if ((m_SharedMemory == null) && (m_Value != null) && (m_Value is Bitmap))
				m_SharedMemory = Document.CopyBitmapToSharedMemory((Bitmap)m_Value, 0);

			System.Collections.ArrayList references = Document.CloneReferencesForSDK(this.References);

			SDK.TransactionDocument.DocumentField fieldForSDK = null;
			// With shared memory the SDK field gets a null value plus the memory's name and Bytes;
			// otherwise it gets the value itself. In both cases the reported type is the value's
			// runtime type, or the library field's declared type when the value is null.
			if (m_SharedMemory == null)
				fieldForSDK = new SDK.TransactionDocument.DocumentField
				(
					Id,
					this.LibraryField.Name,
					this.LibraryField.DisplayName,
					this.LibraryField.DisplayDescription,
					this.Value,
					(this.Value == null) ? this.LibraryField.Type : this.Value.GetType(),
					this.RegionOfInterest,
					this.Reliability,
					this.DataSource,
					references,
					this.Text.CloneForSDK()
				);
			else
				fieldForSDK = new SDK.TransactionDocument.DocumentField
				(
					Id,
					this.LibraryField.Name,
					this.LibraryField.DisplayName,
					this.LibraryField.DisplayDescription,
					null,
					(this.Value == null) ? this.LibraryField.Type : this.Value.GetType(),
					this.RegionOfInterest,
					this.Reliability,
					this.DataSource,
					references,
					this.Text.CloneForSDK(),
					m_SharedMemory.Name,
					m_SharedMemory.Bytes
				);

			return fieldForSDK;
		}
	}



	public class DocumentFieldCollection : System.Collections.Generic.SynchronizedCollection<DocumentField>, IDisposable
	{
		public DocumentFieldCollection()
		{
		}

		public void Dispose()
		{
			Clear();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Each field is disposed before the list is cleared, so Clear and Dispose end the lifetime
		/// of every contained field; a field must not be used after it leaves the collection.
		/// </summary>
		protected override void ClearItems()
		{
			lock (SyncRoot)
			{
				foreach (DocumentField field in this)
					field.Dispose();
				base.ClearItems();
			}
		}

		protected override void RemoveItem(int index)
		{
			lock (SyncRoot)
			{
				// A removed field is disposed too, so removal hands nothing usable back to the
				// caller.
				IDisposable field = this[index];
				if (field != null)
					field.Dispose();
				base.RemoveItem(index);
			}
		}

		public DocumentField this[DocumentLibrary.Field libraryField]
		{
			get
			{
				lock (SyncRoot)
				{
					// Returns the first field whose LibraryField compares equal with ==, or null
					// when none matches; the scan runs under SyncRoot so the list cannot change
					// mid-enumeration.
					return this.FirstOrDefault(it => it.LibraryField == libraryField);
				}
			}
		}
	}
}

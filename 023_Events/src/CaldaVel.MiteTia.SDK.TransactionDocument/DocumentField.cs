using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using CaldaVel.MiteTia.SDK.Text;
using CaldaVel.MiteTia.SDK;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// Represents a field associated with a driver's license document.
    /// </summary>
    [DataContractAttribute(Name = "h", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(Bitmap))]
    [KnownType(typeof(DocumentDataSource))]
    [KnownType(typeof(DocumentRegionText))]
    [KnownType(typeof(Rectangle))]
    public class DocumentField : DocumentObject, IDisposable
    {
        [DataMemberAttribute(Name = "a")]
        private object m_Value;
        [DataMemberAttribute(Name = "b")]
		private string m_ValueType;
        [DataMemberAttribute(Name = "c")]
        private Rectangle m_RegionOfInterest;
        [DataMemberAttribute(Name = "d")]
        private double m_Reliability;
        [DataMemberAttribute(Name = "e")]
		private string m_DisplayName;
        [DataMemberAttribute(Name = "f")]
        private string m_DisplayDescription;
        [DataMemberAttribute(Name = "g")]
        private DocumentRegionText m_Text;
		[DataMemberAttribute(Name = "h")]
        internal string m_SharedMemoryName;
		[DataMemberAttribute(Name = "i")]
        internal int m_SharedMemoryBytes;
        [DataMemberAttribute(Name = "j")]
        private DocumentDataSource m_DataSource;

        /// <summary>
        /// Initializes a new instance of the DocumentField class.
        /// </summary>
        /// <param name="id">The ID of the document field.</param>
        /// <param name="name">The name of the document field.</param>
        /// <param name="displayName">The display name of the document field.</param>
        /// <param name="displayDescription">The display description of the document field.</param>
        /// <param name="fieldValue">The value of the document field.</param>
        /// <param name="fieldType">The type of the document field.</param>
        /// <param name="roi">The rectangular region of interest of the document field.</param>
        /// <param name="reliability">The reliability value of the document field.</param>
        /// <param name="references">The references to other document objects.</param>
        public DocumentField(
              string id,
              string name,
              string displayName,
              string displayDescription,
              object fieldValue,
              Type fieldType,
              Rectangle roi,
              double reliability,
              DocumentDataSource dataSource,
              ArrayList references,
			  DocumentRegionText text) :
            this(id, name, displayName, displayDescription, fieldValue, fieldType,
                roi, reliability, dataSource, references, text, string.Empty, 0) {
            }

        /// <summary>
        /// Initializes a new instance of the DocumentField class.
        /// </summary>
        /// <param name="id">The ID of the document field.</param>
        /// <param name="name">The name of the document field.</param>
        /// <param name="displayName">The display name of the document field.</param>
        /// <param name="displayDescription">The display description of the document field.</param>
        /// <param name="fieldValue">The value of the document field.</param>
        /// <param name="fieldType">The type of the document field.</param>
        /// <param name="roi">The rectangular region of interest of the document field.</param>
        /// <param name="reliability">The reliability value of the document field.</param>
        /// <param name="references">The references to other document objects.</param>
        /// <param name="sharedMemoryName">The name of the shared memory that contains the bitmap of the document field.</param>
        /// <param name="sharedMemoryBytes">The shared memory size.</param>
        public DocumentField(
              string id,
              string name,
              string displayName,
              string displayDescription,
              object fieldValue,
              Type fieldType,
              Rectangle roi,
              double reliability,
              DocumentDataSource dataSource,
              ArrayList references,
			  DocumentRegionText text,
							  string sharedMemoryName,
			  int sharedMemoryBytes) : 
            base(id, name, references) {

            m_Value = fieldValue;
            m_ValueType = fieldType.AssemblyQualifiedName;
            m_RegionOfInterest = roi;
            m_Reliability = reliability;
            m_DisplayName = displayName;
            m_DisplayDescription = displayDescription;
            m_DataSource = dataSource;
			m_Text = text;
			// Shared memory is read only when the name is non-empty and the size is positive. The
			// shorter constructor passes an empty name and 0, so its bitmap fields always fall
			// back to the referenced region.
			m_SharedMemoryName = sharedMemoryName;
            m_SharedMemoryBytes = sharedMemoryBytes;
            // Ensure the 4.0.0.0 is converted to 0.0.0.0 because we're not serializing version numbers, and can't use v4 on prior platform versions
            m_ValueType = m_ValueType.Replace("4.0.0.0", "0.0.0.0");
        }

        /// <summary>
        /// Releases the memory of the object.
        /// </summary>
        ~DocumentField() { }
        
        /// <summary>
        /// Releases all resources that are being used by the document field object.
        /// </summary>
        public void Dispose() {
            // It is recommended that the GC.SuppressFinalize method be called on
            // the finalizer and any method that releases resources which are
            // referenced by the finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the value of the document field.
        /// </summary>
        public object Value
        {
            get {
                // A Bitmap field without a value is loaded on first read and cached in m_Value. If
                // loading yields null, the load is retried on every read.
                if (Type.GetType(m_ValueType) == typeof(Bitmap) && m_Value == null) {
                    m_Value = GetBitmap();
                }
                return m_Value;
            }
        }

        /// <summary>
        /// Gets the type of the document field.
        /// </summary>
        public Type ValueType {
            get { 
                // Returns null if the stored name no longer resolves. After Dispose the name is
                // null, and Type.GetType then throws ArgumentNullException.
                return Type.GetType(m_ValueType); 
            }
        }

        /// <summary>
        /// Gets the rectangular region of interest of the document field.
        /// </summary>
        public Rectangle RegionOfInterest {
            get {
                return m_RegionOfInterest; 
            }
        }

        /// <summary>
        /// Gets the reliability value of the document field.
        /// </summary>
        public double Reliability {
            get { 
                return m_Reliability; 
            }
        }

        /// <summary>
        /// Gets the data source of the document field.
        /// </summary>
        public DocumentDataSource DataSource {
            get { 
                return m_DataSource; 
            }
        }

        /// <summary>
        /// Gets the display name of the document field.
        /// </summary>
        public string DisplayName {
            get { 
                return m_DisplayName; 
            }
        }

        /// <summary>
        /// Gets the display description of the document field.
        /// </summary>
        public string Description {
            get { 
                return m_DisplayDescription; 
            }
        }

        /// <summary>
        /// Gets the contents of the document field.
        /// </summary>
        [Obsolete("This property has been deprecated and will be removed in a future version of MiteTia.", false)]
		public DocumentRegionText Text {
			get {
				return m_Text; 
			}
		}

		/// <summary>
		/// Gets the type of the document field.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string TypeAsString {
			get { 
				// Throws NullReferenceException when the type name does not resolve, because
				// Type.GetType returns null.
				return Type.GetType(m_ValueType).Name; 
			}
		}


		/// <summary>
		/// The document is set before any bitmap is loaded, so that later reads of Value use the
		/// cached bitmap.
		/// </summary>
		internal void Initialize(Document document) {
            this.Document = document;
            // Shared Memory access breaks in x64 apps.  
            // Switch everything over to just using the Value field
            if (Type.GetType(m_ValueType) == typeof(Bitmap) && m_Value == null) {
                m_Value = GetBitmap();
            }
        }

        private void Dispose(bool disposing) {
            // Bitmaps are not disposed, so a bitmap handed out through Value stays valid after the
            // field is disposed. Other disposable values are disposed here.
            if (m_Value != null && m_Value is IDisposable && !(m_Value is Bitmap)) {
                ((IDisposable)m_Value).Dispose();
            }
            m_Value = null;
            // With the type name cleared, later reads of Value, ValueType and TypeAsString throw
            // ArgumentNullException from Type.GetType.
            m_ValueType = null;
        }

        private Bitmap GetBitmap() {
            Bitmap result = null;
            // Without both a name and a positive size, the bitmap comes from the first referenced
            // DocumentRegion, and null is returned when there is none.
            if ((m_SharedMemoryName.Length > 0) && (m_SharedMemoryBytes > 0)) {
                result = SharedBitmapInfo.GetBitmapFromSharedMemory(m_SharedMemoryName, m_SharedMemoryBytes);
            }
            else {
				DocumentObjectCollection docObjs = this.GetReferences(typeof(DocumentRegion));
				if (docObjs.Count > 0) {
					result = ((DocumentRegion)docObjs[0]).Bitmap;
				}
			}
            return result;
        }
    }
}

/*
 * Records the outcome of processing one scanned document and its transaction, and converts each
 * record into its SDK counterpart through a family of CloneForSDK methods. DocumentInfo holds
 * identity, timing, completion status, risk, the library document type and orientation
 * corrections. DocumentRegion owns the bitmaps, shared memory and recognized text for one library
 * region. That text is a tree of paragraphs, lines and characters that is cloned recursively.
 * DocumentRegionCollection and Transaction dispose what they hold, and BarcodeInfo reads and
 * parses a document's 2D barcode field once per document and library type, caching the result on
 * the document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System.Drawing;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Text;
using System.ServiceModel;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    public class DocumentInfo : IDisposable
    {
        /// <summary>
        /// Each instance gets a fresh GUID string as its Id. The construction time stored below is
        /// the start point from which DocumentComplete measures ElapsedTime.
        /// </summary>
        private string m_Id = Guid.NewGuid().ToString();
        private DateTime m_Timestamp = DateTime.Now;
        private TimeSpan m_ElapsedTime = TimeSpan.Zero;
        private DocumentCompletionStatus m_CompletionStatus;
        private Exception m_Error;
        private float m_RiskFactor;
        /// <summary>
        /// Passed starts true and Result starts Unknown until the engine assigns them.
        /// </summary>
        private bool m_Passed = true;
        private AuthenticationResult m_Result = AuthenticationResult.Unknown;
        private DocumentLibrary.Document m_Type;
        private string m_GenericIssuerCode = string.Empty;
        private string m_GenericIssuerName = string.Empty;
        private DocumentSize m_DocumentSize = new DocumentSize();
        /// <summary>
        /// These four corrections are carried unchanged into the SDK copy; nothing in this class
        /// interprets their values.
        /// </summary>
        private int m_EngineRotationCorrection = 0;
        private int m_EngineRotationCorrectionBack = 0;
        private int m_LibraryReferenceOrientationCorrection = 0;
        private int m_LibraryrReferenceOrientationCorrectionBack = 0;
        private RectangleM m_CropRectangle = RectangleM.Empty;
        private DocumentReaderInfo m_ReaderInfo = DocumentReaderInfo.Empty;

        /// <summary>
        /// The reader info passed here replaces the Empty default and is later read field by field
        /// by CloneForSDK.
        /// </summary>
        public DocumentInfo(DocumentReaderInfo readerInfo)
        {
            m_ReaderInfo = readerInfo;
        }

        /// <summary>
        /// Only drops references and disposes nothing. Afterwards Id, DocumentError, Type and
        /// DocumentSize read as null, so CloneForSDK would throw on the null DocumentSize.
        /// </summary>
        public void Dispose()
        {
            m_Id = null;
            m_Error = null;
            m_Type = null;
            m_DocumentSize = null;
            GC.SuppressFinalize(this);
        }

		/// <summary>
		/// Maps the library issuer type to a country code: IFV gives "CAN", ICAO gives the issuer's
		/// own code, and AAMVA gives "USA". A null Type, a null Issuer or any other issuer type
		/// falls back to the code passed in, or to an empty string when that is null. For example,
		/// a generic type with GenericIssuerCode "X" and no matching issuer type yields "X".
		/// </summary>
		private string SdkCountryCode(string documentIssuerCode)
        {
			switch (Type?.Issuer?.IssuerType)
			{
				case DocumentLibrary.IssuerType.IFV:
					return "CAN";
				case DocumentLibrary.IssuerType.ICAO:
					return Type.Issuer.Code;
				case DocumentLibrary.IssuerType.AAMVA:
					return "USA";
			}

			return documentIssuerCode ?? string.Empty;
		}
		/// <summary>
		/// ICAO maps to ICAO, while IFV and AAMVA both map to AAMVA. Type must be non-null when
		/// this is read, because IsGenericType is also true for a null Type and the check below
		/// dereferences Type. CloneForSDK reads this only inside its Type != null block.
		/// </summary>
		private SDK.TransactionDocument.IssuerType SdkIssuerType
		{
			get
			{
				switch (Type?.Issuer?.IssuerType)
				{
					case DocumentLibrary.IssuerType.ICAO:
						return SDK.TransactionDocument.IssuerType.ICAO;
					case DocumentLibrary.IssuerType.IFV:
					case DocumentLibrary.IssuerType.AAMVA:
						return SDK.TransactionDocument.IssuerType.AAMVA;
				}

				if (IsGenericType)
				{
					// A generic type counts as ICAO when it merely has a property named
					// "ICAOStandard"; the property's value is not examined.
					if (Type.Properties.Any(p => p.Name == "ICAOStandard"))
						return SDK.TransactionDocument.IssuerType.ICAO;
				}

				return SDK.TransactionDocument.IssuerType.Unknown;
			}
		}

		/// <summary>
		/// Builds an SDK snapshot of this document. When Type is null the SDK type gets the name
		/// "Unknown", class 0, empty strings, generic true and issuer type Unknown. DocumentError
		/// is flattened to its message, or to an empty string when there is no error.
		/// </summary>
		public CaldaVel.MiteTia.SDK.TransactionDocument.DocumentInfo CloneForSDK()
        {
            string documentError = (DocumentError != null) ? DocumentError.Message : "";

            string documentName = "Unknown";
            CaldaVel.MiteTia.SDK.TransactionDocument.DocumentClass documentClass = 0;
            string issuerCode = string.Empty;
            string issuerName = string.Empty;
            string version = string.Empty;
            string documentClassCode = string.Empty;
            string documentClassName = string.Empty;
            string issueType = string.Empty;
            string documentID = string.Empty;
            bool isGenericType = true;
            string keesingCode = string.Empty;
            string countryCode = string.Empty;
            CaldaVel.MiteTia.SDK.TransactionDocument.IssuerType issuerType = CaldaVel.MiteTia.SDK.TransactionDocument.IssuerType.Unknown;

			if (Type != null)
            {
                documentName = Type.Name;
                // Enum.IsDefined is false for any value that is not a declared member, including
                // undeclared flag combinations. Such classes are replaced by DtUnknown | StGen
                // before the numeric cast to the SDK enum.
                documentClass = (CaldaVel.MiteTia.SDK.TransactionDocument.DocumentClass)(System.Enum.IsDefined(typeof(DocumentLibrary.DocumentClass), (int)Type.Class) ? Type.Class : (DocumentLibrary.DocumentClass.DtUnknown | DocumentLibrary.DocumentClass.StGen));
                // Generic types take their issuer from GenericIssuerCode and GenericIssuerName,
                // which the caller sets. Non-generic types use the library issuer, and both values
                // stay empty when that issuer is null.
                if (IsGenericType)
                {
                    issuerCode = GenericIssuerCode;
                    issuerName = GenericIssuerName;
                }
                else if (Type.Issuer != null)
                {
                    issuerCode = Type.Issuer.Code;
                    issuerName = Type.Issuer.Name;
                }
                version = CaldaVel.Common.SoftwareLicense.ProductEdition == CaldaVel.Common.LicenseProductEdition.IFV ? string.Empty : Type.Issue;
                documentClassCode = Type.ClassCode;
                documentClassName = Type.ClassName;
                issueType = Type.IssueType;
                // The "B" format gives the braced, hyphenated GUID form. The same string is passed
                // as both of the first two DocumentType arguments.
                documentID = Type.DocumentId.ToString("B");
                isGenericType = Type.IsGeneric;
                keesingCode = CaldaVel.Common.SoftwareLicense.ProductEdition == CaldaVel.Common.LicenseProductEdition.IFV ? string.Empty : Type.KeesingCode;
                issuerType = SdkIssuerType;
                // Computed after issuerCode so that the fallback branch of SdkCountryCode receives
                // the generic or library issuer code chosen above.
                countryCode = SdkCountryCode(issuerCode);
            }

            CaldaVel.MiteTia.SDK.TransactionDocument.DocumentType documentType = new CaldaVel.MiteTia.SDK.TransactionDocument.DocumentType(documentID, documentID, documentName, documentClass, documentClassCode, documentClassName, issuerCode, issuerName, version, issueType, keesingCode, isGenericType, countryCode, issuerType);

            // The engine-side reader info is copied into a new SDK ReaderInfo one property at a
            // time.
            CaldaVel.MiteTia.SDK.ReaderInfo readerInfo = new CaldaVel.MiteTia.SDK.ReaderInfo();
            readerInfo.DeviceClass = m_ReaderInfo.DeviceClass;
            readerInfo.DeviceName = m_ReaderInfo.DeviceName;
            readerInfo.DeviceVersion = m_ReaderInfo.DeviceVersion;
            readerInfo.SerialNumber = m_ReaderInfo.SerialNumber;
            readerInfo.Calibrated = m_ReaderInfo.Calibrated;
            readerInfo.CalibrationDate = m_ReaderInfo.CalibrationDate;

            // ElapsedTime is truncated to whole milliseconds by the int cast, so 1234.9 ms becomes
            // 1234. It stays 0 unless DocumentComplete ran first. SizeType is passed as its enum
            // name string.
            return new CaldaVel.MiteTia.SDK.TransactionDocument.DocumentInfo(Id, Timestamp, (int)ElapsedTime.TotalMilliseconds, CompletionStatus, documentError, RiskFactor, Passed, documentType, ReaderInfo.DocumentSource, DocumentSize.Size.Millimeters, DocumentSize.SizeType.ToString(), Result, readerInfo, EngineRotationCorrection, EngineRotationCorrectionBack, LibraryReferenceOrientationCorrection, LibraryReferenceOrientationCorrectionBack, OrientationChanged,PresentationChanged);
        }

        /// <summary>
        /// Sets the elapsed time since construction. It resolves the status only while it is still
        /// Incomplete: a recorded error gives Error, otherwise Complete. Any other status is left
        /// as set, and a second call refreshes only the elapsed time.
        /// </summary>
        public void DocumentComplete()
        {
            m_ElapsedTime = DateTime.Now - m_Timestamp;
            if (CompletionStatus == DocumentCompletionStatus.Incomplete)
            {
                if (DocumentError != null)
                {
                    CompletionStatus = DocumentCompletionStatus.Error;
                }
                else
                {
                    CompletionStatus = DocumentCompletionStatus.Complete;
                }
            }
        }

        public string Id => m_Id;

        public DateTime Timestamp => m_Timestamp;

        public TimeSpan ElapsedTime => m_ElapsedTime;

        public DocumentCompletionStatus CompletionStatus
        {
            get { return m_CompletionStatus; }
            set { m_CompletionStatus = value; }
        }

        public Exception DocumentError
        {
            get { return m_Error; }
            set { m_Error = value; }
        }

        public float RiskFactor
        {
            get { return m_RiskFactor; }
            set { m_RiskFactor = value; }
        }

        public bool Passed
        {
            get { return m_Passed; }
            set { m_Passed = value; }
        }

        public AuthenticationResult Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }

        public DocumentLibrary.Document Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// With no Type assigned the document counts as generic, so unrecognized documents follow
        /// the generic issuer path.
        /// </summary>
        public bool IsGenericType => Type == null || Type.IsGeneric;

        public string GenericIssuerCode
        {
            get { return m_GenericIssuerCode; }
            set { m_GenericIssuerCode = value; }
        }

        public string GenericIssuerName
        {
            get { return m_GenericIssuerName; }
            set { m_GenericIssuerName = value; }
        }

        public DocumentSize DocumentSize
        {
            get { return m_DocumentSize; }
            set { m_DocumentSize = value; }
        }

        public RectangleM CropRectangle
        {
            get { return m_CropRectangle; }
            set { m_CropRectangle = value; }
        }

        public int EngineRotationCorrection
        {
            get { return m_EngineRotationCorrection; }
            set { m_EngineRotationCorrection = value; }
        }

        public int EngineRotationCorrectionBack
        {
            get { return m_EngineRotationCorrectionBack; }
            set { m_EngineRotationCorrectionBack = value; }
        }

        public int LibraryReferenceOrientationCorrection
        {
            get { return m_LibraryReferenceOrientationCorrection; }
            set { m_LibraryReferenceOrientationCorrection = value; }
        }

        public int LibraryReferenceOrientationCorrectionBack
        {
            get { return m_LibraryrReferenceOrientationCorrectionBack; }
            set { m_LibraryrReferenceOrientationCorrectionBack = value; }
        }

        public DocumentReaderInfo ReaderInfo => m_ReaderInfo;

        /// <summary>
        /// ChiSquaredScore, PValue and DegreesOfFreedom are not passed into the SDK clone.
        /// </summary>
        public double ChiSquaredScore { get; set; }

        public double? PValue { get; set; }

        public int DegreesOfFreedom { get; set; }

        /// <summary>
        /// These two flags can be set only inside this assembly and are the last two values handed
        /// to the SDK DocumentInfo.
        /// </summary>
        public bool OrientationChanged { get; internal set; }

        public bool PresentationChanged { get; internal set; }
    }


    /// <summary>
    /// Holds the processing state for one library region: the processed and raw bitmaps, clip
    /// rectangle, region of interest, recognized text, references and skew. It owns its bitmaps,
    /// shared memory and text and releases them in Dispose.
    /// </summary>
    public class DocumentRegion : IDisposable
    {
        private string m_Id;
        private DocumentLibrary.Region m_LibraryRegion = null;
        private Bitmap m_Bitmap = null;
        private Bitmap m_RawBitmap = null;
        private Rectangle m_ClipRectangle = Rectangle.Empty;
        private Rectangle m_RegionOfInterest = Rectangle.Empty;
        private SharedMemory m_SharedMemory = null;
        private DocumentRegionText m_Text = new DocumentRegionText();
        private ArrayList m_References = new ArrayList();
        private float m_skew;

        /// <summary>
        /// Leaves LibraryRegion null, so Id, Name and CloneForSDK need LibraryRegion assigned
        /// before use.
        /// </summary>
        public DocumentRegion()
        {
        }

        /// <summary>
        /// A null region is rejected with CaldaVelException, because Id and Name dereference it.
        /// </summary>
        public DocumentRegion(DocumentLibrary.Region libraryRegion)
        {
            if (libraryRegion == null)
            {
                throw new CaldaVelException("Cannot construct DocumentRegion with null region");
            }
            m_LibraryRegion = libraryRegion;
        }

        /// <summary>
        /// Releases both bitmaps, the shared memory and the text tree. The References list is left
        /// as it is.
        /// </summary>
        public void Dispose()
        {
            if (m_Bitmap != null)
            {
                m_Bitmap.Dispose();
            }

            if (m_RawBitmap != null)
            {
                m_RawBitmap.Dispose();
                m_RawBitmap = null;
            }

            if(m_SharedMemory != null)
            {
                m_SharedMemory.Dispose();
            }

            if(m_Text != null)
            {
                m_Text.Dispose();
            }
            m_Text = null;

            m_Id = null;
            m_LibraryRegion = null;
            m_Bitmap = null;
            m_SharedMemory = null;


            GC.SuppressFinalize(this);
        }

		/// <summary>
		/// The Bitmap is copied into shared memory at most once, under the same lock(this) that the
		/// Bitmap setter takes. This keeps the setter from disposing the bitmap mid-copy, and later
		/// clones reuse the existing block.
		/// </summary>
		public CaldaVel.MiteTia.SDK.TransactionDocument.DocumentRegion CloneForSDK()
        {
            lock (this)
            {
                if ((this.m_SharedMemory == null) && (m_Bitmap != null))
                {
                    this.m_SharedMemory = Document.CopyBitmapToSharedMemory(m_Bitmap, 0);
                }
            }

            // Library elements other than the five listed keep the SDK value 0.
            CaldaVel.MiteTia.SDK.TransactionDocument.DocumentElement elementType = 0;
            switch (LibraryRegion.DocumentElement)
            {
                case DocumentLibrary.DocumentElement.Front: elementType = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentElement.Front; break;
                case DocumentLibrary.DocumentElement.Back: elementType = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentElement.Back; break;
                case DocumentLibrary.DocumentElement.Portrait: elementType = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentElement.Portrait; break;
                case DocumentLibrary.DocumentElement.Signature: elementType = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentElement.Signature; break;
                case DocumentLibrary.DocumentElement.Watermark: elementType = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentElement.Watermark; break;
            }

            ArrayList references = Document.CloneReferencesForSDK(this.References);

            CaldaVel.MiteTia.SDK.TransactionDocument.DocumentRegion documentRegion = null;
            // With shared memory the SDK region gets the block's name and byte count so it can
            // reach the image. Without it, the region is built with no image data.
            if (m_SharedMemory != null)
            {
                documentRegion = new CaldaVel.MiteTia.SDK.TransactionDocument.DocumentRegion(id: Id, name: Name, clipRectangle: ClipRectangle, element: elementType, text: m_Text.CloneForSDK(), references: references, sharedMemoryName: m_SharedMemory.Name, sharedMemoryBytes: m_SharedMemory.Bytes);
            }
            else
            {
                documentRegion = new CaldaVel.MiteTia.SDK.TransactionDocument.DocumentRegion(id: Id, name: Name, clipRectangle: ClipRectangle, element: elementType, text: m_Text.CloneForSDK(), references: references);
            }
            return documentRegion;
        }

        public float Skew
        {
            get { return m_skew; }
            set { m_skew = value; }
        }

        public string Id
        {
            get
            {
                if (m_Id == null)
                {
                    // Built lazily from the library region's hash code placed in the first GUID
                    // field, with every other field zero. A hash of 42 gives
                    // "0000002a-0000-0000-0000-000000000000", so regions with equal hash codes
                    // share an Id.
                    m_Id = new Guid(m_LibraryRegion.GetHashCode(), 0, 0, new byte[8]).ToString();
                }
                return m_Id;
            }
        }

        public string Name => m_LibraryRegion.Name;

        public DocumentLibrary.Region LibraryRegion
        {
            get { return m_LibraryRegion; }
            set { m_LibraryRegion = value; }
        }

        public Rectangle ClipRectangle
        {
            get { return m_ClipRectangle; }
            set { m_ClipRectangle = value; }
        }

        public Rectangle RegionOfInterest
        {
            get { return m_RegionOfInterest; }
            set { m_RegionOfInterest = value; }
        }

        public Bitmap Bitmap
        {
            get { return m_Bitmap; }
            // The region takes ownership: a different previous bitmap is disposed, while assigning
            // the same instance again keeps it alive. The lock matches the one in CloneForSDK.
            set
            {
                lock (this)
                {
                    if ((m_Bitmap != null) && (m_Bitmap != value))
                    {
                        m_Bitmap.Dispose();
                        m_Bitmap = null;
                    }
                    m_Bitmap = value;
                }
            }
        }

        public Bitmap RawBitmap
        {
            get { return m_RawBitmap; }
            // Any previously stored raw bitmap is disposed before the new one is stored, and the
            // region disposes the stored one in Dispose.
            set
            {
                if (m_RawBitmap != null)
                {
                    m_RawBitmap.Dispose();
                }
                m_RawBitmap = value;
            }
        }

        public ArrayList References => m_References;

        internal DocumentRegionText Text => m_Text;
    }

	/// <summary>
	/// A thread-safe list that owns its regions, disposing each one when it is removed, when the
	/// list is cleared, or when the collection itself is disposed.
	/// </summary>
	public class DocumentRegionCollection : SynchronizedCollection<DocumentRegion>, IDisposable
	{
		public DocumentRegionCollection()
		{
		}

		public void Dispose()
		{
			this.Clear();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns the first region whose LibraryRegion compares equal to the given one with ==, or
		/// null when none matches.
		/// </summary>
		public DocumentRegion this[DocumentLibrary.Region libraryRegion]
		{
			get
			{
				lock (this.SyncRoot)
				{
					return this.FirstOrDefault(it => it.LibraryRegion == libraryRegion);
				}
			}
		}

		/// <summary>
		/// Disposes every region before emptying the list. Dispose reaches this through Clear, and
		/// nested locking on SyncRoot is allowed because Monitor locks are reentrant.
		/// </summary>
		protected override void ClearItems()
		{
			lock (this.SyncRoot)
			{
				foreach (var item in this)
				{
					item.Dispose();
				}
				base.ClearItems();
			}
		}

		/// <summary>
		/// The region at the index is disposed before it leaves the list, so callers must not keep
		/// using a removed region.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			lock (this.SyncRoot)
			{
				IDisposable disposable = this[index];
				if (disposable != null)
				{
					disposable.Dispose();
				}
				base.RemoveItem(index);
			}
		}
	}

    /// <summary>
    /// Pairs a transaction's summary with its documents. Dispose disposes both and nulls them, so
    /// both properties return null afterwards.
    /// </summary>
    public class Transaction : IDisposable
    {
        private TransactionInfo m_TransactionInfo = new TransactionInfo();
        private DocumentCollection m_Documents = new DocumentCollection();

        public Transaction()
        {
        }

        public void Dispose()
        {
            if (m_TransactionInfo != null)
            {
                m_TransactionInfo.Dispose();
            }

            if (m_Documents != null)
            {
                m_Documents.Dispose();
            }

            m_TransactionInfo = null;
            m_Documents = null;

            GC.SuppressFinalize(this);
        }

		public TransactionInfo TransactionInfo => m_TransactionInfo;

        public DocumentCollection Documents => m_Documents;
    }

    /// <summary>
    /// Summary of one transaction, with a generated GUID Id and a construction timestamp.
    /// </summary>
    public class TransactionInfo : IDisposable
    {
        private string m_Id = Guid.NewGuid().ToString();
        private DateTime m_Timestamp = DateTime.Now;
        private float m_RiskFactor;
        private bool m_Passed = true;
        private AuthenticationResult m_Result = AuthenticationResult.Unknown;

        public TransactionInfo()
        {
        }

        /// <summary>
        /// Only clears Id, so a later CloneForSDK would pass a null Id.
        /// </summary>
        public void Dispose()
        {
            m_Id = null;
        }

        /// <summary>
        /// Result is not part of the SDK transaction info; only the id, timestamp, risk and passed
        /// flag are copied.
        /// </summary>
        public CaldaVel.MiteTia.SDK.TransactionDocument.TransactionInfo CloneForSDK()
        {
            return new SDK.TransactionDocument.TransactionInfo(m_Id, m_Timestamp, m_RiskFactor, m_Passed);
        }

        public string Id => m_Id;

        public DateTime Timestamp => m_Timestamp;

        public float RiskFactor
        {
            get { return m_RiskFactor; }
            set { m_RiskFactor = value; }
        }

        public bool Passed
        {
            get { return m_Passed; }
            set { m_Passed = value; }
        }

        public AuthenticationResult Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }
    }

    /// <summary>
    /// The root of a region's recognized text. CloneForSDK deep-copies it through paragraphs, lines
    /// and characters, each level adding its children's own clones.
    /// </summary>
    public class DocumentRegionText : TextItem, IDisposable
    {
        private TextParagraphCollection m_Paragraphs = new TextParagraphCollection();

        public DocumentRegionText()
        {
        }

        /// <summary>
        /// Drops the paragraph collection, after which Paragraphs is null and CloneForSDK would
        /// throw.
        /// </summary>
        public void Dispose()
        {
            m_Paragraphs = null;
            GC.SuppressFinalize(this);
        }

        public CaldaVel.MiteTia.SDK.Text.DocumentRegionText CloneForSDK()
        {
            CaldaVel.MiteTia.SDK.Text.DocumentRegionText txt = new SDK.Text.DocumentRegionText();
            txt.Text = base.Text;
            txt.Confidence = base.Confidence;
            txt.Rectangle = base.Rectangle;
            foreach (var p in this.m_Paragraphs)
            {
                txt.Paragraphs.Add(p.CloneForSDK());
            }
            return txt;
        }

        public TextParagraphCollection Paragraphs
        {
            get { return m_Paragraphs; }
            set { m_Paragraphs = value; }
        }
    }

    /// <summary>
    /// ToString holds SyncRoot for the whole loop, so no other thread can add or remove characters
    /// while the string is built.
    /// </summary>
    public class TextCharacterCollection : SynchronizedCollection<TextCharacter>
    {
        public TextCharacterCollection()
        {
        }

        /// <summary>
        /// Concatenates each character's Char in order; an empty collection yields an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            lock (SyncRoot)
            {
                foreach (var ch in this)
                {
                    sb.Append(ch.Char);
                }
            }

            return sb.ToString();
        }
    }

    public class TextCharacter : TextItem
    {
        private char m_Character;

        public TextCharacter()
        {
        }

        /// <summary>
        /// Copies the single character along with the Text, Confidence and Rectangle inherited from
        /// TextItem.
        /// </summary>
        public CaldaVel.MiteTia.SDK.Text.TextCharacter CloneForSDK()
        {
            CaldaVel.MiteTia.SDK.Text.TextCharacter c = new SDK.Text.TextCharacter();
            c.Char = Char;
            c.Text = base.Text;
            c.Confidence = base.Confidence;
            c.Rectangle = base.Rectangle;
            return c;
        }

        public char Char
        {
            get { return m_Character; }
            set { m_Character = value; }
        }
    }

    public class TextLineCollection : SynchronizedCollection<TextLine>
    {
        public TextLineCollection()
        {
        }
    }

    /// <summary>
    /// One recognized line; CloneForSDK clones each character into the SDK line.
    /// </summary>
    public class TextLine : TextItem
    {
        TextCharacterCollection m_Characters = new TextCharacterCollection();

        public TextLine()
        {
        }

        public CaldaVel.MiteTia.SDK.Text.TextLine CloneForSDK()
        {
            CaldaVel.MiteTia.SDK.Text.TextLine l = new SDK.Text.TextLine();
            l.Text = base.Text;
            l.Confidence = base.Confidence;
            l.Rectangle = base.Rectangle;
            foreach (var c in this.m_Characters)
            {
                l.Characters.Add(c.CloneForSDK());
            }
            return l;
        }

        public TextCharacterCollection Characters => m_Characters;
    }

    public class TextParagraphCollection : SynchronizedCollection<TextParagraph>
    {
        public TextParagraphCollection()
        {
        }
    }

    /// <summary>
    /// One recognized paragraph; CloneForSDK clones each line, which in turn clones its characters.
    /// </summary>
    public class TextParagraph : TextItem
    {
        TextLineCollection m_Lines = new TextLineCollection();

        public TextParagraph()
        {
        }

        public CaldaVel.MiteTia.SDK.Text.TextParagraph CloneForSDK()
        {
            CaldaVel.MiteTia.SDK.Text.TextParagraph p = new SDK.Text.TextParagraph();
            p.Text = base.Text;
            p.Confidence = base.Confidence;
            p.Rectangle = base.Rectangle;
            foreach (var l in this.m_Lines)
            {
                p.Lines.Add(l.CloneForSDK());
            }
            return p;
        }

        public TextLineCollection Lines => m_Lines;
    }

    /// <summary>
    /// The base of every text level, giving each one the same rectangle, text and confidence
    /// values.
    /// </summary>
    public abstract class TextItem
    {
        private Rectangle m_Rectangle;
        private string m_Text;
        private double m_Confidence;

        public TextItem()
        {
        }

        public Rectangle Rectangle
        {
            get { return m_Rectangle; }
            set { m_Rectangle = value; }
        }

        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public double Confidence
        {
            get { return m_Confidence; }
            set { m_Confidence = value; }
        }
    }

    /// <summary>
    /// Per-document, per-type barcode state: whether the library type declares a barcode and AAMVA
    /// format, whether barcode data was read, whether it parsed, and whether it passed the final
    /// suffix check.
    /// </summary>
    internal class BarcodeInfo
    {
        /// <summary>
        /// One static lock for all documents, so a lookup and the creation that may follow cannot
        /// race and concurrent callers receive the same instance.
        /// </summary>
        private static object _SyncRoot = new object();

        private const string barcodePresentPropertyName = "2DBarcodePresent";
        private const string barcodeAamvaStandardPropertyName = "2DBarcodeAamvaStandard";
        private const string barcodeFieldName = "Data_2DBarcode";

        private bool _DocumentTypeBarcodePresent;
        private bool _DocumentTypeBarcodeAamvaStandard;
        private bool _BarcodeRead;
        private bool _BarcodeParsed;
        private bool _BarcodeValid;
        private DocumentField _BarcodeField;
        private BlueNinjaParser _Parser;

        /// <summary>
        /// Caches under the key "BarcodeInfo_" followed by the library DocumentId in the document's
        /// internal values. The constructor, which does all the parsing, therefore runs once per
        /// document and library type, inside the lock.
        /// </summary>
        public static BarcodeInfo GetBarcodeInfo(IDocument document, DocumentLibrary.Document libraryDocument)
        {
            BarcodeInfo barcodeInfo = null;

            lock (_SyncRoot)
            {
                string barcodeInfoInternalValueName = string.Format("{0}_{1}", typeof(BarcodeInfo).Name, libraryDocument.DocumentId);

                barcodeInfo = document.GetInternalValue(barcodeInfoInternalValueName) as BarcodeInfo;
                if (barcodeInfo == null)
                {
                    barcodeInfo = new BarcodeInfo(document, libraryDocument);
                    document.SetInternalValue(barcodeInfoInternalValueName, barcodeInfo);
                }
            }

            return barcodeInfo;
        }

        public bool DocumentTypeBarcodePresent => _DocumentTypeBarcodePresent;
        public bool DocumentTypeBarcodeAamvaStandard => _DocumentTypeBarcodeAamvaStandard;

        public bool BarcodeRead => _BarcodeRead;
        public bool BarcodeParsed => _BarcodeParsed;
        public bool BarcodeValid => _BarcodeValid;
        public DocumentField BarcodeField => _BarcodeField;
        public BlueNinjaParser Parser => _Parser;

        private BarcodeInfo(IDocument document, DocumentLibrary.Document libraryDocument)
        {
            //
            // PROCESS DOCUMENT TYPE PROPERTIES
            //

            // Check if document supports a barcode
            Property barcodePresentProperty = libraryDocument.Properties.FirstOrDefault(it => it.Name == barcodePresentPropertyName);
            // True only when the property exists, is typed bool and holds true; a missing property
            // gives false.
            _DocumentTypeBarcodePresent = barcodePresentProperty != null && barcodePresentProperty.Type == typeof(bool) && (bool)barcodePresentProperty.Value;

            // Check if document supports an AAMVA format barcode
            Property barcodeAamvaStandardProperty = libraryDocument.Properties.FirstOrDefault(it => it.Name == barcodeAamvaStandardPropertyName);
            // Unlike the presence flag, this defaults to true when the property is missing or not
            // typed bool. The conditional operator binds last, so the null and type checks
            // together choose between the value and true.
            _DocumentTypeBarcodeAamvaStandard = barcodeAamvaStandardProperty != null && barcodeAamvaStandardProperty.Type == typeof(bool) ? (bool)barcodeAamvaStandardProperty.Value : true;


            //
            // PROCESS BARCODE FIELD
            //

            // Get barcode data if available
            object barcodeFieldValue = null;
            // The field name is matched case-insensitively, and fields whose owning document
            // IsUnknown are skipped.
            Field barcodeFieldLibraryField = libraryDocument.Fields.FirstOrDefault(it => string.Compare(it.Name, barcodeFieldName, true) == 0 && !it.Document.IsUnknown);
            if (barcodeFieldLibraryField != null)
            {
                _BarcodeField = document.GetField(barcodeFieldLibraryField);
                if (BarcodeField != null)
                {
                    barcodeFieldValue = BarcodeField.Value;
                }
            }

            string barcodeData = null;
            // Byte data is decoded with Encoding.Default, the platform's default encoding. Values
            // that are neither bytes nor a string leave barcodeData null.
            if (barcodeFieldValue is byte[])
            {
                barcodeData = Encoding.Default.GetString(barcodeFieldValue as byte[]);
            }
            else if (barcodeFieldValue is string)
            {
                barcodeData = barcodeFieldValue as string;
            }
            // Data counts as read only when it is non-null and non-empty.
            _BarcodeRead = !string.IsNullOrEmpty(barcodeData);

            // The parser runs only for AAMVA-standard types. Otherwise Parser stays null and
            // BarcodeParsed stays false, so BarcodeValid also stays false.
            if (BarcodeRead && DocumentTypeBarcodeAamvaStandard)
            {
                _Parser = new BlueNinjaParser(barcodeData);
                _BarcodeParsed = Parser.IsParsed;
            }

            if (_BarcodeParsed)
            {
                // Parsed data is valid unless it ends with the fixed suffix below, compared
                // case-insensitively.
                _BarcodeValid = !barcodeData.EndsWith("PartiTek", StringComparison.InvariantCultureIgnoreCase);
            }


            Log.Debug("BarcodeInfo: documentTypeBarcodePresent={0}, documentTypeBarcodeAamvaStandard={1}, barcodeRead={2}, barcodeParsed={3}, barcodeValid={4}", DocumentTypeBarcodePresent, DocumentTypeBarcodeAamvaStandard, BarcodeRead, BarcodeParsed, _BarcodeValid);
            // Logs the raw barcode data at internal level, writing "<null>" when none was found.
            Log.Internal("BarcodeInfo: barcodeData=[{0}]", barcodeData != null ? barcodeData : "<null>");
        }
    }
}

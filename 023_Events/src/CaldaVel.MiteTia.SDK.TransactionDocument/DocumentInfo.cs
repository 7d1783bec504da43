using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// The short names "a" to "s" are the wire identifiers and must not be renamed or reused.
    /// DataContractSerializer runs no constructors or field initializers, so a field absent from
    /// the data keeps its type default, for example false rather than true for m_Passed.
    /// </summary>
    [DataContract(Name = "n", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    public class DocumentInfo : IDisposable
    {
        [DataMember(Name = "a")]
        private string m_Id;
        [DataMember(Name = "b")]
        private DateTime m_Timestamp;
        [DataMember(Name = "c")]
        private int m_ElapsedTime;
        [DataMember(Name = "d")]
        private float m_RiskFactor;
        [DataMember(Name = "e")]
        private bool m_Passed = true;
        [DataMember(Name = "f")]
        private AuthenticationResult m_Result = AuthenticationResult.Unknown;
        [DataMember(Name = "g")]
        private DocumentCompletionStatus m_CompletionStatus;
        [DataMember(Name = "h")]
        private string m_Error;
        [DataMember(Name = "i")]
        private string m_Source;
        [DataMember(Name = "k")]
        private string m_StandardSize;
        [DataMember(Name = "l")]
        private DocumentType m_DocumentType;
        [DataMember(Name = "m")]
        private int m_EngineRotationCorrection;
        /// <summary>
        /// Not serialized, so this is 0 after deserialization. OrientationCorrection then reduces
        /// to EngineRotationCorrection % 360.
        /// </summary>
        [IgnoreDataMember]
        private int m_OverallCorrection;
        [DataMember(Name = "n")]
        private ReaderInfo m_ReaderInfo;
        [DataMember(Name = "o")]
        private bool m_OrientationChanged;
        [DataMember(Name = "p")]
        private bool m_PresenentationChanged;
        [DataMember(Name = "q")]
        private int m_EngineRotationCorrectionBack;
        /// <summary>
        /// Not serialized either, so after deserialization OrientationCorrectionBack equals
        /// EngineRotationCorrectionBack % 360.
        /// </summary>
        [IgnoreDataMember]
        private int m_OverallCorrectionBack;
        [DataMember(Name = "r")]
        private int m_LibraryReferenceOrientationCorrection;
        [DataMember(Name = "s")]
        private int m_LibraryReferenceOrientationCorrectionBack;

        [DataMember(Name = "j")]
        private SizeF m_Size = new SizeF(0, 0);

        /// <summary>
        /// m_Passed stays true and m_Result stays Unknown from their initializers. Elapsed time,
        /// risk factor and all rotation fields stay 0, and the timestamp is the local time of
        /// construction.
        /// </summary>
        public DocumentInfo()
        {
            m_Id = string.Empty;
            m_Timestamp = DateTime.Now;
            m_CompletionStatus = DocumentCompletionStatus.None;
            m_Error = string.Empty;
            m_Source = string.Empty;
            m_Size = SizeF.Empty;
            m_StandardSize = string.Empty;
            m_DocumentType = null;
            m_ReaderInfo = null;
        }

        public DocumentInfo(string id, DateTime timestamp, int elapsedTime, 
            DocumentCompletionStatus completionStatus, string error,
            float riskFactor, bool passed,
            DocumentType type, string source, 
            SizeF size, string standardSize,
            AuthenticationResult result, ReaderInfo readerInfo,
            int engineRotationCorrection, int engineRotationCorrectionBack,
            int libraryReferenceOrientationCorrection, int libraryReferenceOrientationCorrectionBack,
            bool orientationChanged, bool presentationChanged)
        {
            m_Id = id;
            m_Timestamp = timestamp;
            m_ElapsedTime = elapsedTime;
            m_CompletionStatus = completionStatus;
            // Error and standard size are turned from null into empty strings. Id and source are
            // stored as given and may be null.
            m_Error = error != null ? error : string.Empty;
            m_RiskFactor = riskFactor;
            m_Passed = passed;
            m_DocumentType = type;
            m_Source = source;
            m_Size = size;
            m_StandardSize = standardSize != null ? standardSize : string.Empty;
            m_Result = result;
            m_ReaderInfo = readerInfo;
            m_EngineRotationCorrection = engineRotationCorrection;
            m_EngineRotationCorrectionBack = engineRotationCorrectionBack;
            m_LibraryReferenceOrientationCorrection = libraryReferenceOrientationCorrection;
            m_LibraryReferenceOrientationCorrectionBack = libraryReferenceOrientationCorrectionBack;

            // These go through the internal setters, which only assign the backing fields.
            OrientationChanged = orientationChanged;
            PresentationChanged = presentationChanged;
        }

        /// <summary>
        /// Disposes and releases the resources for this object
        /// </summary>
        public void Dispose()
        {
            // After Dispose these four getters return null instead of empty strings, while every
            // other field stays readable.
            m_Id = null;
            m_Error = null;
            m_Source = null;
            m_StandardSize = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets a system generated id for the document uniquely identifying it 
        /// from other document objects in the system.
        /// </summary>
        public string Id
        {
            get { return m_Id; }
        }
        /// <summary>
        /// Get the time stamp from the decode request for this document.
        /// </summary>
        public DateTime Timestamp
        {
            get { return m_Timestamp; }
        }
        /// <summary>
        /// Gets the elapsed time for the analysis to run.
        /// </summary>
        public int ElapsedTime
        {
            get { return m_ElapsedTime; }
        }
        /// <summary>
        /// Gets the completion status for the document.  If the status is 
        /// DocumentCompletion.Full, the person scanning the document was able to 
        /// complete enough of a scan to allow verification to be performed.  
        /// Results can still come back as highly suspicious and not genuine.  
        /// DocumentCompletion.Partial means that the person scanning the 
        /// document wasnt able to complete enough of a scan to allow 
        /// verification to be performed.
        /// 
        ///     Full - Document was completely scanned
        ///     Half - Document was scanned from one side only
        ///     Partial - Document was partially scanned
        /// </summary>
        public DocumentCompletionStatus CompletionStatus
        {
            get { return m_CompletionStatus; }
        }
        /// <summary>
        /// Gets any error in the engine while processing the document.
        /// </summary>
        public string DocumentError
        {
            get { return m_Error; }
        }
        /// <summary>
        /// Gets the Risk Factor used to calculate the final Result
        /// </summary>
        [Obsolete("This property has been deprecated and will be removed in a future version of MiteTia.", true)]
        public float RiskFactor
        {
            // Obsolete with error set to true, so any use fails to compile. The value is still
            // serialized as "d".
            get { return m_RiskFactor; }
        }
        /// <summary>
        /// Gets whether or not we believe the document passes the different levels of testing
        /// </summary>
        [Obsolete("This property has been deprecated. The Result property should be used in its place.", true)]
        public bool Passed
        {
            // Obsolete with error set to true, so any use fails to compile. The value is still
            // serialized as "e".
            get { return m_Passed; }
        }
        /// <summary>
        /// Gets the Authentication Result using Risk Factor
        /// </summary>
        public AuthenticationResult Result
        {
            get { return m_Result; }
        }
        /// <summary>
        /// Gets where the read was conducted
        /// "Database Server" is used for online mode
        /// "Local Library" is used for Offline or Hybrid mode, pick up document from the local library
        /// "Myself" is used for Hybrid mode, pick up document from your own library
        /// other source might be defined if you have a modified version of the SDK
        /// </summary>
        public string Source
        {
            get { return m_Source; }
        }
        /// <summary>
        /// Gets the dimensions of the document (in millimeters)
        /// </summary>
        public SizeF Size
        {
            get { return m_Size; }
        }
        /// <summary>
        /// Gets the standard size of the document
        /// Examples: "ID-1", "ID-2", "ID-3", "UNKNOWN"
        /// </summary>
        public string StandardSize
        {
            get { return m_StandardSize; }
        }
        /// <summary>
        /// Gets the name of the document or none if the document doesn't exist in the library
        /// </summary>
        public string Name
        {
            get
            {
                // With no document type, this and the other name-like getters return an empty
                // string. KeesingCode returns null instead, Class returns Unknown and
                // IsGenericType returns true.
                if (m_DocumentType == null)
                {
                    return string.Empty;
                }

                return m_DocumentType.Name;
            }
        }
        /// <summary>
        /// This method has been deprecated, use Name.
        /// </summary>
        [Obsolete("This property has been deprecated.  The Name property should be used in its place.", true)]
        public string Type
        {
            get { return Name; }
        }
        /// <summary>
        /// Gets the issuer code of the document or string.empty if not found
        /// </summary>
        public string IssuerCode
        {
            get
            {
                if (m_DocumentType == null)
                {
                    return string.Empty;
                }

                return m_DocumentType.IssuerCode;
            }
        }
        /// <summary>
        /// Gets the issuer name of the document or string.empty if not found
        /// </summary>
        public string IssuerName
        {
            get
            {
                if (m_DocumentType == null)
                {
                    return string.Empty;
                }

                return m_DocumentType.IssuerName;
            }
        }
        /// <summary>
        /// Gets the issue of the document or string.empty if not found
        /// </summary>
        public string Issue
        {
            get
            {
                if (m_DocumentType == null)
                {
                    return string.Empty;
                }

                return m_DocumentType.Issue;
            }
        }
        /// <summary>
        /// This method has been deprecated, use Issue.
        /// </summary>
        [Obsolete("This property has been deprecated.  The Issue property should be used in its place.", true)]
        public string Series
        {
            get { return Issue; }
        }
        /// <summary>
        /// Gets the document class or DocumentClass.Unknown if not found
        /// </summary>
        public DocumentClass Class
        {
            get
            {
                if (m_DocumentType == null)
                {
                    return DocumentClass.Unknown;
                }

                return m_DocumentType.Class;
            }
        }
        /// <summary>
        /// Gets the class code for the document or string.empty if not found.
        /// </summary>
        [Obsolete("This property has been deprecated and will be removed in a future version of MiteTia.", false)]
        public string ClassCode
        {
            // Obsolete without error, so callers only get a compiler warning.
            get
            {
                if (m_DocumentType == null)
                {
                    return string.Empty;
                }

                return m_DocumentType.ClassCode;
            }
        }
        /// <summary>
        /// Gets the class name for the document or string.empty if not found.
        /// </summary>
        public string ClassName
        {
            get
            {
                if (m_DocumentType == null)
                {
                    return string.Empty;
                }

                return m_DocumentType.ClassName;
            }
        }
        /// <summary>
        /// Gets the type of issue or string.empty if not found
        /// </summary>
        public string TypeOfIssue
        {
            get
            {
                if (m_DocumentType == null)
                {
                    return string.Empty;
                }

                return m_DocumentType.TypeOfIssue;
            }
        }
        /// <summary>
        /// Gets whether or not this is a generic document type
        /// </summary>
        public bool IsGenericType
        {
            get
            {
                // A document without a type counts as generic.
                if (m_DocumentType == null)
                {
                    return true;
                }

                return m_DocumentType.IsGenericType;
            }
        }
        /// <summary>
        /// Gets the document type or null if not found in the library
        /// If you would like to locate the document in the library, you may
        /// search in the document type library
        /// </summary>
        public DocumentType DocumentType
        {
            get { return m_DocumentType; }
        }
        /// <summary>
        /// Gets the Keesing code for the document or null if not found.
        /// </summary>
        public string KeesingCode
        {
            get
            {
                if (m_DocumentType == null)
                {
                    // Unlike the other type-derived getters, this returns null rather than an
                    // empty string when no type is set.
                    return null;
                }

                return m_DocumentType.KeesingCode;
            }
        }
        /// <summary>
        /// Gets an indication whether or not an orientation change occurred during 
        /// or after the scan.
        /// </summary>
        public bool OrientationChanged
        {
            get { return m_OrientationChanged; }
            internal set { m_OrientationChanged = value; }
        }
        /// <summary>
        /// Gets an indication whether or not a presentation changed occurred during 
        /// or after the scan.  Security checks are not performed when a presentation 
        /// changed has occurred.
        /// </summary>
        public bool PresentationChanged
        {
            get { return m_PresenentationChanged; }
            internal set { m_PresenentationChanged = value; }
        }
        /// <summary>
        /// Gets whether or not this document was skewed during scanning and how much 
        /// rotation correction was applied during CropAndStraighten.  Value can be 
        /// 0, 90, 180 or 270.
        /// </summary>
        public int OrientationCorrection
        {
            // The overall and engine corrections are summed and wrapped at 360: 270 + 180 = 450
            // gives 90. C# % keeps the sign, so the result stays among 0, 90, 180 and 270 only
            // when both addends are non-negative multiples of 90.
            get { return (OverallCorrection + EngineRotationCorrection) % 360; }
        }
        /// <summary>
        /// Gets whether or not the back of the document was skewed during scanning and 
        /// how much rotation correction was applied during CropAndStraighten.  Value 
        /// can be 0, 90, 180 or 270.
        /// </summary>
        public int OrientationCorrectionBack
        {
            // Same rule for the back side: 90 + 270 = 360 gives 0.
            get { return (OverallCorrectionBack + EngineRotationCorrectionBack) % 360; }
        }
        /// <summary>
        /// Gets whether or not the engine decided to rotate the document's front images 
        /// 90, 180, or 270 degrees to be in upright position
        /// </summary>
        internal int EngineRotationCorrection
        {
            get { return m_EngineRotationCorrection; }
        }
        /// <summary>
        /// Gets whether or not the engine decided to rotate the document's back images 
        /// 90, 180, or 270 degrees to be in upright position
        /// </summary>
        internal int EngineRotationCorrectionBack
        {
            get { return m_EngineRotationCorrectionBack; }
        }
        /// <summary>
        /// Gets whether or not the library explicitly defines a reference orientation for this document.
        /// If the library does not explicitly define a reference orientation for this document the 
        /// value is 0.  EngineRotationCorrection would be the same value in that case.
        /// </summary>
        internal int LibraryReferenceOrientationCorrection
        {
            get { return m_LibraryReferenceOrientationCorrection; }
        }
        /// <summary>
        /// Gets whether or not the library explicitly defines a reference orientation for this document.
        /// If the library does not explicitly define a reference orientation for this document the 
        /// value is 0.  EngineRotationCorrection would be the same value in that case.
        /// </summary>
        internal int LibraryReferenceOrientationCorrectionBack
        {
            get { return m_LibraryReferenceOrientationCorrectionBack; }
        }
        /// <summary>
        /// Records the overall rotation correction for front scans.
        /// </summary>
        internal int OverallCorrection
        {
            // Set after construction and not serialized, so it has to be set again after
            // deserialization for OrientationCorrection to include it.
            get { return m_OverallCorrection; }
            set { m_OverallCorrection = value; }
        }
        /// <summary>
        /// Records the overall rotation correction for back scans.
        /// </summary>
        internal int OverallCorrectionBack
        {
            // Same as OverallCorrection, for the back side and OrientationCorrectionBack.
            get { return m_OverallCorrectionBack; }
            set { m_OverallCorrectionBack = value; }
        }
        /// <summary>
        /// Returns the reader info object
        /// </summary>
        public ReaderInfo ReaderInfo
        {
            get { return m_ReaderInfo; }
        }
    }

}

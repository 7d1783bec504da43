/*
 * Pairs a front and back document in two independent forms, library Document objects and SDK
 * DocumentType values, which are never converted into each other here. The parameterless
 * constructor fills the SDK pair with Unknown placeholders and leaves the library pair null, while
 * the other constructor takes the SDK pair from the caller. CloneForSDK hands the current SDK pair
 * to a new SDK ClassificationDetails, and Dispose clears all four references.
 */
using System;

namespace CaldaVel.MiteTia.Platform.Engine
{
    using SDK = CaldaVel.MiteTia.SDK.TransactionDocument;

    #region ClassificationDetails class
    /// <summary>
	/// Holds the front and back document types of a classification.
	/// </summary>
	public class ClassificationDetails : IDisposable
    {
        #region Private data
        private CaldaVel.MiteTia.DocumentLibrary.Document m_docTypeFront;
        private CaldaVel.MiteTia.DocumentLibrary.Document m_docTypeBack;
        private SDK.DocumentType m_SDKTypeFront;
        private SDK.DocumentType m_SDKTypeBack;
        #endregion

        #region Constructor & Deconstructor  

        /// <summary>
        /// The SDK types get placeholders so that CloneForSDK on a fresh instance passes non-null
        /// values.
        /// </summary>
        public ClassificationDetails()
        {
            m_docTypeFront = null;
            m_docTypeBack = null;

            InitSDKDocumentTypes();
        }
        /// <summary>
        /// Only the SDK pair is set, and neither argument is checked for null. The library
        /// documents keep their default of null.
        /// </summary>
        public ClassificationDetails(SDK.DocumentType docTypeFront, SDK.DocumentType docTypeBack)
        {
            m_SDKTypeFront = docTypeFront;
            m_SDKTypeBack = docTypeBack;
        }

        /// <summary>
        /// Only drops the references held here and does not dispose the documents themselves. After
        /// it runs, CloneForSDK passes two nulls to the SDK constructor.
        /// </summary>
        public void Dispose()
        {
            m_docTypeFront = null;
            m_docTypeBack = null;
            m_SDKTypeFront = null;
            m_SDKTypeBack = null;

            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Reads through the properties, so whatever was last assigned to SDKTypeFront and
        /// SDKTypeBack is what the SDK object receives, front first.
        /// </summary>
        public SDK.ClassificationDetails CloneForSDK()
        {
            return new SDK.ClassificationDetails(SDKTypeFront, SDKTypeBack);
        }

        #region Public properties

        public CaldaVel.MiteTia.DocumentLibrary.Document docTypeFront
        {
            get
            {
                return m_docTypeFront;
            }
            set
            {
                m_docTypeFront = value;
            }
        }
        public CaldaVel.MiteTia.DocumentLibrary.Document docTypeBack
        {
            get
            {
                return m_docTypeBack;
            }
            set
            {
                m_docTypeBack = value;
            }
        }

        public SDK.DocumentType SDKTypeFront
        {
            get
            {
                return m_SDKTypeFront;
            }
            set
            {
                m_SDKTypeFront = value;
            }
        }
        public SDK.DocumentType SDKTypeBack
        {
            get
            {
                return m_SDKTypeBack;
            }
            set
            {
                m_SDKTypeBack = value;
            }
        }

        #endregion

        /// <summary>
        /// Builds two separate instances from identical arguments: the text Unknown, Unknown
        /// document class and issuer type, a true flag, and empty strings elsewhere. Separate
        /// instances mean front and back never share one object.
        /// </summary>
        private void InitSDKDocumentTypes()
        {
            m_SDKTypeFront = new SDK.DocumentType
            (
                string.Empty,
                string.Empty,
                "Unknown",
                global::CaldaVel.MiteTia.SDK.TransactionDocument.DocumentClass.Unknown,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                true,
                string.Empty,
                global::CaldaVel.MiteTia.SDK.TransactionDocument.IssuerType.Unknown
             );

            m_SDKTypeBack = new SDK.DocumentType
            (
                string.Empty,
                string.Empty,
                "Unknown",
                global::CaldaVel.MiteTia.SDK.TransactionDocument.DocumentClass.Unknown,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                true,
                string.Empty,
                global::CaldaVel.MiteTia.SDK.TransactionDocument.IssuerType.Unknown
             );
        }

    }
    #endregion
}

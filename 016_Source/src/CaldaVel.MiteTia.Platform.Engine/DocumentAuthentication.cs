using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using System;
using System.Collections;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that instantiates DocumentAuthentication instance.
    /// Intializes with a document library instance which will be 
    /// instance of CaldaVel.MiteTia.DocumentLibrary's Authentication
    /// class.
    /// Initializes all other properties to their respective start valus.
    /// </summary>
    public class DocumentAuthentication : IDisposable
    {
        /// <summary>
        /// Reliability and RawResult accept only 0.0 to 1.0. A Skipped result hides the risk factor
        /// and both Z scores.
        /// </summary>
        private DocumentLibrary.Authentication m_LibraryAuthentication;

        private String m_Id = Guid.NewGuid().ToString();
        private AuthenticationResult m_Result = AuthenticationResult.NotSet;
        private Single m_Reliability;
        private Single m_RawResult;
        private Nullable<Double> m_ZScore;
        private Nullable<Double> m_NormalizedZScore;
        private ArrayList m_References = new ArrayList();

        public DocumentAuthentication(DocumentLibrary.Authentication libraryAuthentication)
        {
            if (libraryAuthentication == null)
            {
                throw new CaldaVelException("Cannot construct DocumentAuthentication with null authentication");
            }
            m_LibraryAuthentication = libraryAuthentication;
        }

        public void Dispose()
        {
            // After Dispose, Id and References return null.
            m_Id = null;
            m_References = null;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Get on this property to retrieve document authentication instance id.
        /// </summary>
        public String Id
        {
            get { return m_Id; }
        }

        /// <summary>
        /// Get on this property to retrieve document library.
        /// </summary>
        public DocumentLibrary.Authentication LibraryAuthentication
        {
            get { return m_LibraryAuthentication; }
        }

        /// <summary>
        /// Get and set on this property to control document reliabilty value.
        /// </summary>
        public Single Reliability
        {
            get { return m_Reliability; }
            set
            {
                // Out-of-range values throw and leave the stored value unchanged.
                if (value < 0.0 || value > 1.0)
                {
                    throw new CaldaVelException(
                        "Authentication reliability value {0} is invalid, must be between 0.0 and 1.0", value);
                }
                m_Reliability = value;
            }
        }

        /// <summary>
        /// Get and set on this property to control document raw result.
        /// </summary>
        public Single RawResult
        {
            get { return m_RawResult; }
            set
            {
                if (value < 0.0 || value > 1.0)
                {
                    throw new CaldaVelException(
                        "Authentication result value {0} is invalid, must be between 0.0 and 1.0", value);
                }
                m_RawResult = value;
            }
        }

        /// <summary>
        /// Get and set on this property to control document authentication result.
        /// </summary>
        public AuthenticationResult Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }

        /// <summary>
        /// Get on this property to retrieve document risk factor.
        /// </summary>
        public Single RiskFactor
        {
            get
            {
                if (this.Result != AuthenticationResult.Skipped)
                {
                    // RawResult 0.2, Reliability 0.5, Confidence 1 and Importance 2 give 0.8 × 0.5
                    // × 1 × 2 = 0.8. A higher raw result lowers the risk.
                    return (Single)((1.0 - this.RawResult) * this.Reliability * this.m_LibraryAuthentication.Confidence * this.m_LibraryAuthentication.Importance);
                }
                else
                {
                    return 0.0f;
                }
            }
        }

        /// <summary>
        /// Get and set on this property to control double nullable document Z score value.
        /// </summary>
        public Nullable<Double> ZScore
        {
            get
            {
                // The stored score is kept while skipped and shows again once Skipped is cleared.
                if (this.Result != AuthenticationResult.Skipped)
                {
                    return this.m_ZScore;
                }
                return null;
            }
            set { this.m_ZScore = value; }

        }

        /// <summary>
        /// Get and set on this property to control double nullable document normalized 
        /// Z score value.
        /// </summary>
        public Nullable<Double> NormalizedZScore
        {
            get
            {
                if (this.Result != AuthenticationResult.Skipped)
                {
                    return this.m_NormalizedZScore;
                }
                return null;
            }
            set { m_NormalizedZScore = value; }
        }

        /// <summary>
        /// Get and set on this property to control document skipping.
        /// </summary>
        public Boolean Skipped
        {
            get { return m_Result == AuthenticationResult.Skipped; }
            set
            {
                // Setting false changes only a Skipped result, to NotSet; any other result stays.
                if (value)
                {
                    m_Result = AuthenticationResult.Skipped;
                }
                else
                {
                    if (m_Result == AuthenticationResult.Skipped)
                    {
                        m_Result = AuthenticationResult.NotSet;
                    }
                }
            }
        }

        /// <summary>
        /// Get on this property to retrieve document references.
        /// </summary>
        public ArrayList References
        {
            get { return m_References; }
        }

        /// <summary>
        /// Method acquires references, constructed alert message regarding the
        /// document authentication result, Finally constructs DocumentAlert with 
        /// ID, library name, alert name, alert desc, display info, and display action,
        /// based on authentication result acquired through constructing alert message,
        /// alert result, risk factor(Authentication), and references.
        /// </summary>
        /// <returns>Returns SDK TransactionDocument ,DocumentAlert instance.</returns>
        public DocumentAlert CloneForSDK()
        {
            ArrayList references = Document.CloneReferencesForSDK(this.References);
            string alertMessage = null;
            // Only Passed gets the positive message. Every other result except Skipped, including
            // NotSet, gets the negative one.
            switch (this.Result)
            {
                case AuthenticationResult.Passed:
                    alertMessage = this.LibraryAuthentication.DisplayDispositionPositive;
                    break;
                case AuthenticationResult.Skipped:
                    // No message for skipped alerts, message should be blank
                    break;
                default:
                    alertMessage = this.LibraryAuthentication.DisplayDispositionNegative;
                    break;
            }

            return new DocumentAlert(
                        Id,
                        this.LibraryAuthentication.Name,
                        this.LibraryAuthentication.DisplayName,
                        this.LibraryAuthentication.DisplayDescription,
                        this.LibraryAuthentication.DisplayInformation,
                        this.LibraryAuthentication.DisplayActions,
                        alertMessage,
                        this.Result,
                        this.RiskFactor,
                        references);
        }
    }
}

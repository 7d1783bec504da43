using System.ServiceModel;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// The service contract of the MiteTia platform (the DAPService's MiteTiaService), as sessions call it.
	/// The platform raises session events through <see cref="IMiteTiaSessionEvents"/>, for the event types a
	/// session asked for. A reader name of null means every active reader.
	/// </summary>
	[ServiceContract(Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK", Name = "IDocumentAuthenticationPlatform",
		SessionMode = SessionMode.Required, CallbackContract = typeof(IMiteTiaSessionEvents))]
	public interface IDocumentAuthenticationPlatform
	{
		#region Session
		/// <summary>Registers the calling session (its callback channel) with the platform.</summary>
		[OperationContract]
		void OpenSession(string application, int processId, MiteTiaSessionEventType eventTypes);

		/// <summary>Unregisters the calling session.</summary>
		[OperationContract]
		void CloseSession();

		/// <summary>Sets the event types the platform raises on the calling session.</summary>
		[OperationContract]
		void SetEventTypes(MiteTiaSessionEventType eventTypes);
		#endregion

		#region Platform information
		[OperationContract]
		PlatformState GetPlatformStatus();

		[OperationContract]
		LicenseInfo GetLicenseInfo();

		[OperationContract]
		string GetSoftwareVersion();

		[OperationContract]
		string GetLibraryVersion();

		[OperationContract]
		DocumentTypeCollection GetDocumentTypes();
		#endregion

		#region Readers
		[OperationContract]
		ReaderInfoCollection GetActiveReaders();

		/// <summary>
		/// MiteTiaSession rejects a null reader before this call and before the per-reader setters.
		/// Through that wrapper, the every-active-reader meaning of null is never used.
		/// </summary>
		[OperationContract]
		ReaderInfo GetReaderInfo(string reader);

		[OperationContract]
		void SetReaderAccessKey(string key);

		[OperationContract]
		void ResetDevice(string reader);
		#endregion

		#region Documents and transactions
		/// <summary>
		/// A null reader triggers every active reader, as the contract summary states.
		/// </summary>
		[OperationContract]
		void TriggerNewDocument(string reader);

		/// <summary>Processes a document sample (the bytes of a sample file) as a new document.</summary>
		[OperationContract]
		void TriggerNewDocumentFromSample(byte[] sample);

		/// <summary>Loads a document sample as a document, without a transaction or events.</summary>
		[OperationContract]
		Document LoadDocumentFromSample(byte[] sample);

		[OperationContract]
		void ScanUnknownDocument(string reader);

		[OperationContract]
		void NewTransaction();

		[OperationContract]
		void CancelDocument();

		[OperationContract]
		void CancelDocumentFlip();

		[OperationContract]
		void ContinueDocument();

		[OperationContract]
		Document GetCurrentDocument();

		[OperationContract]
		Transaction GetCurrentTransaction();
		#endregion

		#region Settings
		/// <summary>
		/// These getters take no reader, while the matching setters take one. A setter with a null
		/// reader applies to every active reader.
		/// </summary>
		[OperationContract]
		DocumentTriggerType GetDocumentTriggerMode();

		[OperationContract]
		void SetDocumentTriggerMode(string reader, DocumentTriggerType mode);

		[OperationContract]
		bool GetDocumentDetectEnabled();

		[OperationContract]
		void SetDocumentDetectEnabled(string reader, bool enabled);

		[OperationContract]
		DuplexModeType GetDuplexMode();

		[OperationContract]
		void SetDuplexMode(string reader, DuplexModeType mode);

		[OperationContract]
		AuthenticationSensitivityType GetAuthenticationSensitivity();

		/// <summary>
		/// Sensitivity, classification mode, manual type, chip read and presentation correction are
		/// set without a reader argument. They apply to the platform as a whole.
		/// </summary>
		[OperationContract]
		void SetAuthenticationSensitivity(AuthenticationSensitivityType sensitivity);

		[OperationContract]
		ClassificationMode GetClassificationMode();

		[OperationContract]
		void SetClassificationMode(ClassificationMode mode);

		[OperationContract]
		DocumentType GetManualDocumentType();

		[OperationContract]
		void SetManualDocumentType(DocumentType documentType);

		[OperationContract]
		bool GetContactlessChipReadEnabled();

		[OperationContract]
		void SetContactlessChipReadEnabled(bool enabled);

		[OperationContract]
		bool GetPresentationCorrection();

		[OperationContract]
		void SetPresentationCorrection(bool enabled);
		#endregion
	}
}

using System.IO;
using CaldaVel.MiteTia.SDK.Events;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// The surface of a session with the MiteTia platform, as components of the SDK offer it.
	/// </summary>
	public interface IMiteTiaSession
	{
		/// <summary>
		/// Service lifetime (start, stop, restart) is kept apart from Open and Close. Open and
		/// Close only connect to and disconnect from a service that is already running.
		/// </summary>
		void StartService();
		void StopService();
		void RestartService();
		void Open();
		void Close();
		bool IsConnected { get; }
		PlatformState PlatformStatus { get; }
		bool AutoDispose { get; set; }
		LicenseInfo LicenseInfo { get; }

		/// <summary>
		/// Takes no reader here; MiteTiaSession adds per-reader variants outside this interface.
		/// </summary>
		void TriggerNewDocument();
		void TriggerNewDocumentFromSample(Stream stream);
		TransactionDocument.Document LoadDocumentFromSample(Stream stream);
		void NewTransaction();
		void CancelDocument();
		void CancelDocumentFlip();
		void ContinueDocument();
		void ResetDevice(string deviceName);
		void SetReaderAccessKey(string key);

		bool ContactlessChipReadEnabled { get; set; }
		DocumentTriggerType DocumentTriggerMode { get; set; }
		bool DocumentDetectEnabled { get; set; }
		AuthenticationSensitivityType AuthenticationSensitivity { get; set; }
		DuplexModeType DuplexMode { get; set; }
		TransactionDocument.Transaction CurrentTransaction { get; }
		TransactionDocument.Document CurrentDocument { get; }

		/// <summary>
		/// Each event has its own handler type. MiteTiaSession forwards every one to its base, so
		/// keep both lists in step.
		/// </summary>
		event PlatformStatusEventHandler PlatformStatusChanged;
		event PlatformErrorEventHandler PlatformError;
		event DocumentEventHandler DocumentNew;
		event DocumentEventHandler DocumentClassified;
		event DocumentEventHandler DocumentFirstSideClassified;
		event DocumentImageEventHandler DocumentImageAdded;
		event DocumentRegionEventHandler DocumentRegionAdded;
		event DocumentFieldEventHandler DocumentFieldChanged;
		event DocumentAlertEventHandler DocumentAlertAdded;
		event DocumentEventHandler DocumentFinalize;
		event DocumentEventHandler DocumentComplete;
		event DocumentEventHandler DocumentError;
		event MiteTiaSessionEventHandler DocumentFlip;
		event TransactionEventHandler TransactionNew;
		event TransactionEventHandler TransactionComplete;
		event MiteTiaSessionEventHandler ReaderDocumentInserted;
		event MiteTiaSessionEventHandler ReaderDocumentRemoved;
		event MiteTiaSessionEventHandler ReaderDocumentMayBeRemoved;
		event ReaderKeyRequestEventHandler ReaderKeyRequest;
		event ReaderStatusEventHandler ReaderStatusChanged;
	}
}

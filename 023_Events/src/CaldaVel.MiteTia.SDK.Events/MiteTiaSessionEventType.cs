using System;

namespace CaldaVel.MiteTia.SDK.Events {
	/// <summary>
	/// List of event types that can be handled by a <see cref="MiteTiaSessionEventHandler" />.
	/// </summary>
	[Flags]
	public enum MiteTiaSessionEventType {

		/// <summary>
		/// No event type.
		/// </summary>
		None = 0x00000000,

		/// <summary>
		/// Indicates notification of a platform status change, such as <see cref="PlatformState.Starting"/>.
		/// </summary>
		PlatformStatusChanged = 0x00000001,

		/// <summary>
		/// Indicates notification of an error occurance for the MiteTia platform.
		/// </summary>
		PlatformError = 0x00000004,

		/// <summary>
		/// Indicates notification of a newly created document.
		/// </summary>
		DocumentNew = 0x00000008,

		/// <summary>
		/// Indicates notification of a classified document.
		/// </summary>
		DocumentClassified = 0x00000010,

		/// <summary>
		/// Indicates notification of a new document image being associated with a document.
		/// </summary>
		DocumentImageAdded = 0x00000020,

		/// <summary>
		/// Indicates notification of a new document region being associated with a document.
		/// </summary>
		DocumentRegionAdded = 0x00000040,

		/// <summary>
		/// Indicates notification of a changed document field.
		/// </summary>
		DocumentFieldChanged = 0x00000080,

		/// <summary>
		/// Indicates notification of a document alert.
		/// </summary>
		DocumentAlertAdded = 0x00000100,

		/// <summary>
		/// Indicates notification of a document finalization.
		/// </summary>
		DocumentFinalize = 0x00000200,

		/// <summary>
		/// Indicates notification of a document being completed.
		/// </summary>
		DocumentComplete = 0x00000400,

		/// <summary>
		/// Indicates notification that a document is being flipped.
		/// </summary>
		DocumentFlip = 0x20000000,

		/// <summary>
		/// Indicates notification of a document operation error occurance.
		/// </summary>
		DocumentError = 0x00000800,

		/// <summary>
		/// Indicates notification of a new tansaction.
		/// </summary>
		TransactionNew = 0x00001000,

		/// <summary>
		/// Indicates notification of a completed transaction.
		/// </summary>
		TransactionComplete = 0x00002000,

		/// <summary>
		/// Indicates notification of a document being inserted into a document reader. 
		/// </summary>
		ReaderDocumentInserted = 0x00004000,

		/// <summary>
		/// Indicates notification of a document being removed from a document reader.
		/// </summary>
		ReaderDocumentRemoved = 0x00008000,

		/// <summary>
		/// Indicates notification of a document being partially removed from a document reader that may be reinserted.
		/// </summary>
		ReaderDocumentMayBeRemoved = 0x00010000,

		/// <summary>
		/// Indicates notification of the lighting state changing in a document reader.
		/// </summary>
		ReaderLightingChanged = 0x00020000,

		/// <summary>
		/// Indicates notification that a from a document reader requested a document access key.
		/// </summary>
		ReaderKeyRequest = 0x00040000,

		/// <summary>
		/// Indicates notification of status changes in document reader hardware.
		/// </summary>
		ReaderStatusChanged = 0x00080000,

		/// <summary>
		/// Indicates notification of the first side of a two sided document classified.
		/// </summary>
		DocumentFirstSideClassified = 0x40000000,

		/// <summary>
		/// Indicates internal synchronization request.
		/// </summary>
		InternalSynchronize = 0x10000000,

		/// <summary>
		/// All event types.
		/// </summary>
		All = -1,

		/// <summary>
		/// Same as <see cref="All"/>.
		/// </summary>
		MiteTiaAll = All,

		/// <summary>
		/// Same as <see cref="PlatformStatusChanged"/>.
		/// </summary>
		PlatformStatus = PlatformStatusChanged,

		/// <summary>
		/// Same as <see cref="DocumentAlertAdded"/>.
		/// </summary>
		DocumentAlert = DocumentAlertAdded,

		/// <summary>
		/// Same as <see cref="DocumentImageAdded"/>.
		/// </summary>
		DocumentImage = DocumentImageAdded,

		/// <summary>
		/// Same as <see cref="DocumentFieldChanged"/>.
		/// </summary>
		DocumentField = DocumentFieldChanged,

		/// <summary>
		/// Same as <see cref="DocumentRegionAdded"/>.
		/// </summary>
		DocumentRegion = DocumentRegionAdded,

		/// <summary>
		/// Same as <see cref="DocumentComplete"/>.
		/// </summary>
		DocumentReady = DocumentComplete,

		/// <summary>
		/// Same as <see cref="TransactionNew"/>.
		/// </summary>
		TransactionStarted = TransactionNew,

		/// <summary>
		/// Same as <see cref="ReaderDocumentInserted"/>.
		/// </summary>
		ReaderInserted = ReaderDocumentInserted,

		/// <summary>
		/// Same as <see cref="ReaderDocumentRemoved"/>.
		/// </summary>
		ReaderRemoved = ReaderDocumentRemoved,

		/// <summary>
		/// Same as <see cref="ReaderStatusChanged"/>.
		/// </summary>
		ReaderStatus = ReaderStatusChanged,

		/// <summary>
		/// Same as <see cref="ReaderKeyRequest"/>.
		/// </summary>
		ReaderKeyAction = ReaderKeyRequest,

		/// <summary>
		/// Indicates notification that the document may be accepted.
		/// </summary>
		DocumentAughtToBeAccepted = 0x00000002,

		/// <summary>
		/// Indicates notification of the result of a digital signature check of a document.
		/// </summary>
		DocumentDigitalSignatureResult = 0x00100000,

		/// <summary>
		/// Indicates a request to present the document again.
		/// </summary>
		DocumentPresentationRequest = 0x00200000,

		/// <summary>
		/// Indicates a request to review the document.
		/// </summary>
		DocumentReviewRequest = 0x00400000,

		/// <summary>
		/// Indicates notification that a document sample is available.
		/// </summary>
		DocumentSample = 0x00800000,

		/// <summary>
		/// Indicates notification that a document shows signs of tampering.
		/// </summary>
		DocumentTampered = 0x01000000,

		/// <summary>
		/// Indicates a request to calibrate a document reader.
		/// </summary>
		ReaderCalibrationRequest = 0x02000000,

		/// <summary>
		/// Indicates notification that a document reader was reset.
		/// </summary>
		ReaderReset = 0x04000000,

		/// <summary>
		/// Indicates notification of an aborted transaction.
		/// </summary>
		TransactionAborted = 0x08000000,
	}
}

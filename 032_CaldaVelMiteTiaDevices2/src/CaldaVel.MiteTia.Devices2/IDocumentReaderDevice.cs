using System;
using System.Collections.Generic;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentReader;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;

namespace CaldaVel.MiteTia.Devices2
{
	/// <summary>
	/// A document reader device: detects documents, captures their images per lighting and reads
	/// their data (MRZ, barcode, magnetic stripe, contactless chip).
	/// </summary>
	public interface IDocumentReaderDevice : IDevice
	{
		ReaderDataType SupportedDataTypes { get; }
		bool CalibrationRequired { get; }
		bool AutoDocumentDetect { get; set; }
		bool AutoTriggerMode { get; set; }
		bool AlertIndicator { get; set; }
		AuthenticationResult AuthResult { set; }
		bool CanBeTriggered { get; }
		bool ContactlessChipReadEnabled { get; set; }
		ReaderAuthenticationSensitivity ReaderAuthSensitivity { get; set; }
		bool DuplexEnabled { get; set; }
		bool DuplexEngaged { get; set; }
		bool DuplexSupported { get; }
		bool DocumentInReader { get; }
		DocumentReaderInfo DocumentReaderInfo { get; }

		void BeginDocument();
		void EndDocument();
		void CancelDocument();
		void CancelDocumentFlip();
		void ContinueDocument();
		void FlipDocumentRequested();
		void BeginCapture();
		void EndCapture();
		bool CompareLighting(DocumentLighting lighting1, DocumentLighting lighting2);
		FastBitmap CaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings);
		void CaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings);
		Object CaptureData(ReaderDataType dataType, string dataIdentifier);
		void CaptureDataAsync(ReaderDataType dataType, string dataIdentifier);
		void RequestCaptures(IList<DocumentSource> sources);
		void SetDataAccessKey(string key);
		string GetDeviceName();
		string GetDocumentSource();

		event DeviceEventHandler DocumentInserted;
		event DeviceEventHandler DocumentMayBeRemoved;
		event DeviceEventHandler DocumentRemoved;
		event ImageCapturedHandler ImageCaptured;
		event LocationImageCapturedHandler LocationImageCaptured;
		event DataCapturedHandler DataCaptured;
		event DeviceEventHandler CaptureCompleted;
		event ExternalInputRequiredHandler ExternalInputRequired;
	}

	/// <summary>
	/// The states of a document reader; several may be given at once as prerequisites.
	/// </summary>
	[Flags]
	public enum DocumentReaderState
	{
		Idle = 0x01,
		InsertDetect = 0x02,
		RemoveDetect = 0x04,
		Active = 0x08,
		Capture = 0x10,
		ContactlessChipRead = 0x20,
		Initialize = 0x40,
		Any = Idle | InsertDetect | RemoveDetect | Active | Capture | ContactlessChipRead | Initialize
	}

	/// <summary>
	/// The kinds of data a document reader captures.
	/// </summary>
	[Flags]
	public enum ReaderDataType
	{
		None = 0x00,
		Image = 0x01,
		Barcode = 0x02,
		MRZ = 0x04,
		Magstripe = 0x08,
		ContactlessCard = 0x10,
		ContactCard = 0x20,
		All = Image | Barcode | MRZ | Magstripe | ContactlessCard | ContactCard
	}

	/// <summary>
	/// The kinds of input a reader asks its caller for.
	/// </summary>
	public enum ExternalInputType
	{
		/// <summary>The chip access key (BAC/PACE key from the MRZ) is needed.</summary>
		DataAccessKeyRequired
	}

	public delegate void ImageCapturedHandler(object sender, ImageCapturedEventArgs e);

	public delegate void LocationImageCapturedHandler(object sender, LocationImageCapturedEventArgs e);

	public delegate void DataCapturedHandler(object sender, DataCapturedEventArgs e);

	public delegate void ExternalInputRequiredHandler(object sender, ExternalInputRequiredEventArgs e);

	/// <summary>
	/// A location (preview) image of the document, taken before the capture.
	/// </summary>
	public class LocationImageCapturedEventArgs : DeviceEventArgs
	{
		public LocationImageCapturedEventArgs(IDevice device, DocumentSide side, FastBitmap image)
			: base(device)
		{
			Side = side;
			Image = image;
		}

		public DocumentSide Side { get; private set; }

		public FastBitmap Image { get; private set; }
	}
}

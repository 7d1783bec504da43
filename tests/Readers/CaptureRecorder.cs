using System.Collections.Concurrent;
using System.Threading;
using CaldaVel.Common.Devices2;
using CaldaVel.MiteTia.Devices2;

namespace MiteTia.Tests.Readers
{
	/// <summary>
	/// Records what a reader reports while the platform drives a document through it.
	/// </summary>
	internal sealed class CaptureRecorder
	{
		/// <summary>
		/// The queues are concurrent because the events arrive on the readers' threads while the
		/// test thread reads them.
		/// </summary>
		public readonly ConcurrentQueue<ImageCapturedEventArgs> Images = new ConcurrentQueue<ImageCapturedEventArgs>();
		/// <summary>The image widths, read when the image is handed over (some readers dispose it afterwards).</summary>
		public readonly ConcurrentQueue<int> Widths = new ConcurrentQueue<int>();
		public readonly ConcurrentQueue<DataCapturedEventArgs> Data = new ConcurrentQueue<DataCapturedEventArgs>();
		/// <summary>
		/// None of these events is ever reset, so each recorder catches one detection, one
		/// completion and one removal.
		/// </summary>
		public readonly ManualResetEvent Detected = new ManualResetEvent(false);
		public readonly ManualResetEvent Completed = new ManualResetEvent(false);
		public readonly ManualResetEvent Removed = new ManualResetEvent(false);

		public CaptureRecorder(DocumentReaderImpl reader)
		{
			// Readers report a document either through DeviceSignal or through DocumentInserted;
			// either one counts.
			reader.DeviceSignal += (s, e) => Detected.Set();
			reader.DocumentInserted += (s, e) => Detected.Set();
			reader.DocumentRemoved += (s, e) => Removed.Set();
			reader.ImageCaptured += (s, e) =>
			{
				// -1 marks a capture that returned no image. Widths and Images are filled in the
				// same handler, so they line up, and the camera test zips them.
				Widths.Enqueue(e.Image == null ? -1 : e.Image.Width);
				Images.Enqueue(e);
			};
			reader.DataCaptured += (s, e) => Data.Enqueue(e);
			reader.CaptureCompleted += (s, e) => Completed.Set();
		}
	}
}

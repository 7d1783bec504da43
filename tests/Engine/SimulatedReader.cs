using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Platform.Engine;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.Tests.Engine
{
	/// <summary>
	/// Answers the engine's capture requests as a reader does, with the images and data a test made, and waits
	/// for the document to complete.
	/// </summary>
	internal sealed class SimulatedReader
	{
		private readonly MiteTiaEngine m_Engine;
		/// <summary>
		/// Set by whichever of DocumentComplete or DocumentError comes first.
		/// </summary>
		private readonly ManualResetEvent m_Complete = new ManualResetEvent(false);

		public SimulatedReader(MiteTiaEngine engine)
		{
			m_Engine = engine;
			engine.RequestCaptures += OnRequestCaptures;
			engine.ImageRequest += (sender, e) => AddImage(e.Side, e.Lighting, e.Settings);
			engine.DataRequest += (sender, e) => AddData(e.DataIdentifier);
			engine.CaptureCompleteRequest += (sender, e) => engine.CaptureCompleted();
			// Context is taken only on completion. After an error it keeps the previous document's
			// value.
			engine.DocumentComplete += (sender, e) => { Completed = e.Document; Context = engine.CurrentDocument; m_Complete.Set(); };
			engine.DocumentError += (sender, e) => { Completed = e.Document; m_Complete.Set(); };
		}

		/// <summary>The images the reader holds, by light (front side).</summary>
		public Dictionary<DocumentLighting.LightSpectrum, Bitmap> Images { get; } = new Dictionary<DocumentLighting.LightSpectrum, Bitmap>();

		/// <summary>The images of the back side, by light; a reader holding some captures both sides (duplex).</summary>
		public Dictionary<DocumentLighting.LightSpectrum, Bitmap> BackImages { get; } = new Dictionary<DocumentLighting.LightSpectrum, Bitmap>();

		/// <summary>The e-data the reader holds, by identifier (MRZ, BARCODE, ContactlessChip_...).</summary>
		public Dictionary<string, object> Data { get; } = new Dictionary<string, object>();

		/// <summary>The document the engine completed.</summary>
		public Document Completed { get; private set; }

		/// <summary>The engine's processing context of the completed document (its audit among others).</summary>
		public DocumentContext Context { get; private set; }

		/// <summary>Presents a document to the engine, once it is ready again after the last one, and waits until it completes.</summary>
		public Document Read()
		{
			// The result is not checked: after 30 seconds Read goes on whatever the state.
			SpinWait.SpinUntil(() => m_Engine.PlatformState == CaldaVel.MiteTia.SDK.PlatformState.Ready, TimeSpan.FromSeconds(30));
			// Reset before BeginDocument, so the signal left by the previous document cannot end
			// this wait at once.
			m_Complete.Reset();
			// Duplex is claimed only when back images were given.
			DocumentReaderInfo readerInfo = new DocumentReaderInfo { DeviceClass = "Simulated", DeviceName = "Simulated reader", SerialNumber = "0001", DuplexSupported = BackImages.Count > 0 };
			m_Engine.BeginDocument(readerInfo);
			m_Engine.BeginCapture();
			if (!m_Complete.WaitOne(TimeSpan.FromSeconds(120)))
			{
				throw new TimeoutException("The engine did not complete the document");
			}
			return Completed;
		}

		/// <summary>MRZ e-data as a reader delivers it: the lines separated by carriage returns.</summary>
		public static byte[] MrzData(params string[] lines)
		{
			// ASCII, with a lone carriage return between lines and none after the last.
			return Encoding.ASCII.GetBytes(string.Join("\r", lines));
		}

		/// <summary>Answers an image request with the image held for it, or with none (a capture the reader cannot make).</summary>
		private void AddImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			Bitmap bitmap;
			(side == DocumentSide.Front ? Images : BackImages).TryGetValue(lighting.Spectrum, out bitmap);
			// Each request gets its own copy, so the engine may keep or dispose it while the
			// original serves later requests. A missing image is passed as null.
			m_Engine.AddImage(side, lighting, settings, bitmap == null ? null : (Bitmap)bitmap.Clone(), "simulated", false);
		}

		/// <summary>
		/// Answers every requested capture at once, inside the engine's handler.
		/// </summary>
		private void OnRequestCaptures(object sender, RequestCapturesEventArgs e)
		{
			foreach (DocumentCaptureProfile profile in e.ImageCaptures)
			{
				AddImage(profile.Side, profile.Lighting, profile.Settings);
			}
			foreach (DataCaptureProfile profile in e.DataCaptures)
			{
				AddData(profile.Name);
			}
		}

		/// <summary>Answers a data request with the data held for it, or with none (data the reader cannot read).</summary>
		private void AddData(string identifier)
		{
			object data;
			// A missing identifier leaves data null, which is passed on as no data.
			Data.TryGetValue(identifier, out data);
			m_Engine.AddData(identifier, data, "simulated");
		}
	}
}

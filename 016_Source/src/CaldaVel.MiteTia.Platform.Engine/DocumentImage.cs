/*
 * Holds one captured document image for a side and lighting, together with a copy rotated by 180
 * degrees, and lets threads wait until the bitmap arrives. A bitmap can be supplied at
 * construction or set once later. Setting it signals a manual-reset event that releases
 * WaitForBitmap callers; CancelWait and the collection's CancelAllWaits release them without a
 * bitmap. SetResolution only records resolution changes, which are applied the next time Bitmap,
 * CloneForSDK or SetFinalized runs, resampling from a saved original so both axes share the lower
 * resolution. SetFinalized stops resampling and orientation changes and frees the originals and
 * the resample cache; CloneForSDK copies the current bitmap into shared memory once for the SDK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Drawing;
using System.Threading;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.Common.Imaging.ImageOperations;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.DocumentLibrary;
using System.Drawing.Imaging;
using ImageOp = CaldaVel.Common.Imaging.ImageOp;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
	public class DocumentImage : IDisposable
	{
		public DocumentImage(DocumentCaptureProfile profile, DocumentReaderInfo deviceInfo, WaitHandle duplexSignal, TimeSpan duplexTimeout, Bitmap bitmap)
		{
			m_Id = System.Guid.NewGuid().ToString();
			m_ProportionedBitmaps = new Dictionary<int, Tuple<Bitmap, Bitmap>>();
			m_needsSetResolution = false;
			// Keeps its own profile instance, built from the caller's side, lighting and settings,
			// rather than the caller's object.
			m_Profile = new DocumentCaptureProfile(profile.Side, profile.Lighting, profile.Settings); 
			m_Bitmap = (bitmap == null) ? null : ((Bitmap)(bitmap.Clone()));
			m_DeviceInfo = deviceInfo;
			m_DuplexSignal = duplexSignal;
			m_DuplexTimeout = duplexTimeout;
			// The bitmap was cloned above, so the caller keeps ownership of the one passed in. Its
			// resolution values are stored here and later feed the arithmetic in the Bitmap
			// setter.
			if (m_Bitmap != null)
			{
				(new Rotate90(180)).Execute(m_Bitmap, ref m_InvertedBitmap);
				m_HorizontalSize = bitmap.HorizontalResolution;
				m_VerticalSize = bitmap.VerticalResolution;
			}
			// The event starts signaled only when a bitmap was supplied, so WaitForBitmap blocks
			// until the setter or CancelWait signals it.
			m_BitmapAvailableEvent = new ManualResetEvent((m_Bitmap != null) ? true : false);
		}

		public DocumentImage(DocumentCaptureProfile profile, DocumentReaderInfo deviceInfo, WaitHandle duplexSignal, TimeSpan duplexTimeout)
			: this(profile, deviceInfo, duplexSignal, duplexTimeout, null)
		{
		}

		public void Dispose()
		{
			// Releases every bitmap this image holds, including cached resampled pairs and shared
			// memory, and closes the wait event, so no method that waits or signals may be called
			// afterwards.
			if (m_OriginalBitmap != null)
			{
				m_OriginalBitmap.Dispose();
				m_OriginalBitmap = null;
			}

			if (m_Bitmap != null)
			{
				m_Bitmap.Dispose();
				m_Bitmap = null;
			}

			if (m_OriginalInvertedBitmap != null)
			{
				m_OriginalInvertedBitmap.Dispose();
				m_OriginalInvertedBitmap = null;
			}

			if (m_InvertedBitmap != null)
			{
				m_InvertedBitmap.Dispose();
				m_InvertedBitmap = null;
			}

			m_ProportionedBitmaps.Values.ToList().ForEach(p =>
			{
				p.Item1.Dispose();
				p.Item2.Dispose();
			});
			m_ProportionedBitmaps.Clear();

			if (m_SharedMemory != null)
			{
				m_SharedMemory.Dispose();
				m_SharedMemory = null;
			}

			if (m_BitmapAvailableEvent != null)
			{
				m_BitmapAvailableEvent.Close();
				m_BitmapAvailableEvent = null;
			}

			GC.SuppressFinalize(this);
		}


		public SDK.TransactionDocument.DocumentImage CloneForSDK()
		{
			// Any pending resolution change is applied first, taking the object lock before the
			// resolution lock, in the same order as the Bitmap getter and SetFinalized.
			lock (this)
			lock (m_needsSetResolutionLock)
			{
				if ((bool)m_needsSetResolution)
				{
					SetResolution(m_needsSetResolutionHorizontal, m_needsSetResolutionVertical, true);
					m_needsSetResolution = false;
				}
			}

			lock (this)
			{
				// Shared memory is filled only once. After finalization the orientation-selected
				// Bitmap is exported with RotationCorrection; before that, the unrotated m_Bitmap
				// is exported with a correction of 0.
				if ((m_SharedMemory == null) && (Bitmap != null))
					m_SharedMemory = Document.CopyBitmapToSharedMemory(m_Finalized ? Bitmap : m_Bitmap, RotationCorrection);
			}

			// After the presentation swap, any side other than Front is reported to the SDK as
			// Back.
			SDK.TransactionDocument.DocumentSide documentSide = (this.Side == DocumentSide.Front) ? SDK.TransactionDocument.DocumentSide.Front : SDK.TransactionDocument.DocumentSide.Back;

			SDK.TransactionDocument.DocumentImage docImage = null;
			if (m_SharedMemory == null)
				docImage = new SDK.TransactionDocument.DocumentImage(Id, documentSide, Lighting.ToString(), CaptureSettings.ToString(), null);
			else
				docImage = new SDK.TransactionDocument.DocumentImage(Id, documentSide, Lighting.ToString(), CaptureSettings.ToString(), null, m_SharedMemory.Name, m_SharedMemory.Bytes, RotationCorrection);
			return docImage;
		}

		/// <summary>
		/// Gets the image id (each image has its own GUID)
		/// </summary>
		/// <value>The id.</value>
		private string m_Id;
		public string Id
		{
			get
			{
				return m_Id;
			}
		}

		/// <summary>
		/// Gets the image type (Front, Back, etc.)
		/// </summary>
		/// <value>The type.</value>
		private DocumentCaptureProfile m_Profile;
		public DocumentCaptureProfile Profile
		{
			get
			{
				return m_Profile;
			}
		}

		public DocumentSide Side
		{
			get
			{
				// With PresentationChanged the profile side is swapped: Front reads as Back, and
				// any other side reads as Front.
				if (this.PresentationChanged == false)
					return this.Profile.Side;
				else
				{
					if (this.Profile.Side == DocumentSide.Front)
						return DocumentSide.Back;
					else
						return DocumentSide.Front;
				}
			}
		}

		public DocumentLighting Lighting
		{
			get
			{
				return Profile.Lighting;
			}
		}

		public DocumentCaptureSettings CaptureSettings
		{
			get
			{
				return Profile.Settings;
			}
		}

		#region Bitmap related

		/// <summary>
		/// Gets the bitmap representing this image
		/// </summary>
		/// <value>The bitmap.</value>
		private Bitmap m_Bitmap;
		private Bitmap m_OriginalBitmap;
		private Bitmap m_OriginalInvertedBitmap;
		public Bitmap Bitmap
		{
			get
			{
				// Pending resolution work is done here on read, so the returned bitmap already
				// reflects the last queued SetResolution call.
				lock (this)
				lock (m_needsSetResolutionLock)
				{
					if ((bool)m_needsSetResolution)
					{
						SetResolution(m_needsSetResolutionHorizontal, m_needsSetResolutionVertical, true);
						m_needsSetResolution = false;
					}
				}

				lock (this)
					return this.Inverted ? m_InvertedBitmap : m_Bitmap;
			}
			set
			{
				lock (this)
				{
					// A bitmap can be set only while none is held; setting null leaves the image
					// unset but still signals waiters.
					if (m_Bitmap != null)
						throw new CaldaVelException("Cannot set Bitmap property if already set in DocumentImage ({0})", m_Profile);

					Log.Debug("DocumentImage: Setting {0} bitmap to {1}", m_Profile, (value == null) ? "null" : value.Size.ToString());

					m_Bitmap = value;
					if (m_Bitmap != null)
						(new Rotate90(180)).Execute(m_Bitmap, ref m_InvertedBitmap);

					// Signaling wakes WaitForBitmap callers whether or not a bitmap arrived.
					m_BitmapAvailableEvent.Set();
				}

				// When stored values exist, a resolution change is queued whose arguments are the
				// new pixel dimensions divided by them. For example, a width of 1700 over a stored
				// 200 gives 8.5, which SetResolution later divides into the original width.
				if ((m_HorizontalSize != 0) && (m_VerticalSize != 0))
				{
					lock (m_needsSetResolutionLock)
					{
						m_needsSetResolution = true;
						m_needsSetResolutionHorizontal = ((float)value.Width) / m_HorizontalSize;
						m_needsSetResolutionVertical = ((float)value.Height) / m_VerticalSize;
					}
                }
			}
		}

		private bool m_LacksFrequencyFeatures;
		public bool LacksFrequencyFeatures
		{
			get
			{
				return m_LacksFrequencyFeatures;
			}
			set
			{
				m_LacksFrequencyFeatures = value;
			}
		}

        internal void CancelWait()
        {
            // Signals only if the event is not already signaled, so an image that has its bitmap
            // is left unchanged and the debug message marks a real cancellation.
            if (!m_BitmapAvailableEvent.WaitOne(TimeSpan.Zero))
            {
                Log.Debug("DocumentImage: Canceling wait for {0}", m_Profile);
                m_BitmapAvailableEvent.Set();
            }
        }

        internal void WaitForBitmap()
		{
			if (m_Bitmap != null)
				return;

			// Applies to the back side on a reader reporting duplex enabled and engaged but not
			// supported. There the image first waits on the separate duplex signal; a timeout on
			// it is only logged, and the normal wait still follows.
			if ((this.m_Profile.Side == DocumentSide.Back) && (!this.m_DeviceInfo.DuplexSupported && this.m_DeviceInfo.DuplexEnabled && this.m_DeviceInfo.DuplexEngaged))
			{
				if (!this.m_DuplexSignal.WaitOne(m_DuplexTimeout))
					Log.Warning("DocumentImage: WaitForBitmap, duplex timeout expired waiting for {0}", this.Profile);
			}

			// After 15 seconds without a signal, the event is set so that later waiters return at
			// once, and this caller gets an exception.
			if (!m_BitmapAvailableEvent.WaitOne(TimeSpan.FromSeconds(15.0), false))
			{
                CancelWait();
				throw new CaldaVelException("DocumentImage.WaitForBitmap:  Timeout occurred waiting for image {0}", this.m_Profile);
			}

			// A signaled event with no bitmap means a cancellation or a null bitmap. The method
			// still returns normally, so callers must check Bitmap for null.
			if (m_Bitmap == null)
				Log.Debug("DocumentImage:  Image {0} is not available", this.m_Profile);
		}

		internal System.Threading.WaitHandle BitmapAvailableSignal
		{
			get
			{
				return m_BitmapAvailableEvent;
			}
		}

		private Dictionary<int, Tuple<Bitmap, Bitmap>> m_ProportionedBitmaps;
		/// <summary>
		/// Produces copies of the image scaled by the given factors. The source is always the
		/// original saved on first use, so repeated resampling never compounds.
		/// </summary>
		internal void GetSquareBitmaps(float horizontalScalingFactor, float verticalScalingFactor, ref Bitmap bitmap, ref Bitmap invertedBitmap)
		{
			// The cache key is the horizontal-to-vertical ratio in whole percent: factors 1.0 and
			// 0.8 give 125, and equal factors give 100, meaning no resampling.
			int key = (int)(Math.Round(((horizontalScalingFactor * 100) / verticalScalingFactor)) + 0.1);

			Rotate90 rotate = new Rotate90(0);
			// m_Bitmap and m_InvertedBitmap must be present the first time; Rotate90(0) is used
			// here to produce copies.
			if (m_OriginalBitmap == null)
			{
				// Save a copy of the original bitmaps the first
				// time we need one.
				rotate.Execute(m_Bitmap, ref m_OriginalBitmap);
				rotate.Execute(m_InvertedBitmap, ref m_OriginalInvertedBitmap);
			}

			if (key == 100)
			{
				// They asked for the original bitmaps
				rotate.Execute(m_OriginalBitmap, ref bitmap);
				rotate.Execute(m_OriginalInvertedBitmap, ref invertedBitmap);
				return;
			}

			// Callers get copies of cached pairs, so whatever they do with what they receive
			// leaves the cache intact. Cached entries are freed only by SetFinalized or Dispose.
			if (m_ProportionedBitmaps.Count > 0 && m_ProportionedBitmaps.ContainsKey(key))
			{
				Tuple<Bitmap, Bitmap> p = m_ProportionedBitmaps[key];
				rotate.Execute(p.Item1, ref bitmap);
				rotate.Execute(p.Item2, ref invertedBitmap);
			}
			else
			{
				Log.Debug("DocumentImage: Resampling image to proportion {0}x{1}", horizontalScalingFactor, verticalScalingFactor);
				Log.Debug("DocumentImage: Original image dimensions {0}x{1}", m_OriginalBitmap.Width, m_OriginalBitmap.Height);

				Bitmap normalizedCopy = null;
				ImageOp.Resize.Execute(m_OriginalBitmap, Rectangle.Empty, ref normalizedCopy, Rectangle.Empty, (double)horizontalScalingFactor,
					(double)verticalScalingFactor, InterpolationType.Super);

				Log.Debug("DocumentImage: Resampled image dimensions {0}x{1}", normalizedCopy.Width, normalizedCopy.Height);

				Bitmap normalizedInvertedCopy = null;
				(new Rotate90(180)).Execute(normalizedCopy, ref normalizedInvertedCopy);

				// Up to three ratios are cached. Beyond that, the freshly resampled pair itself is
				// handed over rather than a copy.
				if (m_ProportionedBitmaps.Count < 3)
				{
					m_ProportionedBitmaps[key] = new Tuple<Bitmap, Bitmap>(normalizedCopy, normalizedInvertedCopy);
					rotate.Execute(normalizedCopy, ref bitmap);
					rotate.Execute(normalizedInvertedCopy, ref invertedBitmap);
				}
				else
				{//cache is full, so don't keep the resultant bitmaps around
					bitmap = normalizedCopy;
					invertedBitmap = normalizedInvertedCopy;
				}
			}
		}
		#endregion

		/// <summary>
		/// Without force, the sizes are only recorded, with the last call winning, and applied by
		/// the next Bitmap read, CloneForSDK or SetFinalized. With force, the image is resampled
		/// now unless it is finalized.
		/// </summary>
		internal void SetResolution(float horizontalSize, float verticalSize, bool force = false)
		{
			if (!force)
			{
				lock (m_needsSetResolutionLock)
				{
                m_needsSetResolution = true;
					m_needsSetResolutionHorizontal = horizontalSize;
					m_needsSetResolutionVertical = verticalSize;
				}

				return;
			}

			if (m_Finalized == true)
				return;

			// The forced calls in this class already hold this lock; Monitor locks are re-entrant,
			// so taking it again does not block.
			lock (this)
			{
				if ((m_OriginalBitmap == null) && (m_Bitmap != null))
				{
					// Save a copy of the original bitmaps the first
					// time we need one.
					Rotate90 rotate = new Rotate90(0);
					rotate.Execute(m_Bitmap, ref m_OriginalBitmap);
					rotate.Execute(m_InvertedBitmap, ref m_OriginalInvertedBitmap);
				}		

				if (m_OriginalBitmap != null)
				{
					// Repeating the sizes last applied does nothing, because m_HorizontalSize and
					// m_VerticalSize are updated only after a resample.
					if ((m_HorizontalSize != horizontalSize) || (m_VerticalSize != verticalSize))
					{
						// Resolution is original pixels divided by the given size. A zero size on
						// one axis borrows the other axis' value, and zero on both falls back to
						// the original's stored resolution.
						float horizontalResolution = (horizontalSize == 0) ? 0 : (m_OriginalBitmap.Width / horizontalSize);
						float verticalResolution = (verticalSize == 0) ? 0 : (m_OriginalBitmap.Height / verticalSize);

						if (horizontalResolution == 0 && verticalResolution == 0)
						{
							horizontalResolution = m_OriginalBitmap.HorizontalResolution;
							verticalResolution = m_OriginalBitmap.VerticalResolution;
						}
						else if (horizontalResolution == 0)
						{
							horizontalResolution = verticalResolution;
						}
						else if (verticalResolution == 0)
						{
							verticalResolution = horizontalResolution;
						}

						// Resampling happens only when either axis differs from the current
						// bitmap's resolution by more than 1 percent.
						if ((m_Bitmap == null)
							|| (Math.Abs(verticalResolution - m_Bitmap.VerticalResolution) / verticalResolution > 0.01)
							|| (Math.Abs(horizontalResolution - m_Bitmap.HorizontalResolution) / horizontalResolution > 0.01))
						{
							// The higher-resolution axis is scaled down to the lower one. For
							// example, an original of 1700 x 1100 pixels with sizes 8.5 and 5
							// gives 200 and 220 dpi, factors 1 and about 0.909, key 110, and a
							// result near 1700 x 1000 pixels at 200 dpi on both axes.
							float theResolution = Math.Min(horizontalResolution, verticalResolution);

							float horizontalScalingFactor = (float)(theResolution / horizontalResolution);
							float verticalScalingFactor = (float)(theResolution / verticalResolution);

							Bitmap normalizedBitmap = null;
							Bitmap normalizedInvertedBitmap = null;
							GetSquareBitmaps(horizontalScalingFactor, verticalScalingFactor, ref normalizedBitmap, ref normalizedInvertedBitmap);

							// The previous bitmaps are disposed here, so references obtained
							// earlier from Bitmap become invalid.
							if (m_Bitmap != null)
								m_Bitmap.Dispose();
							m_Bitmap = normalizedBitmap;

							if (m_InvertedBitmap != null)
								m_InvertedBitmap.Dispose();
							m_InvertedBitmap = normalizedInvertedBitmap;

							Log.Debug("Setting resolution to {0} dpi", theResolution);

							m_Bitmap.SetResolution((float)theResolution, (float)theResolution);
							m_InvertedBitmap.SetResolution((float)theResolution, (float)theResolution);

							m_HorizontalSize = horizontalSize;
							m_VerticalSize = verticalSize;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the image is upside down; it can no longer change once finalized
		/// </summary>
		/// <value></value>
		internal bool Inverted
		{
			get
			{
				return m_Inverted;
			}
			set
			{
				// Once finalized, the orientation is frozen and assignments are silently ignored,
				// which keeps RotationCorrection stable.
				if (!m_Finalized)
					m_Inverted = value;
			}
		}

		private DocumentReaderInfo m_DeviceInfo;
		private ManualResetEvent m_BitmapAvailableEvent;
		private SDK.SharedMemory m_SharedMemory;
		private bool m_Finalized;
		private WaitHandle m_DuplexSignal;
		private TimeSpan m_DuplexTimeout;

		private bool m_Inverted;
		private Bitmap m_InvertedBitmap;

		private float m_HorizontalSize;
		private float m_VerticalSize;

		/// <summary>
		/// A boxed bool read with a cast. It and the two pending sizes are guarded by
		/// m_needsSetResolutionLock, which is always taken after the object lock wherever both are
		/// held.
		/// </summary>
		private object m_needsSetResolution = false;
		private readonly object m_needsSetResolutionLock = new object();
		private float m_needsSetResolutionHorizontal;
		private float m_needsSetResolutionVertical;

		/// <summary>
		/// Sets the finalized.
		/// </summary>
		internal void SetFinalized()
		{
			lock (this)
			lock (m_needsSetResolutionLock)
			{
				// The pending flag is not cleared here; later forced calls return at once because
				// the image is then finalized.
				if ((bool)m_needsSetResolution)
					SetResolution(m_needsSetResolutionHorizontal, m_needsSetResolutionVertical, true);
			}

			lock (this)
			{
                // After this, forced resampling is skipped, Inverted is fixed and
                // RotationCorrection can become 180. The saved originals and cached pairs are no
                // longer needed and are freed.
                m_Finalized = true;

                if (m_OriginalBitmap != null)
                {
                    m_OriginalBitmap.Dispose();
                    m_OriginalBitmap = null;
                }

                if (m_OriginalInvertedBitmap != null)
                {
                    m_OriginalInvertedBitmap.Dispose();
                    m_OriginalInvertedBitmap = null;
                }

                m_ProportionedBitmaps.Values.ToList().ForEach(p =>
                {
                    p.Item1.Dispose();
                    p.Item2.Dispose();
                });
                m_ProportionedBitmaps.Clear();
            }
		}

		/// <summary>
		/// Gets the rotation correction.
		/// </summary>
		/// <value>The rotation correction.</value>
		private int RotationCorrection
		{
			get
			{
				// Non-zero only for a finalized, inverted image; before finalization CloneForSDK
				// exports the unrotated bitmap with 0.
				if ((m_Finalized == false) || !Inverted)
					return 0;
				else
					return 180;
			}
		}

		/// <summary>
		/// Set true when the document was presented the other way round, swapping front and back.
		/// </summary>
		/// <value>true if front and back are swapped; otherwise, false.</value>
		internal bool PresentationChanged
		{
			get;
			set;
		}
	}

	public class DocumentImageCollection : System.Collections.Generic.SynchronizedCollection<DocumentImage>, IDisposable
	{
		public DocumentImageCollection()
		{
		}

		public void Dispose()
		{
			this.Clear();
			GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Releases every image still waiting for its bitmap; their WaitForBitmap calls return
        /// without one.
        /// </summary>
        public void CancelAllWaits()
        {
            lock (this.SyncRoot)
            {
                foreach (DocumentImage image in this)
                    image.CancelWait();
            }
        }

		/// <summary>
		/// As with fields, clearing, removing or disposing the collection disposes the images it
		/// held.
		/// </summary>
		protected override void ClearItems()
		{
			lock (this.SyncRoot)
			{
				foreach (DocumentImage image in this)
					image.Dispose();
				base.ClearItems();
			}
		}

		protected override void RemoveItem(int index)
		{
			lock (this.SyncRoot)
			{
				IDisposable selectedImage = this[index];
				if (selectedImage != null)
					selectedImage.Dispose();
				base.RemoveItem(index);
			}
		}

		public DocumentImage this[DocumentCaptureProfile profile]
		{
			get
			{
				lock (this.SyncRoot)
				{
					// Matches on the profile's own side, ignoring PresentationChanged, and on
					// lighting. Capture settings are not compared, so the first image with that
					// side and lighting wins.
					return this.FirstOrDefault(it => it.Profile.Side == profile.Side && it.Lighting.Equals(profile.Lighting));
				}
			}
		}

		public DocumentImage this[DocumentSide side, DocumentLighting lighting]
		{
			get
			{
				return this[new DocumentCaptureProfile(side, lighting)];
			}
		}
	}
}

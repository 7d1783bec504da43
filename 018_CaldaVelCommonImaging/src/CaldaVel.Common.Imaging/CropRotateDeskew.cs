using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;
using CaldaVel.Common.Imaging.ImageOperations;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging
{
    /// <summary>
    /// Represents a class that locates, crops, orients, and deskews a document.
    /// </summary>
    public sealed class CropRotateDeskew : IDisposable
    {

        #region Public Constructors, Destructors

        /// <summary>
        /// Initializes an instance of the <b>CaldaVel.Common.Imaging.CropRotateDeskew</b>
        /// class using default otsu factor and crop margin.
        /// </summary>
        public CropRotateDeskew()
            : this(m_DefaultOtsuFactor, m_DefaultCropMargin,
                    m_DefaultBackgroundThreshold)
        {
            // Empty.
        }


        /// <summary>
        /// Destroys an instance of the <b>CaldaVel.CropRotateDeskew</b> class.
        /// </summary>
        ~CropRotateDeskew()
        {
            // Dispose of allocated resources.
            Dispose(false);
        }

        #endregion


        #region Public Methods, Properties

        /// <summary>
        /// Releases all allocated resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose of allocated resources.
            Dispose(true);

            // Take yourself off the finalization queue
            // to prevent finalization code from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Crops, rotates, and deskews a document.
        /// </summary>
        /// <param name="fbCaptured">The captured image to be cropped, rotated, and deskewed.</param>
        /// <returns>The cropped, rotated, and deskewed image.</returns>
        /// <remarks>
        /// The format of the captured image must me 8bppIndexed or
        /// 24bppRgb.
        /// </remarks>
        public FastBitmap Execute(FastBitmap fbCaptured)
        {
            Log.Debug("CropRotateDeskew:  Entering Execute");
            try
            {
                // Lock the object to prevent other threads from accessing it.
                lock (m_SyncObject)
                {
                    // A null FindDocumentContour is the disposed marker set by Dispose. Every
                    // public member checks it under the lock.
                    if (m_FindDocumentContour == null)
                        throw new ObjectDisposedException("CropRotateDeskew");

                    // Create the location image if necessary.
                    if (m_LocationImage == null)
                    {
                        // Detection runs only while no location image exists. Until Reset, later
                        // calls reuse the stored contour and just apply it to the new capture.
                        FastBitmap fbResized = null;
                        FastBitmap fbConverted = null;
                        FastBitmap fbCompared = null;

                        try
                        {
                            // Determine if the captured image is a color image.
                            if (fbCaptured.PixelFormat == PixelFormat.Format24bppRgb)
                            {
                                // Convert to gray image.
                                ColorToGray colorToGray = new ColorToGray();
                                // ColorToGray fills m_LocationImage through the ref. The resize
                                // below is single-channel 8-bit, so a 24bpp capture must be grayed
                                // first.
                                colorToGray.Execute(fbCaptured, ref m_LocationImage);
                            }
                            else
                                m_LocationImage =
                                        (FastBitmap) fbCaptured.Clone();

                            Log.Debug("CropRotateDeskew:  location image " +
                                    "established, format = {0}",
                                    fbCaptured.PixelFormat);

                            // Determine the scale.
                            double scale = 1f / (m_LocationImage.HorizontalResolution /
                                    m_DefaultCropResolution);

                            // Establish the size of the resized captured image.
                            Int32 width = (int)Math.Round(m_LocationImage.Width * scale);
                            // The scale is 100 / HorizontalResolution, so a 300 dpi capture of
                            // 2550 x 3300 becomes 850 x 1100.
                            Int32 height = (int)Math.Round(m_LocationImage.Height * scale);

                            // Allocate the resized version of the image.
                            fbResized = new FastBitmap(width, height,
                                    m_LocationImage.PixelFormat);
                            // AdjustContourInfo later maps the contour from this resolution back
                            // to the capture's resolution.
                            fbResized.SetResolution(m_FindDocumentContour.Resolution,
                                    m_FindDocumentContour.Resolution);

                            // Resize the captured image.
                            Ipp.ippiResizeSqrPixel_8u_C1R(
                                    m_LocationImage.Bits.Scan0,
                                    m_LocationImage.Size,
                                    m_LocationImage.Bits.Stride,
                                    new Rectangle(Point.Empty,
                                    m_LocationImage.Size),
                                    fbResized.Bits.Scan0,
                                    fbResized.Bits.Stride,
                                    new Rectangle(Point.Empty, fbResized.Size),
                                    scale, scale, 0.0, 0.0,
                                    Ipp.InterpolationType.Linear);

                            // Determine if a background image is available.
                            if (m_BackgroundImage != null)
                            {
                                // Allocate a 32-bit representation of the
                                // resized captured image.
                                fbConverted = new FastBitmap(
                                                fbResized.Width,
                                                fbResized.Height,
                                                PixelFormat.Format32bppRgb);

                                // Convert to floating point.
                                Convert32f convert32f = new Convert32f();
                                // The background is held as a 32-bit float image, so the resized
                                // capture must be converted before the comparison.
                                convert32f.Execute(fbResized, ref fbConverted);

                                // Compare against the background image.
                                CompareEqualEps compareEqualEps =
                                    new CompareEqualEps(31.875f);
                                // Pixels within 31.875 of the averaged background are marked as
                                // matches.
                                compareEqualEps.Execute(fbConverted,
                                        m_BackgroundImage,
                                        ref fbCompared);

                                // Reverse the comparison.
                                Logic1 logic1 = new Logic1(CaldaVel.Common.Imaging.Intel.Ipp.Logic1Oper.Not);
                                // After the Not, background matches are zero, so the And below
                                // clears them in fbResized. This leaves the non-background content
                                // for the contour search.
                                logic1.Execute(fbCompared, ref fbCompared);

                                // Remove the background image from the resized captured image.
                                Logic2 logic2 = new Logic2(Ipp.Logic2Oper.And);
                                // The result is written back into fbResized in place.
                                logic2.Execute(fbResized, fbCompared, ref fbResized);
                            }

                            // Locate the document.
                            m_FindDocumentContour.Execute(fbResized);
                            // This converts contour info from the working scale to the capture's
                            // resolution, so cropping applies to the full-size image.
                            m_FindDocumentContour.AdjustContourInfo(
                                            fbResized.HorizontalResolution,
                                            fbCaptured.HorizontalResolution);
                        }
                        catch (Exception ex)
                        {
                            // Log the error and reset.
                            Log.Warning(ex, "CropRotateDeskew:  calling Reset");
                            // m_LocationImage is already set by this point, so without Reset the
                            // next call would skip detection. Reset takes the same lock again,
                            // which Monitor allows on the owning thread.
                            Reset();
                            throw;
                        }
                        finally
                        {
                            // Ensure that the allocated 
                            // resized image is available for garbage collection.
                            if (fbResized != null)
                                fbResized.Dispose();

                            // Only the temporaries are freed here. m_LocationImage stays until
                            // Reset or Dispose.
                            if (fbConverted != null)
                                fbConverted.Dispose();

                            if (fbCompared != null)
                                fbCompared.Dispose();
                        }
                    }

                    // Crop, rotate, and deskew the captured image.
                    FastBitmap fbResult = null;
                    // An empty bounding rectangle means no document was located. The result is
                    // then an uncropped copy of the capture.
                    if (!m_FindDocumentContour.ContourInfo.BoundingRect.IsEmpty)
                        m_FindDocumentContour.OrientDeskewCropDocument(fbCaptured,
                                out fbResult);
                    else
                    {
                        Log.Warning("CropRotateDeskew:  no contour information available, " +
                                "no cropping performed");
                        fbResult = (FastBitmap)fbCaptured.Clone();
                    }

                    // Verify that the out result is not a vertical document.
                    if (fbResult.Height > fbResult.Width)
                    {
                        // A result taller than wide is turned 90 degrees so it comes back
                        // landscape. If the rotation yields nothing, the portrait result is
                        // returned.
                        Rotate90 rotate90 = new Rotate90(90f);
                        FastBitmap fbVertical = null;

                        rotate90.Execute(fbResult, ref fbVertical);

                        if (fbVertical != null)
                        {
                            // Allocate the new rotaed documene.
                            fbResult.Dispose();
                            // The replaced result is disposed before the reference moves, so it is
                            // not left undisposed.
                            fbResult = fbVertical;
                        }
                    }

                    // The caller owns the returned bitmap and must dispose it.
                    return fbResult;
                }
            }
            finally
            {
                Log.Debug("CropRotateDeskew:  Exiting Execute");
            }
        }


        /// <summary>
        /// Returns a copy of the location image.
        /// </summary>
        /// <returns>A reference to the location image.</returns>
        public FastBitmap GetLocationImage()
        {
            // Lock the object to prevent other threads from accessing it.
            lock (m_SyncObject)
            {
                if (m_FindDocumentContour == null)
                    throw new ObjectDisposedException("CropRotateDeskew");

                // A clone is handed out so the caller's copy survives Reset and Dispose, which
                // both dispose the internal image.
                return m_LocationImage != null
                        ? (FastBitmap)m_LocationImage.Clone() : null;
            }
        }


        /// <summary>
        /// Processes a background image.
        /// </summary>
        /// <param name="fbCaptured">The captured background image.</param>
        public void ProcessBackgroundImage(FastBitmap fbCaptured)
        {
            Log.Debug("CropRotateDeskew:  Entering ProcessBackgroundImage");
            try
            {
                // Lock the object to prevent other threads from accessing it.
                lock (m_SyncObject)
                {
                    if (m_FindDocumentContour == null)
                        throw new ObjectDisposedException("CropRotateDeskew");

                    // Get the standard deviation of the captured image.
                    MeanStdDev meanStdDev = new MeanStdDev();
                    // Only the channel 0 statistics are used below.
                    meanStdDev.Execute(fbCaptured);

                    // Determine if the background image meets the criteria.
                    double dBackgroundThreshold = meanStdDev.Mean[0] +
                            meanStdDev.StdDev[0];
                    
                    // A frame is accepted only if its mean plus one standard deviation is under
                    // the threshold. For example, a mean of 20 and a deviation of 8 give 28, which
                    // is accepted against the default 32. Rejected frames change neither the count
                    // nor the background.
                    if (dBackgroundThreshold < m_BackgroundThreshold)
                    {
                        Log.Debug("CropRotateDeskew:  Background threshold = {0:F3}",
                                dBackgroundThreshold);

                        // Determine the scale.
                        double scale = 1f / (fbCaptured.HorizontalResolution /
                                m_DefaultCropResolution);

                        // Establish the size of the resized captured image.
                        Int32 width = (int)Math.Round(fbCaptured.Width * scale);
                        Int32 height = (int)Math.Round(fbCaptured.Height * scale);

                        // Convert a color image to a gray image.
                        FastBitmap fbGray = null;
                        // A using block on a null fbGray is allowed and skips disposal, so an 8bpp
                        // capture is never disposed here.
                        if (fbCaptured.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ColorToGray colorToGray = new ColorToGray();
                            colorToGray.Execute(fbCaptured, ref fbGray);
                            // fbCaptured now points at the gray copy so the single-channel resize
                            // reads one byte per pixel. The caller's bitmap is left untouched.
                            fbCaptured = fbGray;
                        }

                        // Allocate the resized image.
                        using (fbGray)
                        using (FastBitmap fbResized = new FastBitmap(width,
                                height, fbCaptured.PixelFormat))
                        {
                            // Resize the captured image.
                            Ipp.ippiResizeSqrPixel_8u_C1R(
                                    fbCaptured.Bits.Scan0,
                                    fbCaptured.Size,
                                    fbCaptured.Bits.Stride,
                                    new Rectangle(Point.Empty,
                                    fbCaptured.Size),
                                    fbResized.Bits.Scan0,
                                    fbResized.Bits.Stride,
                                    new Rectangle(Point.Empty, fbResized.Size),
                                    scale, scale, 0.0, 0.0,
                                    Ipp.InterpolationType.Linear);

                            // Increment the background count.
                            m_BackgroundCount++;

                            // Determine if this is the first background image.
                            if (m_BackgroundImage != null)
                            {
                                // The count is bumped before this, so the n-th accepted frame gets
                                // weight 1/n: 0.5 for the second frame, 0.333 for the third.
                                AddWeighted addWeighted =
                                        new AddWeighted(1f / (float)
                                        m_BackgroundCount);
                                addWeighted.Execute(fbResized, m_BackgroundImage,
                                        ref m_BackgroundImage);
                            }
                            else
                            {
                                // Establish the resized image
                                // as the background image.
                                Convert32f convert32F = new Convert32f();
                                // The first accepted frame becomes the background after conversion
                                // to 32-bit float, the format Execute compares against.
                                convert32F.Execute(fbResized,
                                        ref m_BackgroundImage);
                            }
                        }
                    }
                    else
                        Log.Warning("CropRotateDeskew:  Background threshold = " +
                                "{0:F3}, Background image not used",
                                dBackgroundThreshold);
                }
            }
            finally
            {
                Log.Debug("CropRotateDeskew:  Exiting ProcessBackgroundImage");
            }
        }


        /// <summary>
        /// Resets this <see cref="CaldaVel.Common.Imaging.CropRotateDeskew"/>
        /// such that a new document can be processed.
        /// </summary>
        public void Reset()
        {
            // Reset clears the contour info and the location image so the next Execute detects
            // again. The background image and its count are kept.
            Log.Debug("CropRotateDeskew:  Entering Reset");
            // Lock the object to prevent other threads from accessing it.
            lock (m_SyncObject)
            {
                // Throw an exception if the object has been disposed of.
                if (m_FindDocumentContour == null)
                    throw new ObjectDisposedException("CropRotateDeskew");

                // Dispose of allocated resources.
                m_FindDocumentContour.ContourInfo = null;

                // Dispose of allocated resources.
                if (m_LocationImage != null)
                {
                    m_LocationImage.Dispose();
                    m_LocationImage = null;
                }
            }
            Log.Debug("CropRotateDeskew:  Exiting Reset");
        }


        /// <summary>
        /// Gets the background threshold.
        /// </summary>
        /// <value>The background threshold,</value>
        public double BackgroundThreshold
        {
            get
            {
                // Lock the object to prevent other threads from accessing it.
                lock (m_SyncObject)
                {
                    // Throw an exception if the object has been disposed of.
                    if (m_FindDocumentContour == null)
                        throw new ObjectDisposedException("CropRotateDeskew");

                    // Return the background threshold.
                    return m_BackgroundThreshold;
                }
            }
        }


        /// <summary>
        /// Gets the crop margin.
        /// </summary>
        /// <value>The crop margin.</value>
        public int CropMargin
        {
            get
            {
                // Lock the object to prevent other threads from accessing it.
                lock (m_SyncObject)
                {
                    // Throw an exception if the object has been disposed of.
                    if (m_FindDocumentContour == null)
                        throw new ObjectDisposedException("CropRotateDeskew");

                    // Return the crop margin.
                    return m_FindDocumentContour.CropMargin;
                }
            }
        }


        /// <summary>
        /// Gets the Otsu factor.
        /// </summary>
        /// <value>The Otsu factor.</value>
        public double OtsuFactor
        {
            get
            {
                // Lock the object to prevent other threads from accessing it.
                lock (m_SyncObject)
                {
                    // Throw an exception if the object has been disposed of.
                    if (m_FindDocumentContour == null)
                        throw new ObjectDisposedException("CropRotateDeskew");

                    // Return the Otsu factor.
                    return m_FindDocumentContour.OtsuFactor;
                }
            }
        }

        #endregion


        #region Additional Public Constructors

        /// <summary>
        /// Initializes an instance of the <b>CaldaVel.Common.Imaging.CropRotateDeskew</b>
        /// class using the specified otsu factor and crop margin.
        /// </summary>
        /// <param name="otsuFactor">The Otsu factor used to calculate the document threshold.</param>
        /// <param name="cropMargin">The margin in pixels around the cropped image.</param>
        /// <param name="backgroundThreshold">The value that represents the maximum mean value for the adding of a background image. The value must be between 0 and 100.</param>
        public CropRotateDeskew(double otsuFactor, int cropMargin,
                double backgroundThreshold)
        {
            // Create the instance of the FindDocumentContour class.
            m_FindDocumentContour = new FindDocumentContour(
                    m_DefaultCropResolution, otsuFactor, cropMargin);
            // The background threshold is stored as given, without a range check.
            m_BackgroundThreshold = backgroundThreshold;
        }

        #endregion
        

        #region Private Methods
        /// <summary>
        /// Releases the allocated resources used by this object.
        /// </summary>
        /// <param name="disposing">A value indicating whether to release both managed and unmanaged resources or only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // Lock the object to prevent other threads from accessing it.
            lock (m_SyncObject)
            {
                // Nulling this first makes every later public call throw ObjectDisposedException.
                // The disposing flag is not consulted, so Dispose and the finalizer run the same
                // cleanup. A repeated call only finds null fields.
                m_FindDocumentContour = null;

                // Dispose of allocated resources.
                if (m_BackgroundImage != null)
                {
                    m_BackgroundImage.Dispose();
                    m_BackgroundImage = null;
                }

                // Dispose of allocated resources.
                if (m_LocationImage != null)
                {
                    m_LocationImage.Dispose();
                    m_LocationImage = null;
                }
            }
        }

        #endregion


        #region Private Constants

        /// <summary>
        /// Specifies the default background threshold value.
        /// </summary>
        private const double m_DefaultBackgroundThreshold = 32;

        /// <summary>
        /// Specifies the default crop resolution in DPI.
        /// </summary>
        private const int m_DefaultCropResolution = 100;

        /// <summary>
        /// Specifies the default Otsu factor to use.
        /// </summary>
        private const double m_DefaultOtsuFactor = 0.7;

        /// <summary>
        /// Specifies the default crop margin in pixels.
        /// </summary>
        private const int m_DefaultCropMargin = 2;

        #endregion


        #region Private Fields

        /// <summary>
        /// Specifies the number of background images used in the current calculation.
        /// </summary>
        private int m_BackgroundCount;

        /// <summary>
        /// Specifies the background image struture.
        /// </summary>
        private FastBitmap m_BackgroundImage;

        /// <summary>
        /// Specifies the background threshold value to use.
        /// </summary>
        private double m_BackgroundThreshold;

        /// <summary>
        /// Specifies tha FindDocumentContour that locates the document.
        /// </summary>
        private FindDocumentContour m_FindDocumentContour;

        /// <summary>
        /// Specifies an object that can be used for thraed synchronization.
        /// </summary>
        private Object m_SyncObject = new Object();

        /// <summary>
        /// Specifies the image used to locate the document.
        /// </summary>
        private FastBitmap m_LocationImage;

        #endregion
    }
}

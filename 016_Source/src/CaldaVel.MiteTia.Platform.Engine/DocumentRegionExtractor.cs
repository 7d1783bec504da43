/*
 * Turns the regions defined in a library document into bitmaps cut from the captured page images,
 * and adds them to the document being processed. QueueCaptures runs first and asks the document
 * for every image (side plus lighting) that the regions and capture profiles need. ExtractRegions
 * then walks each side, setting DocumentContext.CurrentSide, which ExtractRegion reads to pick the
 * image. For each region, ExtractRegion computes a clip rectangle from millimetre geometry and an
 * optional anchor, and lets an optional locator refine it. It then crops and, if needed, deskews
 * and rotates the clip before running the region's image processors. Every access to a
 * DocumentImage bitmap is wrapped in lock(docImage).
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.ImageOperations;
using static CaldaVel.Common.Measure;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;

namespace CaldaVel.MiteTia.Platform.Engine
{
	internal sealed class DocumentRegionExtractor
	{
		#region Fields 

		/// <summary>
		/// Engine that receives the region-added notification for every region this extractor adds.
		/// </summary>
		private MiteTiaEngine m_Engine;

		/// <summary>
		/// Gates the legacy deskew branch in Deskew. When false, LegacyClip falls through to a
		/// plain clone of the clip rectangle.
		/// </summary>
		private bool m_deskewFlagLegacy;

		#endregion Fields 

		#region Constructors 

		public DocumentRegionExtractor(MiteTiaEngine engine)
		{
            m_Engine = engine;
		}

		#endregion Constructors 

		#region Public Methods

        public void LoadConfigData(ConfigurationNode node)
        {
        }

        public void SaveConfigData(ConfigurationNode node)
        {
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// A null document or region is ignored, so ExtractRegion results that were skipped (null)
        /// can be passed straight in. The region is added to the document before the engine is
        /// notified, so listeners already see it in Regions.
        /// </summary>
        private void AddToDocument(DocumentContext document, DocumentRegion docRegion)
        {
            if ((document == null) || (docRegion == null))
                return;

            document.Document.Regions.Add(docRegion);
            m_Engine.FireRegionAdded(docRegion);
        }

        /// <summary>
        /// Clamps a rectangle to the bitmap, first moving its origin and then shrinking its size.
        /// Rectangle is a struct, so the caller's value is not changed. Example: bitmap 1000x600
        /// and rect (-10,580,200,50) gives X=0, then Y+H=630&gt;600 sets Height=600-580-1=19, so
        /// the result is (0,580,200,19).
        /// </summary>
        private static Rectangle Trim( Bitmap bitmap, Rectangle rect )
        {
            // Make sure the rectangle [y,x,h,w] is within the bitmap [h,w]
            if(rect.Y < 0)
                rect.Y = 0;
            // An origin at or past the far edge is pulled back by the rectangle's own size so that
            // the rectangle ends at the edge.
            if( rect.Y >= bitmap.Height)
                rect.Y = bitmap.Height-rect.Height;
            if(rect.X < 0)
                rect.X = 0;
            if( rect.X >= bitmap.Width)
                rect.X = bitmap.Width-rect.Width;
            // The size is shrunk only after the origin has been fixed, because the checks use the
            // adjusted X and Y.
            if( rect.X+rect.Width > bitmap.Width )
                rect.Width = bitmap.Width - rect.X - 1;
            if( rect.Y+rect.Height > bitmap.Height)
                rect.Height = bitmap.Height - rect.Y - 1;

            return rect;
        }

        /// <summary>
        /// Converts the library region's position and size from millimetres to pixels, using the
        /// bitmap's horizontal resolution for both axes. If the region names an anchor, it re-bases
        /// the position on the anchor. The result is trimmed to the bitmap.
        /// </summary>
        private static Rectangle GetClipRectangle( IDocument document, DocumentImage docImage, MiteTia.DocumentLibrary.Region libraryRegion )
        {
            var result = Rectangle.Empty;

            // Kept outside the lock because the anchor step below adds this same region-relative
            // offset to the anchor position.
            var pt = PointM.Empty;
            lock( docImage )
            {
                pt = new PointM( libraryRegion.RelativePosition.Millimeters, MeasureUnit.millimeter,
                    docImage.Bitmap.HorizontalResolution, ResolutionUnit.dpi );

                var sz = new SizeM( libraryRegion.Size.Millimeters, MeasureUnit.millimeter,
                    docImage.Bitmap.HorizontalResolution, ResolutionUnit.dpi );
                result.Location = DocumentLibrary.Region.RegionToImage( docImage.Bitmap, pt );
                result.Size = sz.Pixels;
            }

            // Three anchor outcomes: if the anchor is not found, the rectangle becomes empty,
            // which ExtractRegion later treats as a skipped region unless a locator supplies a
            // clip. If it is found with an empty position, the unanchored location is kept.
            // Otherwise the offset is applied from the anchor's position.
            if( libraryRegion.Anchor != null )
            {
                var anchor = document.GetAnchor( libraryRegion.Anchor );
                if( anchor != null )
                {
                    // The anchor position is mapped from image pixels into region space, the
                    // region's own offset is added there, and the sum is mapped back to image
                    // pixels.
                    if( !anchor.Position.IsEmpty )
                    {
                        lock( docImage )
                        {
                            // Calculate real position
                            var rel = new PointM( anchor.Position.Millimeters, MeasureUnit.millimeter,
                                    docImage.Bitmap.HorizontalResolution, ResolutionUnit.dpi );
                            var ptAnchor = DocumentLibrary.Region.ImageToRegion( docImage.Bitmap, rel.Pixels ) + pt;
                            result.Location = DocumentLibrary.Region.RegionToImage( docImage.Bitmap, ptAnchor );
                        }
                    }
                }
                else
                    result = Rectangle.Empty;
            }

            // An empty rectangle at the origin passes through Trim unchanged, so the
            // anchor-not-found case stays empty.
            lock( docImage )
            {
                result = Trim( docImage.Bitmap, result );
            }

            return result;
        }

        /// <summary>
        /// Runs the region's image processes in order, each taking the previous output. Unusable
        /// processors are logged and skipped. With no processes the result is just a copy of the
        /// input.
        /// </summary>
        public static Bitmap ProcessImageClip( IDocument document, Bitmap clip, MiteTia.DocumentLibrary.Region libraryRegion )
        {
            // Works on a clone so the caller's bitmap (stored by ExtractRegion as RawBitmap) is
            // not altered or disposed by the processing chain.
            var image = clip.Clone() as Bitmap;
            foreach( var p in libraryRegion.ImageProcesses )
            {
                var processor = p.Processor.Instance as IImageProcessor;
                if( processor == null )
                {
                    Log.Error( "No valid extractor for image process[{0}]", p.Processor.Name );
                    continue;
                }

                // Each intermediate image is disposed once its successor exists, so only the final
                // bitmap is left for the caller to own.
                var result = processor.Execute( p.Processor.Settings, image );
                image.Dispose();
                image = result;
            }

            return image;
        }
        #endregion Private Methods

        #region Public Methods 

        /// <summary>
        /// Requests the images needed before extraction, using the same region filter as
        /// ExtractRegions plus a check that skips regions already cached. It then requests every
        /// active document-level capture profile. The same side and lighting may be requested more
        /// than once here.
        /// </summary>
        public void QueueCaptures( DocumentContext document )
        {
            Log.Debug("DocumentRegionExtractor QueueCaptures called.");

            var libDoc = document.LibraryDocument;
            if( libDoc == null )
            {
                Log.Warning( @"DocumentRegionExtractor.QueueCaptures: No document reference." );
                return;
            }

            // A region is skipped when it is disabled, overridden, inhibited or already cached.
            // Only an active capture profile triggers an image request.
            foreach( var r in libDoc.Regions )
            {
                if( !r.Enabled )
                    continue;

                if( libDoc.GetRegionOverride( r ) != null )
                    continue;

                // Skip inhibited regions
                if( libDoc.GetIsInhibited( r ) )
                    continue;

                // If already queued, skip
                if( document.GetCachedRegion( r ) != null )
                    continue;

                var cp = r.CaptureProfile;
                if( cp.Active )
                    document.RequestImage( cp.DocumentSide, new DocumentLighting( cp.LightSpectrum, cp.LightAxis ) );
            }

            // Document-level profiles are requested whether or not any region uses them.
            var captures = libDoc.CaptureProfiles.Where( it => it.Active );
            foreach( var p in captures )
                document.RequestImage( p.DocumentSide, new DocumentLighting( p.LightSpectrum, p.LightAxis ) );

            Log.Debug("DocumentRegionExtractor QueueCaptures complete.");
        }


        /// <summary>
        /// Extracts every eligible region on every side and adds it to the document, using a cached
        /// region when one exists. Cancellation is checked before each region and ends the whole
        /// run. A failure in one region is logged and does not stop the others.
        /// </summary>
        public void ExtractRegions( DocumentContext document )
        {
            Log.Debug("DocumentRegionExtractor ExtractRegions called.");
            if( document.LibraryDocument == null )
            {
                Log.Warning( @"No document reference for region extraction." );
                return;
            }

            // CurrentSide must be set before ExtractRegion runs, because ExtractRegion uses it to
            // choose which side's image to clip from.
            foreach( DocumentSide side in Enum.GetValues( typeof( DocumentSide ) ) )
            {
                document.CurrentSide = side;

                var libraryDocument = document.GetLibraryDocument(side);
                // Same eligibility rule as QueueCaptures: enabled, not inhibited and not
                // overridden, applied to that side's library document.
                foreach( var libraryRegion in libraryDocument.Regions.Where( r =>
                    r.Enabled && !libraryDocument.GetIsInhibited( r ) && libraryDocument.GetRegionOverride( r ) == null ) )
                {
                    if( document.DocumentInfo.CompletionStatus == DocumentCompletionStatus.Cancelled )
                    {
                        Log.Debug( @"DocumentRegionExtractor:  ExtractRegions cancelled" );
                        return;
                    }

                    try
                    {
                        // A region is extracted only when it is not cached. ExtractRegion may
                        // still return null (inactive profile, missing image, empty clip), which
                        // AddToDocument ignores.
                        var docRegion = document.GetCachedRegion( libraryRegion ) ??
                                            ExtractRegion( document, libraryRegion );
                        AddToDocument( document, docRegion );
                    }
                    catch( Exception e )
                    {
                        Log.Error( e, "An error occurred extracting region [{0}]", libraryRegion.Name );
                    }
                }
            }
            Log.Debug("DocumentRegionExtractor ExtractRegions complete.");
        }

        /// <param name="document"></param>
        /// <param name="libraryRegion"></param>
        public DocumentRegion ExtractRegion(DocumentContext document, MiteTia.DocumentLibrary.Region libraryRegion)
        {
            if (libraryRegion == null)
            {
                Log.Warning(@"No region for extraction.");
                return null;
            }

            var docRegion = document.GetCachedRegion(libraryRegion);
            if (docRegion != null)
            {
                Log.Debug(@"DocumentRegionExtractor ExtractRegion [{0}] - cached clip={1}", libraryRegion.Name,
                    docRegion.ClipRectangle);
                return docRegion;
            }

            // Created before the profile check so that the capture profile is read through the new
            // region's LibraryRegion. It is discarded if a skip path returns null.
            docRegion = new DocumentRegion(libraryRegion);
            
            // Get the capture profile
            var cp = docRegion.LibraryRegion.CaptureProfile;
            if( !cp.Active )
            {
                Log.Debug("DocumentRegionExtractor.ExtractRegion [{0}] - region skipped, capture profile not active", libraryRegion.Name);
                return null;
            }

            // The image is chosen by the side set by the caller (ExtractRegions sets CurrentSide)
            // and by the profile's spectrum and axis.
            var docImage = document.GetImage(document.CurrentSide, new DocumentLighting(cp.LightSpectrum, cp.LightAxis));
            if (docImage == null)
            {
                Log.Debug(@"DocumentRegionExtractor.ExtractRegion [{0}] - region skipped, image not available",
                    libraryRegion.Name);
                return null;
            }

            var imgSize = System.Drawing.Size.Empty;

            try
            {
                // The bitmap size is captured early only so that the catch block can log it.
                lock (docImage)
                {
                    imgSize = docImage.Bitmap.Size;
                }

                var rect = GetClipRectangle(document, docImage, libraryRegion);
                lock (docImage)
                {
                    docRegion.ClipRectangle = Trim(docImage.Bitmap, rect);
                }

                Log.Debug(@"DocumentRegionExtractor ExtractRegion [{0}] - clip={1}", libraryRegion.Name,
                    docRegion.ClipRectangle);

                // Do we have a valid locator?
                if (libraryRegion.Processor != null)
                {
                    try
                    {
                        // The locator replaces the computed clip with its own rectangle and
                        // supplies the skew used later for deskewing.
                        var locator = libraryRegion.Processor.Instance as IRegionLocator;
                        if (locator == null)
                            throw new CaldaVelException(@"DocumentRegionExtractor: Invalid region locator");

                        // Each locator run gets its own audit entry, tagged with region, document
                        // and processor names before the call.
                        var auditEntry = document.Audit.Add(Audit.RegionLocator, 1);
                        auditEntry.SetPropertyValue(Audit.Name, libraryRegion.Name);
                        auditEntry.SetPropertyValue(Audit.DocumentId, libraryRegion.Document.DocumentId);
                        auditEntry.SetPropertyValue(Audit.Document, libraryRegion.Document.Name);
                        auditEntry.SetPropertyValue(Audit.Processor, libraryRegion.Processor.Name);

                        var sw = Stopwatch.StartNew();
                        var locResult = RectangleM.Empty;
                        try
                        {
                            locResult = locator.Locate(document, docRegion, auditEntry);

                        }
                        finally
                        {
                            // Duration, ticks and result are written in finally, so a throwing
                            // locator still leaves an audit record, with RectangleM.Empty as its
                            // result. Negative elapsed values are recorded as zero.
                            sw.Stop();
                            // Even for errored processor valid results needs to be written to the Audit log.
                            auditEntry.SetPropertyValue(Audit.Duration, sw.Elapsed.Ticks < 0 ? TimeSpan.Zero : sw.Elapsed);
                            auditEntry.SetPropertyValue(Audit.Ticks, sw.Elapsed.Ticks < 0 ? 0 : sw.Elapsed.Ticks);
                            auditEntry.SetPropertyValue(Audit.Result, locResult);
                        }
                        // Reached only when Locate returned. After an exception the earlier clip
                        // and skew stay as they were and the error is only logged.
                        docRegion.Skew = locResult.Skew;

                        lock (docImage)
                        {
                            docRegion.ClipRectangle = Trim(docImage.Bitmap, locResult.Pixels);
                        }

                        Log.Debug(@"DocumentRegionExtractor ExtractRegion [{0}] - located clip={1}",
                            libraryRegion.Name, docRegion.ClipRectangle);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "An error occurred using locator [{0}]", libraryRegion.Processor.Name);
                    }
                }

                // A zero-size clip can come from a missing anchor, a locator returning an empty
                // rectangle, or trimming. In every such case no bitmap is produced.
                if (docRegion.ClipRectangle.IsEmpty || (docRegion.ClipRectangle.Width == 0) || (docRegion.ClipRectangle.Height == 0))
                {
                    docRegion.Bitmap = null;
                    Log.Debug(@"DocumentRegionExtractor:  Empty clip, region skipped");
                    return null;
                }

                lock( docImage )
                {
                    Bitmap regionBitmap;
                    RotateFlipType rotateByAngle;

                    // A zero skew is a plain crop. Any other skew goes through Deskew, which may
                    // still fall back to a plain crop.
                    if( docRegion.Skew == 0f )
                    {
                        regionBitmap = docImage.Bitmap.Clone(docRegion.ClipRectangle, docImage.Bitmap.PixelFormat);
                    }
                    else
                    {
                        // The deskew method is read per document size from an internal value. If
                        // the value is missing or not an MRZLocationMethod, LegacyClip is used.
                        string key = string.Format("MRZ-LocationMethod-{0}", document.DocumentInfo.DocumentSize);
                        object value = document.GetInternalValue(key);

                        if (value != null && value is MRZLocationMethod)
                        {
                            var mrzLocationMethod = (MRZLocationMethod)value;
                            regionBitmap = Deskew(docRegion, docImage, mrzLocationMethod);
                        }
                        else
                        {
                            //If we dont find the 'MRZ-LocationMethod-{0}' key, pass default one.
                            regionBitmap = Deskew(docRegion, docImage, MRZLocationMethod.LegacyClip);
                        }
                    }

                    rotateByAngle = RotateFlipType.RotateNoneFlipNone;

                    // Only exact angles of 90, 180 and 270 rotate the clip. Any other
                    // OrientationAngle leaves it unrotated.
                    if (docRegion.LibraryRegion.OrientationAngle == 90)
                    {
                        rotateByAngle = RotateFlipType.Rotate90FlipNone;
                    }
                    else if (docRegion.LibraryRegion.OrientationAngle == 180)
                    {
                        rotateByAngle = RotateFlipType.Rotate180FlipNone;
                    }
                    else if (docRegion.LibraryRegion.OrientationAngle == 270)
                    {
                        rotateByAngle = RotateFlipType.Rotate270FlipNone;
                    }

                    //Use this method to rotate the raw bitmap.                   
                    regionBitmap.RotateFlip(rotateByAngle);

                    // RawBitmap keeps the deskewed and rotated crop. Bitmap is a separately
                    // processed copy, so the raw image stays available after processing.
                    docRegion.RawBitmap = regionBitmap;
                    docRegion.Bitmap = ProcessImageClip(document, regionBitmap, libraryRegion);
                    // Records the page image the region was cut from.
                    docRegion.References.Add(docImage);
                }

                Log.Debug(@"DocumentRegionExtractor ExtractRegion [{0}] complete", libraryRegion.Name);
            }
            catch (Exception e)
            {
                // docRegion.Bitmap is normally still null at this point, so the log prints {null}.
                // The exception is rethrown so ExtractRegions can log it per region and carry on.
                Log.Error(e, "DocumentRegionExtractor:  ExtractRegion [{0}] failed - clipRectangle={1}, regionBitmap={2}, docImage={3}",
                    docRegion.Name,
                    docRegion.ClipRectangle,
                    docRegion.Bitmap == null ? "{null}":docRegion.Bitmap.Size.ToString(),
                    imgSize);

                throw;
            }
            return docRegion;
        }

        /// <summary>
        /// Produces an upright crop of the clip rectangle from a skewed page. Enhanced rotates a
        /// padded area around the clip and then crops back to the clip's size. LegacyClip, when
        /// enabled, rotates the clip about its centre and crops a computed inner rectangle. In all
        /// other cases it returns a plain unrotated crop.
        /// </summary>
        private Bitmap Deskew(DocumentRegion docRegion, DocumentImage docImage, MRZLocationMethod method)
        {
            // Padding to create a rectangle for FastBitmapRotate.
            int padding = 5;

            var clipRect = docRegion.ClipRectangle; // Crop region from the full bitmap.
            Point newTopLeft;
            Point newTopRight;
            Point newBottomLeft;
            Point newBottomRight;
            int cornersMinX;
            int cornersMaxX;
            int cornersMinY;
            int cornersMaxY;
            // The skew is in degrees. It is negated so that corner rotation runs opposite to the
            // measured skew.
            float radians = -docRegion.Skew * (float)Math.PI / 180;
            FastBitmap deskewedClip = null;

            // Enhanced: the clip's four corners (relative to its top-left) are rotated to find the
            // bounding box the skewed content occupies. That box, enlarged by padding on each
            // side, is what gets rotated.
            if (method == MRZLocationMethod.Enhanced)
            {
                int x = 0;
                int y = 0;
                // Corner coordinates are inclusive, so the last pixel is at size minus one.
                int width = clipRect.Width - 1;
                int height = clipRect.Height - 1;
                int tempX = width;
                int tempY = y;
                int tempX2 = x;
                int tempY2 = height;


                // Rotating the co-ordinates of the four corners individually because
                // FastBitmapRotate may include some "padding" since it it based around a different origin.

                // Rotate Top left corner of the region's bounding box to get actual bbox values.
                Point topLeft = new Point(x, y);
                newTopLeft = Rotate(topLeft, radians);

                // Rotate Top right corner of the region's bounding box to get actual bbox values.
                Point topRight = new Point(tempX, tempY);
                newTopRight = Rotate(topRight, radians);

                // Rotate Bottom left corner of the region's bounding box to get actual bbox values.
                Point bottomLeft = new Point(tempX2, tempY2);
                newBottomLeft = Rotate(bottomLeft, radians);

                // Rotate Bottom right corner of the region's bounding box to get actual bbox values.
                Point bottomRight = new Point(width, height);
                newBottomRight = Rotate(bottomRight, radians);


                // Locating bounding box corners for the crop rectangle after rotation.
                cornersMinX = Math.Min(Math.Min(newTopLeft.X, newTopRight.X), Math.Min(newBottomLeft.X, newBottomRight.X));
                // Example with a 100x20 clip at (50,40) and skew 90, so radians=-π/2, which maps
                // (x,y) to (-y,x): the corners go to (0,0), (0,99), (-19,0) and (-19,99). That
                // gives minX=-19, maxX=0, minY=0, maxY=99.
                cornersMaxX = Math.Max(Math.Max(newTopLeft.X, newTopRight.X), Math.Max(newBottomLeft.X, newBottomRight.X));

                cornersMinY = Math.Min(Math.Min(newTopLeft.Y, newTopRight.Y), Math.Min(newBottomLeft.Y, newBottomRight.Y));
                cornersMaxY = Math.Max(Math.Max(newTopLeft.Y, newTopRight.Y), Math.Max(newBottomLeft.Y, newBottomRight.Y));


                // +padding for FastBitmapRotate.
                int newX = cornersMinX - padding + clipRect.X >= 0 ? cornersMinX - padding + clipRect.X : 0;
                // The box is shifted back into page coordinates and padded, with the origin
                // clamped at zero. In the example, X=-19-5+50=26 and Y=0-5+40=35.
                int newY = cornersMinY - padding + clipRect.Y >= 0 ? cornersMinY - padding + clipRect.Y : 0;

                // Width and height are the box span plus one plus padding on both sides, capped so
                // they do not run past the page. In the example the width is min(30, pageWidth-26)
                // and the height is min(110, pageHeight-35).
                int newWidth = Math.Min(cornersMaxX - cornersMinX + 1 + 2 * padding, docImage.Bitmap.Width - newX);
                
                int newHeight = Math.Min(cornersMaxY - cornersMinY + 1 + 2 * padding, docImage.Bitmap.Height - newY);

                var rotateClip = new Rectangle(newX, newY, newWidth, newHeight);

                // Destination bitmap sized to the padded area, which keeps the page's pixel
                // format.
                var rotatedClip = new FastBitmap(rotateClip.Width, rotateClip.Height, docImage.Bitmap.PixelFormat);

                // Rotating the newly created bitmap.
                var rotate = new Rotate((double)docRegion.Skew, (double)padding, (double)padding);
                // The Rotate operation is built with the skew and the padding as its two extra
                // arguments, and reads the padded area of the whole page.
                using (var src = new FastBitmap(docImage.Bitmap))
                {
                    rotate.Execute(src, rotateClip, ref rotatedClip, new Point(0, 0));
                }
                // Calculating width difference between unrotated rectangle and rotated clip.
                int clipWidthDif = Math.Abs(rotateClip.X - clipRect.X);
                // The clip's offset inside the rotated area is the distance between the two
                // origins. In the example it is |26-50|=24 and |35-40|=5.
                int clipHeightDif = Math.Abs(rotateClip.Y - clipRect.Y);

                // Calculating clip rectangle after rotation.
                var clipAfterRotate = new Rectangle(clipWidthDif, clipHeightDif, clipRect.Width, clipRect.Height);


                // The final crop keeps the original clip size, so callers get the same dimensions
                // as an unskewed crop.
                deskewedClip = new FastBitmap(clipRect.Width, clipRect.Height, docImage.Bitmap.PixelFormat);

                // Cropping the final bitmap around the MRZ Region.
                new Crop().Execute(rotatedClip, clipAfterRotate, ref deskewedClip, new Point(0, 0));

                // Resolution is copied from the page so later millimetre-to-pixel conversions on
                // the region stay consistent.
                deskewedClip.SetResolution(docImage.Bitmap.HorizontalResolution, docImage.Bitmap.VerticalResolution);

                rotatedClip.Dispose();
            }
            else if(method == MRZLocationMethod.LegacyClip && m_deskewFlagLegacy)
            {
                // LegacyClip: the centre of the clip, used as the origin so corners are rotated
                // about the clip's middle.
                int tempX = clipRect.X + (int)((clipRect.Width) / 2.0f);
                int tempY = clipRect.Y + (int)((clipRect.Height) / 2.0f);

                // The clip's top-left relative to its centre, for example (-50,-10) for a 100x20
                // clip.
                var center = new Point(clipRect.X - tempX, clipRect.Y - tempY);

                int x = center.X;
                int y = center.Y;
                int width = x + clipRect.Width - 1;
                int height = y + clipRect.Height - 1;

                int tempX1 = width;
                int tempY1 = y;
                int tempX2 = x;
                int tempY2 = height;

                // Rotating the co-ordinates of the four corners individually because
                // FastBitmapRotate may include some "padding" since it it based around a different origin.

                // Rotate Top left corner of the region's bounding box to get actual bbox values.
                Point topLeft = new Point(x, y);
                // Corners are rotated by -radians (the skew's own sign), the reverse of the
                // Enhanced branch.
                newTopLeft = Rotate(topLeft, -radians);

                // Rotate Top right corner of the region's bounding box to get actual bbox values.
                Point topRight = new Point(tempX1, tempY1);
                newTopRight = Rotate(topRight, -radians);

                // Rotate Bottom left corner of the region's bounding box to get actual bbox values.
                Point bottomLeft = new Point(tempX2, tempY2);
                newBottomLeft = Rotate(bottomLeft, -radians);

                // Rotate Bottom right corner of the region's bounding box to get actual bbox values.
                Point bottomRight = new Point(width, height);
                newBottomRight = Rotate(bottomRight, -radians);


                // Locating bounding box corners for the crop rectangle after rotation.
                int topLeftBottomRightMinX = Math.Abs(newTopLeft.X - newBottomLeft.X);
                int topRightBottomLeftMinY = Math.Abs(newTopLeft.Y - newTopRight.Y);

                int maxYNewTopRight_BottomLeft = Math.Min(newTopRight.X, newBottomLeft.X) - topLeftBottomRightMinX;
                int minXNewTopRight_BottomLeft = Math.Min(newBottomLeft.Y, newBottomRight.Y) - topRightBottomLeftMinY;

                // The crop origin and size are derived from how far the rotated corners moved,
                // converted from centre-relative back to clip-relative coordinates.
                int newX = topLeftBottomRightMinX - tempX + clipRect.X;
                int newY = topRightBottomLeftMinY - tempY + clipRect.Y;
                int newWidth = maxYNewTopRight_BottomLeft - tempX + clipRect.X - clipRect.X;
                int newHeight = minXNewTopRight_BottomLeft - tempY + clipRect.Y - clipRect.Y;

                // Unlike Enhanced, only the clip rectangle itself is rotated, into a bitmap of the
                // clip's size.
                var clip = new FastBitmap(clipRect.Width, clipRect.Height, docImage.Bitmap.PixelFormat);

                // Rotating the newly created bitmap.
                var rotate = new Rotate((double)docRegion.Skew);
                using (var src = new FastBitmap(docImage.Bitmap))
                {
                    rotate.Execute(src, clipRect, ref clip, new Point(0, 0));
                }

                // Calculating clip rectangle after rotation.
                var clipAfterRotate = new Rectangle(newX, newY, newWidth, newHeight);

                // The output takes the computed crop size, so its dimensions can differ from the
                // clip rectangle.
                deskewedClip = new FastBitmap(clipAfterRotate.Width, clipAfterRotate.Height, docImage.Bitmap.PixelFormat);

                // Cropping the final bitmap around the MRZ Region.
                new Crop().Execute(clip, clipAfterRotate, ref deskewedClip, new Point(0, 0));


                deskewedClip.SetResolution(docImage.Bitmap.HorizontalResolution, docImage.Bitmap.VerticalResolution);

                clip.Dispose();
            }

            // A null deskewedClip means neither branch ran, and the result is the same plain crop
            // used for a zero skew.
            return deskewedClip != null ? deskewedClip.ToBitmap() : docImage.Bitmap.Clone(docRegion.ClipRectangle, docImage.Bitmap.PixelFormat);
        }


        /// <summary>
        /// Rotates a point about the origin, with the Y result negated. In effect (x,y) becomes
        /// (x·cosθ + y·sinθ, −x·sinθ + y·cosθ), rounded. Example: (10,0) with θ=π/2 gives (0,-10).
        /// </summary>
        private Point Rotate(Point p, float angle)
        {
            Point rotatedPoint = default(Point);
            double tempX = (p.X * Math.Cos(angle) + p.Y * Math.Sin(angle));
            double tempY = (p.X * Math.Sin(angle) - p.Y * Math.Cos(angle));
            rotatedPoint.X = (int)Math.Round(tempX);
            // Rounding (rather than truncating) keeps corner coordinates within half a pixel of
            // the exact value.
            rotatedPoint.Y = (int)Math.Round(-tempY);
            return rotatedPoint;
        }


        #endregion	// Public Methods
    }
}

/*
 * Serves a library region both as a region locator and as an anchor source. Locate does no image
 * search: it returns the region's existing clip rectangle, tagged with the horizontal resolution
 * of the current-side image taken under the region's capture lighting. Anchor runs a
 * PatternMatcher configured from the anchored region's processor settings. It then turns the match
 * offset inside the located document region into an absolute anchor position. No state is kept
 * between calls.
 */
using System;
using System.Drawing;
using System.Reflection;
using CaldaVel.Common;
using static CaldaVel.Common.Measure;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Locator that returns a region of interest to extract.
    /// </summary>
    /// <remarks>
    /// <para>This class is not inherently thread-safe.  A new instance should be created
    /// if thread-safety is required.</para>
    /// </remarks>
    [Obfuscation(Exclude = true)]
    sealed class PatternMatchLocator : IRegionLocator, IAnchorable
    {
        #region Constructor/Destructor

        /// <summary>
        /// The settings argument is never read, because the locator has no options of its own.
        /// </summary>
        public PatternMatchLocator(ISettingCollection settings)
        {
        }
        #endregion


        #region IRegionLocator Members

        public RectangleM Locate(IDocument document, DocumentRegion docRegion,
            [Obfuscation(Exclude = false)] IAuditEntry audit)
        {
            Log.Internal("PatternMatchLocator:  Locate called for region {0}", docRegion.LibraryRegion.Name);

            CaptureProfile cp = docRegion.LibraryRegion.CaptureProfile;
            // The image is picked by the document's current side together with the light spectrum
            // and axis of the region's capture profile; if no such image exists, Locate throws
            // rather than returning an empty rectangle.
            DocumentImage docImage = document.GetImage(document.CurrentSide,
                new DocumentLighting(cp.LightSpectrum, cp.LightAxis));
            if (docImage == null)
            {
                throw new CaldaVelException("PatternMatchLocator:  Cannot find image for capture profile {0}", cp.Name);
            }
            float resolution = 0f;
            // The resolution is read while holding a lock on the DocumentImage, so this read is
            // serialized with any other holder of that lock.
            lock (docImage)
                resolution = docImage.Bitmap.HorizontalResolution;
            System.Drawing.Rectangle clipRect = docRegion.ClipRectangle;

            RectangleM result = new RectangleM(clipRect, resolution, ResolutionUnit.Pixel);
            Log.Internal("PatternMatchLocator:  Locate called for region {0} - roi={1}",docRegion.LibraryRegion.Name, result.Pixels);
            return result;
        }


        /// <summary>
        /// Locate an anchor point by pattern matching and return its position
        /// </summary>
        public DocumentAnchor Anchor(
            IDocument document, Anchor libraryAnchor)
        {
            Log.Debug("PatternMatchLocator:  Anchor called");
            // Only anchors whose object is a library Region are supported; any other object is
            // logged and produces null instead of an exception.
            DocumentLibrary.Region anchoredRegion = libraryAnchor.Object as DocumentLibrary.Region;
            if (anchoredRegion == null)
            {
                Log.Error("PatternMatchValidator: Invalid anchor object {0}", libraryAnchor.Name);
                return null;
            }
            DocumentLibrary.Document libraryDocument = anchoredRegion.Document;
            Log.Debug("PatternMatchLocator: Setting anchor for region {0}", anchoredRegion.Name);

            // Perform the correlation
            PatternMatcherInfo info = new PatternMatcherInfo(anchoredRegion.Processor.Settings);
            PatternMatcher patternMatch = null;
            // Any exception raised during matching is logged and reported as a null anchor, so
            // callers only need to check for null.
            try
            {
                patternMatch = PerformMatch(document, libraryDocument, info);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "PatternMatchLocator anchor: Match failed.");
                return null;
            }

            // Create new anchor result
            DocumentAnchor result = new DocumentAnchor(libraryAnchor);
            DocumentRegion docRegion = document.GetRegion(info.Region);
            if (docRegion == null) return null;
            // Roi is relative to the region's clip, so adding the clip origin gives document
            // coordinates: a clip at (100, 50) with Roi at (12, 8) yields an anchor at (112, 58).
            Point reg = docRegion.ClipRectangle.Location;
            reg.Offset(patternMatch.Roi.X, patternMatch.Roi.Y);
            // The position carries the region bitmap's horizontal resolution, and the complete
            // match result is stored on the anchor.
            result.SetPosition(reg, docRegion.Bitmap.HorizontalResolution);
            result.Results = patternMatch;
            Log.Debug("PatternMatchLocator: Anchor set for region {0} - position={1}", anchoredRegion.Name, reg);

            return result;
        }

        //Throws an exception if dump does not match anchor points
        private PatternMatcher PerformMatch(IDocument document, DocumentLibrary.Document libraryDocument, PatternMatcherInfo info)
        {
            Log.Debug("PatternMatchLocator:  PerformMatch enter");
            PatternMatcher result = new PatternMatcher();
            result.Execute(info, document, libraryDocument);
            Log.Debug("PatternMatchLocator:  PerformMatch exit");
            return result;
        }
        #endregion
    }
}

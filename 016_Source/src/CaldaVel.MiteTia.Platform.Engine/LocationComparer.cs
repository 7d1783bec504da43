/*
 * Checks that two regions of a document sit within an expected offset of each other. Execute
 * locates each region with a PatternMatcher and adds the match offset to the region's clip origin.
 * It divides both points by their bitmap's resolution and stores region 2 minus region 1 in
 * DistanceX and DistanceY. Result records whether both distances fall inside the inclusive bounds
 * from LocationComparerInfo. The return value only says whether the comparison could run, so
 * callers read Result afterwards, and one instance holds the outcome of its latest call.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Utility that handles location comparisons.
    /// </summary>
    internal class LocationComparer
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the LocationComparer class.
        /// </summary>
        public LocationComparer()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Pass or fail of the latest comparison that ran; a call that returns false leaves it, and
        /// both distances, at their previous values.
        /// </summary>
        public bool Result
        {
            get
            {
                return _Result;
            }
        }

        /// <summary>
        /// Signed offset of region 2 from region 1 along X, in pixels divided by resolution; it is
        /// positive when region 2 lies further right.
        /// </summary>
        public double DistanceX
        {
            get
            {
                return _distanceX;
            }
        }

        public double DistanceY
        {
            get
            {
                return _distanceY;
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Performs a location comparison on a document.
        /// </summary>
        /// <param name="info">The info to use.</param>
        /// <param name="document">The document to perform the comparison on.</param>
        public bool Execute(LocationComparerInfo info, IDocument document)
        {
            // Picks the library document for the side being processed and hands off to the
            // three-argument overload.
            Document libraryDocument = document.GetLibraryDocument(document.CurrentSide);
            return Execute(info, document, libraryDocument);
        }

        /// <summary>
        /// Performs a location comparison on a document.
        /// </summary>
        /// <param name="info">The info to use.</param>
        /// <param name="document">The document to perform the comparison on.</param>
        /// <param name="libraryDocument">The document type of the document.</param>
        public bool Execute(LocationComparerInfo info, IDocument document, Document libraryDocument)
        {
            // Both regions must resolve on this document; if either is null the call returns false
            // before any matching.
            DocumentRegion documentRegion1 = document.GetRegion(info.Region1);
            DocumentRegion documentRegion2 = document.GetRegion(info.Region2);
            if ((documentRegion1 == null) || (documentRegion2 == null))
                return false;

            // Locate first region
            PatternMatcher patternMatcher1 = new PatternMatcher();
            // Each region is matched with the settings of its own processor, so the two regions
            // can use different pattern-matching settings.
            PatternMatcherInfo patternMatcherInfo1 = new PatternMatcherInfo(info.Region1.Processor.Settings);
            bool result = patternMatcher1.Execute(patternMatcherInfo1, document, libraryDocument);
            if (!result)
                return false;
            // The matcher's ROI is added to the clip origin, so roi1 ends up in whole-image pixel
            // coordinates rather than clip coordinates.
            Point roi1 = documentRegion1.ClipRectangle.Location;
            roi1.Offset(patternMatcher1.Roi.Location);

            // Locate second region
            PatternMatcher patternMatcher2 = new PatternMatcher();
            PatternMatcherInfo patternMatcherInfo2 = new PatternMatcherInfo(info.Region2.Processor.Settings);
            result = patternMatcher2.Execute(patternMatcherInfo2, document, libraryDocument);
            if (!result)
                return false;
            Point roi2 = documentRegion2.ClipRectangle.Location;
            roi2.Offset(patternMatcher2.Roi.Location);

            Log.Debug("LocationComparer:  Performing location comparison on regions '{0}' and '{1}'", documentRegion1.Name, documentRegion2.Name);
            Log.Debug("LocationComparer:  Verifying X distance between '{0}' and '{1}' and Y distance between '{2}' and '{3}'", info.MinimumDistanceX, info.MaximumDistanceX, info.MinimumDistanceY, info.MaximumDistanceY);

            // Location
            double x1 = roi1.X / documentRegion1.Bitmap.HorizontalResolution;
            // Pixel coordinates are divided by the bitmap's resolution. At 300 dpi, X 300 gives
            // 1.0 and X 750 gives 2.5, so the two regions are 1.5 apart.
            double y1 = roi1.Y / documentRegion1.Bitmap.VerticalResolution;

            double x2 = roi2.X / documentRegion2.Bitmap.HorizontalResolution;
            double y2 = roi2.Y / documentRegion2.Bitmap.VerticalResolution;

            // Subtraction order makes region 1 the reference point: a negative distance means
            // region 2 lies left of or above region 1.
            _distanceX = x2 - x1;
            _distanceY = y2 - y1;

            // Pass or fail
            _Result = (_distanceX >= info.MinimumDistanceX)
                && (_distanceX <= info.MaximumDistanceX)
                && (_distanceY >= info.MinimumDistanceY)
                && (_distanceY <= info.MaximumDistanceY);

            // All four bounds are inclusive, so a distance exactly equal to a minimum or maximum
            // passes.
            Log.Debug("LocationComparer:  X distance '{0}' Y distance '{1}'", _distanceX, _distanceY);
            Log.Debug("LocationComparer:  Distance test {0}.", (_Result ? "passed" : "failed"));
            // True here means only that both regions were found; the pass or fail outcome must be
            // read from Result.
            return true;
        }

        #endregion

        #region Fields

        private bool _Result;
        private double _distanceX;
        private double _distanceY;

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

using Region = CaldaVel.MiteTia.DocumentLibrary.Region;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Settings not present keep the values in the Defaults region. With null settings, Region,
    /// ExpectedPeaks and Scorer stay null.
    /// </summary>
    internal sealed class FFTPeakAuthenticatorInfo
    {
        private readonly Region m_Region;
        private readonly List<List<Rectangle>> m_peaks;
        private readonly ChiSquaredScoringModelCalculator m_Scorer;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FFTPeakAuthenticatorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                this.m_Region = settings.Get<Region>("region");
                // Field initializers run before this body, so the Defaults values are already set
                // when they are passed as fallbacks.
                this.m_minimumResolution = settings.Get("minimumResolution", this.m_minimumResolution);
                this.m_maximumResolution = settings.Get("maximumResolution", this.m_maximumResolution);
                this.m_definedResolution = settings.Get("definedResolution", this.m_definedResolution);
                this.m_convertColorToGray = settings.Get("convertColorToGray", this.m_convertColorToGray);
                this.m_thresholdingK = settings.Get("thresholdingK", this.m_thresholdingK);
                this.m_localMaximaMaskSize = settings.Get("localMaximaMaskSize", this.m_localMaximaMaskSize);
                this.m_localMaximaMaskSet = settings.Get("localMaximaMaskSet", this.m_localMaximaMaskSet);
                this.m_smallestTargetDim = settings.Get("smallestTargetDim", this.m_smallestTargetDim);
                // Width and height are read separately, so either can be overridden alone.
                this.m_minimumPeakSize = new Size(settings.Get("minimumPeakSizeWidth", this.m_minimumPeakSize.Width),
                                                  settings.Get("minimumPeakSizeHeight", this.m_minimumPeakSize.Height));

                // "peaksCollection" has no fallback. Each child is one expected set, and each
                // entry in a set is a collection holding x, y, width and height.
                var peaksCollection = settings.Get<ISettingCollection>("peaksCollection");
                this.m_peaks = new List<List<Rectangle>>();

                foreach (ISetting peakSet in peaksCollection)
                {
                    var peaksSet = (ISettingCollection)peakSet.Value;
                    var peakCollection = new List<Rectangle>();
                    // The set is added before it is filled, so an empty set still counts as an
                    // expected set. It scores 1 with nothing found.
                    this.m_peaks.Add(peakCollection);

                    foreach (ISetting peaks in peaksSet)
                    {
                        var peakSetting = (ISettingCollection)peaks.Value;
                        var x = peakSetting.Get("x", this.defaultEmptyRectangle.X);
                        var y = peakSetting.Get("y", this.defaultEmptyRectangle.Y);
                        var width = peakSetting.Get("width", this.defaultEmptyRectangle.Width);
                        var height = peakSetting.Get("height", this.defaultEmptyRectangle.Height);

                        // A coordinate that is not configured defaults to -1. A peak left at (-1,
                        // -1, -1, -1) lies left of the model rectangle, so scoring skips it.
                        var peak = new Rectangle(x, y, width, height);
                        peakCollection.Add(peak);
                    }
                }

                // The scorer reads its own values from the same settings collection.
                this.m_Scorer = new ChiSquaredScoringModelCalculator(settings);
            }
        }

        /// <summary>
        /// The region for which the FFT test will be performed.
        /// </summary>
        public Region Region
        {
            get { return this.m_Region; }
        }

        /// <summary>
        /// The minimum resolution of images to scan.
        /// </summary>
        public float MinimumResolution
        {
            get { return this.m_minimumResolution; }
        }
        /// <summary>
        /// The maximum resolution of images to scan.
        /// </summary>
        public float MaximumResolution
        {
            get { return this.m_maximumResolution; }
        }
        /// <summary>
        /// The resolution at which to scan the images.
        /// </summary>
        public float DefinedResolution
        {
            get { return this.m_definedResolution; }
        }
        /// <summary>
        /// True to convert color images to gray scale before performing the FFT test, false if not.
        /// </summary>
        public bool ConvertColorToGray
        {
            get { return this.m_convertColorToGray; }
        }
        /// <summary>
        /// The "K" value to use when performing the Thresholding operation.
        /// </summary>
        public float ThresholdingK
        {
            get { return this.m_thresholdingK; }
        }
        /// <summary>
        /// The size of the local maxima mask to use when performing the "Find Local Maxima" operation.
        /// </summary>
        public int LocalMaximaMaskSize
        {
            get { return this.m_localMaximaMaskSize; }
        }
        /// <summary>
        /// The cutoff used for the mask of the local maxima
        /// </summary>
        public int LocalMaximaMaskSet
        {
            get { return this.m_localMaximaMaskSet; }
        }
        /// <summary>
        /// The smallest target dimension used by the peak extraction.
        /// </summary>
        public int SmallestTargetDim
        {
            get { return this.m_smallestTargetDim; }
        }
        /// <summary>
        /// The minimum size of a peak to detect during the peak detection operation.
        /// </summary>
        public Size MinimumPeakSize
        {
            get { return this.m_minimumPeakSize; }
        }
        /// <summary>
        /// The rectangles that represent the expected peaks found in the FFT.
        /// </summary>
        public List<List<Rectangle>> ExpectedPeaks
        {
            get { return this.m_peaks; }
        }
        /// <summary>
        /// Returns the ChiSqauredScoringModelCalculator for this FFT test type.
        /// </summary>
        public ChiSquaredScoringModelCalculator Scorer
        {
            get { return this.m_Scorer; }
        }

        #region Defaults
        private Single m_minimumResolution = 800f;
        private Single m_maximumResolution = 500f;
        private Single m_definedResolution = 600f;
        private Boolean m_convertColorToGray = true;
        private Single m_thresholdingK = 0.5f;
        private Int32 m_localMaximaMaskSize = 31;
        private Int32 m_localMaximaMaskSet = 15;
        private Int32 m_smallestTargetDim = 512;
        private Size m_minimumPeakSize = new Size(1, 4);
        private Rectangle defaultEmptyRectangle = new Rectangle(-1, -1, -1, -1);
        #endregion
    }
}

using System.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Holds the retro blue test parameters. With null settings every default is kept, and Region,
    /// CaptureProfile and Scorer stay null.
    /// </summary>
    internal sealed class RetroBlueCheckInfo
    {
        #region Constructor

        public RetroBlueCheckInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                m_EntireImage = settings.Get("entireImage", m_EntireImage);
                // Region and captureProfile have no fallback. EntireImage decides which of them is
                // meant to be used.
                m_Region = settings.Get<Region>("region");
                m_CaptureProfile = settings.Get<CaptureProfile>("captureProfile");
                // Defaults are lightness 10 and a cyan percentage range of 10 to 100.
                m_LightnessThreshold = settings.Get("lightnessThreshold", m_LightnessThreshold);
                m_LowThresholdPercent = settings.Get("lowThresholdPercent", m_LowThresholdPercent);
                m_HighThresholdPercent = settings.Get("highThresholdPercent", m_HighThresholdPercent);
                // The scorer is built only when settings is present.
                m_Scorer = new ChiSquaredScoringModelCalculator(settings);
            }
        }

        #endregion

        #region Instance Data

        private bool m_EntireImage;
        private Region m_Region;
        private CaptureProfile m_CaptureProfile;
        /// <summary>
        /// Field initializers run before the constructor body. So these values are the fallbacks
        /// passed to settings.Get even though they are declared below it.
        /// </summary>
        private int m_LowThresholdPercent = 10;
        private int m_HighThresholdPercent = 100;
        private int m_LightnessThreshold = 10;
        private ChiSquaredScoringModelCalculator m_Scorer;
        #endregion

        /// <summary>
        /// Gets a value indicating whether this test applies to the entire 
        /// image or only a specific region.
        /// </summary>
        /// <value>If this flag is false, then a region to test must exist and
        /// the test should be conducted using the defined region. Otherwise, when
        /// true, the test should be conducted using the entire image.</value>
        public bool EntireImage
        {
            get { return m_EntireImage; }
        }

        /// <summary>
        /// Gets the capture profile, which is used only when EntireImage is true.
        /// </summary>
        /// <value>With the Entire Image setting, the retro blue test is run on the whole image using
        /// this capture profile, if set.</value>
        public CaptureProfile CaptureProfile
        {
            get { return m_CaptureProfile; }
        }

        /// <summary>
        /// Gets the region that should be tested.
        /// </summary>
        /// <value>The <see cref="Region"/> testing for presence of the Retro Blue.
        /// This property is not null when Entire Image is false.</value>
        public Region Region
        {
            get { return m_Region; }
        }

        /// <summary>
        /// Gets the low range percentage for cyan detection.
        /// </summary>
        /// <value>The low threshold range for the percentage of cyan detected.</value>
        public int LowThresholdPercent
        {
            get { return m_LowThresholdPercent; }
        }

        /// <summary>
        /// Gets the high range percentage for cyan detection.
        /// </summary>
        /// <value>The high threshold range for the percentage of cyan detected.</value>
        public int HighThresholdPercent
        {
            get { return m_HighThresholdPercent; }
        }

        /// <summary>
        /// Gets the lightness threshold.
        /// </summary>
        /// <value>The lightness threshold is a value that is used for setting 
        /// the number of pixels to be used in the analysis presented in the
        /// detection test.</value>
        public int LightnessThreshold
        {
          get { return m_LightnessThreshold; }
        }

        /// <summary>
        /// Gets the scorer object for the cyan detect test.
        /// </summary>
        /// <value>The <see cref="ChiSquaredScoringModelCalculator"/>Calculator class used to score the results
        /// from the detect cyan test.</value>
        public ChiSquaredScoringModelCalculator Scorer
        {
            get { return m_Scorer; }
        }
    }
}

/*
 * Holds the settings for the color presence check: the image or region to score, the capture
 * profile, lightness and saturation thresholds, smoothing iterations, color features and a
 * chi-squared scorer. The constructor fills these from a setting collection and keeps the built-in
 * defaults for any missing value. ConvertStrengthToPercent rewrites the per-slot percent
 * thresholds from absolute pixel counts, but only when absolute values are enabled.
 */
using System.Collections;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    internal sealed class ColorPresenceCheckInfo
    {
        #region Data Members

        bool m_EntireImage = false;
        Region m_Region;
        CaptureProfile m_CaptureProfile;
        /// <summary>
        /// Defaults of 10 for lightness and saturation and 3 smoothing iterations apply when
        /// settings are null or lack those keys.
        /// </summary>
        int m_LightnessThreshold = 10;
        int m_SaturationThreshold = 10;
        /// <summary>
        /// There are six slots each for absolute and percent thresholds, and the percent arrays
        /// start at zero.
        /// </summary>
        int[] m_LowThreshold = new int[6];
        int[] m_HighThreshold = new int[6];
        int[] m_LowThresholdPercent = new int[6];
        int[] m_HighThresholdPercent = new int[6];
        System.Collections.Generic.IList<ColorFeature> m_ColorFeatures = new System.Collections.Generic.List<ColorFeature>();
        int m_SmoothingIterations = 3;
        bool m_AbsoluteValues = false;
        ChiSquaredScoringModelCalculator m_Scorer;

        #endregion Data Members

        #region Constructor

        public ColorPresenceCheckInfo( ISettingCollection settings )
        {
            if( settings != null )
            {
                m_EntireImage = settings.Get( "entireImage", m_EntireImage );
                m_Region = settings.Get<Region>( "region" );
                m_CaptureProfile = settings.Get<CaptureProfile>( "captureProfile" );

                m_LightnessThreshold = settings.Get( "lightnessThreshold", m_LightnessThreshold );
                m_SaturationThreshold = settings.Get( "saturationThreshold", m_SaturationThreshold );

                // Scans every direct child and adds one feature per setting named "colorFeature",
                // so repeated entries yield several features in enumeration order.
                foreach( ISetting setting in settings )
                {
                    if( setting.Name == "colorFeature" )
                    {
                        m_ColorFeatures.Add( new ColorFeature( (ISettingCollection)setting.Value ) );
                    }
                }

                m_SmoothingIterations = settings.Get( "smoothingIterations", m_SmoothingIterations );

                // With null settings, Scorer stays null.
                m_Scorer = new ChiSquaredScoringModelCalculator( settings );
            }
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Each percent slot becomes count * 100 / totalPixels with integer division: 5000 of 20000
        /// gives 25, and 299 of 1000 gives 29. A totalPixels of zero throws a divide-by-zero
        /// exception when absolute values are enabled.
        /// </summary>
        public void ConvertStrengthToPercent( long totalPixels )
        {
            if( m_AbsoluteValues )
            {
                Common.Log.Debug( "total pixels = {0}", totalPixels );

                for( int x = 0; x < m_HighThresholdPercent.Length; x++ )
                {
                    m_HighThresholdPercent[ x ] = (int)( m_HighThreshold[ x ] * 100 / totalPixels );
                }

                for( int x = 0; x < m_LowThresholdPercent.Length; x++ )
                {
                    m_LowThresholdPercent[ x ] = (int)( m_LowThreshold[ x ] * 100 / totalPixels );
                }
            }
        }

        #endregion Public Methods

        #region Properties

        public bool EntireImage
        {
            get { return m_EntireImage; }
        }

        public CaptureProfile CaptureProfile
        {
            get { return m_CaptureProfile; }
        }

        public Region Region
        {
            get { return m_Region; }
        }

        public System.Collections.Generic.IList<ColorFeature> ColorFeatures
        {
            get { return m_ColorFeatures; }
        }

        public int LightnessThreshold
        {
            get { return m_LightnessThreshold; }
        }

        public int SaturationThreshold
        {
            get { return m_SaturationThreshold; }
        }

        /// <summary>
        /// Returns the live array, so callers see whatever ConvertStrengthToPercent has written.
        /// </summary>
        public int[] LowThresholdPercent
        {
            get { return m_LowThresholdPercent; }
        }

        public int[] HighThresholdPercent
        {
            get { return m_HighThresholdPercent; }
        }

        public int SmoothingIterations
        {
            get { return m_SmoothingIterations; }
        }

        public ChiSquaredScoringModelCalculator Scorer
        {
            get { return m_Scorer; }
        }

        #endregion Properties
    }
}

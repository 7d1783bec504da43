/*
 * Holds the settings for CIE76 color-difference authentication: whether the whole image or a
 * region is scored, the capture profile, a list of color-difference features and a chi-squared
 * scorer. The public constructor reads these from a setting collection, and Clone copies them into
 * a new instance.
 */
using System;
using System.Collections;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    internal sealed class CIE76ClrDifAuthenticatorInfo : ICloneable
    {
        #region Data Members

        /// <summary>
        /// Scoring defaults to a region unless "entireImage" is set.
        /// </summary>
        private bool m_EntireImage = false;
        private Region m_Region;
        private CaptureProfile m_CaptureProfile;
        /// <summary>
        /// This list is untyped, so consumers cast each entry to CIE76ColorDifferenceFeature.
        /// </summary>
        private ArrayList m_ColorDifferenceFeatures = new ArrayList();
        private ChiSquaredScoringModelCalculator m_Scorer;

        #endregion Data Members

        #region Constructor

        /// <summary>
        /// Used by Clone, so that a copy reuses the existing scorer instead of building a new one.
        /// </summary>
        private CIE76ClrDifAuthenticatorInfo()
        {
            // Do Nothing
        }

        public CIE76ClrDifAuthenticatorInfo( ISettingCollection settings )
        {
            // With null settings every field keeps its default: no region or profile, an empty
            // feature list and a null Scorer.
            if( settings != null )
            {
                m_EntireImage = settings.Get( "entireImage", m_EntireImage );
                m_Region = settings.Get<Region>( "region" );
                m_CaptureProfile = settings.Get<CaptureProfile>( "captureProfile" );

                // Each child of "colorDifferenceFeatures" must carry a nested setting collection
                // as its value, and each such collection becomes one feature.
                foreach( ISetting setting in settings.Get<ISettingCollection>( "colorDifferenceFeatures" ) )
                {
                    m_ColorDifferenceFeatures.Add(
                        new CIE76ColorDifferenceFeature( (ISettingCollection)setting.Value ) );
                }

                // The scorer reads its own parameters from the same top-level settings.
                m_Scorer = new ChiSquaredScoringModelCalculator( settings );
            }
        }

        #endregion Constructor

        #region Properties

        public bool EntireImage
        {
            get { return m_EntireImage; }
            set { m_EntireImage = value; }
        }

        public CaptureProfile CaptureProfile
        {
            get { return m_CaptureProfile; }
            set { m_CaptureProfile = value; }
        }

        public Region Region
        {
            get { return m_Region; }
            set { m_Region = value; }
        }

        public ArrayList ColorDifferenceFeatures
        {
            get { return m_ColorDifferenceFeatures; }
            set { m_ColorDifferenceFeatures = value; }
        }

        public ChiSquaredScoringModelCalculator Scorer
        {
            get { return m_Scorer; }
        }

        #endregion Properties

        #region ICloneable Members

        /// <summary>
        /// Region, capture profile and scorer are shared by reference with the original, while
        /// features are copied one by one through their own Clone.
        /// </summary>
        public object Clone()
        {
            CIE76ClrDifAuthenticatorInfo clone = new CIE76ClrDifAuthenticatorInfo();
            clone.EntireImage = EntireImage;
            clone.CaptureProfile = CaptureProfile;
            clone.Region = Region;
            clone.m_Scorer = m_Scorer;
            foreach( CIE76ColorDifferenceFeature feature in m_ColorDifferenceFeatures )
            {
                clone.ColorDifferenceFeatures.Add( feature.Clone() );
            }

            return clone;
        }

        #endregion ICloneable Members
    }
}

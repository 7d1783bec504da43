/*
 * Holds image-preprocessing options read once from a setting collection: contrast-stretch bounds
 * and switch, gamma, expected text colour, resolution doubling, unsharp-mask passes and median
 * filtering. The constructor copies each setting into a field, and the read-only properties return
 * those fields unchanged, so an instance never changes after it is built.
 */
using System.Reflection;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [Obfuscation(Exclude = true)]
    sealed class OcrPreprocessorInfo
    {
        // Text color
        [Obfuscation(Exclude = true)]
        public enum TextColorEnum
        {
            /// <summary>
            /// Unspecified is 0 and is the default for m_TextColor, so a missing "textColor"
            /// setting leaves the colour here; the later members count up from 1 in declaration
            /// order.
            /// </summary>
            Unspecified = 0,
            Black,
            Red,
            Green,
            Blue,
            Cyan,
            Magenta,
            Yellow
        }

        #region Private Members
        /// <summary>
        /// Each field initializer is also the fallback passed to Get, so a key absent from the
        /// settings keeps the value shown here.
        /// </summary>
        float m_ContrastStretchBlack = 0.5f;
        float m_ContrastStretchWhite = 10;
        bool m_ContrastStretchEnabled = false;
        float m_Gamma = 1.0f;
        TextColorEnum m_TextColor = TextColorEnum.Unspecified;
        bool m_DoubleResolution = false;
        int m_UnsharpMaskIterations = 0;
        bool m_MedianFilterEnabled = false;
        #endregion

        #region Constructor/Destructor
        // If settings is null, assume defaults/overrides
        public OcrPreprocessorInfo(ISettingCollection settings)
        {
            // With null settings no key is read and every option keeps its initializer; for
            // example, Gamma stays 1.0 and UnsharpMaskIterations stays 0.
            if (settings != null)
            {
                // Each key is looked up on its own, so a collection that supplies only "gamma"
                // changes Gamma alone.
                m_ContrastStretchEnabled = settings.Get<bool>("contrastStretchEnabled", m_ContrastStretchEnabled);
                m_ContrastStretchBlack = settings.Get<float>("contrastStretchBlack", m_ContrastStretchBlack);
                m_ContrastStretchWhite = settings.Get<float>("contrastStretchWhite", m_ContrastStretchWhite);
                m_Gamma = settings.Get<float>("gamma", m_Gamma);
                m_TextColor = settings.Get<TextColorEnum>("textColor",m_TextColor);
                m_DoubleResolution = settings.Get<bool>("doubleResolution",m_DoubleResolution);
                m_UnsharpMaskIterations = settings.Get<int>("unsharpMaskIterations", m_UnsharpMaskIterations);
                m_MedianFilterEnabled = settings.Get<bool>("medianFilterEnabled",m_MedianFilterEnabled);
            }
        }
        #endregion

        #region Public Properties

        public bool ContrastStretchEnabled {
            get { return m_ContrastStretchEnabled; }
        }

        public float ContrastStretchBlack {
            get { return m_ContrastStretchBlack; }
        }

        public float ContrastStretchWhite {
            get { return m_ContrastStretchWhite; }
        }

        public float Gamma {
            get { return m_Gamma; }
        }

        public TextColorEnum TextColor {
            get { return m_TextColor; }
        }

        public bool DoubleResolution {
            get { return m_DoubleResolution; }
        }

        public int UnsharpMaskIterations {
            get { return m_UnsharpMaskIterations; }
        }

        public bool MedianFilterEnabled {
            get { return m_MedianFilterEnabled; }
        }
        #endregion
    }
}

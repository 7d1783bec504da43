/*
 * Holds the options for a TWAIN scanner reader and fills them from a configuration node. The
 * constructor gives every property its default; LoadConfigData then overwrites each one from the
 * node, using the same defaults where a key is absent. Each "setting" child node becomes a
 * TwainSetting pairing a capability with a value whose .NET type depends on that capability's
 * TWAIN data type. The resulting list is exposed through Settings, in the order the nodes appear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CaldaVel.Common;
using CaldaVel.Common.Devices2.Twain;

namespace CaldaVel.MiteTia.Devices2
{
    public class TwainReaderSettings : IConfigurable
    {
        /// <summary>
        /// Each default is used twice, as the constructor's initial value and as the fallback in
        /// LoadConfigData, so both paths agree.
        /// </summary>
        private const bool defaultAutoTest = false; private const long defaultAutoTestDelay = 0;
        private const bool defaultHasFeeder = false;
        private const bool defaultSoftwareCroppingEnabled = false;
        private const bool defaultAcuFillCroppingEnabled = false;
        private const double defaultCropBackgroundThreshold = 35; private const int defaultCropMargin = 2; private const double defaultCropOtsuFactor = 0.7;
        private const bool defaultSetFrameEnabled = false;
        private const int defaultFrameBottom = 3; private const int defaultFrameTop = 0; private const int defaultFrameLeft = 0; private const int defaultFrameRight = 6;
        private const bool defaultMustMatchFullSourceName = false;

        /// <summary>
        /// Source is not set here and stays null until LoadConfigData runs.
        /// </summary>
        public TwainReaderSettings()
        {            
            AutoTest = defaultAutoTest;
            AutoTestDelay = defaultAutoTestDelay;
            HasFeeder = defaultHasFeeder;
            SoftwareCroppingEnabled = defaultSoftwareCroppingEnabled;
            acuFillCroppingEnabled = defaultAcuFillCroppingEnabled;
            CropBackgroundThreshold = defaultCropBackgroundThreshold;
            CropMargin = defaultCropMargin;
            CropOtsuFactor = defaultCropOtsuFactor;
            SetFrameEnabled = defaultSetFrameEnabled;
            frameBottom = defaultFrameBottom;
            frameRight = defaultFrameRight;
            frameLeft = defaultFrameLeft;
            frameTop = defaultFrameTop;
            mustMatchFullSourceName = defaultMustMatchFullSourceName;
        }

        public string Source { get; private set; }
        public bool AutoTest { get; private set; }
        public long AutoTestDelay { get; private set; }
        public bool HasFeeder { get; private set; }        
        public bool SoftwareCroppingEnabled { get; private set; }        
        public double CropBackgroundThreshold { get; private set;}
        public Int32 CropMargin { get; private set; }
        public double CropOtsuFactor { get; private set; }
        public Boolean SetFrameEnabled { get; private set; }
        public Int32 frameLeft { get; private set; }
        public Int32 frameRight { get; private set; }
        public Int32 frameTop { get; private set; }
        public Int32 frameBottom { get; private set; }
        public Boolean mustMatchFullSourceName { get; private set; }
        public Boolean acuFillCroppingEnabled { get; private set; }

        private List<TwainSetting> m_Settings = new List<TwainSetting>();
        /// <summary>
        /// Returns the backing list itself, so a later LoadConfigData clears and refills the same
        /// list that callers hold.
        /// </summary>
        public List<TwainSetting> Settings { get { return m_Settings; } }

        /// <summary>
        /// Value is boxed: a TwPixelType, an Int32 or a Single, depending on how LoadConfigData
        /// parsed it.
        /// </summary>
        public struct TwainSetting { public TwCap Capability; public Object Value; }


        public void LoadConfigData(ConfigurationNode config)
        {
            // Clearing first makes a reload replace the earlier capability list instead of
            // appending to it.
            m_Settings.Clear();

            // Unlike the keys below, "source" is read without a default value.
            Source = config.GetString("source");
            AutoTest = config.GetBoolean("autoTest", defaultAutoTest);
            AutoTestDelay = config.GetInt64("autoTestDelay", defaultAutoTestDelay);
            HasFeeder = config.GetBoolean("hasFeeder", defaultHasFeeder);
            SoftwareCroppingEnabled = config.GetBoolean("softwareCroppingEnabled", defaultSoftwareCroppingEnabled);
            acuFillCroppingEnabled = config.GetBoolean("acuFillCroppingEnabled", defaultAcuFillCroppingEnabled);
            CropBackgroundThreshold = config.GetDouble("cropBackgroundThreshold", defaultCropBackgroundThreshold);
            CropMargin = config.GetInt32("cropMargin", defaultCropMargin);
            CropOtsuFactor = config.GetDouble("cropOtsuFactor", defaultCropOtsuFactor);
            SetFrameEnabled = config.GetBoolean("setFrameEnabled", defaultSetFrameEnabled);
            frameBottom = config.GetInt32("frameBottom", defaultFrameBottom);
            frameTop = config.GetInt32("frameTop", defaultFrameTop);
            frameLeft = config.GetInt32("frameLeft", defaultFrameLeft);
            frameRight = config.GetInt32("frameRight", defaultFrameRight);
            mustMatchFullSourceName = config.GetBoolean("mustMatchFullSourceName", defaultMustMatchFullSourceName);

            foreach (ConfigurationNode node in config.GetNodes("setting"))
            {
                var twSetting = new TwainSetting();
                // The capability is read by enum name, and it decides how the value is read next.
                twSetting.Capability = (TwCap)node.GetEnum("@capability", typeof(TwCap));
                switch (twSetting.Capability)
                {
                    // Pixel type is special-cased so its value is read as a TwPixelType name
                    // rather than looked up by data type.
                    case TwCap.IPixelType:
                        twSetting.Value = (TwPixelType)node.GetEnum("@value", typeof(TwPixelType));
                        break;

                    default:
                        // The declared TWAIN data type of the capability selects the parsing
                        // branch.
                        var twType = TwainSource.GetCapabilityType(twSetting.Capability);
                        switch (twType)
                        {
                            case TwType.Int8:
                            case TwType.Int16:
                            case TwType.Int32:
                            case TwType.UInt8:
                            case TwType.UInt16:
                            case TwType.UInt32:
                                // Every signed and unsigned width, from 8 to 32 bits, is stored as
                                // Int32; for example "5" for an Int16 capability becomes a boxed
                                // Int32 5.
                                twSetting.Value = node.GetInt32("@value"); break;
                            case TwType.Fix32:
                                twSetting.Value = node.GetSingle("@value"); break;
                            case TwType.Bool:
                                // Booleans are stored as the integers 1 or 0, so "true" yields 1.
                                twSetting.Value = node.GetBoolean("@value") ? 1 : 0; break;
                            default:
                                // An unsupported type aborts the load. The properties are already
                                // assigned, and any settings added before this one stay in the
                                // list.
                                throw new CaldaVelException("TwainReaderSettings: TWAIN capability type {0} not supported by software (capability {1})", twSetting.Capability, twType);
                        }
                        break;
                }
                m_Settings.Add(twSetting);
            }
        }

        /// <summary>
        /// Leaves config unchanged, so values flow only from configuration into this object.
        /// </summary>
        public void SaveConfigData(ConfigurationNode config)
        {
        }
    }
}

/*
 * Load-only configuration for the reader, read from ConfigurationNode trees. Every SaveConfigData
 * throws NotSupportedException. TORRADORReaderSettings is the root and is built for one reader
 * type. Its load picks the device node matching that type for cropping, per-light image
 * adjustments, scale level, authentication sensitivity, measured resolution and debarrel. Barcode,
 * MRZ, HR-crop and RF-toggle options come from the top node and are shared by all reader types.
 * Most values are logged only when they differ from their defaults, and each IsDefault property
 * drives a "[Default]" log line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel;

namespace CaldaVel.MiteTia.Devices2
{
    ///////////////////////////////////////////////////////////////////////////

    internal sealed class TORRADORCroppingSettings : IConfigurable
    {
        /// <summary>
        /// Defaults that the constructor applies and that IsDefault compares against.
        /// </summary>
        private const double DefaultBackgroundThreshold = 80.0;
        private const int DefaultMargin = 2;
        private const double DefaultOtsuFactor = 0.7;
        private const bool DefaultUseDevice = false;

        ///////////////////////////////////////////////////////////////////////

        public TORRADORCroppingSettings()
        {
            BackgroundThreshold = DefaultBackgroundThreshold;
            Margin = DefaultMargin;
            OtsuFactor = DefaultOtsuFactor;
            UseDevice = DefaultUseDevice;
        }

        ///////////////////////////////////////////////////////////////////////

        public void LoadConfigData(ConfigurationNode node)
        {
            Log.Info("      Cropping settings:");

            // When useDevice is true, the other three settings are not read and keep their current
            // values, which are the constructor defaults on a first load.
            UseDevice = node.GetBoolean("useDevice", false);
            if (UseDevice)
                Log.Info("        Use device = {0}", UseDevice);

            if (!UseDevice)
            {
                BackgroundThreshold = node.GetDouble("backgroundThreshold", DefaultBackgroundThreshold);
                // This is an exact double comparison, so a configured "80" equals the default 80.0
                // and is not logged.
                if (BackgroundThreshold != DefaultBackgroundThreshold)
                    Log.Info("        Background threshold = {0:F2}", BackgroundThreshold);

                Margin = node.GetInt32("margin", DefaultMargin);
                if (Margin != DefaultMargin)
                    Log.Info("        Margin = {0}", Margin);

                OtsuFactor = node.GetDouble("otsuFactor", DefaultOtsuFactor);
                if (OtsuFactor != DefaultOtsuFactor)
                    Log.Info("        Otsu factor = {0:F2}", OtsuFactor);
            }

            // IsDefault checks all four values, so useDevice=true alone is enough to suppress the
            // "[Default]" line.
            if (IsDefault)
                Log.Info("        [Default]");
        }

        public void SaveConfigData(ConfigurationNode node)
        {
            throw new NotSupportedException();
        }

        ///////////////////////////////////////////////////////////////////////

        public double BackgroundThreshold
        {
            get;
            private set;
        }

        public bool IsDefault
        {
            get
            {
                return (UseDevice == DefaultUseDevice) &&
                    (BackgroundThreshold == DefaultBackgroundThreshold) &&
                    (Margin == DefaultMargin) &&
                    (OtsuFactor == DefaultOtsuFactor);
            }
        }

        public int Margin
        {
            get;
            private set;
        }

        public double OtsuFactor
        {
            get;
            private set;
        }

        public bool UseDevice
        {
            get;
            private set;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal sealed class TORRADORImageAdjustment : IConfigurable
    {
        private const double DefaultBrightnessFactor = 1.0;
        private const double DefaultExposureFactor = 1.0;
        private const double DefaultGamma = 0.0;

        ///////////////////////////////////////////////////////////////////////

        public TORRADORImageAdjustment()
        {
            BrightnessFactor = DefaultBrightnessFactor;
            ExposureFactor = DefaultExposureFactor;
            Gamma = DefaultGamma;
            // PostProcess always exists. It is replaced in content only by LoadConfigData, and
            // only when a postProcess child is present.
            PostProcess = new TORRADORPostProcessSettings();
        }

        ///////////////////////////////////////////////////////////////////////

        public void LoadConfigData(ConfigurationNode node)
        {
            BrightnessFactor = node.GetDouble("brightnessFactor", DefaultBrightnessFactor);
            if (BrightnessFactor != DefaultBrightnessFactor)
                Log.Info("        Brightness factor = {0:F2}", BrightnessFactor);

            ExposureFactor = node.GetDouble("exposureFactor", DefaultExposureFactor);
            if (ExposureFactor != DefaultExposureFactor)
                Log.Info("        Exposure factor = {0:F2}", ExposureFactor);

            Gamma = node.GetDouble("gamma", DefaultGamma);
            if (Gamma != DefaultGamma)
                Log.Info("        Gamma = {0:F2}", Gamma);

            // The optional lookup (false) returns null rather than failing, so a missing
            // postProcess element leaves the defaults in place.
            if (node["postProcess", false] != null)
                PostProcess.LoadConfigData(node["postProcess"]);

            if (IsDefault)
                Log.Info("        [Default]");
        }

        public void SaveConfigData(ConfigurationNode node)
        {
            throw new NotSupportedException();
        }

        ///////////////////////////////////////////////////////////////////////

        public double BrightnessFactor
        {
            get;
            private set;
        }

        public double ExposureFactor
        {
            get;
            private set;
        }

        public double Gamma
        {
            get;
            private set;
        }

        public bool IsDefault
        {
            get
            {
                // An adjustment counts as default only when its nested post-process settings are
                // also default.
                return (BrightnessFactor == DefaultBrightnessFactor) &&
                    (ExposureFactor == DefaultExposureFactor) &&
                    (Gamma == DefaultGamma) &&
                    PostProcess.IsDefault;
            }
        }

        public TORRADORPostProcessSettings PostProcess
        {
            get;
            private set;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal sealed class TORRADORImageAdjustmentCollection : ICollection, IConfigurable
    {
        /// <summary>
        /// Keyed by TORRADORLight, with linear lookups. Add throws ArgumentException on a repeated
        /// key, so two imageAdjustment elements for the same light, or a second LoadConfigData
        /// call, make loading fail.
        /// </summary>
        private ListDictionary m_ImageAdjustments;

        ///////////////////////////////////////////////////////////////////////

        public TORRADORImageAdjustmentCollection()
        {
            m_ImageAdjustments = new ListDictionary();
        }

        ///////////////////////////////////////////////////////////////////////

        public void CopyTo(Array array, int index)
        {
            m_ImageAdjustments.CopyTo(array, index);
        }

        ///////////////////////////////////////////////////////////////////////

        public int Count
        {
            get
            {
                return m_ImageAdjustments.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return m_ImageAdjustments.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return m_ImageAdjustments.SyncRoot;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public IEnumerator GetEnumerator()
        {
            // The enumerator yields DictionaryEntry items whose Key is the light and whose Value
            // is the TORRADORImageAdjustment.
            return m_ImageAdjustments.GetEnumerator();
        }

        ///////////////////////////////////////////////////////////////////////

        public void LoadConfigData(ConfigurationNode node)
        {
            foreach (ConfigurationNode child in node.GetNodes("imageAdjustment"))
            {
                // The light comes from the element's "light" attribute and must name a
                // TORRADORLight value.
                TORRADORLight light = (TORRADORLight)child.GetEnum("@light", typeof(TORRADORLight));

                Log.Info("      Image adjustments ({0}):", light);

                TORRADORImageAdjustment adjustment = new TORRADORImageAdjustment();
                adjustment.LoadConfigData(child);

                m_ImageAdjustments.Add(light, adjustment);
            }
        }

        public void SaveConfigData(ConfigurationNode node)
        {
            throw new NotSupportedException();
        }

        ///////////////////////////////////////////////////////////////////////

        public TORRADORImageAdjustment this[TORRADORLight light]
        {
            get
            {
                // ListDictionary returns null for a missing key, so a light without a configured
                // entry yields null here.
                return (TORRADORImageAdjustment)m_ImageAdjustments[light];
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal sealed class TORRADORReaderSettings : IConfigurable
    {
        private const bool DefaultEnableLogging = false;
        private const TORRADORImageScaleLevel DefaultImageScaleLevel = TORRADORImageScaleLevel.FullResolution;
        private const bool DefaultReadMrz = true;
        private const bool DefaultUseHRCrop = true;
        private const int DefaultResolution = 0;
        private const bool DefaultMeasuredResolution = true;
        private const bool DefaultToggleRFBetweenReads = true;

        ///////////////////////////////////////////////////////////////////////

        public TORRADORReaderSettings(TORRADORReaderType readerType)
        {
            Barcode = new TORRADORBarcodeSettings();
            Cropping = new TORRADORCroppingSettings();
            EnableLogging = DefaultEnableLogging;
            ImageAdjustments = new TORRADORImageAdjustmentCollection();
            ImageScaleLevel = DefaultImageScaleLevel;
            // SYSTEM_AUTH_SENS means no reader-specific value was given; the load step treats it
            // as "use the system sensitivity".
            ReaderAuthSensitivity = ReaderAuthenticationSensitivity.SYSTEM_AUTH_SENS;
            ReaderType = readerType;
            ReadMrz = DefaultReadMrz;
            UseHRCrop = DefaultUseHRCrop;
            Resolution = DefaultResolution;
            MeasuredResolution = DefaultMeasuredResolution;
            // needsDebarrel itself keeps its default false until a load finds the tag.
            needsDebarrelExist = false;
        }

        ///////////////////////////////////////////////////////////////////////

        public void LoadConfigData(ConfigurationNode node)
        {
            Log.Info("    Reader settings:");

            EnableLogging = node.GetBoolean("enableLogging", false);
            if (EnableLogging)
                Log.Info("      Enable logging = {0}", EnableLogging);

            // This selects the device element whose readerType attribute equals the enum name, for
            // example "devices/device[@readerType='X']" for type X. readerNode is used without a
            // null check, so that element is expected to exist.
            string path = String.Format("devices/device[@readerType='{0}']", ReaderType);
            ConfigurationNode readerNode = node[path];

            if (readerNode["cropping", false] != null)
                Cropping.LoadConfigData(readerNode["cropping"]);

            if (readerNode["imageAdjustments", false] != null)
                ImageAdjustments.LoadConfigData(readerNode["imageAdjustments"]);

            // A missing or absent imageScaleLevel falls back to FullResolution, the same value as
            // DefaultImageScaleLevel.
            ImageScaleLevel = (TORRADORImageScaleLevel)readerNode.GetEnum("imageScaleLevel", typeof(TORRADORImageScaleLevel),
                TORRADORImageScaleLevel.FullResolution);

            if (ImageScaleLevel != DefaultImageScaleLevel)
                Log.Info("      Image scale level = {0}", ImageScaleLevel);

            // Reader Authentication Senstivity - Use the system default if the setting isn't set
            ReaderAuthSensitivity = (ReaderAuthenticationSensitivity)
                readerNode.GetEnum("ReaderAuthenticationSensitivity", typeof(ReaderAuthenticationSensitivity), ReaderAuthenticationSensitivity.SYSTEM_AUTH_SENS);
            if (ReaderAuthSensitivity == ReaderAuthenticationSensitivity.SYSTEM_AUTH_SENS)
            {
                Log.Info("      Reader Authentication Sensitivity is not set, system authentication sensitivity will be used");
            }
            else
            {
                Log.Info("      Reader Authentication Sensitivity = {0}", ReaderAuthSensitivity);
            }

            // Unlike most settings, this is logged whether or not it differs from the default.
            MeasuredResolution = readerNode.GetBoolean("MeasuredResolution", DefaultMeasuredResolution);
            Log.Info("      Measured Resolution = {0}", MeasuredResolution);

            // Debarrel - not required tag
            needsDebarrelExist = false;
            // The tag is optional. GetBoolean without a default is treated as failing when the tag
            // is absent, and any exception is swallowed and recorded as "not present". Callers
            // should read needsDebarrel only when needsDebarrelExist is true; otherwise it keeps
            // its earlier value.
            try
            {
                needsDebarrel = readerNode.GetBoolean("needsDebarrel");
                needsDebarrelExist = true;
                Log.Info("      Needs Debarrel = {0}", needsDebarrel);
            }
            catch
            {
                needsDebarrelExist = false;
            }


            // The settings below are read from the top node, not from readerNode, so they apply to
            // every reader type.
            if (node["barcodeSettings", false] != null)
                Barcode.LoadConfigData(node["barcodeSettings"]);

            ReadMrz = node.GetBoolean("readMrz", DefaultReadMrz);
            if (ReadMrz != DefaultReadMrz)
                Log.Info("      Read MRZ = {0}", ReadMrz);

            UseHRCrop = node.GetBoolean("useHRCrop", DefaultUseHRCrop);
            if (UseHRCrop != DefaultUseHRCrop)
                Log.Info("      Use HR Crop = {0}", UseHRCrop);

            // ToggleRFBetweenReads is assigned only here; the constructor leaves it at false until
            // a load runs.
            ToggleRFBetweenReads = node.GetBoolean("toggleRFBetweenReads", DefaultToggleRFBetweenReads);
            if (ToggleRFBetweenReads != DefaultToggleRFBetweenReads)
                Log.Info("      Toggle RF Between Reads = {0}", ToggleRFBetweenReads);
        }

        public void SaveConfigData(ConfigurationNode node)
        {
            throw new NotSupportedException();
        }

        ///////////////////////////////////////////////////////////////////////

        public TORRADORBarcodeSettings Barcode
        {
            get;
            private set;
        }

        public TORRADORCroppingSettings Cropping
        {
            get;
            private set;
        }

        public bool EnableLogging
        {
            get;
            private set;
        }

        public TORRADORImageAdjustmentCollection ImageAdjustments
        {
            get;
            private set;
        }

        public TORRADORImageScaleLevel ImageScaleLevel
        {
            get;
            private set;
        }

        public ReaderAuthenticationSensitivity ReaderAuthSensitivity
        {
            get;
            private set;
        }

        public TORRADORReaderType ReaderType
        {
            get;
            private set;
        }

        public bool ReadMrz
        {
            get;
            private set;
        }

        public bool UseHRCrop
        {
            get;
            private set;
        }

        public bool ToggleRFBetweenReads
        {
            get;
            private set;
        }

        /// <summary>
        /// This is meaningful only when needsDebarrelExist is true.
        /// </summary>
        public bool needsDebarrel
        {
            get;
            private set;
        }

        public bool needsDebarrelExist
        {
            get;
            private set;
        }

        public int Resolution
        {
            get;
            private set;
        }

        public bool MeasuredResolution
        {
            get;
            private set;
        }

    }
}

using System;
using System.Collections;
using System.Collections.Specialized;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel;

namespace CaldaVel.MiteTia.Devices2
{
    /// <summary>
    /// The TORRADOR reader models, told apart by their firmware id (see GetReaderType).
    /// </summary>
    internal enum TORRADORReaderType
    {
        /// <summary>
        /// First member, so it is the value of default(TORRADORReaderType) and of an unset field.
        /// </summary>
        Unknown,
        ID450Rev1,
        ID450Rev2,
        RTE8450,
        RTE8450HS,
        AT9000Rev1,
        AT9000Rev2,
        AT9000MK2,
        AT9000MK2HR,
        AT9000MK2FX3,
        KR9000,
        KR9000FX3,
        CR5400,
        CR5400FX3,
        AT10K,
        AT10KHR,
        AT10KHR550,
        QS1000Rev1,
        QS1000Rev2,
        QS2000,
        Kiosk
    }

    /// <summary>
    /// Scale of the images delivered by the reader.
    /// </summary>
    internal enum TORRADORImageScaleLevel
    {
        /// <summary>
        /// First member and DefaultImageScaleLevel, so an unset TORRADORImageScaleLevel means full
        /// resolution.
        /// </summary>
        FullResolution,
        HighResolution,
        MediumResolution,
        LowResolution
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Which barcode plug-ins the reader loads (&lt;barcodeSettings&gt;).
    /// </summary>
    internal sealed class TORRADORBarcodeSettings : IConfigurable
    {
        public void LoadConfigData(ConfigurationNode node)
        {
            // Every symbology is off unless its flag is present and true. With no flags set,
            // IsEnabled is false.
            Read1D = node.GetBoolean("read1D", false);
            ReadAztec = node.GetBoolean("readAztec", false);
            ReadDataMatrix = node.GetBoolean("readDataMatrix", false);
            ReadPDF417 = node.GetBoolean("readPDF417", false);
            ReadQRCode = node.GetBoolean("readQRCode", false);
            Log.Info("      Barcodes: 1D = {0}, Aztec = {1}, DataMatrix = {2}, PDF417 = {3}, QRCode = {4}", Read1D, ReadAztec, ReadDataMatrix, ReadPDF417, ReadQRCode);
        }

        public void SaveConfigData(ConfigurationNode node)
        {
            throw new NotSupportedException();
        }

        public bool IsEnabled
        {
            get { return Read1D || ReadAztec || ReadDataMatrix || ReadPDF417 || ReadQRCode; }
        }

        public bool Read1D { get; private set; }
        public bool ReadAztec { get; private set; }
        public bool ReadDataMatrix { get; private set; }
        public bool ReadPDF417 { get; private set; }
        public bool ReadQRCode { get; private set; }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Post-processing of a snapshot (&lt;postProcess&gt; of an image adjustment).
    /// </summary>
    internal sealed class TORRADORPostProcessSettings : IConfigurable
    {
        public void LoadConfigData(ConfigurationNode node)
        {
            // All flags default to false, so a <postProcess> element with no children still leaves
            // IsDefault true.
            Normalize = node.GetBoolean("normalize", false);
            TrueColor = node.GetBoolean("trueColor", false);
            AlignTopBottom = node.GetBoolean("alignTopBottom", false);
        }

        public void SaveConfigData(ConfigurationNode node)
        {
            throw new NotSupportedException();
        }

        public bool Normalize { get; private set; }
        public bool TrueColor { get; private set; }
        public bool AlignTopBottom { get; private set; }

        public bool IsDefault
        {
            get { return !Normalize && !TrueColor && !AlignTopBottom; }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The exposure calibrated for one light.
    /// </summary>
    internal struct TORRADORCalibration
    {
        public TORRADORLight Light;
        public double Exposure;
    }

    /// <summary>
    /// The calibrated exposures of a reader, keyed by light; saved as {serial}-V7-CalibrationSettings.xml.
    /// </summary>
    internal sealed class TORRADORCalibrationSettings : IEnumerable, IConfigurable
    {
        /// <summary>
        /// ListDictionary enumerates in insertion order, and SaveConfigData writes entries in that
        /// order.
        /// </summary>
        private readonly ListDictionary m_Calibrations = new ListDictionary();

        public bool Contains(TORRADORLight light)
        {
            return m_Calibrations.Contains(light);
        }

        public void Add(TORRADORLight light, TORRADORCalibration calibration)
        {
            // Throws if the light already has an entry. Use the indexer to replace one.
            m_Calibrations.Add(light, calibration);
        }

        public TORRADORCalibration this[TORRADORLight light]
        {
            // A missing light yields null, and unboxing null into the struct throws. Check
            // Contains first.
            get { return (TORRADORCalibration)m_Calibrations[light]; }
            set { m_Calibrations[light] = value; }
        }

        public int Count
        {
            get { return m_Calibrations.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_Calibrations.GetEnumerator();
        }

        public void LoadConfigData(ConfigurationNode node)
        {
            foreach (ConfigurationNode child in node.GetNodes("calibration"))
            {
                TORRADORCalibration calibration = new TORRADORCalibration();
                calibration.Light = (TORRADORLight)child.GetEnum("@light", typeof(TORRADORLight));
                calibration.Exposure = child.GetDouble("@exposure");
                // The indexer replaces any existing entry, so repeated lights keep the last
                // <calibration> and loading merges into the current entries.
                m_Calibrations[calibration.Light] = calibration;
            }
        }

        public void SaveConfigData(ConfigurationNode node)
        {
            foreach (DictionaryEntry entry in m_Calibrations)
            {
                TORRADORCalibration calibration = (TORRADORCalibration)entry.Value;
                ConfigurationNode child = node.AddNode("calibration");
                child.AddValue("@light", calibration.Light.ToString());
                // Invariant culture keeps "." as the decimal separator on every locale, e.g. 12.5
                // is written as "12.5", never "12,5".
                child.AddValue("@exposure", calibration.Exposure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// A rear-side image captured together with the front (two-sided readers), held until it is requested.
    /// </summary>
    internal sealed class TORRADORRearImageCapture
    {
        public TORRADORRearImageCapture(DocumentLighting lighting, DocumentCaptureSettings settings)
        {
            Lighting = lighting;
            Settings = settings;
        }

        public DocumentLighting Lighting { get; private set; }
        public DocumentCaptureSettings Settings { get; private set; }
        /// <summary>
        /// Null until assigned after construction. Only Lighting and Settings are fixed by the
        /// constructor.
        /// </summary>
        public FastBitmap Bitmap { get; set; }
        public bool Requested { get; set; }
    }
}

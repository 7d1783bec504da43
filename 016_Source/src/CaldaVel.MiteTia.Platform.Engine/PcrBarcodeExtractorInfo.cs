/*
 * Reads the PCR barcode extraction options from a setting collection once and exposes them
 * read-only. The options are image inversion, garbage and texture removal, a rotation angle in
 * degrees, and the barcode type and orientation to search for.
 */
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    sealed class PcrBarcodeExtractorInfo
    {
        #region Private Members
        bool m_Inverted = false;
        bool m_RemoveGarbage = false;
        bool m_RemoveTexture = false;
        /// <summary>
        /// The angle is kept as a double, but the extractor casts it to int both when creating the
        /// engine extractor and when setting the barcode region, so 90.7 becomes 90.
        /// </summary>
        double m_OrientationAngle = 0.0; // In degrees
        
        // Default settings are to search for all barcode types and orientations
        CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeTypeEnum m_BarcodeType = CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeTypeEnum.DefaultSearch;
        CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeOrientationEnum m_BarcodeOrientation = CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeOrientationEnum.Default;
        #endregion

        #region Constructor/Destructor
        public PcrBarcodeExtractorInfo(ISettingCollection settings)
        {
            // Null settings keep every default shown above.
            if (settings != null)
            {
                // The first four keys fall back to literal defaults equal to the initializers, and
                // the two enum keys fall back to the current field values; either way, a missing
                // key leaves its default in place.
                m_OrientationAngle = settings.Get<double>("orientationAngle",0.0);
                m_Inverted = settings.Get<bool>("inverted", false);
                m_RemoveGarbage = settings.Get<bool>("removeGarbage", false);
                m_RemoveTexture = settings.Get<bool>("removeTexture", false);
                m_BarcodeType = settings.Get<CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeTypeEnum>("barcodeType", m_BarcodeType);
                m_BarcodeOrientation = settings.Get<CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeOrientationEnum>("barcodeOrientation", m_BarcodeOrientation);
            }
        }
        #endregion

        #region Public Properties

        public double OrientationAngle
        {
            get { return m_OrientationAngle; }
        }

        public bool Inverted
        {
            get { return m_Inverted; }
        }

        public bool RemoveGarbage
        {
            get { return m_RemoveGarbage; }
        }

        public bool RemoveTexture
        {
            get { return m_RemoveTexture; }
        }

        public CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeTypeEnum BarcodeType
        {
            get { return m_BarcodeType; }
        }

        public CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeOrientationEnum BarcodeOrientation
        {
            get { return m_BarcodeOrientation; }
        }
        #endregion
    }
}

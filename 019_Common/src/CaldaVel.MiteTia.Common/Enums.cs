/*
 * Value sets for scanned documents and their holders: barcode types, document sides, face and hair
 * attributes, MRZ location methods, reader authentication sensitivity, physical sizes and UI
 * languages. Many enums give several names to one value, so names that share a value compare equal
 * and parse to the same value. Most numbering is explicit, so values do not always follow
 * declaration order.
 */
using System;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Each short name equals its Barcode1D_ or Barcode2D_ counterpart, e.g. Codabar and
    /// Barcode1D_Codabar are both 1; Code972 (13) and MicroPDF417 (14) have no alias.
    /// </summary>
    public enum DocumentBarcodeType
    {
        // Alias members are placed so that ToString() keeps printing the original member names.
        Undefined = Unknown,
        Unknown = 0,
        Unspecified = Unknown,
        Barcode1D_Codabar = 1,
        Codabar = Barcode1D_Codabar,
        /// <summary>
        /// IsbtCode128 and Code128 are both 2, so a stored value cannot tell ISBT Code 128 apart
        /// from plain Code 128.
        /// </summary>
        Code128 = Barcode1D_Code128,
        IsbtCode128 = Barcode1D_Code128,
        Barcode1D_Code128 = 2,
        Code39 = Barcode1D_Code39,
        Barcode1D_Code39 = 3,
        Code93 = Barcode1D_Code93,
        Barcode1D_Code93 = 4,
        /// <summary>
        /// Barcode1D_EAN (5) is the one prefixed member with no short alias.
        /// </summary>
        Barcode1D_EAN = 5,
        Barcode1D_IATA2of5 = 6,
        IATA2of5 = Barcode1D_IATA2of5,
        Industrial2of5 = Barcode1D_Industrial2of5,
        Barcode1D_Industrial2of5 = 7,
        Interleaved2of5 = Barcode1D_Interleaved2of5,
        Barcode1D_Interleaved2of5 = 8,
        ITF = Barcode1D_Interleaved2of5,
        Barcode2D_Aztec = 9,
        Aztec = Barcode2D_Aztec,
        Barcode2D_DataMatrix = 10,
        DataMatrix = Barcode2D_DataMatrix,
        Barcode2D_PDF417 = 11,
        PDF417 = Barcode2D_PDF417,
        Pdf417 = Barcode2D_PDF417,
        QRCode = Barcode2D_QRCode,
        Barcode2D_QRCode = 12,
        QR = Barcode2D_QRCode,
        Qr = Barcode2D_QRCode,
        Code972 = 13,
        MicroPDF417 = 14
    }

    public enum DocumentSide
    {
        Front = 0,
        Back = 1,
        /// <summary>
        /// Rear and Back are both 1.
        /// </summary>
        Rear = Back
    }

    public enum Expression
    {
        Unspecified = 0,
        Neutral,
        SmileClosedJaw,
        SmileOpenJaw,
        RaisedEyebrows,
        EyesLookingAway,
        Squinting,
        Frowning,
    }

    public enum EyeColor
    {
        Unspecified = 0,
        Black,
        Blue,
        Brown,
        Gray,
        Green,
        MultiColored,
        Pink,
        OtherOrUnknown
    }

    public enum FaceImageType
    {
        Basic = 0,
        FullFrontal = 1,
        TokenFrontal = 2
    }

    /// <summary>
    /// Each member is a separate bit, so masks combine with |, e.g. Glasses | Beard = 10;
    /// FeaturesSpecified alone (1) is a different mask from None (0).
    /// </summary>
    [Flags]
    public enum FeatureMask
    {
        None = 0,
        FeaturesSpecified = 1,
        Glasses = 2,
        Moustache = 4,
        Beard = 8,
        TeethVisible = 16,
        Blink = 32,
        MouthOpen = 64,
        LeftEyePatch = 128,
        RightEyePatch = 256,
        DarkGlasses = 512,
        MedicalCondition = 1024
    }

    public enum Gender
    {
        Unspecified = 0,
        Male,
        Female,
        /// <summary>
        /// Unknown (3) and Unspecified (0, the default of an unset field) are distinct values.
        /// </summary>
        Unknown
    }

    public enum HairColor
    {
        Unspecified = 0,
        Bald,
        Black,
        Blonde,
        Brown,
        Gray,
        White,
        Red,
        Green,
        Blue,
        /// <summary>
        /// UnknownOrOther sits at 255 rather than following Blue (9), so 10 to 254 carry no name.
        /// </summary>
        UnknownOrOther = 255
    }

    public enum MRZLocationMethod
    {
        Legacy = 0,
        /// <summary>
        /// Default is Legacy (0) and Enhanced is HoughLineDetect (1); LegacyClip (2) has no alias.
        /// </summary>
        Default = Legacy,
        HoughLineDetect = 1,
        Enhanced = HoughLineDetect,
        LegacyClip = 2
    }

    /// <summary>
    /// Numbers do not follow sensitivity order (Low 0, Normal 1, High 2, VeryLow 3, None 4), so
    /// comparing with &lt; or &gt; does not rank sensitivity.
    /// </summary>
    public enum ReaderAuthenticationSensitivity
    {
        // Alias members are placed so that ToString() keeps printing the original member names.
        Off = None,
        None = 4,
        VeryLow = 3,
        Low = 0,
        Normal = 1,
        /// <summary>
        /// HIGH1 is High (2), just as Working is Low (0) and Better is Normal (1).
        /// </summary>
        HIGH1 = High,
        High = 2,
        Working = Low,
        Better = Normal,
        // The system-wide setting applies.
        Unspecified = 5,
        SYSTEM_AUTH_SENS = Unspecified
    }

    public enum StandardSize
    {
        /// <summary>
        /// Values fall in separate ranges (80, 101 to 103, 201 to 203, 500), so looping over a
        /// numeric range visits unnamed values.
        /// </summary>
        Unknown = 0,
        Undefined = Unknown,
        CR80 = 80,
        PlasticCard = CR80,
        ID1 = 101,
        Size101 = ID1,
        ID2 = 102,
        ID3 = 103,
        Letter = 201,
        CheckCurrency = 202,
        Check = CheckCurrency,
        PortraitA4 = 203,
        Custom = 500
    }

    /// <summary>
    /// Values are implicit, running from Arabic 0 to Windows 12, so inserting a member shifts every
    /// later value.
    /// </summary>
    public enum SupportedLanguagesEnum
    {
        Arabic = 0,
        Czech,
        Dutch,
        English,
        French,
        German,
        Greek_Greece,
        Italian,
        Portuguese_Brazil,
        Russian_Russia,
        Spanish,
        Turkish,
        Windows
    }
}

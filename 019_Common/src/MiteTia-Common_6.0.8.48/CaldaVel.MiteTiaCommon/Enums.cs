using System;

namespace CaldaVel.MiteTia.Common
{
    public enum DocumentBarcodeType
    {
        Unknown = 0,
        Barcode1D_Codabar = 1,
        Barcode1D_Code128 = 2,
        Barcode1D_Code39 = 3,
        Barcode1D_Code93 = 4,
        Barcode1D_EAN = 5,
        Barcode1D_IATA2of5 = 6,
        Barcode1D_Industrial2of5 = 7,
        Barcode1D_Interleaved2of5 = 8,
        Barcode2D_Aztec = 9,
        Barcode2D_DataMatrix = 10,
        Barcode2D_PDF417 = 11,
        Barcode2D_QRCode = 12
    }

    public enum DocumentSide
    {
        Front = 0,
        Back = 1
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
        UnknownOrOther = 255
    }

    public enum MRZLocationMethod
    {
        Legacy = 0,
        HoughLineDetect = 1
    }

    public enum ReaderAuthenticationSensitivity
    {
        None = 4,
        VeryLow = 3,
        Low = 0,
        Normal = 1,
        High = 2
    }

    public enum StandardSize
    {
        Unknown = 0,
        CR80 = 80,
        ID1 = 101,
        ID2 = 102,
        ID3 = 103,
        Letter = 201,
        CheckCurrency = 202,
        Custom = 500
    }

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

/*
 * Holds integer constants for ASN.1 tag classes and universal tag numbers. The class is abstract
 * and has a protected constructor, so its values are reached through the type name and not through
 * an instance.
 */
namespace Ozone.MRTD.ChipData.LDS.TLV
{
    /// <summary>
    /// Constants for ASN.1 parsing. 
    /// </summary>
    /// <remarks>
    /// This class is not supposed to be instantiated.
    /// 
    /// Almost all the constants in this class were copied from 
    /// BouncyCastle jar compilation for C#.
    /// </remarks>
    public abstract class ASN1Constants
    {
        #region different classes of asn1 tags defined by them

        /// <summary>
        /// Class numbers are the top two bits of an identifier octet, shifted down to the range
        /// 0–3. For example, 0x5F has top bits 01, which gives APPLICATION_CLASS.
        /// </summary>
        public const int UNIVERSAL_CLASS = 0;
        public const int APPLICATION_CLASS = 0x01;
        public const int CONTEXT_SPECIFIC_CLASS = 0x02;
        public const int PRIVATE_CLASS = 0x03;

        #endregion

        #region some definitions from BouncyCastle

        // ASN.1 Universal Types
        public const int BOOLEAN_TYPE_TAG = 1;
        public const int INTEGER_TYPE_TAG = 2;
        public const int BIT_STRING_TYPE_TAG = 3;
        public const int OCTET_STRING_TYPE_TAG = 4;
        public const int NULL_TYPE_TAG = 5;
        public const int OBJECT_IDENTIFIER_TYPE_TAG = 6;
        public const int OBJECT_DESCRIPTOR_TYPE_TAG = 7;
        public const int EXTERNAL_TYPE_TAG = 8;
        public const int REAL_TYPE_TAG = 9;
        public const int ENUMERATED_TYPE_TAG = 10;
        public const int EMBEDDED_PDV_TYPE_TAG = 11;
        public const int UTF8_STRING_TYPE_TAG = 12;
        /// <summary>
        /// Universal numbers cover only the low tag bits. A SEQUENCE encoded with the constructed
        /// bit set appears on the wire as 0x30, and a SET appears as 0x31.
        /// </summary>
        public const int SEQUENCE_TYPE_TAG = 16;
        public const int SET_TYPE_TAG = 17;
        public const int NUMERIC_STRING_TYPE_TAG = 18;
        public const int PRINTABLE_STRING_TYPE_TAG = 19;
        public const int T61_STRING_TYPE_TAG = 20;
        public const int IA5_STRING_TYPE_TAG = 22;
        public const int UTC_TIME_TYPE_TAG = 23;
        public const int GENERALIZED_TIME_TYPE_TAG = 24;
        public const int GRAPHIC_STRING_TYPE_TAG = 25;
        public const int VISIBLE_STRING_TYPE_TAG = 26;
        public const int GENERAL_STRING_TYPE_TAG = 27;
        public const int UNIVERSAL_STRING_TYPE_TAG = 28;
        public const int BMP_STRING_TYPE_TAG = 30;

        #endregion

        /// <summary>
        /// The constructor is protected so the abstract class can still be derived from while
        /// direct construction is ruled out.
        /// </summary>
        protected ASN1Constants()
        {
        }
    }
}

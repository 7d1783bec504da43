/*
 * Splits a single BER identifier octet into its class, its primitive or constructed flag and its
 * tag number. Universal-class numbers are mapped onto the known type enumeration so that decoders
 * can switch on a type. ToString renders the tag as a dump prints it: universal types by name,
 * context-specific tags as a bracketed number, and any other class as the class name with a hex
 * number.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace RevealID.ViewModel.Data
{
    /// <summary>
    /// Represents ASN.1 node tag.
    /// </summary>
    sealed class Asn1Tag
    {
        /// <summary>
        /// The values are the two top bits of the identifier octet after a right shift by six.
        /// </summary>
        public enum TagClass
        {
            Universal   = 0x00,
            Application = 0x01,
            Context     = 0x02,
            Private     = 0x03
        }

        /// <summary>
        /// The values equal the masked bit 0x20 itself, so the masked octet casts directly without
        /// shifting.
        /// </summary>
        public enum TagEncoding
        {
            Primitive   = 0x0,
            Constructed = 0x20
        }

        /// <summary>
        /// The numbers match the universal tag numbers held in the low five bits; 13 to 15, 29 and
        /// 31 have no member.
        /// </summary>
        public enum TagEncodingType
        {
            EndOfContents       = 0,
            Boolean             = 1,
            Integer             = 2,
            BitString           = 3,
            OctetString         = 4,
            Null                = 5,
            Oid                 = 6,
            ObjDescriptor       = 7,
            External            = 8,
            Real                = 9,
            Enumerated          = 10,
            EmbeddedPdv         = 11,
            Utf8String          = 12,
            Sequence            = 16,
            Set                 = 17,
            NumericString       = 18,
            PrintableString     = 19,
            T61String           = 20,
            VideotexString      = 21,
            Ia5String           = 22,
            UtcTime             = 23,
            GeneralizedTime     = 24,
            GraphicString       = 25,
            VisibleString       = 26,
            GeneralString       = 27,
            UniversalString     = 28,
            BmpString           = 30,

            /// <summary>
            /// Used for every non-universal tag, where the low five bits carry no universal type
            /// meaning.
            /// </summary>
            NotApplicable = 0xff
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TagClass _class;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TagEncoding _encoding;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _number;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TagEncodingType _encodingType;

        /// <summary>
        /// Creates a new ASN.1 tag.
        /// </summary>
        /// <param name="identifier"> OID encoded as byte array. </param>
        public Asn1Tag(byte identifier)
        {
            // For 0x30 the class bits are 00 (Universal), bit 0x20 is set (Constructed) and the
            // number is 16, so EncodingType becomes Sequence. For 0xA0 the result is Context,
            // Constructed, number 0.
            _class = (TagClass)(identifier >> 6);
            _encoding = (TagEncoding)(identifier & 0x20);
            _number = (identifier & 0x1f);

            _encodingType = TagEncodingType.NotApplicable;
            if (_class == TagClass.Universal)
                _encodingType = (TagEncodingType)_number;
        }

        public override string ToString()
        {
            switch (_class)
            {
                case TagClass.Universal:
                    switch (_encodingType)
                    {
                        case TagEncodingType.EndOfContents: return "EOC";
                        case TagEncodingType.Boolean: return "BOOLEAN";
                        case TagEncodingType.Integer: return "INTEGER";
                        case TagEncodingType.BitString: return "BIT STRING";
                        case TagEncodingType.OctetString: return "OCTET STRING";
                        case TagEncodingType.Null: return "NULL";
                        case TagEncodingType.Oid: return "OBJECT IDENTIFIER";
                        case TagEncodingType.ObjDescriptor: return "ObjectDescriptor";
                        case TagEncodingType.External: return "EXTERNAL";
                        case TagEncodingType.Real: return "REAL";
                        case TagEncodingType.Enumerated: return "ENUMERATED";
                        case TagEncodingType.EmbeddedPdv: return "EMBEDDED_PDV";
                        case TagEncodingType.Utf8String: return "UTF8String";
                        case TagEncodingType.Sequence: return "SEQUENCE";
                        case TagEncodingType.Set: return "SET";
                        case TagEncodingType.NumericString: return "NumericString";
                        case TagEncodingType.PrintableString: return "PrintableString";
                        case TagEncodingType.T61String: return "T61String";
                        case TagEncodingType.VideotexString: return "VideotexString";
                        case TagEncodingType.Ia5String: return "IA5String";
                        case TagEncodingType.UtcTime: return "UTCTime";
                        case TagEncodingType.GeneralizedTime: return "GeneralizedTime";
                        case TagEncodingType.GraphicString: return "GraphicString";
                        case TagEncodingType.VisibleString: return "VisibleString";
                        case TagEncodingType.GeneralString: return "GeneralString";
                        case TagEncodingType.UniversalString: return "UniversalString";
                        case TagEncodingType.BmpString: return "BMPString";

                        // Reached for universal numbers that have no enum member, since the cast
                        // in the constructor accepts any value from 0 to 31.
                        default:
                            return "UNKNOWN";
                    }

                // Context tags print as [n], so 0xA1 shows as [1].
                case TagClass.Context:
                    return string.Format("[{0}]", _number);

                // Application and Private tags print as the enum name and two hex digits; for
                // example, 0x61 gives Application_0x01.
                default:
                    return string.Format("{0}_0x{1:x2}", _class, _number);
            }
        }

        #region Properties
        public TagClass Class
        {
            get { return _class; }
        }

        public TagEncoding Encoding
        {
            get { return _encoding; }
        }

        /// <summary>
        /// Any tag outside the universal class reports NotApplicable, so comparing it against
        /// universal members never matches a context, application or private tag.
        /// </summary>
        public TagEncodingType EncodingType
        {
            get { return _encodingType; }
        }

        public int Number
        {
            get { return _number; }
        }
        #endregion
    }
}

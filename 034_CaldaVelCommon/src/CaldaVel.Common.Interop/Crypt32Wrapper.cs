/*
 * Declares P/Invoke bindings to crypt32.dll and the numeric constants they take. CryptQueryObject
 * opens an object and returns a message handle in phMsg. CryptMsgGetParam reads typed parameters
 * from that handle, and CryptMsgClose releases it. The flag enums are derived from the value enums
 * by shifting 1 left by each value, so every content or format type owns one bit and the types can
 * be OR-ed into an accepted set. Output pointers declared as IntPtr may be passed as IntPtr.Zero
 * when the caller does not want that result. Only the message handle comes back through an out
 * parameter.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace CaldaVel.Common.Interop
{
    /// <summary>
    /// wrapped methods of crypt32.dll used to pull the signature object identifiers
    /// </summary>
    internal static class Crypt32Import
    {
        // Contains CryptAPI methods
        #region enums
        public enum CERT_QUERY_CONTENT : int
        {
           /// <summary>
           /// These are the values crypt32 reports as the detected content type; the matching FLAG
           /// enum is built from them for the expected-types mask.
           /// </summary>
           CERT_QUERY_CONTENT_CERT =1,
           CERT_QUERY_CONTENT_CTL =2,
           CERT_QUERY_CONTENT_CRL =3,
           CERT_QUERY_CONTENT_SERIALIZED_STORE =4,
           CERT_QUERY_CONTENT_SERIALIZED_CERT =5,
           CERT_QUERY_CONTENT_SERIALIZED_CTL =6,
           CERT_QUERY_CONTENT_SERIALIZED_CRL =7,
           CERT_QUERY_CONTENT_PKCS7_SIGNED =8,
           CERT_QUERY_CONTENT_PKCS7_UNSIGNED =9,
           CERT_QUERY_CONTENT_PKCS7_SIGNED_EMBED =10,
           CERT_QUERY_CONTENT_PKCS10 =11,
           CERT_QUERY_CONTENT_PFX =12,
           CERT_QUERY_CONTENT_CERT_PAIR =13
        }

        [Flags]
        public enum CERT_QUERY_CONTENT_FLAG : int
        {
            /// <summary>
            /// Each flag is 1 shifted by its content value. For example, PKCS7_SIGNED_EMBED is 10,
            /// so its flag is 1 &lt;&lt; 10 = 1024, and CERT is 1 &lt;&lt; 1 = 2. Bit 0 is
            /// therefore never used.
            /// </summary>
            CERT_QUERY_CONTENT_FLAG_CERT =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_CERT,
            CERT_QUERY_CONTENT_FLAG_CTL =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_CTL,
            CERT_QUERY_CONTENT_FLAG_CRL =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_CRL,
            CERT_QUERY_CONTENT_FLAG_SERIALIZED_STORE =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_SERIALIZED_STORE,
            CERT_QUERY_CONTENT_FLAG_SERIALIZED_CERT =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_SERIALIZED_CERT,
            CERT_QUERY_CONTENT_FLAG_SERIALIZED_CTL =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_SERIALIZED_CTL,
            CERT_QUERY_CONTENT_FLAG_SERIALIZED_CRL =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_SERIALIZED_CRL,
            CERT_QUERY_CONTENT_FLAG_PKCS7_SIGNED =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_PKCS7_SIGNED,
            CERT_QUERY_CONTENT_FLAG_PKCS7_UNSIGNED =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_PKCS7_UNSIGNED,
            CERT_QUERY_CONTENT_FLAG_PKCS7_SIGNED_EMBED =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_PKCS7_SIGNED_EMBED,
            CERT_QUERY_CONTENT_FLAG_PKCS10 =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_PKCS10,
            CERT_QUERY_CONTENT_FLAG_PFX =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_PFX,
            CERT_QUERY_CONTENT_FLAG_CERT_PAIR =1 << (int)CERT_QUERY_CONTENT.CERT_QUERY_CONTENT_CERT_PAIR,
            /// <summary>
            /// OR of the thirteen bits 1 &lt;&lt; 1 through 1 &lt;&lt; 13, which is 0x3FFE (16382),
            /// so every listed content type is accepted.
            /// </summary>
            CERT_QUERY_CONTENT_FLAG_ALL = 
                 CERT_QUERY_CONTENT_FLAG_CERT             | 
                 CERT_QUERY_CONTENT_FLAG_CTL              |
                 CERT_QUERY_CONTENT_FLAG_CRL              |
                 CERT_QUERY_CONTENT_FLAG_SERIALIZED_STORE |
                 CERT_QUERY_CONTENT_FLAG_SERIALIZED_CERT  |
                 CERT_QUERY_CONTENT_FLAG_SERIALIZED_CTL   |
                 CERT_QUERY_CONTENT_FLAG_SERIALIZED_CRL   |
                 CERT_QUERY_CONTENT_FLAG_PKCS7_SIGNED     |
                 CERT_QUERY_CONTENT_FLAG_PKCS7_UNSIGNED   |
                 CERT_QUERY_CONTENT_FLAG_PKCS7_SIGNED_EMBED  |
                 CERT_QUERY_CONTENT_FLAG_PKCS10           |
                 CERT_QUERY_CONTENT_FLAG_PFX              |
                 CERT_QUERY_CONTENT_FLAG_CERT_PAIR
        }


        /// <summary>
        /// how to treat the object being passed in the CryptoQueryObject command
        /// </summary>
        public enum CERT_QUERY_OBJECT : int
        { 
	        /// <summary>
	        /// The import marshals pvObject as a wide string. That matches the FILE kind, where the
	        /// object is named by a file path.
	        /// </summary>
	        CERT_QUERY_OBJECT_FILE =1,
	        CERT_QUERY_OBJECT_BLOB =2 
        }

        /// <summary>
        /// how to handle encoded data being passed in
        /// </summary>
        public enum CERT_QUERY_FORMAT : int
        {
           CERT_QUERY_FORMAT_BINARY =1,
           CERT_QUERY_FORMAT_BASE64_ENCODED =2,
           CERT_QUERY_FORMAT_ASN_ASCII_HEX_ENCODED =3 
        }

        [Flags]
        public enum CERT_QUERY_FORMAT_FLAG : int
        {
           /// <summary>
           /// BINARY is 1 &lt;&lt; 1 = 2, BASE64_ENCODED is 1 &lt;&lt; 2 = 4 and
           /// ASN_ASCII_HEX_ENCODED is 1 &lt;&lt; 3 = 8, so ALL below is 14.
           /// </summary>
           CERT_QUERY_FORMAT_FLAG_BINARY = 1 << (int)CERT_QUERY_FORMAT.CERT_QUERY_FORMAT_BINARY,
           CERT_QUERY_FORMAT_FLAG_BASE64_ENCODED = 1 << (int)CERT_QUERY_FORMAT.CERT_QUERY_FORMAT_BASE64_ENCODED,
            CERT_QUERY_FORMAT_FLAG_ASN_ASCII_HEX_ENCODED = 1 << (int)CERT_QUERY_FORMAT.CERT_QUERY_FORMAT_ASN_ASCII_HEX_ENCODED,
           CERT_QUERY_FORMAT_FLAG_ALL = CERT_QUERY_FORMAT_FLAG_BINARY |
                CERT_QUERY_FORMAT_FLAG_BASE64_ENCODED | CERT_QUERY_FORMAT_FLAG_ASN_ASCII_HEX_ENCODED
        }

        /// <summary>
        /// what type of information the CryptMsgGetParam is returning
        /// </summary>
        public enum CMSG_PARAM_TYPE : int
        {
            /// <summary>
            /// Passed as dwParamType to CryptMsgGetParam to choose what is copied into pvData. For
            /// indexed kinds such as signer info, dwIndex picks which signer or certificate is
            /// read.
            /// </summary>
            CMSG_TYPE_PARAM =1,
            CMSG_CONTENT_PARAM =2,
            CMSG_BARE_CONTENT_PARAM =3,
            CMSG_INNER_CONTENT_TYPE_PARAM =4,
            CMSG_SIGNER_COUNT_PARAM =5,
            CMSG_SIGNER_INFO_PARAM =6,
            CMSG_SIGNER_CERT_INFO_PARAM =7,
            CMSG_SIGNER_HASH_ALGORITHM_PARAM =8,
            CMSG_SIGNER_AUTH_ATTR_PARAM =9,
            CMSG_SIGNER_UNAUTH_ATTR_PARAM =10,
            CMSG_CERT_COUNT_PARAM =11,
            CMSG_CERT_PARAM =12,
            CMSG_CRL_COUNT_PARAM =13,
            CMSG_CRL_PARAM =14,
            CMSG_ENVELOPE_ALGORITHM_PARAM =15,
            /// <summary>
            /// The numbering skips 16 and 23 to 25. The values are fixed by crypt32, not
            /// sequential, so they must not be renumbered.
            /// </summary>
            CMSG_RECIPIENT_COUNT_PARAM =17,
            CMSG_RECIPIENT_INDEX_PARAM =18,
            CMSG_RECIPIENT_INFO_PARAM =19,
            CMSG_HASH_ALGORITHM_PARAM =20,
            CMSG_HASH_DATA_PARAM =21,
            CMSG_COMPUTED_HASH_PARAM =22,
            CMSG_ENCRYPT_PARAM =26,
            CMSG_ENCRYPTED_DIGEST = 27,
            CMSG_ENCODED_SIGNER = 28,
            CMSG_ENCODED_MESSAGE = 29,
            CMSG_VERSION_PARAM = 30,
            CMSG_ATTR_CERT_COUNT_PARAM = 31,
            CMSG_ATTR_CERT_PARAM = 32,
            CMSG_CMS_RECIPIENT_COUNT_PARAM = 33,
            CMSG_CMS_RECIPIENT_INDEX_PARAM = 34,
            CMSG_CMS_RECIPIENT_ENCRYPTED_KEY_INDEX_PARAM = 35,
            CMSG_CMS_RECIPIENT_INFO_PARAM = 36,
            CMSG_UNPROTECTED_ATTR_PARAM = 37,
            CMSG_SIGNER_CERT_ID_PARAM = 38,
            CMSG_CMS_SIGNER_INFO_PARAM = 39
        }

        #endregion

        /// <summary>
        /// Dotted object identifiers for the PKCS #9 counter-signature and signing-time attributes,
        /// for comparison with attribute identifiers read from a signer's attributes.
        /// </summary>
        public static readonly string OID_RSA_CounterSign = "1.2.840.113549.1.9.6";
        public static readonly string OID_RSA_SigningTime = "1.2.840.113549.1.9.5";

        /// <summary>
        /// SetLastError = true lets callers read the Win32 failure code with
        /// Marshal.GetLastWin32Error after any of these imports returns false. CryptMsgGetParam's
        /// pcbData is passed by ref so it carries the buffer size in and the byte count out. A call
        /// with a null pvData therefore yields the size needed for a second call.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CryptMsgClose( IntPtr hCryptMsg );

        /// <summary>
        /// wrapped method calling crypt32.dll's function of the same name
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CryptMsgGetParam( 
            IntPtr hCryptMsg, 
            CMSG_PARAM_TYPE dwParamType, 
            Int32 dwIndex, 
            [Out] [In] byte[] pvData, 
            ref Int32 pcbData );

        /// <summary>
        /// wrapped method calling crypt32.dll's function of the same name
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CryptQueryObject(
                CERT_QUERY_OBJECT dwObjectType,
                [MarshalAs(UnmanagedType.LPWStr)]
                String pvObject,
                CERT_QUERY_CONTENT_FLAG dwExpectedContentTypeFlags,
                CERT_QUERY_FORMAT_FLAG dwExpectedFormatTypeFlags,
                Int32 dwFlags,
                IntPtr pdwMsgAndCertEncodingType,
                IntPtr pdwContentType,
                IntPtr pdwFormatType,
                IntPtr phCertStore,
                out IntPtr phMsg,
                IntPtr ppvContext
        );
	}
}

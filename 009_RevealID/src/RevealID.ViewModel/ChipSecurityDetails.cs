/*
 * Parses a chip security data block: it checks a one-byte tag and a BER-style length, decodes the
 * rest as ASN.1 with Asn1Decoder, and keeps a formatted dump of the tree. When a node named
 * mRTDSignatureData is found, two children of its parent are wrapped. The one whose search finds
 * signingTime becomes a CountrySigningCertificateAuthorityInfo, and the one that finds commonName
 * becomes a DocumentSignerCertificateInfo. Both wrappers share CertificateInfoBase, which keeps
 * the first child of the given node and reads named values from it by a depth-first search for a
 * value of the requested type. All parsing happens in the constructor, and the properties only
 * return what it stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using RevealID.ViewModel.Data;

namespace RevealID.ViewModel
{
    #region Class ChipSecurityDetails

    /// <summary>
    /// Summary description for ChipSecurityDetails.
    /// </summary>
    internal class ChipSecurityDetails
    {
        /// <summary>
        /// Null when no sibling of the signature node yields a signingTime node; assigned only in
        /// the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CountrySigningCertificateAuthorityInfo _countrySigningCertificateAuthority;
        /// <summary>
        /// Null when no sibling of the signature node yields a commonName node; assigned only in
        /// the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DocumentSignerCertificateInfo _documentSignerCertificate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _formatted;

        public ChipSecurityDetails(byte[] securityData)
        {
            // The reader owns the MemoryStream, so disposing it at the end of the block releases
            // both; only byte reads happen here, so the encoding never comes into play.
            using (var reader = new BinaryReader(new MemoryStream(securityData), System.Text.Encoding.UTF8))
            {
                // The first byte must be 0x77 or the data is rejected before any length is read;
                // an empty array makes ReadByte throw EndOfStreamException.
                if (reader.ReadByte() != 0x77)
                {
                    throw new InvalidDataException("Invalid chip security data header");
                }

                // BER length rule: 0x81 means one following length byte and 0x82 two big-endian
                // bytes, and any other byte is kept as the length itself. Example: 82 01 2C gives
                // (0x01 << 8) | 0x2C = 300.
                int dataLength = reader.ReadByte();
                switch (dataLength)
                {
                    case 0x81:
                        dataLength = reader.ReadByte();
                        break;
                    case 0x82:
                        var bytes = reader.ReadBytes(2);
                        dataLength = ((int)bytes[0] << 8) | bytes[1];
                        break;
                }

                // Counts the bytes left after the header, and the declared length must match it
                // exactly, so both trailing and missing bytes throw. Example: a 304-byte array
                // with header 77 82 01 2C leaves 300 bytes and passes.
                var actualDataLength = Convert.ToInt32(reader.BaseStream.Length - reader.BaseStream.Position);
                if (dataLength != actualDataLength)
                {
                    throw new InvalidDataException(string.Format("Data length mismatch (expected={0} bytes, actual={1} bytes)", dataLength, actualDataLength));
                }

                // After the check above, the declared length is exactly the rest of the stream, so
                // the whole remainder is decoded.
                var node = Asn1Decoder.Decode(reader.ReadBytes(dataLength));
                var signatureData = node.FindOidNodeByName("mRTDSignatureData");
                if(signatureData != null)
                {
                    // Searches the siblings of the signature node, and the first one whose
                    // FindOidNodeByName finds signingTime is taken as the country signing
                    // authority.
                    var countrySigningCertAuthorityNode = signatureData.Parent.Nodes.FirstOrDefault(it => it.FindOidNodeByName("signingTime") != null);
                    if(countrySigningCertAuthorityNode != null)
                    {
                        _countrySigningCertificateAuthority = new CountrySigningCertificateAuthorityInfo(countrySigningCertAuthorityNode);
                    }

                    // Same search with commonName picks the document signer; if one sibling
                    // matched both names, it would back both wrappers.
                    var documentSignerCertNode = signatureData.Parent.Nodes.FirstOrDefault(it => it.FindOidNodeByName("commonName") != null);
                    if(documentSignerCertNode != null)
                    {
                        _documentSignerCertificate = new DocumentSignerCertificateInfo(documentSignerCertNode);
                    }
                }

                // Formatting runs whether or not signature data was found, so Formatted is set
                // even when both certificate properties stay null.
                _formatted = node.Format();
            }
        }

        #region Properties

        public CountrySigningCertificateAuthorityInfo CountrySigningCertificateAuthority
        {
            get { return _countrySigningCertificateAuthority; }
        }

        public DocumentSignerCertificateInfo DocumentSignerCertificate
        {
            get { return _documentSignerCertificate; }
        }

        public string Formatted
        {
            get { return _formatted; }
        }

        #endregion Properties

        #region Class CertificateInfoBase

        /// <summary>
        /// Summary description for CertificateInfoBase.
        /// </summary>
        internal abstract class CertificateInfoBase
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Asn1Node _node;

            /// <summary>
            /// Keeps the first child of the given node, not the node itself; LINQ First throws
            /// InvalidOperationException when the node has no children.
            /// </summary>
            protected CertificateInfoBase(Asn1Node node)
            {
                _node = node.Nodes.First();
            }

            /// <summary>
            /// Finds the node for the name under the stored child, then searches it for a value of
            /// type T. A missing name gives default(T): null for the string properties and
            /// DateTime.MinValue for SigningTime.
            /// </summary>
            protected T GetValue<T>(string name)
            {
                var node = _node.FindOidNodeByName(name);
                if (node != null)
                {
                    return GetValue<T>(node);
                }
                return default(T);
            }

            #region Properties

            public string CountryName
            {
                get { return GetValue<string>("countryName"); }
            }

            public Asn1Node Node
            {
                get { return _node; }
            }

            public string OrganizationalUnitName
            {
                get { return GetValue<string>("organizationalUnitName"); }
            }

            public string OrganizationName
            {
                get { return GetValue<string>("organizationName"); }
            }

            #endregion Properties

            /// <summary>
            /// Depth-first search that returns this node's value when its runtime type is exactly
            /// T, so a subclass does not match. Otherwise it returns the first child result that is
            /// neither null nor equal to default(T), so for DateTime a child holding
            /// DateTime.MinValue is passed over and the search continues.
            /// </summary>
            private T GetValue<T>(Asn1Node node)
            {
                if (node.Value != null && node.Value.GetType() == typeof(T))
                {
                    return (T)node.Value;
                }

                foreach (var item in node.Nodes)
                {
                    T result = GetValue<T>(item);
                    if (result != null)
                    {
                        if(!result.Equals(default(T)))
                        {
                            return result;
                        }
                    }
                }

                return default(T);
            }
        }

        #endregion Class CertificateInfoBase

        #region Class DocumentSignerCertificateInfo

        /// <summary>
        /// Summary description for DocumentSignerCertificateInfo.
        /// </summary>
        internal class DocumentSignerCertificateInfo : CertificateInfoBase
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private X509Certificate2 _certificate;

            public DocumentSignerCertificateInfo(Asn1Node node)
                : base(node)
            {
            }

            #region Properties

            public X509Certificate2 Certificate
            {
                get
                {
                    // Built from Node.Content on first read and then cached; X509Certificate2
                    // throws CryptographicException if those bytes are not a certificate.
                    if (_certificate == null)
                    {
                        _certificate = new X509Certificate2(Node.Content);
                    }
                    return _certificate;
                }
            }

            public string CommonName
            {
                get { return GetValue<string>("commonName"); }
            }

            #endregion Properties
        }

        #endregion Class DocumentSignerCertificateInfo

        #region Class CountrySigningCertificateAuthorityInfo

        /// <summary>
        /// Summary description for CountrySigningCertificateAuthorityInfo.
        /// </summary>
        internal class CountrySigningCertificateAuthorityInfo : CertificateInfoBase
        {
            public CountrySigningCertificateAuthorityInfo(Asn1Node node)
                : base(node)
            {
            }

            #region Properties

            public DateTime SigningTime
            {
                get { return GetValue<DateTime>("signingTime"); }
            }

            #endregion Properties
        }

        #endregion Class CountrySigningCertificateAuthorityInfo
    }

    #endregion Class ChipSecurityDetails
}

/*
 * Wraps a CMS SignedData structure parsed with BouncyCastle and exposes the encapsulated content
 * bytes, the document signer certificate and a signature check. The constructor parses the data
 * once, and every method reads the stored CmsSignedData. Certificate lookup and verification both
 * find each signer's certificate the same way: match by signer ID, or fall back to the first
 * certificate of any kind in the store. Verification first relies on BouncyCastle's own check;
 * when that fails, it repeats the check by hand as a signature over the signed attributes plus a
 * digest comparison of the content.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Ozone.MRTD.ChipData.Exceptions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Ozone.MRTD.ChipData.PKI.CMS
{
    class SignedData
    {
        byte[] _signedData;
        CmsSignedData _cmsSignedData;

        public SignedData(byte[] signedData)
        {
            _signedData = signedData;

            try
            {
                // A parse failure is rethrown as IntegrityException, so callers see one error type
                // for bad SOD input.
                _cmsSignedData = new CmsSignedData(signedData);
            }
            catch (CmsException)
            {
                throw new IntegrityException("Object is not a SOD");
            }
        }

        public byte[] GetContentInfo()
        {
            if (_cmsSignedData == null) return null;

            MemoryStream stream = new MemoryStream();
            // Writes the encapsulated content into memory and returns it; these are the bytes
            // covered by the message digest in the signed attributes. LDSVerifier decodes these
            // bytes as the security object.
            _cmsSignedData.SignedContent.Write(stream);
            byte[] contentInfo = stream.ToArray();
            stream.Close();
            return contentInfo;
        }

        public X509Certificate2 GetSignerCeritificate()
        {
            if (_cmsSignedData == null) return null;

            IX509Store x509Certs = _cmsSignedData.GetCertificates("Collection");
            SignerInformationStore signers = _cmsSignedData.GetSignerInfos();

            foreach (SignerInformation signer in signers.GetSigners())
            {
                ICollection certificates = x509Certs.GetMatches(signer.SignerID);

                // When no certificate matches the signer ID, any certificate in the store is
                // accepted instead. An empty store ends the search with null.
                if (certificates.Count <= 0)
                {
                    certificates = x509Certs.GetMatches(new X509CertStoreSelector());

                    if (certificates.Count <= 0)
                        return null;
                }

                IEnumerator enumerator = certificates.GetEnumerator();
                enumerator.MoveNext();

                X509Certificate x509Cert = (X509Certificate)enumerator.Current;

                // A certificate whose subject equals its issuer is passed over, and the next
                // signer is tried. The first certificate with differing names is returned in DER
                // form as an X509Certificate2.
                if (!x509Cert.SubjectDN.Equals(x509Cert.IssuerDN))
                {
                    return new X509Certificate2(x509Cert.GetEncoded());
                }
            }

            return null;
        }

        public bool IsSignatureValid()
        {
            if (_cmsSignedData == null) return false;


            IX509Store x509Certs = _cmsSignedData.GetCertificates("Collection");
            SignerInformationStore signers = _cmsSignedData.GetSignerInfos();

            // Every signer must verify; the first failure returns false.
            foreach (SignerInformation signer in signers.GetSigners())
            {
                ICollection certificates = x509Certs.GetMatches(signer.SignerID);

                if (certificates.Count <= 0)
                {
                    certificates = x509Certs.GetMatches(new X509CertStoreSelector());

                    if (certificates.Count <= 0)
                        return false;
                }

                IEnumerator enumerator = certificates.GetEnumerator();
                enumerator.MoveNext();

                X509Certificate x509Cert = (X509Certificate)enumerator.Current;

                bool verified = signer.Verify(x509Cert);

                if (!verified)
                {
                    // if we are here, it means we failed the standard way
                    // lets do it manually then perhaps?
                    byte[] tbs = signer.GetEncodedSignedAttributes();
                    // The message digest attribute holds the hash the signer claims for the
                    // content, and its first value is read as an octet string.
                    byte[] digest = Asn1OctetString.GetInstance(signer.SignedAttributes[Org.BouncyCastle.Asn1.Cms.CmsAttributes.MessageDigest].AttrValues[0]).GetOctets();
                    byte[] signature = signer.GetSignature();
                    string signatureAlgorithm = signer.EncryptionAlgOid;

                    // The signed content must be a CmsProcessableByteArray whose input stream is a
                    // MemoryStream; otherwise these casts throw InvalidCastException.
                    MemoryStream byteRepresentationStream = (MemoryStream)((CmsProcessableByteArray)_cmsSignedData.SignedContent).GetInputStream();
                    byte[] byteRepresentation = byteRepresentationStream.ToArray();
                    byteRepresentationStream.Close();

                    // This is what we have to check... the CMS tool doesn't do it properly...
                    // The CMS lib also doesn't allow you to get the expected digest and compare it. Instead
                    // you have to take on face value whether it verifies or not which is exactly the opposite
                    // of what we do here...
                    // An RSA signer info may name the key's algorithm only (rsaEncryption): its signature is the digest's with RSA.
                    string signerAlgorithm = signer.EncryptionAlgOid == PkcsObjectIdentifiers.RsaEncryption.Id ? DigestUtilities.GetAlgorithmName(signer.DigestAlgorithmID.Algorithm) + "withRSA" : signer.EncryptionAlgOid;
                    // For a SHA-256 digest with rsaEncryption, the name becomes SHA-256withRSA.
                    // The signature is checked over the DER-encoded signed attributes, not over
                    // the content.
                    bool tbsVerified = IsTBSSignatureValid(signerAlgorithm, tbs, signature, x509Cert);
                    // Both checks must pass: the signature binds the attributes, and the digest
                    // ties those attributes to the actual content bytes.
                    bool digestVerified = IsDigestValid(signer.DigestAlgOid, byteRepresentation, digest);

                    verified = tbsVerified && digestVerified;
                }

                if (!verified) return false;
            }

            return true; ;
        }

        /// <summary>
        /// Verifies the signature with the certificate's public key, using the signer that
        /// SignerUtilities resolves from the algorithm name. The data is fed in as one block.
        /// </summary>
        private static bool IsTBSSignatureValid(string algorithm, byte[] tbsData, byte[] signature, X509Certificate certificate)
        {
            AsymmetricKeyParameter key = certificate.GetPublicKey();
            ISigner verifier = SignerUtilities.GetSigner(algorithm);
            verifier.Init(false, key);
            verifier.BlockUpdate(tbsData, 0, tbsData.Length);
            return verifier.VerifySignature(signature);
        }

        private static bool IsDigestValid(string algorithm, byte[] data, byte[] digest)
        {
            return DigestData(algorithm, data).SequenceEqual(digest);
        }

        private static byte[] DigestData(string algorithm, byte[] dataToDigest)
        {
            IDigest digest = DigestUtilities.GetDigest(algorithm);
            digest.BlockUpdate(dataToDigest, 0, dataToDigest.Length);
            // The output buffer is sized by the digest, for example 32 bytes for SHA-256, and
            // DoFinal fills it.
            byte[] result = new byte[digest.GetDigestSize()];
            digest.DoFinal(result, 0);
            return result;
        }
    }
}

using Ozone.MRTD.ChipData.Exceptions;
using Ozone.MRTD.ChipData.LDS;
using Ozone.MRTD.ChipData.PKI.CMS;
using Ozone.MRTD.ChipData.PKI.LDSSecurityObject;
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using CaldaVel.MiteTia.Common;

namespace Ozone.MRTD.ChipData
{
    /// <summary>
    /// All four checks share the SignedData and verifier built once in the constructor.
    /// </summary>
    public class ChipIntegrityChecks : IChipIntegrityChecks
    {
        byte[] _sod;
        /// <summary>
        /// The constructor takes the content of the EF.SOD file. The EF.SOD file contains the hashes of all the
        /// other EFs. The hashes are signed by the document signer so integrity checks are possible with these hashes.
        /// Once you have the ChipIntegrityCheck object, use the methods provided to interrogate the chip integrity. This
        /// class encompasses the integrity checks as defined by the ePassport standards.
        /// </summary>
        /// <param name="EF_SOD"></param>
        public ChipIntegrityChecks(byte[] EF_SOD)
        {
            // The wrapper must be stripped before parsing, because SignedData is given the bytes
            // without the 0x77 header.
            _sod = CheckAndRemoveInitialTag(EF_SOD);
            // get the SignedData object (parsed)
            _signedData = new SignedData(_sod);
            // get the raw content from the SignedData
            _signedData.GetContentInfo();
            // The verifier receives the encapsulated security object content, not the whole SOD.
            _verifier = new LDSVerifier(_signedData.GetContentInfo());
        }

        private byte[] CheckAndRemoveInitialTag(byte[] signedData)
        {
            byte[] content = signedData;
            // Needs at least one byte. A 0x77 start drops exactly four bytes: the tag plus a
            // three-byte BER length (0x82 and two length bytes). Other input passes through
            // unchanged.
            if (signedData[0] == 0x77)
            {
                // Example: a 1,500-byte input leaves 1,496 bytes.
                int newLength = signedData.Length - 4;
                content = new byte[newLength];
                Array.Copy(signedData, 4, content, 0, newLength);
            }
            return content;
        }

        /// <summary>
        /// Performs the cryptographic signature check on the EF.SOD. This check is performed with the public key of the
        /// Document Signer (DS), an X.509 certificate in the EF.SOD.
        /// </summary>
        /// <returns>Cryptographic signature check result of the EF.EF_SOD</returns>
        public bool IsSodSignatureValid()
        {
            return _signedData.IsSignatureValid();
        }

        /// <summary>
        /// The Document Signer (DS) certificate, in the native C# X509Certificate2 format.
        /// </summary>
        public X509Certificate2 DocumentSignerCertificate
        {
            get 
            {
                return _signedData.GetSignerCeritificate();
            }
        }

        /// <summary>
        /// Checks that the given date/time falls within 1 day of the DS certificate validity period. If this
        /// returns false the DS certificate may have expired and you will need to perform a manual verification
        /// if the SOD has been signed after this date.
        /// </summary>
        /// <param name="validityCheckDate"></param>
        /// <returns></returns>
        public bool IsDSCWithinValidityPeriod(DateTime validityCheckDate)
        {
            // With no signer certificate the result is false.
            if (DocumentSignerCertificate == null) return false;
            // The tolerance is one day at each end, so a date up to 24 hours outside the
            // certificate window still passes. X509Certificate2 reports NotBefore and NotAfter in
            // local time.
            if (DocumentSignerCertificate.NotBefore > validityCheckDate + TimeSpan.FromDays(1)) return false;
            if (DocumentSignerCertificate.NotAfter < validityCheckDate - TimeSpan.FromDays(1)) return false;
            return true;
        }

        /// <summary>
        /// This performs the cross check between the EF.COM and EF.SOD files. The cross check ensures that all the 
        /// datagroups listed in EF.COM are listed in EF.SOD and vice versa. Since EF.SOD is signed we are then able
        /// to confirm that they have not been removed.
        /// </summary>
        /// <param name="EF_COM">The raw input of the EF.COM file read from the chip.</param>
        /// <returns>true if the EF.COM/EF.SOD cross check passes, false otherwise.</returns>
        public bool CrossCheckComWithSod(byte[] EF_COM)
        {
            if (this._verifier == null) throw new IntegrityException("An invalid EF.SOD or LDSSecurityObject was supplied.");
            // A malformed EF.COM makes COMFile throw ArgumentException, which propagates instead
            // of returning false.
            COMFile EFCom = new COMFile(EF_COM);

            return _verifier.CrossCheckComSod(EFCom);
        }

        /// <summary>
        /// This performs an integrity check of the data group. This is performing a hash on the data group and 
        /// comparing that with the hash that is stored in the signed EF.SOD file. If the 2 hashes do not match,
        /// the function will return false.
        /// </summary>
        /// <param name="dataGroup">The raw data of the data group. The data group must be fully read from the chip.</param>
        /// <param name="chipEncoding">The Chip Encoding standard used</param>
        /// <returns>true if the integrity check passes for the specified data group, false otherwise.</returns>
        public bool ValidateDataGroup(byte[] dataGroup, ChipEncodingStandard chipEncoding)
        {
            if (this._verifier == null) throw new IntegrityException("An invalid EF.SOD or LDSSecurityObject was supplied.");
            // Adopts the first tag and throws ArgumentException if it is in neither tag set.
            LDS.ElementaryFile dg = new LDS.ElementaryFile(dataGroup);

            // The hash covers the whole array as given, so it must be the complete file including
            // its header.
            return _verifier.VerifyDataGroupIntegrity(dg, chipEncoding);
        }

        Ozone.MRTD.ChipData.PKI.LDSSecurityObject.LDSVerifier _verifier = null;
        Ozone.MRTD.ChipData.PKI.CMS.SignedData _signedData = null;
    }
}

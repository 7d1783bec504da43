/*
 * Reporter prepares identification raw data for reporting in two ways: it encrypts the text, or it
 * hides personal details in it. EncryptRawData loads an RSA key from an embedded resource,
 * encrypts the text in fixed-size chunks and joins the Base64 results. The short MaskRawData
 * overload parses the raw data with Parser.Parse, collects the name, addresses, ID number and SSN
 * (SSN only for DLID_PDF1), and passes them to the long overload. The long overload replaces every
 * occurrence of each value with a copy from MaskLettersAndDigits. Each replacement works on the
 * text left by the ones before it.
 */
using System;
using System.Security.Cryptography;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.UnitNormalization;

namespace MelmeVel.DLIDLib.Reporting
{
    /// <summary>
    /// Provides core functionality for post-parse reporting.
    /// </summary>
    public sealed class Reporter
    {
        /// <summary>
        /// Control characters that stand in for masked characters; each name part and the address
        /// get their own letter code, so masked text shows which field a run came from while
        /// keeping its layout.
        /// </summary>
        internal class MaskCharacterCodes
        {
            public const char LastName = '\u0015', FirstName = '\u0016', MiddleName = '\u0017', Address = '\u0018';
            public const char IdNum_Digit = '\u0013', IdNum_Letter = '\u0004', Digit = '\u0005', Letter = '\u0006';
        }

        /// <summary>
        /// Manifest resource in the executing assembly whose bytes are imported as the RSA key
        /// blob.
        /// </summary>
        private const string KeyResourceName = "KEY_RESOURCE_NAME";




        /// <summary>
        /// Encrypts the raw data contained within an identification.  Throws an exception if the raw data is empty or not applicable.
        /// </summary>
        /// <param name="RawData">The raw data to encrypt.</param>
        /// <returns>The encrypted raw data.</returns>
        public static string EncryptRawData(string RawData)
        {
            int offset = 0;

            // Null or empty input is rejected before any key is loaded, which also guarantees the
            // loop below has at least one chunk.
            if (string.IsNullOrEmpty(RawData))
                throw new ArgumentException("Empty RawData.", "RawData");

            string encrypted;

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(384);
            // Input is cut into pieces of at most this many characters, each encrypted on its own,
            // and the Base64 outputs are concatenated with no separator.
            int chunkSize = 102;

            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            // Keeps the imported key from being stored in the key container.
            rsa.PersistKeyInCsp = false;


            using (System.IO.Stream keyStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(KeyResourceName))
            {
                // The expression "- 1 + 1" cancels out, so the buffer is exactly the stream
                // length.
                byte[] keyBlob = new byte[checked((int)keyStream.Length - 1 + 1)];

                int bytesRead = keyStream.Read(keyBlob, 0, checked((int)keyStream.Length));

                keyStream.Close();

                rsa.ImportCspBlob(keyBlob);
            }

            // Example: 250 characters give chunks at offsets 0, 102 and 204 of lengths 102, 102
            // and 46, producing three Base64 segments.
            do
            {
                string chunk = RawData.Substring(offset, Math.Min(chunkSize, checked(RawData.Length - offset)));
                // Characters become bytes through Encoding.Default, and false selects PKCS#1 v1.5
                // padding rather than OAEP.
                builder.Append(Convert.ToBase64String(rsa.Encrypt(System.Text.Encoding.Default.GetBytes(chunk), false)));
                offset = checked(offset + chunkSize);
            } while (offset < RawData.Length);

            encrypted = builder.ToString();
            return encrypted;
        }


        /// <summary>
        /// Masks certain Privately Identifying (non-state specific) Information within RawData.
        /// </summary>
        /// <param name="RawData">The source information.</param>
        /// <param name="AdditionalData">Any additional data to mask, for example, if RawData is a card magstripe, provide the magstripe redundancy data (PDF keys can be obtained with Parser.PdfRedundancy)</param>
        /// <returns>A masked form of RawData.</returns>
        public static string MaskRawData(string RawData, params string[] AdditionalData)
        {
            string masked;
            // A parse failure is not caught here, so the caller sees Parser's exception.
            IIdentification parsed = Parser.Parse(RawData);

            if (parsed is DLID_PDF1)
            {
                DLID_PDF1 pdf = (DLID_PDF1)parsed;
                // DLID_PDF1 supplies both mailing and residence addresses plus an SSN; the other
                // branch passes one address and a null SSN, which the long overload skips.
                masked = MaskRawData(RawData, pdf.Name, new Address[] { pdf.MailingAddress, pdf.ResidenceAddress }, pdf.IdNumber, pdf.SSN, AdditionalData);
            }
            else
            {
                masked = MaskRawData(RawData, parsed.Name, new Address[] { parsed.Address }, parsed.IdNumber, null, AdditionalData);
            }

            return masked;
        }


        /// <summary>
        /// Masks certain PII within RawData.
        /// </summary>
        /// <param name="RawData">The RawData.</param>
        /// <param name="Name"></param>
        /// <param name="Addresses"></param>
        /// <param name="IdNumber"></param>
        /// <param name="SSN"></param>
        /// <param name="AdditionalData"></param>
        /// <returns>A string containing RawData with PII masked</returns>
        public static string MaskRawData(string RawData, Name Name, Address[] Addresses, string IdNumber, string SSN, params string[] AdditionalData)
        {
            // Each Replace below returns a new string, and masked always holds the latest result.
            string masked = RawData;

            if (Name != Name.Empty)
            {
                if (!string.IsNullOrEmpty(Name.LastName))
                {
                    masked = masked.Replace(Name.LastName, MaskLettersAndDigits(Name.LastName, MaskCharacterCodes.LastName, '\0'));
                }

                if (!string.IsNullOrEmpty(Name.FirstName))
                {
                    masked = masked.Replace(Name.FirstName, MaskLettersAndDigits(Name.FirstName, MaskCharacterCodes.FirstName, '\0'));
                }

                // A one-character middle name is skipped; replacing every occurrence of a single
                // letter would also mask unrelated text. AdditionalData uses the same
                // length-over-one rule.
                if (!string.IsNullOrEmpty(Name.MiddleNames) && Name.MiddleNames.Length > 1)
                {
                    masked = masked.Replace(Name.MiddleNames, MaskLettersAndDigits(Name.MiddleNames, MaskCharacterCodes.MiddleName, '\0'));
                }
            }

            if (Addresses != null)
            {
                foreach (Address address in Addresses)
                {
                    if (address != Address.Empty)
                    {
                        if (!string.IsNullOrEmpty(address.Address1))
                        {
                            masked = masked.Replace(address.Address1, MaskLettersAndDigits(address.Address1, MaskCharacterCodes.Address, '\0'));
                        }

                        if (!string.IsNullOrEmpty(address.Address2))
                        {
                            masked = masked.Replace(address.Address2, MaskLettersAndDigits(address.Address2, MaskCharacterCodes.Address, '\0'));
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(IdNumber))
            {
                // ID numbers mask both letters and digits, each with its own code.
                masked = masked.Replace(IdNumber, MaskLettersAndDigits(IdNumber, MaskCharacterCodes.IdNum_Letter, MaskCharacterCodes.IdNum_Digit));
            }

            if (!string.IsNullOrEmpty(SSN))
            {
                masked = masked.Replace(SSN, MaskLettersAndDigits(SSN, MaskCharacterCodes.Letter, MaskCharacterCodes.Digit));
            }

            foreach (string data in AdditionalData)
            {
                if (!string.IsNullOrEmpty(data))
                {
                    if (data.Length > 1)
                    {
                        masked = masked.Replace(data, MaskLettersAndDigits(data, MaskCharacterCodes.Letter, MaskCharacterCodes.Digit));
                    }
                }
            }

            return masked;
        }


        /// <summary>
        /// Builds the result one character at a time: letters become letterMask, digits become
        /// digitMask only when it is not '\0', and everything else is copied. The output always has
        /// the input's length. Example: "A1-B" gives "L1-L" with no digit mask and "LD-L" with
        /// digit mask D.
        /// </summary>
        internal static string MaskLettersAndDigits(string text, char letterMask, char digitMask = '\0')
        {
            string result = string.Empty;
            int start = 0;

            int last = checked(text.Length - 1);

            for (int index = start; index <= last; index++)
            {
                if (Char.IsLetter(text, index))
                {
                    result += letterMask;

                    continue;
                }
                else if (Char.IsDigit(text, index) & digitMask != '\0')
                {
                    result += digitMask;

                    continue;
                }

                result += text[index];
            }

            return result;
        }
    }
}

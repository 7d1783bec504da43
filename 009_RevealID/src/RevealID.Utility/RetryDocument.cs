using System;
using System.Linq;
using System.Text;
using System.Globalization;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace RevealID.Utility
{
    /// <summary>
    /// Provides tracking of important information for documents,
    /// as compared to other documents.
    /// </summary>
    internal sealed class RetryDocument
    {
        /// <summary>
        /// Creates a new instance of <see cref="RetryDocument"/>.
        /// </summary>
        /// <param name="document">The <see cref="Document"/> with which to load this instance..</param>
        public RetryDocument(Document document)
        {
            // The signature is computed once here, so later changes to the document do not alter
            // what IsMatch compares against.
            Signature = CalculateSignature(document);
        }

        /// <summary>
        /// Checks the input document to see if it matches the information stored in this instance.
        /// </summary>
        /// <param name="document">The document to match against.</param>
        /// <returns>If all of the important document information matches, true; false otherwise.</returns>
        public bool IsMatch(Document document)
        {
            byte[] docSignature = CalculateSignature(document);

            if (Signature != null)
            {
                // SequenceEqual compares the bytes; the arrays are separate instances, so == would
                // always be false.
                return docSignature != null && Signature.SequenceEqual(docSignature);
            }
            else
            {
                return docSignature == null;        // If internal signature is null, they'ree only matches with null signatures
            }
        }

        /// <summary>
        /// Gets a computed signature of the document with all data that was capatured from the document.
        /// </summary>
        public byte[] Signature { get; private set; }

        private byte[] CalculateSignature(Document document)
        {
            byte[] sig = null;

            // A type named "Unknown" (any case) gets a null signature, so two unknown documents
            // always match each other and never match a known one.
            if (String.Compare(document.DocumentInfo.DocumentType.Name, "Unknown", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                StringBuilder dataToHash = new StringBuilder();

                // Always include the document type.
                dataToHash.Append(document.DocumentInfo.DocumentType.Guid);

                // Now, add in all the other relevant fields if they are not null
                DocumentField field = document.Fields["Document Number"];
                // A missing or null field adds nothing to the hashed string.
                if (field != null && field.Value != null)
                {
                    dataToHash.AppendFormat(CultureInfo.InvariantCulture, "|{0}", field.Value);
                }

                field = document.Fields["Full Name"];
                if (field != null && field.Value != null)
                {
                    dataToHash.AppendFormat(CultureInfo.InvariantCulture, "|{0}", field.Value);
                }

                field = document.Fields["Issue Date"];

                if (field != null && field.Value != null)
                {
                    // Values that are neither DateTime nor string are left out of the signature.
                    if (field.Value is System.DateTime)
                    {
                        // The "s" format gives a culture-independent yyyy-MM-ddTHH:mm:ss form, so
                        // the same date hashes identically on any machine.
                        dataToHash.AppendFormat(CultureInfo.InvariantCulture, "|{0:s}", field.Value);
                    }
                    else if (field.Value is System.String)
                    {
                        dataToHash.AppendFormat(CultureInfo.InvariantCulture, "|{0}", field.Value);
                    }
                }
                using (var provider = new System.Security.Cryptography.SHA1CryptoServiceProvider())
                {
                    // The joined text is hashed as UTF-8, giving a 20-byte SHA-1 digest.
                    sig = provider.ComputeHash(Encoding.UTF8.GetBytes(dataToHash.ToString()));
                }
            }

            return sig;
        }
    }
}

using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;

namespace Ozone.MRTD.ChipData.PKI
{
    /// <summary>
    /// This class will provide the hashing functionality.
    /// </summary>
    class Hash
    {
        /// <summary>
        /// Performs the hash of the specified data.
        /// </summary>
        /// <param name="dataToHash">The data to hash as a byte array</param>
        /// <param name="algorithm">The algorithm we wish to use as a string [only supports MD5, SHA1, SHA-1, SHA224, SHA-224, SHA256, SHA-256, SHA384, SHA-384, SHA512 and SHA-512]</param>
        /// <returns>The hash of the input as a byte array</returns>
        public static byte[] Digest(byte[] dataToHash, string algorithm)
        {
            // Normalises the name: "SHA-256" becomes "SHA256" and "sha1" becomes "SHA1". A null
            // algorithm throws NullReferenceException.
            string newAlgorithm = algorithm.Replace("-", "").ToUpper();
            HashAlgorithm hashAlgorithm = HashAlgorithm.SHA256;
            // Returns null for an unknown name. Enum.TryParse also accepts numeric strings, so "3"
            // selects SHA256, and "9" parses to a value that the switch maps to null.
            if (!Enum.TryParse(newAlgorithm, out hashAlgorithm)) return null;

            return Digest(dataToHash, hashAlgorithm);
        }

        /// <summary>
        /// Performs the hash of the specified data.
        /// </summary>
        /// <param name="dataToHash">The data to hash as a byte array</param>
        /// <param name="algorithm">The algorithm we wish to use [only supports MD5, SHA1, SHA224, SHA256, SHA384 and SHA512]</param>
        /// <returns>The hash of the input as a byte array</returns>
        public static byte[] Digest(byte[] dataToHash, HashAlgorithm algorithm)
        {
            // The default branch covers values cast from integers outside the enum.
            switch (algorithm)
            {
                case HashAlgorithm.MD5: return Digest(dataToHash, new MD5Digest());
                case HashAlgorithm.SHA1: return Digest(dataToHash, new Sha1Digest());
                case HashAlgorithm.SHA224: return Digest(dataToHash, new Sha224Digest());
                case HashAlgorithm.SHA256: return Digest(dataToHash, new Sha256Digest());
                case HashAlgorithm.SHA384: return Digest(dataToHash, new Sha384Digest());
                case HashAlgorithm.SHA512: return Digest(dataToHash, new Sha512Digest());
                default: return null;
            }
        }

        /// <summary>
        /// Uses a fresh digest per call over the whole array. The output size follows the
        /// algorithm, for example 20 bytes for SHA1 and 32 for SHA256.
        /// </summary>
        private static byte[] Digest (byte[] dataToHash, IDigest digest)
        {
            digest.BlockUpdate(dataToHash, 0, dataToHash.Length);
            byte[] value = new byte[digest.GetDigestSize()];
            digest.DoFinal(value, 0);
            return value;
        }

        /// <summary>
        /// The supported Hash Algorithms
        /// </summary>
        public enum HashAlgorithm
        {
            /// <summary>
            /// Member names must equal the normalised strings, because the string overload parses
            /// by name. Renaming a member changes which names are accepted.
            /// </summary>
            MD5,
            SHA1,
            SHA224,
            SHA256,
            SHA384,
            SHA512
        }
    }
}

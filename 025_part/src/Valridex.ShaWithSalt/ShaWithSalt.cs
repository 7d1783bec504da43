/*
 * Hashes passwords with HMAC-SHA256, HMAC-SHA384 or HMAC-SHA512, using the salt as the HMAC key.
 * The result is stored as Base64 of the hash bytes followed by the salt bytes. The factory builds
 * a provider for an algorithm name, with either a given salt or a fresh random one. Encrypt uses
 * the provider's own salt. Validate reads the salt back out of the stored string, so a provider of
 * the same algorithm can check hashes made with any salt.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Valridex.ShaWithSalt
{
    public class PasswordProviderFactory : IPasswordProviderFactory
    {
        public IPasswordProvider GetProvider(string algorithmName)
        {
            return new ShaWithSaltPasswordProvider(algorithmName);
        }

        public IPasswordProvider GetProvider(string algorithmName, byte[] salt)
        {
            return new ShaWithSaltPasswordProvider(algorithmName, salt);
        }
    }

    public class ShaWithSaltPasswordProvider: IPasswordProvider
    {
        /// <summary>
        /// The name is upper-cased once, so "sha256" and "SHA256" both match, and any other name
        /// throws. A null salt is replaced by random bytes as long as the hash; for SHA256 that is
        /// 256/8 = 32 bytes.
        /// </summary>
        public ShaWithSaltPasswordProvider(string algorithmNameName, byte[] salt = null)
        {
            _algorithmName = algorithmNameName.ToUpperInvariant();
            _salt = salt;

            switch (_algorithmName)
            {
                case "SHA256":
                    {
                        _salt = salt ?? Salt(256);
                        _hashSize = 256;
                        break;
                    }

                case "SHA384":
                    {
                        _salt = salt ?? Salt(384);
                        _hashSize = 384;
                        break;
                    }

                case "SHA512":
                    {
                        _salt = salt ?? Salt(512);

                        _hashSize = 512;
                        break;
                    }

                default: throw new ArgumentOutOfRangeException("algorithmNameName","Unsupported or unrecognized algorithm " + algorithmNameName);
        
            }
        }

        private readonly byte[] _salt;

        private readonly string _algorithmName;

        private readonly int _hashSize;
        
        
        
        public string Encrypt(byte[] clearTextValue)
        {
            return ComputeHash(clearTextValue, _salt);
        }

        public bool Validate(byte[] clearTextValue, string base64HashValue)
        {
            // Hash lengths follow from the size: for SHA512, 512/8 = 64 bytes.
            var hashSizeInByteSize = _hashSize/8;

            // Input that is not valid Base64 makes this throw a FormatException instead of
            // returning false.
            var decodedFromBase65 = Convert.FromBase64String(base64HashValue);

            // The first hashSizeInByteSize bytes are the stored hash and the rest is the salt. For
            // SHA512 with a 64-byte salt, 128 decoded bytes split into 64 + 64.
            var expectedPasswordSalt = decodedFromBase65.Skip(hashSizeInByteSize).ToArray();

            var actualHashEncoded = ComputeHash(clearTextValue, expectedPasswordSalt);

            // ComputeHash appends the same salt again, so the two strings are equal only when the
            // hash bytes also match.
            return actualHashEncoded.Equals(base64HashValue, StringComparison.Ordinal);
        }

        public string AlgorithmName { get { return _algorithmName; } }

        private string ComputeHash(byte[] plainTextBytes, byte[] salt)
        {
            using (var hash = CreateHashAlgorithm(salt))
            {
                var saltedClearTextHash = hash.ComputeHash(plainTextBytes);

                var toEncode = saltedClearTextHash
                    .Concat(salt)
                    .ToArray();


                var encodedWithShaHashAndPasswordSalt = Convert.ToBase64String(toEncode);
                return encodedWithShaHashAndPasswordSalt;

            }
        }

        /// <summary>
        /// Each case matches a name the constructor accepted, and the constructor throws for any
        /// other name. So a constructed provider does not reach the null return.
        /// </summary>
        private HashAlgorithm CreateHashAlgorithm(byte[] salt)
        {
            HashAlgorithm cryptTransform = null;
            switch (_algorithmName.ToUpperInvariant())
            {
                case "SHA256":
                    cryptTransform = new HMACSHA256(salt);

                    break;
                case "SHA384":
                    cryptTransform = new HMACSHA384(salt);
                    break;
                case "SHA512":
                    cryptTransform = new HMACSHA512(salt);
                    break;
            }
            return cryptTransform;
        }

        /// <summary>
        /// The size is given in bits and turned into bytes, so 384 gives 48 random bytes.
        /// </summary>
        private static byte[] Salt(int size)//size in bits
        {

            var data = new byte[(int)(size/ 8)];//size in bytes
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(data);
            }

            return data;

        }
    }

    public interface IPasswordProvider
    {
        string Encrypt(byte[] clearTextValue);
        bool Validate( byte[] clearTextValue, string base64HashValue);
        string AlgorithmName { get; }
    }

    public interface IPasswordProviderFactory
    {
        IPasswordProvider GetProvider(string algorithmName);
        IPasswordProvider GetProvider(string algorithmName, byte[] salt);
    }
}

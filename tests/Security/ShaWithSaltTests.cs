using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Valridex.ShaWithSalt;
using Xunit;

namespace MiteTia.Tests.Security
{
	/// <summary>
	/// 025: salted HMAC-SHA password hashes, as DemoApplication's privilege-user check validates them.
	/// </summary>
	public class ShaWithSaltTests
	{
		[Fact]
		public void Hash_ValidatesItsPassword_AndRefusesAnother()
		{
			// The stored form is Base64 of the hash followed by its salt, as the next test spells
			// out.
			string stored = new PasswordProviderFactory().GetProvider("SHA256").Encrypt(Encoding.UTF8.GetBytes("s3cret"));

			// The checking side has no salt of its own: it takes the salt from the stored hash.
			var checker = new ShaWithSaltPasswordProvider("SHA256", (byte[])null);
			Assert.True(checker.Validate(Encoding.UTF8.GetBytes("s3cret"), stored));
			// A single trailing space is enough to fail the check.
			Assert.False(checker.Validate(Encoding.UTF8.GetBytes("s3cret "), stored));
		}

		[Fact]
		public void Hash_IsHmacOfTheSaltFollowedByTheSalt_ForEachAlgorithm()
		{
			byte[] salt = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
			byte[] data = Encoding.UTF8.GetBytes("password");
			// Names in mixed case: the provider accepts them and reports them upper-cased.
			var algorithms = new (string Name, HMAC Hmac)[] { ("sha256", new HMACSHA256(salt)), ("SHA384", new HMACSHA384(salt)), ("Sha512", new HMACSHA512(salt)) };
			foreach (var (name, hmac) in algorithms)
			{
				var provider = new ShaWithSaltPasswordProvider(name, salt);
				Assert.Equal(name.ToUpperInvariant(), provider.AlgorithmName);
				// Base64(HMAC keyed with the salt over the data, then the salt bytes).
				Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(data).Concat(salt).ToArray()), provider.Encrypt(data));
				hmac.Dispose();
			}
			// Without a salt each provider makes a new random one the size of its hash.
			byte[] hash = Convert.FromBase64String(new ShaWithSaltPasswordProvider("SHA384").Encrypt(data));
			// 48 bytes of SHA-384 hash followed by a 48-byte salt.
			Assert.Equal(48 + 48, hash.Length);
			// Two fresh random salts give two different results for the same password.
			Assert.NotEqual(new ShaWithSaltPasswordProvider("SHA384").Encrypt(data), new ShaWithSaltPasswordProvider("SHA384").Encrypt(data));
		}

		[Fact]
		public void UnknownAlgorithm_Throws()
		{
			// Only the SHA-2 names are accepted; MD5 and SHA1 are refused, with or without a salt.
			Assert.Throws<ArgumentOutOfRangeException>(() => new ShaWithSaltPasswordProvider("MD5"));
			Assert.Throws<ArgumentOutOfRangeException>(() => new PasswordProviderFactory().GetProvider("SHA1", new byte[8]));
		}
	}
}

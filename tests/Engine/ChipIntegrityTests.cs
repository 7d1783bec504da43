using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CaldaVel.MiteTia.Common;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Ozone.MRTD.ChipData;
using Xunit;

namespace CaldaVel.Tests.Engine
{
	public class ChipIntegrityTests
	{
		/// <summary>DG1 of the specimen passport: tag 0x61 holding the MRZ under tag 0x5F1F.</summary>
		private static byte[] DataGroup1()
		{
			byte[] mrz = Encoding.ASCII.GetBytes(string.Concat(PassportTests.Td3Mrz("L898902C3", "740812", "341231")));
			return new byte[] { 0x61, (byte)(mrz.Length + 3), 0x5F, 0x1F, (byte)mrz.Length }.Concat(mrz).ToArray();
		}

		/// <summary>
		/// An EF.SOD as a document signer issues it: a CMS SignedData over the LDS security object (SHA-256 hashes of
		/// the data groups), signed with a test document signer key whose certificate (issued by a test country CA) travels in the SignedData, under tag 0x77.
		/// </summary>
		internal static byte[] SecurityObject(params byte[][] dataGroups)
		{
			return SecurityObject(false, dataGroups);
		}

		/// <summary>An EF.SOD whose signer info names the signature algorithm, or (rsaEncryption) the key's and the digest's apart, as openssl and many issuers sign.</summary>
		private static byte[] SecurityObject(bool rsaEncryption, byte[][] dataGroups)
		{
			RsaKeyPairGenerator keys = new RsaKeyPairGenerator();
			keys.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
			AsymmetricCipherKeyPair country = keys.GenerateKeyPair();
			AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
			X509V3CertificateGenerator certificates = new X509V3CertificateGenerator();
			certificates.SetSerialNumber(BigInteger.Two);
			certificates.SetIssuerDN(new X509Name("C=UT, O=Utopia, CN=Country Signing CA"));
			certificates.SetSubjectDN(new X509Name("C=UT, O=Utopia, CN=Document Signer"));
			certificates.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			certificates.SetNotAfter(DateTime.UtcNow.AddYears(1));
			certificates.SetPublicKey(pair.Public);
			Org.BouncyCastle.X509.X509Certificate certificate = certificates.Generate(new Asn1SignatureFactory("SHA256WITHRSA", country.Private));

			Asn1EncodableVector hashes = new Asn1EncodableVector();
			using (SHA256 sha = SHA256.Create())
			{
				for (int i = 0; i < dataGroups.Length; i++)
				{
					hashes.Add(new DerSequence(new DerInteger(i + 1), new DerOctetString(sha.ComputeHash(dataGroups[i]))));
				}
			}
			DerSequence securityObject = new DerSequence(new DerInteger(0),
				new AlgorithmIdentifier(new DerObjectIdentifier("2.16.840.1.101.3.4.2.1")), new DerSequence(hashes));

			CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
			if (rsaEncryption)
			{
				generator.AddSigner(pair.Private, certificate, CmsSignedGenerator.EncryptionRsa, CmsSignedGenerator.DigestSha256);
			}
			else
			{
				generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private), certificate));
			}
			generator.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { certificate })));
			CmsSignedData signed = generator.Generate("2.23.136.1.1.1", new CmsProcessableByteArray(securityObject.GetDerEncoded()), true);
			byte[] content = signed.GetEncoded();
			return new byte[] { 0x77, 0x82, (byte)(content.Length >> 8), (byte)content.Length }.Concat(content).ToArray();
		}

		[Fact]
		public void PassiveAuthenticationAcceptsTheSignedDataGroupsAndRejectsTamperedOnes()
		{
			byte[] dg1 = DataGroup1();
			byte[] dg2 = { 0x75, 0x03, 0x01, 0x02, 0x03 };
			byte[] sod = SecurityObject(dg1, dg2);

			IChipIntegrityChecks checks = new ChipIntegrityChecks(sod);
			Assert.True(checks.IsSodSignatureValid());
			Assert.True(checks.IsDSCWithinValidityPeriod(DateTime.UtcNow));
			Assert.True(checks.ValidateDataGroup(dg1, ChipEncodingStandard.ICAO));
			Assert.True(checks.ValidateDataGroup(dg2, ChipEncodingStandard.ICAO));

			byte[] tamperedDg1 = (byte[])dg1.Clone();
			tamperedDg1[tamperedDg1.Length - 2] ^= 0x01;
			Assert.False(checks.ValidateDataGroup(tamperedDg1, ChipEncodingStandard.ICAO));

			byte[] tamperedSod = (byte[])sod.Clone();
			tamperedSod[tamperedSod.Length - 10] ^= 0x01;
			Assert.False(new ChipIntegrityChecks(tamperedSod).IsSodSignatureValid());

			// signed naming rsaEncryption and the digest apart: the forged signature is refused too
			byte[] rsaSod = SecurityObject(true, new[] { dg1, dg2 });
			Assert.True(new ChipIntegrityChecks(rsaSod).IsSodSignatureValid());
			rsaSod[rsaSod.Length - 10] ^= 0x01;
			Assert.False(new ChipIntegrityChecks(rsaSod).IsSodSignatureValid());
		}
	}
}

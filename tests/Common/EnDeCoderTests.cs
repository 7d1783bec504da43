using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using CaldaVel.Common;
using Xunit;

namespace MiteTia.Tests.Common
{
	public class EnDeCoderTests : IDisposable
	{
		private readonly string m_Folder = CommonTestSupport.NewFolder();

		public void Dispose()
		{
			Directory.Delete(m_Folder, true);
		}
		private static readonly byte[] Xml = Encoding.UTF8.GetBytes("<settings><value>42</value></settings>");

		[Fact]
		public void FileRoundTrip()
		{
			string file = Path.Combine(m_Folder, "settings.xml");
			new EnDeCoder().EncodeFile(new MemoryStream(Xml), file);

			Assert.True(EnDeCoder.IsEncodedFile(file));
			Assert.False(EnDeCoder.IsCompressedEncodedFile(file));
			// The encoded file must not show the XML text as it was.
			Assert.DoesNotContain("<settings>", File.ReadAllText(file));

			using (Stream decoded = new EnDeCoder().DecodeFile(file))
			using (MemoryStream copy = new MemoryStream())
			{
				decoded.CopyTo(copy);
				Assert.Equal(Xml, copy.ToArray());
			}

			using (XmlTextReader reader = new EnDeCoder().DecodeXml(file))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				Assert.Equal("42", doc.SelectSingleNode("/settings/value").InnerText);
			}
		}

		[Fact]
		public void StreamRoundTripCompressed()
		{
			// 5000 repeated characters compress well, so the encoded form must come out smaller
			// even with its header.
			byte[] content = Encoding.UTF8.GetBytes(new string('x', 5000));
			string file = Path.Combine(m_Folder, "compressed.bin");

			using (MemoryStream encoded = new EnDeCoder().EncodeStream(new MemoryStream(content), true))
			{
				Assert.True(encoded.Length < content.Length);
				File.WriteAllBytes(file, encoded.ToArray());
			}

			Assert.True(EnDeCoder.IsEncodedFile(file));
			Assert.True(EnDeCoder.IsCompressedEncodedFile(file));

			using (FileStream fs = File.OpenRead(file))
			using (Stream decoded = new EnDeCoder().DecodeStream(fs))
			using (MemoryStream copy = new MemoryStream())
			{
				decoded.CopyTo(copy);
				Assert.Equal(content, copy.ToArray());
			}
		}

		[Fact]
		public void StringRoundTrip()
		{
			EnDeCoder coder = new EnDeCoder();
			string encoded = coder.EncodeString("pässwörd €1");

			Assert.NotEqual("pässwörd €1", encoded);
			Assert.Equal("pässwörd €1", coder.DecodeString(encoded));
			// An empty string decodes to empty, whereas unencoded text throws.
			Assert.Equal(string.Empty, coder.DecodeString(string.Empty));
		}

		[Fact]
		public void PlainShortAndMissingFilesAreNotEncoded()
		{
			string plain = Path.Combine(m_Folder, "plain.xml");
			File.WriteAllBytes(plain, Xml);
			string header = Path.Combine(m_Folder, "header.bin");
			// Seven bytes that look like a header with nothing after them must not count as
			// encoded.
			File.WriteAllBytes(header, new byte[] { (byte)'C', (byte)'V', (byte)'E', (byte)'D', 1, 0, 0 });

			Assert.False(EnDeCoder.IsEncodedFile(plain));
			Assert.False(EnDeCoder.IsEncodedFile(header));
			Assert.False(EnDeCoder.IsEncodedFile(Path.Combine(m_Folder, "missing.xml")));
			Assert.False(EnDeCoder.IsCompressedEncodedFile(plain));
			Assert.Throws<CaldaVelException>(() => new EnDeCoder().DecodeStream(new MemoryStream(Xml)));
			Assert.Throws<CaldaVelException>(() => new EnDeCoder().DecodeString("not encoded"));
		}

		[Fact]
		public void DamagedContainerIsRefused()
		{
			byte[] encoded = new EnDeCoder().EncodeStream(new MemoryStream(Xml), false).ToArray();
			// Dropping only the last byte must be caught as damage, not decoded into shortened
			// output.
			byte[] damaged = new byte[encoded.Length - 1];
			Array.Copy(encoded, damaged, damaged.Length);

			Assert.Throws<CaldaVelException>(() => new EnDeCoder().DecodeStream(new MemoryStream(damaged)));
		}

		[Fact]
		public void DecodingFollowsTheKeyVersionOfTheHeader()
		{
			byte[] v2 = new EnDeCoder(EnDeCoder.KeyVersion.V2).EncodeStream(new MemoryStream(Xml), false).ToArray();
			byte[] v1 = new EnDeCoder().EncodeStream(new MemoryStream(Xml), false).ToArray();

			// Byte 4, right after the four tag bytes, holds the key version.
			Assert.Equal(2, v2[4]);
			Assert.Equal(1, v1[4]);
			// The decoder takes the key from the header, not from the version it was built with,
			// in both directions.
			Assert.Equal(Xml, ((MemoryStream)new EnDeCoder().DecodeStream(new MemoryStream(v2))).ToArray());
			Assert.Equal(Xml, ((MemoryStream)new EnDeCoder(EnDeCoder.KeyVersion.V2).DecodeStream(new MemoryStream(v1))).ToArray());
		}

		[Fact]
		public void ContentCompressedByTheCallerIsExpanded()
		{
			// As the document library exports its tuning: GZip, closing the memory stream, then encode it
			MemoryStream memoryStream = new MemoryStream();
			// Disposing the GZip stream also closes memoryStream; EncodeStream must still take its
			// content.
			using (GZipStream gzip = new GZipStream(memoryStream, CompressionMode.Compress))
			{
				gzip.Write(Xml, 0, Xml.Length);
			}

			using (MemoryStream encoded = new EnDeCoder().EncodeStream(memoryStream, false))
			using (XmlReader reader = XmlReader.Create(new EnDeCoder().DecodeStream(encoded)))
			{
				reader.MoveToContent();
				Assert.Equal("settings", reader.Name);
			}
		}
	}
}

using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace CaldaVel.Common
{
	/// <summary>
	/// Encodes and decodes the product's own files, streams and strings.
	/// </summary>
	/// <remarks>
	/// An encoded item is a container made of a header followed by the AES encrypted content:
	/// <code>
	/// 'C' 'V' 'E' 'D'   magic
	/// byte              key version (<see cref="KeyVersion"/>)
	/// byte              flags (bit 0: the content was compressed with GZip before encryption)
	/// byte[16]          initialization vector
	/// byte[]            AES-256-CBC encrypted content
	/// </code>
	/// The header identifies the container (<see cref="IsEncodedFile"/>, <see cref="IsCompressedEncodedFile"/>)
	/// and names the key it was encoded with, so items encoded with any key version can be decoded.
	/// Decoding always yields the plain content: content held in GZip form, whether compressed by the encoder
	/// or by the caller before encoding, is expanded.
	/// </remarks>
	public class EnDeCoder
	{
		#region KeyVersion

		/// <summary>
		/// The versions of the product's encoding key.
		/// </summary>
		public enum KeyVersion : byte
		{
			V1 = 1,
			V2 = 2,
		}

		#endregion

		#region Constants

		private static readonly byte[] Magic = { (byte)'C', (byte)'V', (byte)'E', (byte)'D' };
		private const int HeaderLength = 7;
		private const int IVLength = 16;
		private const byte CompressedFlag = 0x01;

		// The product's encoding keys, one per key version
		private const string KeySeedV1 = "CaldaVel.Common.EnDeCoder/V1/7f3c1a9e52d84b06";
		private const string KeySeedV2 = "CaldaVel.Common.EnDeCoder/V2/c41e8b2d97a0f365";

		#endregion

		#region Data Members

		private KeyVersion m_KeyVersion;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance that encodes with the <see cref="KeyVersion.V1"/> key.
		/// </summary>
		public EnDeCoder()
			: this(KeyVersion.V1)
		{
		}

		/// <summary>
		/// Initializes a new instance that encodes with the specified key version.
		/// </summary>
		/// <param name="keyVersion">The key version used when encoding.</param>
		public EnDeCoder(KeyVersion keyVersion)
		{
			GetKey(keyVersion);
			m_KeyVersion = keyVersion;
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Determines whether the file is an encoded container.
		/// </summary>
		/// <param name="filename">The file to examine.</param>
		/// <returns>True when the file exists and starts with an encoded container header.</returns>
		public static bool IsEncodedFile(string filename)
		{
			byte[] header = ReadFileHeader(filename);
			return header != null;
		}

		/// <summary>
		/// Determines whether the file is an encoded container whose content is compressed.
		/// </summary>
		/// <param name="filename">The file to examine.</param>
		/// <returns>True when the file is an encoded container holding compressed content.</returns>
		public static bool IsCompressedEncodedFile(string filename)
		{
			byte[] header = ReadFileHeader(filename);
			return header != null && (header[5] & CompressedFlag) != 0;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Encodes the content of a stream. A <see cref="MemoryStream"/> is encoded whole (it may already
		/// be closed); any other stream from its current position to its end.
		/// </summary>
		/// <param name="stream">The content to encode.</param>
		/// <param name="compress">True to compress the content before it is encrypted.</param>
		/// <returns>A stream positioned at its start, holding the encoded container.</returns>
		public MemoryStream EncodeStream(Stream stream, bool compress)
		{
			byte[] content = ReadAll(stream);

			if (compress)
			{
				content = Compress(content);
			}

			using (Aes aes = CreateAes(m_KeyVersion))
			{
				aes.GenerateIV();

				MemoryStream output = new MemoryStream();
				output.Write(Magic, 0, Magic.Length);
				output.WriteByte((byte)m_KeyVersion);
				output.WriteByte(compress ? CompressedFlag : (byte)0);
				output.WriteByte(0);
				output.Write(aes.IV, 0, aes.IV.Length);

				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					byte[] cipher = encryptor.TransformFinalBlock(content, 0, content.Length);
					output.Write(cipher, 0, cipher.Length);
				}

				output.Position = 0;
				return output;
			}
		}

		/// <summary>
		/// Decodes an encoded container read from a stream (from its current position).
		/// </summary>
		/// <param name="stream">The stream holding the container.</param>
		/// <returns>A stream positioned at its start, holding the plain content.</returns>
		/// <exception cref="CaldaVelException">The stream does not hold a valid encoded container.</exception>
		public Stream DecodeStream(Stream stream)
		{
			byte[] container = ReadAll(stream);

			if (!HasHeader(container))
			{
				throw new CaldaVelException("EnDeCoder: the data is not encoded");
			}

			int cipherLength = container.Length - HeaderLength - IVLength;
			if (cipherLength == 0 || cipherLength % IVLength != 0)
			{
				throw new CaldaVelException("EnDeCoder: the encoded data is damaged");
			}

			byte[] content;
			try
			{
				using (Aes aes = CreateAes((KeyVersion)container[4]))
				{
					byte[] iv = new byte[IVLength];
					Buffer.BlockCopy(container, HeaderLength, iv, 0, IVLength);
					aes.IV = iv;

					using (ICryptoTransform decryptor = aes.CreateDecryptor())
					{
						content = decryptor.TransformFinalBlock(container, HeaderLength + IVLength, cipherLength);
					}
				}
			}
			catch (CryptographicException ex)
			{
				throw new CaldaVelException(ex, "EnDeCoder: the encoded data is damaged");
			}

			if ((container[5] & CompressedFlag) != 0)
			{
				content = Decompress(content);
			}

			if (IsGZip(content))
			{
				content = Decompress(content);
			}

			return new MemoryStream(content, false);
		}

		/// <summary>
		/// Encodes the whole content of a memory stream into a file.
		/// </summary>
		/// <param name="stream">The content to encode.</param>
		/// <param name="filename">The file to create.</param>
		public void EncodeFile(MemoryStream stream, string filename)
		{
			using (MemoryStream encoded = EncodeStream(stream, false))
			using (FileStream file = new FileStream(filename, FileMode.Create, FileAccess.Write))
			{
				encoded.WriteTo(file);
			}
		}

		/// <summary>
		/// Decodes an encoded file.
		/// </summary>
		/// <param name="filename">The encoded file.</param>
		/// <returns>A stream positioned at its start, holding the plain content.</returns>
		public Stream DecodeFile(string filename)
		{
			using (FileStream file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return DecodeStream(file);
			}
		}

		/// <summary>
		/// Opens an encoded XML file for reading.
		/// </summary>
		/// <param name="filename">The encoded XML file.</param>
		/// <returns>A reader over the decoded XML (external resources are not resolved).</returns>
		public XmlTextReader DecodeXml(string filename)
		{
			return new XmlTextReader(DecodeFile(filename)) { XmlResolver = null };
		}

		/// <summary>
		/// Encodes a string (UTF-8) into the Base64 form of an encoded container.
		/// </summary>
		/// <param name="value">The string to encode.</param>
		/// <returns>The encoded string.</returns>
		public string EncodeString(string value)
		{
			using (MemoryStream encoded = EncodeStream(new MemoryStream(Encoding.UTF8.GetBytes(value ?? string.Empty)), false))
			{
				return Convert.ToBase64String(encoded.ToArray());
			}
		}

		/// <summary>
		/// Decodes a string made by <see cref="EncodeString"/>. An empty string decodes to an empty string.
		/// </summary>
		/// <param name="value">The encoded string.</param>
		/// <returns>The decoded string.</returns>
		public string DecodeString(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}

			byte[] container;
			try
			{
				container = Convert.FromBase64String(value);
			}
			catch (FormatException ex)
			{
				throw new CaldaVelException(ex, "EnDeCoder: the string is not encoded");
			}

			using (Stream decoded = DecodeStream(new MemoryStream(container)))
			using (StreamReader reader = new StreamReader(decoded, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		#endregion

		#region Private Methods

		private static byte[] GetKey(KeyVersion keyVersion)
		{
			string seed;
			switch (keyVersion)
			{
				case KeyVersion.V1:
					seed = KeySeedV1;
					break;
				case KeyVersion.V2:
					seed = KeySeedV2;
					break;
				default:
					throw new CaldaVelException("EnDeCoder: unknown key version {0}", (int)keyVersion);
			}

			using (SHA256 sha = SHA256.Create())
			{
				return sha.ComputeHash(Encoding.ASCII.GetBytes(seed));
			}
		}

		private static Aes CreateAes(KeyVersion keyVersion)
		{
			Aes aes = Aes.Create();
			aes.KeySize = 256;
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = GetKey(keyVersion);
			return aes;
		}

		private static byte[] ReadFileHeader(string filename)
		{
			if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
			{
				return null;
			}

			byte[] header = new byte[HeaderLength + IVLength];
			using (FileStream file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				int read = 0, count;
				while (read < header.Length && (count = file.Read(header, read, header.Length - read)) > 0)
				{
					read += count;
				}

				if (read < header.Length)
				{
					return null;
				}
			}

			return HasHeader(header) ? header : null;
		}

		private static bool HasHeader(byte[] data)
		{
			if (data.Length < HeaderLength + IVLength)
			{
				return false;
			}

			for (int i = 0; i < Magic.Length; i++)
			{
				if (data[i] != Magic[i])
				{
					return false;
				}
			}

			return data[4] == (byte)KeyVersion.V1 || data[4] == (byte)KeyVersion.V2;
		}

		private static byte[] ReadAll(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			MemoryStream memoryStream = stream as MemoryStream;
			if (memoryStream != null)
			{
				return memoryStream.ToArray();
			}

			using (MemoryStream copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				return copy.ToArray();
			}
		}

		private static bool IsGZip(byte[] content)
		{
			return content.Length >= 3 && content[0] == 0x1f && content[1] == 0x8b && content[2] == 0x08;
		}

		private static byte[] Compress(byte[] content)
		{
			using (MemoryStream output = new MemoryStream())
			{
				using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress, true))
				{
					gzip.Write(content, 0, content.Length);
				}
				return output.ToArray();
			}
		}

		private static byte[] Decompress(byte[] content)
		{
			using (GZipStream gzip = new GZipStream(new MemoryStream(content), CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream())
			{
				gzip.CopyTo(output);
				return output.ToArray();
			}
		}

		#endregion
	}
}

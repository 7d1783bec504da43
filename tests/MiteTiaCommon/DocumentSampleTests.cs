using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.Common;
using Xunit;

namespace MiteTia.Tests.MiteTiaCommon
{
	public class DocumentSampleTests
	{
		private static readonly byte[] Mrz = ChipFiles.Ascii(ChipFiles.Td3Mrz);
		private static readonly byte[] DG1 = ChipFiles.IcaoDG1(ChipFiles.Td3Mrz);

		/// <summary>
		/// A sample directory as the collector writes it: sample.xml, one .dat file per binary and one
		/// image file per side and lighting (back images are prefixed "Back-").
		/// </summary>
		private static string WriteSampleDirectory()
		{
			// The GUID parent keeps runs apart; "UTO passport" is the sample folder itself.
			string folder = Path.Combine(Path.GetTempPath(), "mitetia-sample-" + Guid.NewGuid().ToString("N"), "UTO passport");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "sample.xml"),
				"<sample><name>UTO passport</name><type>Passport TD3</type>" +
				"<session><date>2024-05-01T10:30:00</date><device>Test reader</device></session></sample>");
			// "MRZ.dat" must load as binary "MRZ" and "SmartCard_EF.DG1.dat" as
			// "ContactlessChip_DG1".
			File.WriteAllBytes(Path.Combine(folder, "MRZ.dat"), Mrz);
			File.WriteAllBytes(Path.Combine(folder, "SmartCard_EF.DG1.dat"), DG1);
			// Front and back use different colours, so reading the wrong side gives different
			// bytes.
			WriteImage(Path.Combine(folder, "White.jp2"), 32, 20, Color.White);
			WriteImage(Path.Combine(folder, "Back-White.jp2"), 32, 20, Color.Gray);
			return folder;
		}

		private static void WriteImage(string file, int width, int height, Color color)
		{
			using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(color);
				Jpeg2000Image.Save(bitmap, file);
			}
		}

		[Fact]
		public void LoadsSampleDirectory()
		{
			string folder = WriteSampleDirectory();
			IDocumentSample sample = DocumentSampleManager.Load(folder);

			Assert.Equal("UTO passport", sample.SampleName);
			Assert.Equal("Passport TD3", sample.DocumentType);
			Assert.Equal("Test reader", sample.DocumentReader);
			Assert.Equal(new DateTime(2024, 5, 1, 10, 30, 0), sample.Timestamp);
			Assert.Equal(Mrz, sample.GetBinary("MRZ"));
			Assert.Equal(DG1, sample.GetBinary("ContactlessChip_DG1"));
			// Sorted, so the order in which images are listed does not matter.
			Assert.Equal(new[] { "Back", "Front" }, sample.ImageDescriptions.Select(it => it.Side).OrderBy(it => it));
			string contentType;
			// Image bytes come back exactly as the file holds them.
			Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "Back-White.jp2")), sample.GetImageBytes("Back", "White", out contentType));
			Assert.Equal("image/jp2", contentType);
		}

		[Fact]
		public void SavesSampleWithImagesAndEDataAndLoadsItBack()
		{
			string folder = WriteSampleDirectory();
			var saved = new MemoryStream();
			DocumentSampleManager.Load(folder).Save(saved);

			byte[] bytes = saved.ToArray();
			// Fixed leading bytes of the saved sample format.
			Assert.Equal(new byte[] { 0x84, 0xBC, 0x00, 0x00, 0x80, 0xC4, 0x7B, 0x9E }, bytes.Take(8));
			// The document type must not be readable as UTF-8 text in the saved bytes.
			Assert.DoesNotContain("Passport TD3", System.Text.Encoding.UTF8.GetString(bytes));

			using (IDocumentSample sample = DocumentSampleManager.Load(new MemoryStream(bytes)))
			{
				Assert.Equal("Passport TD3", sample.DocumentType);
				Assert.Equal("Test reader", sample.DeviceName);
				Assert.Equal(DG1, sample.GetBinary("ContactlessChip_DG1"));
				Assert.Equal(Mrz, sample.GetBinary("MRZ"));
				Assert.Equal(2, sample.ImageDescriptions.Count);

				// Width and height confirm the back image decodes after the round trip.
				FastBitmap back = sample.GetImage("Back", "White");
				Assert.Equal(32, back.Width);
				Assert.Equal(20, back.Height);
			}
		}

		[Fact]
		public void ReadsSampleFileHeader()
		{
			string file = Path.Combine(Path.GetTempPath(), "mitetia-" + Guid.NewGuid().ToString("N") + ".sample");
			using (var stream = File.Create(file))
				DocumentSampleManager.Load(WriteSampleDirectory()).Save(stream);

			IDocumentSampleHeader header = DocumentSampleHeaderManager.Load(file);
			// Source is the path the header was read from.
			Assert.Equal(file, header.Source);
			Assert.Equal("Passport TD3", header.DocumentType);
			Assert.Equal("Test reader", header.DocumentReader);
			Assert.Equal(new DateTime(2024, 5, 1, 10, 30, 0), header.Timestamp);
			Assert.Equal(new[] { "ContactlessChip_DG1", "MRZ" }, header.BinaryDescriptions.Select(it => it.DataSource).OrderBy(it => it));
		}
	}
}

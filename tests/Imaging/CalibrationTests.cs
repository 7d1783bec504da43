using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	public class CalibrationTests
	{
		[Fact]
		public void GetCalibrationImage_LoadsTheReadersFileForTheLighting()
		{
			string folder = Path.Combine(Path.GetTempPath(), "calibration-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				DocumentLighting uv = new DocumentLighting(DocumentLighting.LightSpectrum.UltravioletB);
				Calibration calibration = new Calibration(folder, "SN42");
				string file = calibration.GetCalibrationFileName(uv, false);
				// Only the prefix is fixed: folder, serial, "V7", spectrum.
				Assert.StartsWith(Path.Combine(folder, "SN42-V7-UltravioletB-"), file);
				// The second argument set to true gives no file name at all.
				Assert.Equal(string.Empty, calibration.GetCalibrationFileName(uv, true));
				// A red value of 100 + x tells which column a pixel came from: (7, 3) reads 107.
				using (Bitmap flat = Gray(32, 16, (x, y) => (byte)(100 + x)))
					flat.Save(file, ImageFormat.Bmp);

				Bitmap image = calibration.GetCalibrationImage(uv);

				Assert.NotNull(image);
				Assert.Equal(new Size(32, 16), image.Size);
				Assert.Equal(100 + 7, image.GetPixel(7, 3).R);
				// The loaded image is kept and returned again, not reloaded.
				Assert.Same(image, calibration.GetCalibrationImage(uv));
				// A lighting with no file gives null, not an exception.
				Assert.Null(calibration.GetCalibrationImage(new DocumentLighting(DocumentLighting.LightSpectrum.UltravioletC)));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}

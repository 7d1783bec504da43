using System.Drawing;

using CaldaVel.Common.Imaging;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	public class ColorCheckTests
	{
		[Fact]
		public void Execute_ReportsHueStrengthOfColouredAreas()
		{
			// Top half red, bottom left quarter blue, bottom right quarter nearly black green (below the lightness threshold)
			using (Bitmap bmp = Color24(40, 40, (x, y) => y < 20 ? Color.FromArgb(220, 0, 0) : x < 20 ? Color.FromArgb(0, 0, 220) : Color.FromArgb(0, 6, 0)))
			{
				// Results are percentages of all 1600 pixels: 800 red give 50, 400 blue give 25.
				// The dark green quarter falls under the threshold of 10 and counts for no hue.
				int[] hueStrength = new int[6];
				ColorCheck.Execute(bmp, ref hueStrength, 10, true);

				Assert.Equal(50, hueStrength[0]); // red
				Assert.Equal(0, hueStrength[1]);  // green
				Assert.Equal(25, hueStrength[2]); // blue
				Assert.Equal(0, hueStrength[3] + hueStrength[4] + hueStrength[5]);
			}
		}
	}
}

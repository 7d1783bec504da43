using System.Drawing;
using System.Windows.Forms;

using CaldaVel.Common.Imaging;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	public class ImagePanelTests
	{
		[Fact]
		public void HighlightRegions_SelectAndExtract()
		{
			using (Bitmap image = Color24(200, 120, (x, y) => Color.FromArgb(x, y, 50)))
			using (Form form = new Form { ClientSize = new Size(300, 200) })
			{
				ImagePanel panel = new ImagePanel { Dock = DockStyle.Fill, SizeMode = ImagePanelSizeMode.Normal };
				form.Controls.Add(panel);
				form.Show();
				panel.OriginalBitmap = image;
				HighlightRegion name = panel.AddHighlightRegion("name", new Rectangle(30, 20, 40, 10));
				panel.AddHighlightRegion("photo", new Rectangle(120, 10, 60, 80));
				Application.DoEvents();

				// Selecting one region gives it SelectedColor and leaves every other region in
				// UnselectedColor.
				panel.SelectHighlightRegion("photo");
				Assert.Equal(panel.SelectedColor, panel.HighlightRegions["photo"].HighlightColor);
				Assert.Equal(panel.UnselectedColor, name.HighlightColor);

				using (Bitmap extracted = panel.ExtractHighlightRegion("name"))
				{
					Assert.Equal(new Size(40, 10), extracted.Size);
					// Image pixel (x, y) is (x, y, 50), so (5,3) of the region at (30,20) reads
					// (35, 23, 50).
					Assert.Equal(Color.FromArgb(30 + 5, 20 + 3, 50), extracted.GetPixel(5, 3));
				}

				panel.RemoveHighlightRegion("name");
				// A removed name gives null rather than an exception.
				Assert.Null(panel.ExtractHighlightRegion("name"));
				form.Close();
			}
		}
	}
}

using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaldaVel.Common.Windows;
using Xunit;

namespace MiteTia.Tests.Windows
{
	/// <summary>
	/// 028: the image viewer control, shown in a form under Xvfb.
	/// </summary>
	public class ImageControlTests
	{
		/// <summary>
		/// A 40x20 bitmap: red left half, blue right half.
		/// </summary>
		private static Bitmap MakeBitmap()
		{
			Bitmap bitmap = new Bitmap(40, 20);
			using Graphics g = Graphics.FromImage(bitmap);
			g.FillRectangle(Brushes.Red, 0, 0, 20, 20);
			g.FillRectangle(Brushes.Blue, 20, 0, 20, 20);
			return bitmap;
		}

		/// <summary>
		/// Shows the control in a form and returns what it paints.
		/// </summary>
		private static Bitmap Paint(ImageControl control)
		{
			using Form form = new Form { ClientSize = new Size(200, 200), StartPosition = FormStartPosition.Manual };
			// 200x200 with a 40x20 bitmap gives a zoom of 5, which every pixel position in these
			// tests is worked from.
			control.SetBounds(0, 0, 200, 200);
			control.BackColor = Color.White;
			form.Controls.Add(control);
			form.Show();
			// Lets the form lay out and create its handles before the control is drawn.
			Application.DoEvents();
			Bitmap shot = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(shot, new Rectangle(Point.Empty, control.Size));
			// Taken out before the form is disposed, so the control outlives the form and can be
			// painted again.
			form.Controls.Remove(control);
			return shot;
		}

		private static void AssertColor(Color expected, Color actual)
		{
			// Each channel may differ by up to 7, which leaves room for blending where the image
			// is scaled.
			Assert.True(Math.Abs(expected.R - actual.R) < 8 && Math.Abs(expected.G - actual.G) < 8 && Math.Abs(expected.B - actual.B) < 8,
				"expected " + expected + ", got " + actual);
		}

		[Fact]
		public void Bitmap_IsShownScaledToFitAndCentred()
		{
			using ImageControl control = new ImageControl();
			using (Bitmap bitmap = MakeBitmap())
			{
				control.Bitmap = bitmap;
			}
			using Bitmap shot = Paint(control);

			// Auto-scale: 40x20 into 200x200 is a zoom of 5, so the image is 200x100, centred vertically.
			Assert.Equal(500, control.Zoom);
			// The image spans x 0-200 and y 50-150; red is x below 100, blue from 100.
			AssertColor(Color.Red, shot.GetPixel(10, 100));
			AssertColor(Color.Red, shot.GetPixel(95, 60));
			AssertColor(Color.Blue, shot.GetPixel(105, 140));
			AssertColor(Color.Blue, shot.GetPixel(190, 100));
			// Rows 20 and 180 lie outside y 50-150, so only the white background shows there.
			AssertColor(Color.White, shot.GetPixel(100, 20));
			AssertColor(Color.White, shot.GetPixel(100, 180));
		}

		[Fact]
		public void HighlightRegions_ArePaintedOverTheImage_UntilRemoved()
		{
			using ImageControl control = new ImageControl { DisplayHighlightRegions = true, HighlightColor = Color.Lime, HighlightAlphaLevel = 255 };
			using (Bitmap bitmap = MakeBitmap())
			{
				control.Bitmap = bitmap;
			}
			int inserted = 0, removed = 0;
			control.HighlightRegionInserted += (s, e) => inserted++;
			control.HighlightRegionRemoved += (s, e) => removed++;
			// Image coordinates: the region covers the top-left 10x10 of the red half.
			HighlightRegion region = new HighlightRegion(new Rectangle(0, 0, 10, 10));
			control.HighlightRegions.Add(region);

			using (Bitmap shot = Paint(control))
			{
				// Image (0,0)-(10,10) at zoom 5 is client (0,50)-(50,100); (25,75) is inside it,
				// (75,125) is red image outside it.
				AssertColor(Color.Lime, shot.GetPixel(25, 75));
				AssertColor(Color.Red, shot.GetPixel(75, 125));
			}
			control.HighlightRegions.Remove(region);
			using (Bitmap shot = Paint(control))
			{
				// With the region removed, the same pixel shows the image again.
				AssertColor(Color.Red, shot.GetPixel(25, 75));
			}
			Assert.Equal(1, inserted);
			Assert.Equal(1, removed);
		}

		/// <summary>
		/// Drags the mouse over the control with the left button down, through its mouse handlers.
		/// </summary>
		private static void Drag(ImageControl control, Point from, Point to)
		{
			// The mouse handlers are protected on Control, so they are invoked by reflection to
			// run the control's overrides without a real pointer.
			void Raise(string handler, int clicks, Point pt) =>
				typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, clicks, pt.X, pt.Y, 0) });
			Raise("OnMouseDown", 1, from);
			Raise("OnMouseMove", 0, to);
			Raise("OnMouseUp", 1, to);
		}

		[Fact]
		public void Dragging_InHighlightMode_AddsARegionInImageCoordinates()
		{
			using ImageControl control = new ImageControl { ViewMode = ViewModeEnum.Highlight };
			using (Bitmap bitmap = MakeBitmap())
			{
				control.Bitmap = bitmap;
			}
			// One paint gives the control its size and zoom, which the drag needs to map client to
			// image coordinates.
			Paint(control).Dispose();
			Point down = Point.Empty;
			control.ImageMouseDown += (s, e) => down = e.Location;

			// Zoom 5, image drawn from (0, 50): client (50, 75)-(100, 100) is image (10, 5)-(20, 10).
			Drag(control, new Point(50, 75), new Point(100, 100));

			Assert.Equal(new Point(10, 5), down);
			// Image (10,5)-(20,10) is a rectangle 10 wide and 5 high.
			Assert.Equal(new Rectangle(10, 5, 10, 5), Assert.Single(control.HighlightRegions.Cast<HighlightRegion>()).Rectangle);
		}

		[Fact]
		public void Zoom_TurnsOffAutoScale_AndIsKeptWithinItsLimits()
		{
			using ImageControl control = new ImageControl();
			using (Bitmap bitmap = MakeBitmap())
			{
				control.Bitmap = bitmap;
			}
			// Zoom is in percent: 5000 is held to 2000, 1 is raised to 10.
			control.Zoom = 5000;
			Assert.False(control.AutoScale);
			Assert.Equal(2000, control.Zoom);
			control.Zoom = 1;
			Assert.Equal(10, control.Zoom);
			Assert.Throws<ArgumentOutOfRangeException>(() => control.ZoomClickFactor = 1.5f);
			Assert.Throws<ArgumentOutOfRangeException>(() => control.HighlightRegionProximity = 101);
		}
	}
}

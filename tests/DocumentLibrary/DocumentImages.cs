using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CaldaVel.Tests.DocumentLibrary
{
	/// <summary>
	/// Front images of the documents of the shipped library, drawn at 10 pixels per millimetre. The patterns stored
	/// in 029_Source/Data/DocumentLibrary.Data.sql were computed (DocumentPattern.Load) from these drawings.
	/// </summary>
	internal static class DocumentImages
	{
		/// <summary>A TD3 passport data page (125 x 88 mm): photo on the left, data on the right, a two line MRZ.</summary>
		public static Bitmap Passport()
		{
			return Draw(125, 88, Color.FromArgb(214, 226, 236), g =>
			{
				Box(g, Color.FromArgb(70, 55, 50), 6, 14, 35, 45);
				Lines(g, Color.FromArgb(30, 40, 90), 46, 14, 70, 6, 5);
				Lines(g, Color.Black, 4, 66, 117, 2, 9);
			});
		}

		/// <summary>A TD1 identity card front (85.6 x 54 mm): a blue header, photo on the right, data on the left.</summary>
		public static Bitmap IdentityCard()
		{
			// The card's 85.6 mm is drawn as 86, since sizes here are whole millimetres.
			return Draw(86, 54, Color.FromArgb(236, 228, 205), g =>
			{
				Box(g, Color.FromArgb(40, 70, 150), 0, 0, 86, 10);
				Box(g, Color.FromArgb(90, 70, 60), 58, 14, 24, 32);
				Lines(g, Color.FromArgb(40, 40, 40), 4, 15, 48, 5, 5);
			});
		}

		/// <summary>A US driver licence front (85.6 x 54 mm): a red header, photo on the left, data on the right.</summary>
		public static Bitmap DriverLicense()
		{
			return Draw(86, 54, Color.FromArgb(250, 246, 236), g =>
			{
				Box(g, Color.FromArgb(170, 30, 40), 0, 0, 86, 9);
				Box(g, Color.FromArgb(60, 60, 70), 4, 13, 26, 34);
				Lines(g, Color.FromArgb(20, 20, 20), 34, 14, 48, 6, 5);
			});
		}

		private static Bitmap Draw(int widthMm, int heightMm, Color background, Action<Graphics> content)
		{
			// At 10 px per mm, the passport's 125 x 88 mm becomes 1250 x 880 px.
			Bitmap bitmap = new Bitmap(widthMm * 10, heightMm * 10, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			// 254 dpi is 10 px per mm, since an inch is 25.4 mm.
			bitmap.SetResolution(254, 254);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				// Box edges stay hard. The stored patterns came from these drawings, so any change
				// to the drawing changes the match.
				g.SmoothingMode = SmoothingMode.None;
				g.Clear(background);
				content(g);
			}
			return bitmap;
		}

		private static void Box(Graphics g, Color color, int x, int y, int width, int height)
		{
			using (Brush brush = new SolidBrush(color))
			{
				g.FillRectangle(brush, x * 10, y * 10, width * 10, height * 10);
			}
		}

		private static void Lines(Graphics g, Color color, int x, int y, int width, int count, int pitch)
		{
			for (int i = 0; i < count; i++)
			{
				// Bars are half the pitch, at least 1 mm tall: a pitch of 5 gives 2 mm bars
				// (integer division) and 3 mm gaps.
				Box(g, color, x, y + i * pitch, width, Math.Max(1, pitch / 2));
			}
		}
	}
}

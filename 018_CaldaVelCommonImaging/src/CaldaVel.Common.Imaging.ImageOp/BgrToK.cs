/*
 * Builds an 8-bit black (K) plane from a 24-bit BGR image. The output is either min(C, M, Y) or
 * its negative, which is the per-pixel maximum of R, G and B. The Bitmap overload creates the
 * destination if needed, brackets the work with Util.Begin and Util.End, and calls the BitmapData
 * overload. That overload splits the source into three channel planes with Coi and builds 255/0
 * masks from pairwise Compare and Not. It combines the masks with And and Or to mark which channel
 * holds the maximum and which the minimum, then sums the masked planes.
 */
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
	public class BgrToK
	{
		public BgrToK() { }

		/// <summary>
		/// Passes the same rectangle as both ROI and execution ROI on each side, so the whole of
		/// srcRoi is converted into dstRoi. dstBmp is a ref because checkDstBmp may replace a null
		/// with a new grayscale bitmap. Util.End runs in finally, so the locked data is handed back
		/// even when a step throws.
		/// </summary>
		public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi, bool negativeK, bool Ucr)
		{
			BitmapData srcBmpData = null;
			BitmapData dstBmpData = null;
			checkDstBmp(srcBmp, ref dstBmp);
			try
			{
				Util.Begin(
					srcBmp, ref srcRoi, out srcBmpData,
					dstBmp, ref dstRoi, out dstBmpData);

				Execute(
					srcBmpData, srcRoi, srcRoi,
					dstBmpData, dstRoi, dstRoi, negativeK, Ucr);
			}
			finally
			{
				Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
			}
		}
		/// <summary>
		/// srcExecRoi fixes the size of every temporary FastBitmap. Each temp starts at its own
		/// origin, so pixel (x, y) of every temp matches the same offset inside srcExecRoi and all
		/// the mask operations line up. With Ucr false the output is the per-pixel maximum of R, G
		/// and B (negativeK) or its negation through Neg. With Ucr true, that maximum is first
		/// OR-ed with a thresholded max/min difference.
		/// </summary>
		public static void Execute(
			BitmapData srcBmpData,
			Rectangle srcRoi, Rectangle srcExecRoi,
			BitmapData dstBmpData,
			Rectangle dstRoi, Rectangle dstExecRoi, bool negativeK, bool Ucr)
		{

			// extract each chanel as a grayscale image
			FastBitmap gR = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			// Each temporary's ROI starts empty and is filled in by Util.SetRoi for that temp
			// before any operation uses it.
			Rectangle gR_roi = Rectangle.Empty;
			Util.SetRoi(gR, ref gR_roi);
			// Channel 2 is red because 24-bit bitmaps store bytes as B, G, R; Coi turns the index
			// into a weight vector with a single 1.
			Coi.Execute(srcBmpData, srcRoi, srcExecRoi, gR.Bits, gR_roi, gR_roi, 2);
			FastBitmap gG = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle gG_roi = Rectangle.Empty;
			Util.SetRoi(gG, ref gG_roi);
			Coi.Execute(srcBmpData, srcRoi, srcExecRoi, gG.Bits, gG_roi, gG_roi, 1);
			FastBitmap gB = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle gB_roi = Rectangle.Empty;
			Util.SetRoi(gB, ref gB_roi);
			Coi.Execute(srcBmpData, srcRoi, srcExecRoi, gB.Bits, gB_roi, gB_roi, 0);

			// compare the chanels pairwise to find which one has the greater value
			FastBitmap ifLessR = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle ifLessR_roi = Rectangle.Empty;
			Util.SetRoi(ifLessR, ref ifLessR_roi);
			// ippiCompare writes 255 where the condition holds and 0 elsewhere, so despite the
			// name ifLessR marks R > G. Likewise ifLessG marks G > B, ifLessB marks B > R, and
			// each _not plane is the complement of its mask.
			Compare.Execute(gR.Bits, gR_roi, gR_roi, gG.Bits, gG_roi, gG_roi, ifLessR.Bits, ifLessR_roi, ifLessR_roi, Ipp.CompareType.GT);

			FastBitmap ifLessR_not = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle ifLessR_not_roi = Rectangle.Empty;
			Util.SetRoi(ifLessR_not, ref ifLessR_not_roi);
			Not.Execute(ifLessR.Bits, ifLessR_roi, ifLessR_roi, ifLessR_not.Bits, ifLessR_not_roi, ifLessR_not_roi);


			FastBitmap ifLessG = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle ifLessG_roi = Rectangle.Empty;
			Util.SetRoi(ifLessG, ref ifLessG_roi);
			Compare.Execute(gG.Bits, gG_roi, gG_roi, gB.Bits, gB_roi, gB_roi, ifLessG.Bits, ifLessG_roi, ifLessG_roi, Ipp.CompareType.GT);

			FastBitmap ifLessG_not = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle ifLessG_not_roi = Rectangle.Empty;
			Util.SetRoi(ifLessG_not, ref ifLessG_not_roi);
			Not.Execute(ifLessG.Bits, ifLessG_roi, ifLessG_roi, ifLessG_not.Bits, ifLessG_not_roi, ifLessG_not_roi);


			FastBitmap ifLessB = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle ifLessB_roi = Rectangle.Empty;
			Util.SetRoi(ifLessB, ref ifLessB_roi);
			Compare.Execute(gB.Bits, gB_roi, gB_roi, gR.Bits, gR_roi, gR_roi, ifLessB.Bits, ifLessB_roi, ifLessB_roi, Ipp.CompareType.GT);

			FastBitmap ifLessB_not = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle ifLessB_not_roi = Rectangle.Empty;
			Util.SetRoi(ifLessB_not, ref ifLessB_not_roi);
			Not.Execute(ifLessB.Bits, ifLessB_roi, ifLessB_roi, ifLessB_not.Bits, ifLessB_not_roi, ifLessB_not_roi);


			// select Ks


			// Cyan Ks
			FastBitmap cK1 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle cK1_roi = Rectangle.Empty;
			Util.SetRoi(cK1, ref cK1_roi);
			// cK1 ends up as (R <= G) & (G <= B) & (B <= R), which holds only when R == G == B;
			// the second And folds the third mask into cK1.
			And.Execute(ifLessR_not.Bits, ifLessR_not_roi, ifLessR_not_roi, ifLessG_not.Bits, ifLessG_not_roi, ifLessG_not_roi, cK1.Bits, cK1_roi, cK1_roi);
			And.Execute(ifLessB_not.Bits, ifLessB_not_roi, ifLessB_not_roi, cK1.Bits, cK1_roi, cK1_roi);

			FastBitmap cK = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle cK_roi = Rectangle.Empty;
			Util.SetRoi(cK, ref cK_roi);
			// cK marks R > G and R >= B, so R is the largest channel; the gray pixels from cK1 are
			// then OR-ed in so they count as cyan too.
			And.Execute(ifLessR.Bits, ifLessR_roi, ifLessR_roi, ifLessB_not.Bits, ifLessB_not_roi, ifLessB_not_roi, cK.Bits, cK_roi, cK_roi);
			Or.Execute(cK1.Bits, cK1_roi, cK1_roi, cK.Bits, cK_roi, cK_roi);


			// Magenta Ks
			FastBitmap mK = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle mK_roi = Rectangle.Empty;
			Util.SetRoi(mK, ref mK_roi);
			// mK marks G >= R and G > B. Together with cK and yK, this puts every pixel into
			// exactly one mask: ties R == G go to mK, R == B to cK and G == B to yK. Example B=10,
			// G=200, R=50: only ifLessG is set, so mK is 255 and cK and yK are 0.
			And.Execute(ifLessR_not.Bits, ifLessR_not_roi, ifLessR_not_roi, ifLessG.Bits, ifLessG_roi, ifLessG_roi, mK.Bits, mK_roi, mK_roi);


			// Yellow Ks
			FastBitmap yK = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle yK_roi = Rectangle.Empty;
			Util.SetRoi(yK, ref yK_roi);
			// yK marks B > R and B >= G.
			And.Execute(ifLessG_not.Bits, ifLessG_not_roi, ifLessG_not_roi, ifLessB.Bits, ifLessB_roi, ifLessB_roi, yK.Bits, yK_roi, yK_roi);


			// Ks for under color removal
			FastBitmap cK2 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle cK2_roi = Rectangle.Empty;
			Util.SetRoi(cK2, ref cK2_roi);
			// cK2, mK2 and yK2 mirror the first set but pick the smallest channel. cK2 is R <= G
			// and R < B, plus the gray pixels from cK1; mK2 is G < R and G <= B; yK2 is B < G and
			// B <= R. These masks also cover every pixel exactly once.
			And.Execute(ifLessR_not.Bits, ifLessR_not_roi, ifLessR_not_roi, ifLessB.Bits, ifLessB_roi, ifLessB_roi, cK2.Bits, cK2_roi, cK2_roi);
			Or.Execute(cK1.Bits, cK1_roi, cK1_roi, cK2.Bits, cK2_roi, cK2_roi);

			FastBitmap mK2 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle mK2_roi = Rectangle.Empty;
			Util.SetRoi(mK2, ref mK2_roi);
			And.Execute(ifLessR.Bits, ifLessR_roi, ifLessR_roi, ifLessG_not.Bits, ifLessG_not_roi, ifLessG_not_roi, mK2.Bits, mK2_roi, mK2_roi);

			FastBitmap yK2 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
			Rectangle yK2_roi = Rectangle.Empty;
			Util.SetRoi(yK2, ref yK2_roi);
			And.Execute(ifLessG.Bits, ifLessG_roi, ifLessG_roi, ifLessB_not.Bits, ifLessB_not_roi, ifLessB_not_roi, yK2.Bits, yK2_roi, yK2_roi);


			// The comparison masks and cK1 have all been read by the And/Or steps above, so they
			// can be released before the channel planes are masked.
			ifLessR.Dispose();
			ifLessG.Dispose();
			ifLessB.Dispose();
			ifLessR_not.Dispose();
			ifLessG_not.Dispose();
			ifLessB_not.Dispose();
			cK1.Dispose();




			// K = min(C, M, Y)
			And.Execute(gR.Bits, gR_roi, gR_roi, cK.Bits, cK_roi, cK_roi);
			And.Execute(gG.Bits, gG_roi, gG_roi, mK.Bits, mK_roi, mK_roi);
			And.Execute(gB.Bits, gB_roi, gB_roi, yK.Bits, yK_roi, yK_roi);
			And.Execute(gR.Bits, gR_roi, gR_roi, cK2.Bits, cK2_roi, cK2_roi);
			And.Execute(gG.Bits, gG_roi, gG_roi, mK2.Bits, mK2_roi, mK2_roi);
			And.Execute(gB.Bits, gB_roi, gB_roi, yK2.Bits, yK2_roi, yK2_roi);


			// The channel planes are no longer read; only the masked planes feed the output.
			gR.Dispose();
			gG.Dispose();
			gB.Dispose();


			if (Ucr)
			{
				//		if ((C < K + uK) || (M < K + uK) || (Y < K + uK))
				FastBitmap ucr1 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
				Rectangle ucr1_roi = Rectangle.Empty;
				Util.SetRoi(ucr1, ref ucr1_roi);
				// The three masked planes are disjoint, so at most one term is nonzero per pixel
				// and the sums cannot overflow. ucr1 becomes max(R, G, B) and ucr2 becomes min(R,
				// G, B).
				Add.Execute(cK.Bits, cK_roi, cK_roi, mK.Bits, mK_roi, mK_roi, ucr1.Bits, ucr1_roi, ucr1_roi);
				Add.Execute(yK.Bits, yK_roi, yK_roi, ucr1.Bits, ucr1_roi, ucr1_roi);

				FastBitmap ucr2 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
				Rectangle ucr2_roi = Rectangle.Empty;
				Util.SetRoi(ucr2, ref ucr2_roi);
				Add.Execute(cK2.Bits, cK2_roi, cK2_roi, mK2.Bits, mK2_roi, mK2_roi, ucr2.Bits, ucr2_roi, ucr2_roi);
				Add.Execute(yK2.Bits, yK2_roi, yK2_roi, ucr2.Bits, ucr2_roi, ucr2_roi);

				FastBitmap ucr3 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
				Rectangle ucr3_roi = Rectangle.Empty;
				Util.SetRoi(ucr3, ref ucr3_roi);
				// ucr3 is the difference Sub forms from the minimum (ucr2) and maximum (ucr1)
				// planes; Threshold then applies level uK to it.
				Sub.Execute(ucr2.Bits, ucr2_roi, ucr2_roi, ucr1.Bits, ucr1_roi, ucr1_roi, ucr3.Bits, ucr3_roi, ucr3_roi);

				FastBitmap ucr4 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
				Rectangle ucr4_roi = Rectangle.Empty;
				Util.SetRoi(ucr4, ref ucr4_roi);

				// uK is a fixed level on the 0..255 scale.
				byte uK = 60;
				Threshold.Execute(ucr3.Bits, ucr3_roi, ucr3_roi, ucr4.Bits, ucr4_roi, ucr4_roi, uK);


				//	if (negativeK) CMY = CMY | uK;
				if (negativeK)
				{
					// The negative form writes the OR of the thresholded plane and the maximum
					// straight into the destination. The other form needs ucr5 because Neg must
					// read the OR before writing the result.
					Or.Execute(ucr4.Bits, ucr4_roi, ucr4_roi, ucr1.Bits, ucr1_roi, ucr1_roi, dstBmpData, dstRoi, dstRoi);
				}
				else
				{
					//	if (!negativeK) CMY = ~(CMY | uK);
					FastBitmap ucr5 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
					Rectangle ucr5_roi = Rectangle.Empty;
					Util.SetRoi(ucr5, ref ucr5_roi);

					Or.Execute(ucr4.Bits, ucr4_roi, ucr4_roi, ucr1.Bits, ucr1_roi, ucr1_roi, ucr5.Bits, ucr5_roi, ucr5_roi);
					Neg.Execute(ucr5.Bits, ucr5_roi, ucr5_roi, dstBmpData, dstRoi, dstRoi);

					ucr5.Dispose();

				}

				ucr1.Dispose();
				ucr2.Dispose();
				ucr3.Dispose();
				ucr4.Dispose();
			}
			else
			{

				if (negativeK)
				{
					// K = C + M + Y
					Add.Execute(cK.Bits, cK_roi, cK_roi, mK.Bits, mK_roi, mK_roi, dstBmpData, dstRoi, dstRoi);
					Add.Execute(yK.Bits, yK_roi, yK_roi, dstBmpData, dstRoi, dstRoi);
				}
				else
				{
					// K = ~(C + M + Y)
					FastBitmap cmyK1 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
					Rectangle cmyK1_roi = Rectangle.Empty;
					Util.SetRoi(cmyK1, ref cmyK1_roi);
					Add.Execute(cK.Bits, cK_roi, cK_roi, mK.Bits, mK_roi, mK_roi, cmyK1.Bits, cmyK1_roi, cmyK1_roi);
					Add.Execute(yK.Bits, yK_roi, yK_roi, cmyK1.Bits, cmyK1_roi, cmyK1_roi);
					Neg.Execute(cmyK1.Bits, cmyK1_roi, cmyK1_roi, dstBmpData, dstRoi, dstRoi);
					cmyK1.Dispose();
				}
			}

			// The masked planes are released only here because both output branches read them.
			cK.Dispose();
			mK.Dispose();
			yK.Dispose();
			cK2.Dispose();
			mK2.Dispose();
			yK2.Dispose();
		}


		/// <summary>
		/// Runs only when the caller passes null; a supplied destination is used as it is. The new
		/// bitmap matches the source size and resolution and gets a 0..255 gray palette, so index
		/// values display as intensities.
		/// </summary>
		private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
		{
			if (dstBmp == null)
			{
				dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, PixelFormat.Format8bppIndexed);
				dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
				if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
				{
					ColorPalette palette = dstBmp.Palette;
					for (int i = 0; i < 256; i++)
					{
						palette.Entries[i] = Color.FromArgb(i, i, i);
					}
					dstBmp.Palette = palette;
				}

			}
		}
	}
}

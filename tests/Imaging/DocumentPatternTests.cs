using System.Drawing;

using CaldaVel.Common.Imaging;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	public class DocumentPatternTests
	{
		/// <summary>
		/// Two mirrored layouts on a 160 x 100 card: photoLeft puts the dark photo box left and the
		/// text lines right, otherwise the reverse.
		/// </summary>
		private static Bitmap Card(bool photoLeft)
		{
			// A card with a dark photo box on one side and text-like lines on the other
			return Color24(160, 100, (x, y) =>
			{
				bool photo = y > 15 && y < 85 && (photoLeft ? x > 10 && x < 60 : x > 100 && x < 150);
				// (y / 6) % 2 == 0 gives bands six rows tall that alternate between line and
				// background.
				bool line = (y / 6) % 2 == 0 && y > 20 && y < 80 && (photoLeft ? x > 70 && x < 150 : x > 10 && x < 90);
				return photo ? Color.FromArgb(60, 40, 30) : line ? Color.FromArgb(20, 20, 90) : Color.FromArgb(230, 225, 210);
			});
		}

		[Fact]
		public void Compare_SameHighDifferentLowUpsideDownDetected()
		{
			using (Bitmap card = Card(true))
			using (Bitmap other = Card(false))
			using (Bitmap upsideDown = (Bitmap)card.Clone())
			{
				// Only the clone is turned, so card stays upright for the reference and same
				// patterns.
				upsideDown.RotateFlip(RotateFlipType.Rotate180FlipNone);

				DocumentPattern reference = new DocumentPattern();
				reference.Load(card);
				DocumentPattern same = new DocumentPattern();
				same.Load(card);
				DocumentPattern different = new DocumentPattern();
				different.Load(other);
				DocumentPattern turned = new DocumentPattern();
				turned.Load(upsideDown);

				double sameScore = reference.Compare(same);
				double differentScore = reference.Compare(different);
				DocumentPatternResult ud = reference.CompareUD(turned);

				Assert.True(sameScore > 0.99, "same " + sameScore);
				// The mirrored layout must score below half the identical score, not merely lower.
				Assert.True(differentScore < 0.5 * sameScore, "different " + differentScore);
				Assert.True(ud.HasInvertedResult);
				Assert.True(ud.InvertedResult > 0.9 && ud.InvertedResult > 2 * ud.Result, ud.ToString());
			}
		}

		[Fact]
		public void CompareUD_PatternWithItsOwnGrid_UpsideDownDetected()
		{
			using (Bitmap card = Card(true))
			using (Bitmap upsideDown = (Bitmap)card.Clone())
			{
				upsideDown.RotateFlip(RotateFlipType.Rotate180FlipNone);

				// Both patterns take the same explicit settings with an empty feature array.
				DocumentPattern reference = new DocumentPattern(4, 4, DocumentPattern.DefaultMatchThreshold, new GradientFeature[0]);
				reference.Load(card);
				DocumentPattern turned = new DocumentPattern(4, 4, DocumentPattern.DefaultMatchThreshold, new GradientFeature[0]);
				turned.Load(upsideDown);

				DocumentPatternResult ud = reference.CompareUD(turned);

				Assert.True(ud.InvertedResult > 0.9 && ud.InvertedResult > ud.Result, ud.ToString());
			}
		}
	}
}

/*
 * Measures how much of an RGB image falls into six hue sectors, or finds the peaks of its hue
 * histogram. Both Execute overloads run the same steps: convert to HLS, split into planes, pick a
 * lightness threshold, mask the hue plane with the thresholded planes, then histogram the masked
 * hue. The first overload turns bin sums into whole percentages of all pixels. The second smooths
 * the histogram and passes it to PeakFinder. Once conversion succeeds, the temporary bitmaps are
 * disposed in finally blocks.
 */
using System.Drawing;

using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.ImageOp;
using ippNET = CaldaVel.Common.Imaging.Intel.IppNET;

namespace CaldaVel.Common.Imaging
{
public class ColorCheck
{

#region Constants (12) 

	private const int MinimumLightnessThreshold = 5;
	/// <summary>
	/// Hue bins run 0–255 and red wraps across 0, so RedMinimum is larger than RedMaximum.
	/// GetPixelCount treats each maximum as exclusive, so bins 21, 64, 106, 149, 192 and 234 belong
	/// to no sector.
	/// </summary>
	private const int RedMinimum = 235;
	private const int RedMaximum = 21;
	private const int YellowMinimum = 22;
	private const int YellowMaximum = 64;
	private const int GreenMinimum = 65;
	private const int GreenMaximum = 106;
	private const int CyanMinimum = 107;
	private const int CyanMaximum = 149;
	private const int BlueMinimum = 150;
	private const int BlueMaximum = 192;
	private const int MagentaMinimum = 193;
	private const int MagentaMaximum = 234;

#endregion Constants 

#region Methods (10) 

// Public methods (2) 

	/// <summary>
	/// Analyzes an RGB image.  The lightnessTheshold may be set 
	/// to -1 to do an automatic image threshold based
	/// on an iterative median algorithm.
	/// </summary>
	public static void Execute(Bitmap rgbBitmap, ref int[] hueStrengthPercent, int lightnessThreshold, bool fullBins)
	{
		// A null bitmap returns without touching hueStrengthPercent. Otherwise that array must
		// already hold at least six entries, which are filled in the order red, green, blue, cyan,
		// magenta, yellow.
		if (rgbBitmap == null)
		{
			return;
		}
		
		Bitmap hlsBitmap = null, plane1Bmp = null, plane2Bmp = null, plane3Bmp = null;
		int[][] histogram = null;
				
		// The denominator counts every pixel, masked or not, so dark images score low in all six
		// entries. Percentages are truncated by integer division.
		int numHues = rgbBitmap.Width*rgbBitmap.Height;

		BgrToHls.Execute(rgbBitmap, System.Drawing.Rectangle.Empty, ref hlsBitmap, Rectangle.Empty);
		if(hlsBitmap == null)
		{
			throw new CaldaVelException("Could not convert RGB to HLS.");
		}

		try
		{
		ImageOperations.ConvertPixelsToPlanes converter = new ImageOperations.ConvertPixelsToPlanes();
		converter.Execute(hlsBitmap);
		plane1Bmp = converter.Plane1Bmp;
		plane2Bmp = converter.Plane2Bmp;
		plane3Bmp = converter.Plane3Bmp;

		Histogram.Execute(plane2Bmp, Rectangle.Empty, ref histogram);
		// A negative threshold switches to the automatic value, which is raised to at least
		// MinimumLightnessThreshold.
		if(lightnessThreshold < 0)
		{
			lightnessThreshold = Util.HistIterThreshold(histogram[0]);
			if(lightnessThreshold < MinimumLightnessThreshold)
				lightnessThreshold = MinimumLightnessThreshold;
		}
		Log.Debug("lightness threshold = {0}", lightnessThreshold);

		// now use lightness as mask
		ippNET.ThresholdLTValGTVal(plane2Bmp, Rectangle.Empty, (byte)lightnessThreshold, 0x0, (byte)lightnessThreshold, 0xFF);

		Histogram.Execute(plane1Bmp, Rectangle.Empty, ref histogram);
		// Bin 0 before masking is kept so that pixels moved into bin 0 by the And can be told
		// apart from pixels whose hue really is 0.
		int undefinedHueCount = histogram[0][0];

		And.Execute(plane2Bmp, Rectangle.Empty, ref plane1Bmp, Rectangle.Empty);

		Histogram.Execute(plane1Bmp, Rectangle.Empty, ref histogram);
        // This is now the number of pixels the And moved into bin 0. Ranges that wrap through bin
        // 0 subtract it, so dark pixels do not count as red.
        undefinedHueCount = histogram[0][0] - undefinedHueCount;

		if (fullBins)
		{
			// For example, red sums bins 235–255 and 0–20, then subtracts undefinedHueCount.
			hueStrengthPercent[0] = GetPixelCount(histogram, RedMinimum, RedMaximum, undefinedHueCount) * 100 / numHues;
			hueStrengthPercent[1] = GetPixelCount(histogram, GreenMinimum, GreenMaximum, undefinedHueCount) * 100 / numHues;
			hueStrengthPercent[2] = GetPixelCount(histogram, BlueMinimum, BlueMaximum, undefinedHueCount)* 100 / numHues;
			hueStrengthPercent[3] = GetPixelCount(histogram, CyanMinimum, CyanMaximum, undefinedHueCount)* 100 / numHues;
			hueStrengthPercent[4] = GetPixelCount(histogram, MagentaMinimum, MagentaMaximum, undefinedHueCount)* 100 / numHues;
			hueStrengthPercent[5] = GetPixelCount(histogram, YellowMinimum, YellowMaximum, undefinedHueCount)* 100 / numHues;
		}
		else
		{
			// Each window spans 6% of 256 on either side of the Hue value, and 256*6/100 truncates
			// to 15 bins.
			hueStrengthPercent[0] = GetPixelCount(histogram, Hue.Red, 6, undefinedHueCount) * 100 / numHues;
			hueStrengthPercent[1] = GetPixelCount(histogram, Hue.Green, 6, undefinedHueCount) * 100 / numHues;
			hueStrengthPercent[2] = GetPixelCount(histogram, Hue.Blue, 6, undefinedHueCount)* 100 / numHues;
			hueStrengthPercent[3] = GetPixelCount(histogram, Hue.Cyan, 6, undefinedHueCount)* 100 / numHues;
			hueStrengthPercent[4] = GetPixelCount(histogram, Hue.Magenta, 6, undefinedHueCount)* 100 / numHues;
			hueStrengthPercent[5] = GetPixelCount(histogram, Hue.Yellow, 6, undefinedHueCount)* 100 / numHues;
		}
		}
		finally
		{
			// hlsBitmap cannot be null here, because a null result threw before the try. The
			// planes may be null if splitting failed.
			hlsBitmap.Dispose();
			if (plane1Bmp != null) plane1Bmp.Dispose();
			if (plane2Bmp != null) plane2Bmp.Dispose();
			if (plane3Bmp != null) plane3Bmp.Dispose();
		}
	}

	/// <summary>
	/// Analyzes an RGB image for its spectral characteristics.
	/// The lightnessTheshold may be set to -1 to do an automatic 
	/// image threshold based on an iterative median algorithm.
	/// </summary>
	public static void Execute(Bitmap rgbBitmap, ref int[] histogram, int lightnessThreshold, int
		saturationThreshold, ref Peak[] peaks)
	{
		if (rgbBitmap == null)
		{
			return;
		}
		
		Bitmap hlsBitmap = null, plane1Bmp = null, plane2Bmp = null, plane3Bmp = null;
		int[][] tmpHistogram = null;

		BgrToHls.Execute(rgbBitmap, System.Drawing.Rectangle.Empty, ref hlsBitmap, Rectangle.Empty);
		if(hlsBitmap == null)
		{
			throw new CaldaVelException("Could not convert RGB to HLS.");
		}

		try
		{
		ImageOperations.ConvertPixelsToPlanes converter = new ImageOperations.ConvertPixelsToPlanes();
		converter.Execute(hlsBitmap);
		plane1Bmp = converter.Plane1Bmp;
		plane2Bmp = converter.Plane2Bmp;
		plane3Bmp = converter.Plane3Bmp;

		Histogram.Execute(plane2Bmp, Rectangle.Empty, ref tmpHistogram);
		if(lightnessThreshold < 0)
		{
			lightnessThreshold = Util.HistIterThreshold(tmpHistogram[0]);
			if(lightnessThreshold < MinimumLightnessThreshold)
				lightnessThreshold = MinimumLightnessThreshold;
		}
		Log.Debug("lightness threshold = {0}", lightnessThreshold);

		// now use lightness as mask
		ippNET.ThresholdLTValGTVal(plane2Bmp, Rectangle.Empty, (byte)lightnessThreshold, 0x0, (byte)lightnessThreshold, 0xFF);
		// saturationThreshold has no automatic mode and is cast straight to byte.
		ippNET.ThresholdLTValGTVal(plane3Bmp, Rectangle.Empty, (byte)saturationThreshold, 0x0, (byte)saturationThreshold, 0xFF);

		Histogram.Execute(plane1Bmp, Rectangle.Empty, ref tmpHistogram);

		And.Execute(plane2Bmp, Rectangle.Empty, ref plane1Bmp, Rectangle.Empty);
		// After both Ands, only pixels that pass both the lightness and the saturation mask keep
		// their hue.
		And.Execute(plane3Bmp, Rectangle.Empty, ref plane1Bmp, Rectangle.Empty);

		Histogram.Execute(plane1Bmp, Rectangle.Empty, ref tmpHistogram);
		
		// smooth the histogram
		for (int i=0; i < 3; i++)
		{
			// Each pass is an 11-bin moving average that wraps around the ends, since hue is
			// circular.
			tmpHistogram[0] = PeakFinder.SmoothHistogram( tmpHistogram[0], 5, true);
		}
		// PeakFinder drops candidates under 50 counts and returns only maxima, sorted by bin
		// index.
		peaks = PeakFinder.FindPeaks( tmpHistogram[0], 0, tmpHistogram[0].Length-1, 10, 1, 50, 50);
        
		}
		finally
		{
			hlsBitmap.Dispose();
			if (plane1Bmp != null) plane1Bmp.Dispose();
			if (plane2Bmp != null) plane2Bmp.Dispose();
			if (plane3Bmp != null) plane3Bmp.Dispose();
		}

		histogram = tmpHistogram[0];
	}

#endregion Methods 

#region Constructors (1) 

	public ColorCheck()
	{
	}

#endregion Constructors 

	/// <summary>
	/// With range 15, a center of 100 gives 85. A center of 0 would go negative, so it wraps to 256
	/// - 15 = 241.
	/// </summary>
	private static int GetMinimumHue(Hue center, int rangeInPercent)
  {
  	int range = 256 * rangeInPercent / 100;
  	if ((int)center - range >= 0)
  	{
  		return (int)center - range;
  	}
  	return 256 - range;
  }

  /// <summary>
  /// Past 255, the upper bound wraps to range itself; a center of 100 gives 115.
  /// </summary>
  private static int GetMaximumHue(Hue center, int rangeInPercent)
  {
  	int range = 256 * rangeInPercent / 100;
  	if ((int)center + range <= 255)
  	{
  		return (int)center + range;
  	}
  	return range;
  }

  /// <summary>
  /// When the minimum is below the maximum, this sums [minimum, maximum). Otherwise the window
  /// crosses 0, so it sums both ends and removes undefinedHueCount from bin 0; for example, center
  /// 0 covers bins 241–255 and 0–14.
  /// </summary>
  private static int GetPixelCount(int[][] hlsHistogram, Hue center, int rangeInPercent, int undefinedHueCount)
  {
  	int minimumHue = GetMinimumHue(center, rangeInPercent);
  	int maximumHue = GetMaximumHue(center, rangeInPercent);
  	int pixelCount = 0;
  	if (minimumHue < maximumHue)
  	{
  		for (int hue = minimumHue; hue < maximumHue; hue++)
  		{
  			pixelCount += hlsHistogram[0][hue];	
  		}
  	}
  	else
  	{
  		for (int hue = minimumHue; hue < 256; hue++)
  		{
  			pixelCount += hlsHistogram[0][hue];	
  		}
  		for (int hue = 0; hue < maximumHue; hue++)
  		{
  			pixelCount += hlsHistogram[0][hue];	
  		}
  		pixelCount -= undefinedHueCount;
  	}
  	return pixelCount;
  }

  private static int GetPixelCount(int[][] hlsHistogram, int minimumHue, int maximumHue, int undefinedHueCount)
  {
  	int pixelCount = 0;
  	if (minimumHue < maximumHue)
  	{
  		for (int hue = minimumHue; hue < maximumHue; hue++)
  		{
  			pixelCount += hlsHistogram[0][hue];	
  		}
  	}
  	else
  	{
  		for (int hue = minimumHue; hue < 256; hue++)
  		{
  			pixelCount += hlsHistogram[0][hue];	
  		}
  		for (int hue = 0; hue < maximumHue; hue++)
  		{
  			pixelCount += hlsHistogram[0][hue];	
  		}
  		pixelCount -= undefinedHueCount	;
  	}
  	return pixelCount;
  }

}
}

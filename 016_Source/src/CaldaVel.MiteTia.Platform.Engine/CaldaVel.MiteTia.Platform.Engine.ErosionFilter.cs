using System.Drawing;
using System.Reflection;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging.ImageOp;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// The Erosion filter algorithm erodes or dilates the 
	/// characters that appear in the image.  Mostly used for OCR
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude = true)]
	internal sealed class ErosionFilter : IImageProcessor
	{
		#region Private

		// locals
		int m_MaskSize = 3;

		#endregion

		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		public ErosionFilter(ISettingCollection settings)
		{ }

		#endregion

		#region IImageProcessor Members

		/// <summary>
		/// Read image and erode or dilate it into a new image
		/// </summary>
		/// <param name="bitmap">a bitmap image to filter</param>
		/// <returns>The filtered Bitmap</returns>
		public Bitmap Execute(ISettingCollection settings, Bitmap bitmap)
		{
			// get settings
			ErosionFilterInfo info = new ErosionFilterInfo(settings);

			// get erosion flag
			bool erosion = (info.ErosionFactor >= 0);
			// The sign picks the operation and the magnitude sets the mask size. For example, -5
			// dilates with a 5x5 mask and 3 erodes with a 3x3 mask. Zero counts as erosion.
			m_MaskSize = System.Math.Abs(info.ErosionFactor);

			// perform the ersion filter
			Bitmap outputImage = null;

			// The anchor is the mask centre by integer division. Size 5 gives (2,2), and an even
			// size 4 also gives (2,2).
			Point maskAnchor = new Point(m_MaskSize / 2, m_MaskSize / 2);
			Size maskSize = new Size(m_MaskSize, m_MaskSize);
			byte[,] mask = null;

			if (erosion)
			{
				CaldaVel.Common.Imaging.ImageOp.Erode.Execute(bitmap, Rectangle.Empty, ref outputImage, Rectangle.Empty, ref mask, maskSize, maskAnchor);
			}
			else
			{
				CaldaVel.Common.Imaging.ImageOp.Dilate.Execute(bitmap, Rectangle.Empty, ref outputImage, Rectangle.Empty, ref mask, maskSize, maskAnchor);
			}

			return outputImage;
		}

		/// <summary>
		/// Reports false; the result of Execute is the output image filled by the erode or dilate
		/// call.
		/// </summary>
		public bool InPlace
		{
			get { return false; }
		}




		#endregion
	}
}

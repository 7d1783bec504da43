/*
 * Contract for a panel that shows a bitmap in a PictureBox and manages named highlight rectangles,
 * with size mode and alignment settings.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CaldaVel.Common.Imaging
{
	public interface IImagePanel
	{
		HighlightRegion AddHighlightRegion(string name, Rectangle rect);
		void RemoveHighlightRegion(string name);
		void SelectHighlightRegion(string name);
		void RedrawHighlightRegions();
		PictureBox PictureBox {get;}
		Bitmap OriginalBitmap {get; set;}
		ImagePanelSizeMode SizeMode {get; set;}
		ImagePanelAlignment Alignment {get; set;}
		Color SelectedColor {get; set;}
		Color UnselectedColor {get; set;}
	}

	public enum ImagePanelSizeMode
	{
		AutoSize,
		Normal,
		BestFit,
		/// <summary>
		/// These aliases share BestFit's value, so they behave identically and cannot be separate
		/// cases in one switch.
		/// </summary>
		ZoomToFit = BestFit,
		AspectFitAndCenter = BestFit
	}

	public enum ImagePanelAlignment
	{
		Center,
		UpperLeft,
	}
}

using System.Drawing;
using System.Drawing.Drawing2D;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// Draws the rubber band rectangle shown while the user drags out a selection or a
	/// new highlight region.
	/// </summary>
	internal class RubberbandRectangle
	{
		/// <summary>
		/// Draws the rubber band frame of the given rectangle. GDI+ offers no XOR raster
		/// operation, so the frame is drawn as a dotted line; the control's next paint removes it.
		/// </summary>
		/// <param name="g">Graphics of the control's window</param>
		/// <param name="rect">Client rectangle of the rubber band</param>
		public void DrawXORRectangle(Graphics g, Rectangle rect)
		{
			using Pen pen = new(Color.Black);
			pen.DashStyle = DashStyle.Dot;
			// GDI+ draws the right and bottom edges at X + Width and Y + Height, so the frame
			// covers Width + 1 by Height + 1 pixels.
			g.DrawRectangle(pen, rect);
		}
	}
}

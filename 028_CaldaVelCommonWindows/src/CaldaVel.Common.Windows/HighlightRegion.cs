using System;
using System.Drawing;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// A rectangular region, in image coordinates, highlighted on the image of an <see cref="ImageControl"/>.
	/// </summary>
	public class HighlightRegion
	{
		/// <summary>
		/// The region rectangle in image coordinates.
		/// </summary>
		private Rectangle m_Rectangle;
		/// <summary>
		/// Raised when the region rectangle changes.
		/// </summary>
		public event EventHandler RectangleChanged;
		/// <summary>
		/// Constructor for a highlight region.
		/// </summary>
		/// <param name="rectangle">Region rectangle in image coordinates.</param>
		public HighlightRegion(Rectangle rectangle)
		{
			m_Rectangle = rectangle;
		}
		/// <summary>
		/// Property for the region rectangle in image coordinates.
		/// </summary>
		public Rectangle Rectangle
		{
			get { return m_Rectangle; }
			set
			{
				// An equal rectangle raises no event, so handlers that repaint the control run
				// only on a real change.
				if (m_Rectangle != value)
				{
					m_Rectangle = value;
					// The event field is null while nobody has subscribed.
					if (RectangleChanged != null)
					{
						RectangleChanged(this, EventArgs.Empty);
					}
				}
			}
		}
	}
}

using System.Drawing;
using System.Windows.Forms;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.Common.Imaging
{
	/// <summary>
	/// This class extends the standard .net PictureBox class
	/// with region movement command capabalities (left/right/top/bottom/diagonals).
	/// </summary>
	public class BoundPictureBox : PictureBox
	{
		/// <summary>
		/// Minimum size for bounded region in pixels
		/// </summary>
		private const int minRegionSize = 20;

		/// <summary>
		/// Enumerates valid regions
		/// </summary>
		public enum Edge
		{
			Top,
			Left,
			Right,
			Bottom,
			TopLeft,
			BottomLeft,
			TopRight,
			BottomRight
		}

		private Edge m_Edge;

		/// <summary>
		/// Default constructor
		/// </summary>
		public BoundPictureBox()
		{
			Visible = true;
		}

		/// <summary>
		/// Sets the cursor based on inputs from the mouse (usually used to set a 
		/// cursor when a user resizes the bounded region)
		/// </summary>
		/// <param name="e"></param>
		public void ChangeCursor(MouseEventArgs e)
		{
			// top left
			if ((e.Y <= 3) & (e.X <= 3))
			{
				m_Edge = Edge.TopLeft;
				this.Cursor = Cursors.SizeNWSE;
				return;
			}
			// top right
			if ((e.Y <= 3) & ((e.X >= this.Width - 6)))
			{
				m_Edge = Edge.TopRight;
				this.Cursor = Cursors.SizeNESW;
				return;
			}
			// bottom left
			if ((e.X <= 3) & ((e.Y >= this.Height - 6)))
			{
				m_Edge = Edge.BottomLeft;
				this.Cursor = Cursors.SizeNESW;
				return;
			}
			// bottom right
			if ((e.X >= this.Width - 6) & ((e.Y >= this.Height - 6)))
			{
				m_Edge = Edge.BottomRight;
				this.Cursor = Cursors.SizeNWSE;
				return;
			}

			// straight edges
			// top
			if (e.Y <= 3)
			{
				m_Edge = Edge.Top;
				this.Cursor = Cursors.SizeNS;
				return;
			}
			// left
			if (e.X <= 3)
			{
				m_Edge = Edge.Left;
				this.Cursor = Cursors.SizeWE;
				return;
			}
			// bottom
			if (e.Y >= this.Height - 6)
			{
				m_Edge = Edge.Bottom;
				this.Cursor = Cursors.SizeNS;
				return;
			}
			if (e.X >= this.Width - 6)
			{
				m_Edge = Edge.Right;
				this.Cursor = Cursors.SizeWE;
				return;
			}
			// In the interior m_Edge keeps its last value, so a following ResizeRegion uses the
			// previous edge.
			this.Cursor = Cursors.SizeAll;
		}

		/// <summary>
		/// Moves the bounding region to a particular position
		/// </summary>
		/// <param name="e"></param>
		public void DragRegion(MouseEventArgs e, Point offset)
		{
			// The region moves within its parent picturebox
			PictureBox parent = (PictureBox)Parent;
			// Where did the user click?
			Point movePoint = this.PointToScreen(new Point(e.X, e.Y));
			// where does this position translate to be relative to the form?
			movePoint = parent.PointToClient(movePoint);

			// There is a bit of an offset because it didn't appear where we thought 
			// it should if the user didn't click the center of the region
			movePoint.X -= offset.X;
			movePoint.Y -= offset.Y;

			// Ensure that the point is a valid one
			if (movePoint.X < 0) movePoint.X = 0;
			// Both clamps keep the region inside the parent. The right and bottom clamps run last,
			// so a region larger than the parent ends at a negative position.
			if (movePoint.Y < 0) movePoint.Y = 0;
			if (movePoint.X + Width > parent.Size.Width) movePoint.X = parent.Size.Width - Width;
			if (movePoint.Y + Height > parent.Size.Height) movePoint.Y = parent.Size.Height - Height;

			// Relocate the region
			Location = movePoint;

		}

		/// <summary>
		/// Resizes the bounding region to a particular size/point
		/// </summary>
		/// <param name="size"></param>
		/// <param name="edge"></param>
		public void ResizeRegion(Size size, Edge edge)
		{
			// The size acts as a position in this control's coordinates, so it marks the new far
			// corner relative to the region's top-left. For Top or Left edges the same values move
			// that edge inward instead.
			MouseEventArgs e = new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, size.Width, size.Height, 1);
			m_Edge = edge;
			ResizeRegion(e);
		}

		/// <summary>
		/// resize the bounding region using a mouse
		/// </summary>
		/// <param name="e"></param>
		public void ResizeRegion(MouseEventArgs e)
		{
			// the region is resized within its parent picturebox
			PictureBox parent = (PictureBox)Parent;
			// convert the point clicked to a point relative to the parent
			Point newPoint = this.PointToScreen(new Point(e.X, e.Y));
			newPoint = parent.PointToClient(newPoint);

			// ensure it's not a negative point
			if (newPoint.X < 0) newPoint.X = 0;
			if (newPoint.Y < 0) newPoint.Y = 0;

			switch (m_Edge)
			{
				case Edge.Bottom:
					if ((newPoint.Y - Location.Y) < minRegionSize)
					{
						Height = minRegionSize;
					}
					else
					{
						Height = newPoint.Y - Location.Y;
					}
					break;
				case Edge.Top:
					// Top and left edges recompute the size from the fixed opposite edge, so
					// Bottom or Right stays put.
					if ((Bottom - newPoint.Y) < minRegionSize)
					{
						// Location is set before Height so Bottom is read before it changes. The
						// reverse order would move Bottom up.
						Location = new Point(Location.X, Bottom - minRegionSize);
						Height = minRegionSize;
					}
					else
					{
						Height = Bottom - newPoint.Y;
						Location = new Point(Location.X, newPoint.Y);
					}
					break;
				case Edge.Right:
					if ((newPoint.X - Location.X) < minRegionSize)
					{
						Width = minRegionSize;
					}
					else
					{
						Width = newPoint.X - Location.X;
					}
					if (newPoint.Y + Height > parent.Size.Height)
						newPoint.Y = (parent.Size.Height - Size.Height);
					break;
				case Edge.Left:
					if ((Right - newPoint.X) < minRegionSize)
					{
						Location = new Point(Right - minRegionSize, Location.Y);
						Width = minRegionSize;
					}
					else
					{
						Width = Right - newPoint.X;
						Location = new Point(newPoint.X, Location.Y);
					}
					break;
				case Edge.BottomRight:
					if ((newPoint.X - Location.X) < minRegionSize)
					{
						Width = minRegionSize;
					}
					else
					{
						Width = newPoint.X - Location.X;
					}
					if ((newPoint.Y - Location.Y) < minRegionSize)
					{
						Height = minRegionSize;
					}
					else
					{
						Height = newPoint.Y - Location.Y;
					}
					break;
				case Edge.TopRight:
					if ((newPoint.X - Location.X) < minRegionSize)
					{
						Width = minRegionSize;
					}
					else
					{
						Width = newPoint.X - Location.X;
					}
					if ((Bottom - newPoint.Y) < minRegionSize)
					{
						Location = new Point(Location.X, Bottom - minRegionSize);
						Height = minRegionSize;
					}
					else
					{
						Height = Bottom - newPoint.Y;
						Location = new Point(Location.X, newPoint.Y);
					}
					break;
				case Edge.BottomLeft:
					if ((newPoint.Y - Location.Y) < minRegionSize)
					{
						Height = minRegionSize;
					}
					else
					{
						Height = newPoint.Y - Location.Y;
					}
					if ((Right - newPoint.X) < minRegionSize)
					{
						Location = new Point(Right - minRegionSize, Location.Y);
						Width = minRegionSize;
					}
					else
					{
						Width = Right - newPoint.X;
						Location = new Point(newPoint.X, Location.Y);
					}
					break;
				case Edge.TopLeft:
					if ((Bottom - newPoint.Y) < minRegionSize)
					{
						Location = new Point(Location.X, Bottom - minRegionSize);
						Height = minRegionSize;
					}
					else
					{
						Height = Bottom - newPoint.Y;
						Location = new Point(Location.X, newPoint.Y);
					}
					if ((Right - newPoint.X) < minRegionSize)
					{
						Location = new Point(Right - minRegionSize, Location.Y);
						Width = minRegionSize;
					}
					else
					{
						Width = Right - newPoint.X;
						Location = new Point(newPoint.X, Location.Y);
					}
					break;
			}
			// Make sure that we can actually exist in the parent picturebox, otherwise fix us
			Point updatedPoint = Location;
			// if we happen to be out of the left/top bounds, set our extremes to 0
			if (Location.X < 0)
				updatedPoint.X = 0;
			if (Location.Y < 0)
				updatedPoint.Y = 0;

			// If the resize has pushed the region out of bounds, we can't resize it
			if (updatedPoint.X + Width > parent.Size.Width - 6)
				Width = parent.Size.Width - updatedPoint.X;
			if (updatedPoint.Y + Height > parent.Size.Height - 6)
				Height = parent.Size.Height - updatedPoint.Y;

			Location = updatedPoint;
		}
	}
}

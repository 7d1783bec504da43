using System.Drawing;
using System.Windows.Forms;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// The scroll bar a <see cref="ScrollableControlEx"/> call acts on.
	/// </summary>
	public enum ScrollBarDirection
	{
		SB_HORZ = 0,
		SB_VERT = 1
	}

	/// <summary>
	/// The range of a scroll bar: the size of the content it scrolls over.
	/// </summary>
	public struct ScrollRange
	{
		public int Minimum;
		public int Maximum;

		public ScrollRange(int minimum, int maximum)
		{
			Minimum = minimum;
			Maximum = maximum;
		}
	}

	/// <summary>
	/// A ScrollableControl whose scroll bars are driven by range, page and position calls, as a
	/// control that paints its own content (<see cref="ImageStrip"/>) needs. The calls act on the
	/// control's own auto-scroll state, so they work wherever Windows Forms runs; the scroll bars
	/// redraw themselves, so the redraw arguments ask for nothing more.
	/// </summary>
	public class ScrollableControlEx : ScrollableControl
	{
		/// <summary>
		/// Shows or hides a scroll bar. Hiding it drops its scroll range.
		/// </summary>
		protected void ShowScrollBar(ScrollBarDirection direction, bool show)
		{
			if (!show)
			{
				// Hiding sets the content extent in that direction to zero, so auto-scroll no
				// longer needs the bar.
				SetScrollRange(direction, new ScrollRange(0, 0), false);
			}
			// With AutoScroll on, Windows Forms shows the bars from AutoScrollMinSize, so Visible
			// is set only when AutoScroll is off.
			if (!AutoScroll)
			{
				GetScrollProperties(direction).Visible = show;
			}
		}

		/// <summary>
		/// Returns the scroll position (how far the content is scrolled) of a scroll bar.
		/// </summary>
		protected int GetScrollPos(ScrollBarDirection direction)
		{
			// AutoScrollPosition is negative once scrolled; for example, (-40, -120) gives 40
			// across and 120 down.
			return (direction == ScrollBarDirection.SB_HORZ) ? -AutoScrollPosition.X : -AutoScrollPosition.Y;
		}

		/// <summary>
		/// Sets the range of a scroll bar: the extent of the content in that direction.
		/// </summary>
		protected void SetScrollRange(ScrollBarDirection direction, ScrollRange range, bool redraw)
		{
			Size size = AutoScrollMinSize;
			// Only the extent counts: a range of 10 to 310 gives 300. The other direction keeps
			// its current size.
			int extent = range.Maximum - range.Minimum;
			if (direction == ScrollBarDirection.SB_HORZ)
				size.Width = extent;
			else
				size.Height = extent;
			// Assigned only on a change, because setting AutoScrollMinSize lays the control out
			// again.
			if (size != AutoScrollMinSize)
				AutoScrollMinSize = size;
		}

		/// <summary>
		/// Sets the page size of a scroll bar: how far one page click scrolls.
		/// </summary>
		protected void SetScrollPage(ScrollBarDirection direction, int page, bool redraw)
		{
			ScrollProperties bar = GetScrollProperties(direction);
			// A page of zero or less is ignored, and the page is set only when it differs.
			if (page > 0 && bar.LargeChange != page)
				bar.LargeChange = page;
		}

		private ScrollProperties GetScrollProperties(ScrollBarDirection direction)
		{
			return (direction == ScrollBarDirection.SB_HORZ) ? (ScrollProperties) HorizontalScroll : VerticalScroll;
		}
	}
}

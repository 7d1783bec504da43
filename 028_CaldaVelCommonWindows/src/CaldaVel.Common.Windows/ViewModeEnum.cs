namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// The modes of the <see cref="ImageControl"/> mouse handling.
	/// </summary>
	public enum ViewModeEnum
	{
		/// <summary>
		/// The mouse does nothing to the image.
		/// </summary>
		None,
		/// <summary>
		/// Left/right clicks zoom in/out, dragging pans the image.
		/// </summary>
		PanAndZoom,
		/// <summary>
		/// Dragging draws a selection rubber band.
		/// </summary>
		Selection,
		/// <summary>
		/// Dragging creates a new highlight region or moves the one under the cursor.
		/// </summary>
		Highlight
	}
}

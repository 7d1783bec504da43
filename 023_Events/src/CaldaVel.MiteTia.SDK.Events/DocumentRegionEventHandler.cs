/*
 * Callback signature taking one DocumentRegionEventArgs, with no sender parameter and no return
 * value.
 */
using CaldaVel.MiteTia.SDK.Events;

namespace CaldaVel.MiteTia.SDK.Events {
	public delegate void DocumentRegionEventHandler(DocumentRegionEventArgs e);
}

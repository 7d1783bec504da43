/*
 * Callback signature taking one MiteTiaSessionEventArgs, with no sender parameter and no return
 * value.
 */
using CaldaVel.MiteTia.SDK.Events;

namespace CaldaVel.MiteTia.SDK.Events {
	public delegate void MiteTiaSessionEventHandler(MiteTiaSessionEventArgs e);
}

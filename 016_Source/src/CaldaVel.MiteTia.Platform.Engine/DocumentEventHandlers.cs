/*
 * Declares delegate types for events about data requests, document authentication, whole
 * documents, fields, images, regions and lighting comparison. Each follows the
 * sender-plus-arguments event pattern and has its own argument type.
 */
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
	public delegate void DataRequestEventHandler(object sender, DataRequestEventArgs e);

	public delegate void DocumentAuthenticationEventHandler(object sender, DocumentAuthenticationEventArgs e);

	public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

	public delegate void DocumentFieldEventHandler(object sender, DocumentFieldEventArgs e);

	public delegate void DocumentImageEventHandler(object sender, DocumentImageEventArgs e);

	public delegate void DocumentRegionEventHandler(object sender, DocumentRegionEventArgs e);

	public delegate void CompareLightingEventHandler(object sender, CompareLightingEventArgs e);

}

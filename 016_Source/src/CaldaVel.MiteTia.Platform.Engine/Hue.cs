/*
 * Six hue positions, starting at red and spaced about 256/6 apart on a 0–255 scale.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
	internal enum Hue
	{
		Red = 0,
		Yellow = 43,
		Green = 85,
		Cyan = 128,
		Blue = 171,
		Magenta = 214
	};
}

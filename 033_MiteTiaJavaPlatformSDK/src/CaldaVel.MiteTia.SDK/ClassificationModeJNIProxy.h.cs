/*
 * Placeholder type with no members but a private constructor, so nothing outside it can create an
 * instance.
 */
namespace CaldaVel.MiteTia.SDK
{
	internal sealed class ClassificationModeProxy
	{
		private ClassificationModeProxy()
		{
		}
	}
}

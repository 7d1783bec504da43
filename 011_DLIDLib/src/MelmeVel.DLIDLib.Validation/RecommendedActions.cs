/*
 * Action flags occupy bits 20 to 22, and SubmitForEvaluation is VisuallyInspectAndCompare combined
 * with ReScanCard.
 */
using System;

namespace MelmeVel.DLIDLib.Validation
{
	[Flags]
	public enum RecommendedActions
	{
		None = 0,

		VisuallyInspectAndCompare = 1 << 0 << 20,
		ReScanCard = 1 << 1 << 20,
		SubmitForEvaluation = VisuallyInspectAndCompare | ReScanCard,
		Confiscate = 1 << 2 << 20,
	}
}

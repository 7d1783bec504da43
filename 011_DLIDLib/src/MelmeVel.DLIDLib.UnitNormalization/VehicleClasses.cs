/*
 * Nested flag classes: A (7) contains B (3), which contains C (1); Motorcycle (32) stands apart.
 */
using System;

namespace MelmeVel.DLIDLib.UnitNormalization
{
	[Flags]
	public enum VehicleClasses
	{
		Invalid = int.MinValue,
		None = 0,

		C = 1 << 0,
		B = 1 << 1 | C,
		A = 1 << 2 | B,

		Motorcycle = 1 << 5
	}
}

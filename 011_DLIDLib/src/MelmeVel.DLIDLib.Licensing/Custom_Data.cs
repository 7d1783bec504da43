/*
 * Holds one serializable name and value string pair; neither is checked for null.
 */
using System;

namespace MelmeVel.DLIDLib.Licensing
{
	[Serializable]
	public struct CustomData
	{
		public string Name;
		public string Value;
		public CustomData(string Name, string Value)
		{
			this.Name = Name;
			this.Value = Value;
		}
	}
}

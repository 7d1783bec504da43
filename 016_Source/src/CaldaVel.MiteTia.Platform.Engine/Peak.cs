/*
 * Holds one turning point of an integer series: its position, its value, a type and a status that
 * PeakFinder sets and reads. Sorting orders peaks by Value.
 */
using System;

namespace CaldaVel.MiteTia.Platform.Engine
{
	internal sealed class Peak : IComparable
	{
		private int m_Index;
		private int m_Value;
		private int m_Type;
		private int m_Status;

		public Peak()
		{
		}

		public int Index
		{
			get { return m_Index; }
			set { m_Index = value; }
		}

		public int Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		public int Type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		public int Status
		{
			get { return m_Status; }
			set { m_Status = value; }
		}

		public int CompareTo(Object x)
		{
			// Subtracting the values gives ascending order by Value. The cast throws when the
			// argument is not a Peak.
			return Value - ((Peak)x).Value;
		}
	}
}

/*
 * Pairs a child decision node with its score and with whether the images must be inverted before
 * searching it; Search collects these and sorts them.
 */
using System;

namespace CaldaVel.MiteTia.Platform.Engine
{
	internal struct ClassifierDecisionNodeInfo : IComparable<ClassifierDecisionNodeInfo>
	{
		private double m_score;
		private ClassifierDecisionNode m_node;
		private bool m_inverted;

		/// <summary>
		/// Negative scores and null nodes are rejected, and scores of zero are allowed.
		/// </summary>
		internal ClassifierDecisionNodeInfo(double score, ClassifierDecisionNode node, bool inverted)
		{
			if (score < 0.0)
			{
				throw new ArgumentException("The 'score' argument must be greater than or equal to zero.");
			}

			if (node == null)
			{
				throw new ArgumentNullException("node");
			}

			m_score = score;
			m_node = node;
			m_inverted = inverted;
		}

		#region IComparable<ClassifierDecisionNodeInfo>

		/// <summary>
		/// Orders higher scores first, so a sort puts 0.9 before 0.4; equal scores compare as 0,
		/// and List.Sort is unstable, so their order is not fixed.
		/// </summary>
		public int CompareTo(ClassifierDecisionNodeInfo other)
		{
			if (this.m_score > other.m_score)
				return -1;
			else if (this.m_score < other.m_score)
				return 1;
			else return 0;
		}

		#endregion

		#region Properties

		internal double Score
		{
			get { return m_score; }
		}

		internal ClassifierDecisionNode Node
		{
			get { return m_node; }
		}

		internal bool Inverted
		{
			get { return m_inverted; }
		}

		#endregion
	}
}

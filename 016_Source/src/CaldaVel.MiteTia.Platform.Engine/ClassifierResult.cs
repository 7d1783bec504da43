using System;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// Class for results when executing a classifiier (analyzer).
	/// </summary>
	public struct ClassifierResult
	{
        /// <summary>
        /// The result of the classifier between 0.0 and 1.0.
        /// </summary>
        private double m_result;

        /// <summary>
        /// The result of the classifier between 0.0 and 1.0 on the inversed page.
        /// </summary>
		private double m_invertedResult;
		/// <summary>
		/// Separates "no inverted result" from an inverted result of exactly 0.0;
		/// default(ClassifierResult) has it false, like Empty.
		/// </summary>
		private bool m_hasInvertedResult;

		public ClassifierResult(double result)
		{
			if (result < 0.0 || result > 1.0)
			{
				throw new ArgumentException("The 'result' argument must be a value between '0.0' and '1.0'");
			}

			m_result = result;
			m_invertedResult = 0.0;
			m_hasInvertedResult = false;
		}

		/// <summary>
		/// The chained constructor validates result first and resets the inverted fields, which are
		/// then overwritten here.
		/// </summary>
		public ClassifierResult(double result, double invertedResult) : this(result)
		{
			if (invertedResult < 0.0 || invertedResult > 1.0)
			{
				throw new ArgumentException("The 'invertedResult' argument must be a value between '0.0' and '1.0'");
			}

			m_invertedResult = invertedResult;
			m_hasInvertedResult = true;
		}

		/// <summary>
		/// Copies the three values without the 0.0 to 1.0 range check the other constructors apply.
		/// </summary>
		public ClassifierResult(DocumentPatternResult result)
		{
			m_result = result.Result;
			m_invertedResult = result.InvertedResult;
			m_hasInvertedResult = result.HasInvertedResult;
		}

        /// <summary>
        /// An empty result (results = 0.0).
        /// </summary>
		public static ClassifierResult Empty
		{
			get { return new ClassifierResult(0.0); }
		}

        /// <summary>
        /// The human readable string of the result.
        /// </summary>
		public override string ToString()
		{
			// Three decimals: 0.5 alone gives "0.500"; with inverted 0.25, "0.500,
			// invertedResult=0.250".
			if (!m_hasInvertedResult)
			{
				return string.Format("{0:F3}", m_result);
			}
			return string.Format("{0:F3}, invertedResult={1:F3}", m_result, m_invertedResult);
		}

		public double Result
		{
			get { return m_result; }
		}

		public double InvertedResult
		{
			get { return m_invertedResult; }
		}

		public bool HasInvertedResult
		{
			get { return m_hasInvertedResult; }
		}
	}
}

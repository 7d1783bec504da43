/*
 * Holds a match score and, optionally, a score for the rotated document, both limited to 0..1 by
 * the constructors; Empty is a score of 0 with no inverted value.
 */
using System;

namespace CaldaVel.Common.Imaging
{
    public struct DocumentPatternResult
    {
        private Double m_result;
        private Double m_invertedResult;
        private Boolean m_hasInvertedResult;

        public DocumentPatternResult(Double result)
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
        /// The one-argument constructor runs first, so an out-of-range result is reported before
        /// invertedResult is checked; HasInvertedResult becomes true only here.
        /// </summary>
        public DocumentPatternResult(Double result, Double invertedResult)
            : this(result)
        {
            if (invertedResult < 0.0 || invertedResult > 1.0)
            {
                throw new ArgumentException("The 'invertedResult' argument must be a value between '0.0' and '1.0'");
            }
            m_invertedResult = invertedResult;
            m_hasInvertedResult = true;
        }

        public static DocumentPatternResult Empty
        {
            get
            {
                return new DocumentPatternResult(0.0);
            }
        }

        /// <summary>
        /// Adds the inverted score only when one was given, for example "0.8, invertedResult=0.1",
        /// with numbers in the current culture's format.
        /// </summary>
        public override string ToString()
        {
            if (!m_hasInvertedResult)
            {
                return string.Format("{0}", m_result);
            }
            return string.Format("{0}, invertedResult={1}", m_result, m_invertedResult);
        }

        public Double Result
        {
            get { return m_result; }
        }

        public Double InvertedResult
        {
            get { return m_invertedResult; }
        }

        public Boolean HasInvertedResult
        {
            get { return m_hasInvertedResult; }
        }
    }
}

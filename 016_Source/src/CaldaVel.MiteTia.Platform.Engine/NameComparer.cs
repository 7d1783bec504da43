using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Compares two string automatially including a minimum match size to avoid false positives.
    /// </summary>
    internal class NameComparer : IEqualityComparer<string>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NameComparer(TextMatcher textMatcher, int matchPercentage)
        {
            this.TextMatcher = textMatcher;
            this.MatchPercentage = matchPercentage;
        }

        private TextMatcher TextMatcher { get; set; }

        private Int32 MatchPercentage { get; set; }

        public bool Equals(String x, String y)
        {
            // Only the common prefix is compared. Example: "JON" and "JONATHAN" compare as "JON"
            // and "JON".
            int len = Math.Min(x.Length, y.Length);
            if (len < 2)
            {
                // Strings shorter than two characters never match, so initials are never equal to
                // anything.
                return false;
            }
            var s1 = x.Substring(0, len);
            var s2 = y.Substring(0, len);
            return this.TextMatcher.MatchText(s1, s2).Score > this.MatchPercentage / 100.0f;
        }

        /// <summary>
        /// A constant hash puts every string in one bucket, so hash-based callers fall back to
        /// Equals.
        /// </summary>
        public int GetHashCode(String s)
        {
            // Always return the same value for every string comparison to get the meaningful equality comparison.
            return 0;
        }
    }
}

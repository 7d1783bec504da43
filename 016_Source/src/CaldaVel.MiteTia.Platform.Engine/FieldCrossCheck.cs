/*
 * Compares two configured document fields and stores how closely they agree as the
 * authentication's raw result. FieldCrossCheckInfo reads the two field references, the text match
 * method and the pass percentage from the library processor's settings. Authenticate then looks
 * both fields up on the document. Two dates get a continuous score based on how far apart they
 * are. Any other value type is turned into text, matched with TextMatcher and reduced to 1 or 0
 * against the percentage. A missing field, a null value or differing value types mark the
 * authentication as skipped instead.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Globalization;

using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Imaging.ImageOperations;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;


namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    /// <summary>
    /// Field Cross Check.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal sealed class FieldCrossCheck : Authenticator
    {
        /// <summary>
        /// Unprefixed field names used by isUnknownCrosscheckField, which returns true when a name
        /// is one of these after DocumentFieldCrosscheck.TrimPrefix. The comparison goes through
        /// Enumerable.Contains, so it is exact and case-sensitive.
        /// </summary>
        string[] fields = new string[14] { "Sex", "Document Number", "Birth Date", "Issue Date", "Expiration Date", "Given Name", "Surname", "Full Name", "Name Suffix", "Given Name Crosscheck", "Surname Crosscheck", "Full Name Crosscheck", "Full Name String", "Surname Given Name" };
        
        public FieldCrossCheck(ISettingCollection settings)
            : base(settings)
        {
        }

        private bool isUnknownCrosscheckField(string fieldName)
        {
            var unprefixedField = DocumentFieldCrosscheck.TrimPrefix(fieldName);
            return fields.Contains(unprefixedField);
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            FieldCrossCheckInfo fieldCrossCheckInfo = new FieldCrossCheckInfo(docAuth.LibraryAuthentication.Processor.Settings);

            // Reliability is written before any early return, so a skipped result still carries
            // it.
            docAuth.Reliability = Reliability;

            DocumentField f1 = document.GetField(fieldCrossCheckInfo.FirstField);
            DocumentField f2 = document.GetField(fieldCrossCheckInfo.SecondField);

            audit.SetPropertyValue(Audit.Field1, fieldCrossCheckInfo.FirstField.Name);
            audit.SetPropertyValue(Audit.Field2, fieldCrossCheckInfo.SecondField.Name);

            // Each field that is found is added to References even when the other one is missing,
            // so the references show what was looked up.
            if (f1 != null)
            {
                docAuth.References.Add(f1);
            }

            if (f2 != null)
            {
                docAuth.References.Add(f2);
            }

            if (f1 == null || f2 == null || f1.Value == null || f2.Value == null)
            {
                docAuth.Skipped = true;
                Common.Log.Debug("Field Cross Check: Missing field. Authentication skipped.");
                return;
            }

            Common.Log.Debug("Comparing field '{0}' to field '{1}'", f1.LibraryField.Name, f2.LibraryField.Name);

            // The exact runtime types must match. An int against a string, for example, is skipped
            // rather than compared as text, so the DateTime branch below only ever sees two dates.
            if (f1.Value.GetType() != f2.Value.GetType())
            {
                docAuth.Skipped = true;
                Common.Log.Warning("Field Cross Check: Data types do not match. Authentication skipped.");
                return;
            }

            if (f1.Value is DateTime && f2.Value is DateTime)
            {
                DateTime d1 = (DateTime)f1.Value;
                DateTime d2 = (DateTime)f2.Value;

                // Absolute difference, so the order of the two fields does not matter.
                TimeSpan ts = (d2 > d1 ? d2 - d1 : d1 - d2);

                audit.SetPropertyValue(Audit.TimeSpan, ts);

                // Linear fall-off over 730 days: 0 days gives 1, 365 days gives 1 - 365/730 = 0.5,
                // and 730 or more days reaches 0 after the clamp below. No threshold is applied
                // here, so the raw result stays fractional, unlike the text path.
                double score = 1 - (ts.TotalDays / 730.0);

                if (score < 0)
                {
                    score = 0;
                }

                // Used only for the internal log: an exact match on the yyyy-MM-dd strings yields
                // a proximity figure that has no effect on the score.
                if (Common.Log.IsInternalEnabled)
                {
                    string s1 = d1.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    string s2 = d2.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

                    TextMatchSettings tms2 = new TextMatchSettings();
                    tms2.Method = TextMatchMethod.Exact;

                    TextMatcher tm2 = new TextMatcher(tms2);

                    TextMatchResult subResult = tm2.MatchText(s1, s2);

                    float proximity = subResult.Score * 100;

                    Common.Log.Internal("Compared {0} and {1}, result={2}, proximity={3}", s1, s2, score, proximity);
                }

                docAuth.RawResult = (float)score;

                return;
            }

            // Non-date values are compared through their ToString text, so the result depends on
            // each value type's formatting.
            string str1 = f1.Value.ToString();
            string str2 = f2.Value.ToString();

            TextMatchSettings tms = new TextMatchSettings();
            tms.Method = fieldCrossCheckInfo.MatchMethod;

            TextMatcher tm = new TextMatcher(tms);

            TextMatchResult result = tm.MatchText(str1, str2);

            // The audit keeps the matcher's unscaled score. The comparison below multiplies it by
            // 100 to put it on the same scale as MatchPercentage.
            audit.SetPropertyValue(Audit.Score, result.Score);

            float resultScore = result.Score * 100;

            if (Common.Log.IsInternalEnabled)
            {
                float proximity = resultScore;

                // For the log only, a second, exact match shows how the configured method's score
                // differs from a strict comparison. When Exact is configured, the two are
                // identical and the extra match is not run.
                if (fieldCrossCheckInfo.MatchMethod != TextMatchMethod.Exact)
                {
                    TextMatchSettings tms2 = new TextMatchSettings();
                    tms2.Method = TextMatchMethod.Exact;

                    TextMatcher tm2 = new TextMatcher(tms2);

                    TextMatchResult subResult = tm2.MatchText(str1, str2);

                    proximity = subResult.Score * 100;
                }

                Common.Log.Internal("Compared {0} and {1}, method={2}, result={3}, threshold={4}, proximity={5}", str1, str2, tms.Method, resultScore, fieldCrossCheckInfo.MatchPercentage, proximity);
            }

            // The outcome is binary. With the default MatchPercentage of 100, only a score of 1
            // passes. With a setting of 90, a score of 0.92 becomes 92 and gives a RawResult of 1,
            // while 0.85 becomes 85 and gives 0.
            if (resultScore < fieldCrossCheckInfo.MatchPercentage)
            {
                docAuth.RawResult = 0;
                Common.Log.Internal("Text does not match (score={0}, threshold={1})", resultScore, fieldCrossCheckInfo.MatchPercentage);
            }
            else
            {
                docAuth.RawResult = 1;
                Common.Log.Internal("Text matches (score={0}, threshold={1})", resultScore, fieldCrossCheckInfo.MatchPercentage);
            }
        }

        /// <summary>
        /// Collapses every run of whitespace into a single space without trimming the ends. For
        /// example, "A \t B" becomes "A B", and a leading tab becomes one leading space.
        /// </summary>
        private string RemoveWhiteSpace(string s)
        {
            string result = "";
            bool previousWasWhiteSpace = false;

            for (int i = 0; i < s.Length; i++)
            {
                if (Char.IsWhiteSpace(s, i))
                {
                    // Add only one space
                    if (!previousWasWhiteSpace)
                    {
                        previousWasWhiteSpace = true;
                        result += " ";
                    }
                }
                else
                {
                    previousWasWhiteSpace = false;
                    result += s[i].ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Only hyphens are changed, each into a space; every other punctuation character is kept.
        /// </summary>
        private string RemovePunctuation(string s)
        {
            s = s.Replace('-', ' ');

            return s;
        }
    }

    /// <summary>
    /// Provides configuration for Field Cross Check.
    /// </summary>
    internal sealed class FieldCrossCheckInfo
    {
        private Field m_FirstField;
        private Field m_SecondField;
        private TextMatchMethod m_MatchMethod;
        /// <summary>
        /// Default pass percentage: unless settings override it, only a full match counts.
        /// </summary>
        private int m_MatchPercentage = 100;

        /// <summary>
        /// With null settings, both fields stay null and MatchPercentage stays 100. Otherwise
        /// matchPercentage is read with 100 and matchMethod with Exact as the fallback arguments.
        /// </summary>
        public FieldCrossCheckInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                m_FirstField = settings.Get<Field>("firstField");
                m_SecondField = settings.Get<Field>("secondField");
                m_MatchPercentage = settings.Get<int>("matchPercentage", m_MatchPercentage);
                m_MatchMethod = settings.Get<TextMatchMethod>("matchMethod", TextMatchMethod.Exact);
            }
        }

        public Field FirstField
        {
            get
            {
                return m_FirstField;
            }
        }

        public Field SecondField
        {
            get
            {
                return m_SecondField;
            }
        }

        public int MatchPercentage
        {
            get
            {
                return m_MatchPercentage;
            }
        }

        public TextMatchMethod MatchMethod
        {
            get
            {
                return m_MatchMethod;
            }
        }
    }
}

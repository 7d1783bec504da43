/*
 * Cross-checks the name text read from several "Full Name" fields of one document, scoring 1 when
 * each other field agrees with a chosen reliable field and lower as disagreeing fields add risk.
 * Authenticate gathers the string-valued Full Name and Surname fields and passes them to
 * findScore. It then turns the score into raw, z-score and normalized z-score results, or marks
 * the step skipped. findScore repeats the comparison once per transliteration table entry,
 * normalizing every value the same way through GetFieldValue before Split tokenizes it and
 * NameComparer fuzzily matches tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;

using Audit = CaldaVel.MiteTia.DocumentAudit.Audit;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [Obfuscation(Exclude = true)]
    internal sealed class DocumentFieldNameCrosscheck : Authenticator
    {
        /// <summary>
        /// Split drops tokens equal to one of these. The check is exact and case-sensitive, so
        /// "JR." split at the period becomes "JR" and is removed, while "jr" stays.
        /// </summary>
        private static readonly ICollection<string> _suffixes =
            new []{ "JR", "SR", "I", "II", "III", "IV", "V", "1ST", "2ND", "3RD", "4TH", "5TH" };

        /// <summary>
        /// Space, comma, period, hyphen and the Unicode line separator; adjacent separators produce
        /// empty tokens, which Split discards.
        /// </summary>
        private static readonly char[] _delimiters = new char[] { ' ', ',', '.', '-', '\u2028' };

        public DocumentFieldNameCrosscheck(ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            var info = new DocumentFieldNameCrosscheckInfo(docAuth.LibraryAuthentication.Processor.Settings);
            Log.Debug("DocumentFieldNameCrosscheck: Comparing Name fields, method = {0}, percentage = {1} ({2:f3}), confusion = {3}",
                      info.MatchMethod,
                      info.MatchPercentage,
                      info.MatchPercentage / 100f,
                      info.Confusion);

            docAuth.Reliability = this.Reliability;

            // Only fields whose value is exactly a string take part, so null and non-string values
            // are filtered out; the configured Excludes are applied by the field search.
            var fullNameFields = DocumentFieldCrosscheck.FindFields(document, "Full Name", info.Excludes)
                                                        .Where(f => f.Value != null && f.Value.GetType() == typeof(string));

            var surnameFields = DocumentFieldCrosscheck.FindFields(document, "Surname", info.Excludes)
                                                       .Where(f => f.Value != null && f.Value.GetType() == typeof(string));
            // A null score means fewer than two full-name fields were found, and the step is
            // skipped with no result.
            var score = findScore(fullNameFields, surnameFields, info.Confusion, info.MatchMethod, info.MatchPercentage);
            if (score == null)
            {
                docAuth.Skipped = true;

                Log.Debug("DocumentFieldNameCrosscheck: Not enough fields found to compare. Authentication skipped.");
                return;
            }

            // Add the scoring information.
            foreach (var field in fullNameFields)
            {
                docAuth.References.Add(field);
            }

            // The same raw score feeds the audit, the raw result and both z-scores, with zero
            // passed as the scorer's second argument.
            audit.SetPropertyValue(Audit.Score, score.Value);
            docAuth.RawResult = score.Value;
            docAuth.ZScore = info.Scorer.CalculateZScore(score.Value, 0, document.DeviceInfo);
            docAuth.NormalizedZScore = info.Scorer.CalculateZScore(score.Value, 0, document.DeviceInfo, true);

            Log.Debug("DocumentFieldNameCrosscheck: Compared Name fields, score = {0:f3}", score.Value);
        }

        /// <summary>
        /// Scores the name crosscheck between the given names and surnames collections.
        /// </summary>
        /// <remarks>
        /// Public so that it can be used via reflection.
        /// </remarks>
        public static float? findScore(IEnumerable<DocumentField> fullNameFields,
                                       IEnumerable<DocumentField> surnameFields,
                                       bool confusion,
                                       TextMatchMethod matchMethod,
                                       int matchPercentage)
        {
            // One field becomes the reliable reference and at least one other is needed to compare
            // against it.
            if (fullNameFields.Count() < 2)
            {
                return null;
            }

            // The reliable full name and surname are the first of each list after ordering by
            // library field name with PrefixComparer; the surname may be null when none exists.
            var reliable = new ReliableField(GetMostReliableField(fullNameFields), GetMostReliableField(surnameFields), confusion);
            if (!reliable.HasValue)
            {
                return null;
            }

            var matcherSetting = new TextMatchSettings { Method = matchMethod };
            var matcher = new TextMatcher(matcherSetting);
            var nameComparer = new NameComparer(matcher, matchPercentage);

            float maxScore = 0;

            // Pass i uses transliteration table entry i. The flag is recomputed from the reliable
            // value and then ORed with each compared field, so another pass runs only if one of
            // those values is in table entry i+1; the current pass always completes.
            var islatinalphabet = true;
            for (var i = 0;
                 i < DocumentFieldCrosscheck.TransliterateTableLen()
                     && islatinalphabet;
                 i++)
            {
                islatinalphabet = DocumentFieldCrosscheck.IsInTransliterateTable(reliable.FullNameField.Value as string, i + 1);
                // Stores this pass's value in FullNameValue, which ReliableField.Names splits
                // below, so Names must not be read before this call.
                var reliableValue = reliable.GetReliableValue(i);

                // Only Internal-level logging writes the name text; the Debug line logs the field
                // name with an empty value.
                if (Log.IsInternalEnabled)
                {
                    Log.Internal("DocumentFieldNameCrosscheck: reliable = '{0}', value = '{1}'",
                                 reliable.FullNameField.LibraryField.Name,
                                 reliableValue);
                }
                else
                {
                    Log.Debug("DocumentFieldNameCrosscheck: reliable = '{0}', value = '{1}'",
                              reliable.FullNameField.LibraryField.Name,
                              string.Empty);
                }

                // This is the largest risk of any disagreeing field in this pass, not a sum.
                var totalRisk = 0.0f;
                foreach (var fullNameField in fullNameFields.Where(f => f.Id != reliable.FullNameField.Id))
                {
                    islatinalphabet = islatinalphabet || DocumentFieldCrosscheck.IsInTransliterateTable(fullNameField.Value as string, i + 1);
                    // The compared field is transliterated and confused exactly like the reliable
                    // value, so both sides are normalized for the same pass.
                    var fieldValue = GetFieldValue(fullNameField, confusion, i);
                    var fieldNames = Split(fieldValue);

                    if (fieldValue != null)
                    {
                        // Check if the names do not match.
                        if (NamesDoNotMatch(reliable.Names, fieldNames, nameComparer))
                        {
                            totalRisk = UpdateRisk(totalRisk, reliable.Risk, fullNameField, fieldValue);
                        }
                        else if (reliable.HasSurname)
                        {
                            // The names match.
                            // Check if the surnames match.
                            var candidateSurnameField = GetFieldByDataSource(surnameFields, fullNameField.DataSource);
                            // The candidate surname comes from the same data source as this
                            // full-name field. When there is none, GetFieldValue yields an empty
                            // string, which NameComparer never matches, so the reliable surname
                            // must then appear among the field's own tokens.
                            if (SurnameDoesNotMatch(GetFieldValue(reliable.SurnameField, confusion, i),
                                                    GetFieldValue(candidateSurnameField, confusion, i), fieldNames, nameComparer))
                            {
                                totalRisk = UpdateRisk(totalRisk, reliable.Risk, fullNameField, fieldValue);
                            }
                        }
                    }
                }
                // A perfect pass returns at once; otherwise the best score over all passes is
                // kept. If the table has no entries, the loop never runs and 0 is returned.
                float currentScore = 1.0f - totalRisk;
                if (currentScore == 1)
                {
                    return currentScore;
                }
                maxScore = Math.Max(maxScore, currentScore);
            }
            return maxScore;
        }

        private static DocumentField GetMostReliableField(IEnumerable<DocumentField> fields)
        {
            // Returns the first field after ordering by library field name with PrefixComparer, or
            // null for an empty sequence.
            return fields.OrderBy(f => f.LibraryField.Name, new PrefixComparer()) // Move the primary prefixes to the front.
                         .FirstOrDefault();
        }

        private static DocumentField GetFieldByDataSource(IEnumerable<DocumentField> fields, DocumentDataSource dataSource)
        {
            return fields.FirstOrDefault(f => f.DataSource == dataSource);
        }

        /// <summary>
        /// Returns the greater of the current risk and the risk of the given field.
        /// </summary>
        private static float UpdateRisk(float currentRisk,
                                        float reliableRisk,
                                        DocumentField field,
                                        string fieldValue)
        {
            var fieldRisk = DocumentFieldCrosscheck.GetFieldRisk(field);
            // Example: a reliable risk of 0.8 times a field risk of 0.5 gives 0.4. With
            // currentRisk 0.3 the result is 0.4, so several failing fields never push risk above
            // the single worst one.
            var risk = reliableRisk * fieldRisk;
            if (Log.IsInternalEnabled)
            {
                Log.Internal("DocumentFieldNameCrosscheck: field = '{0}', value = '{1}', risk = {2:f3}", field.LibraryField.Name, fieldValue, risk);
            }
            else
            {
                Log.Debug("DocumentFieldNameCrosscheck: field = '{0}', value = '{1}', risk = {2:f3}", field.LibraryField.Name, string.Empty, risk);
            }
            return Math.Max(currentRisk, risk);
        }

        /// <summary>
        /// Gets the string value of the field.
        /// </summary>
        private static string GetFieldValue(DocumentField field, bool confusion, int iteration)
        {
            // A missing field yields an empty string rather than null. Transliteration for the
            // pass runs before confusion.
            if (field != null)
            {
                var value = field.Value as string;
                value = DocumentFieldCrosscheck.Transliterate(value, iteration);
                return confusion ? DocumentFieldCrosscheck.Confuse(value) : value;
            }

            return "";
        }

        /// <summary>
        /// Splits the given fieldValue into an array.
        /// </summary>
        private static string[] Split(string fieldValue)
        {
            // Split the first name by spaces and remove suffixes.
            return fieldValue.Split(_delimiters, StringSplitOptions.RemoveEmptyEntries)
                             .Where(s => !_suffixes.Contains(s))
                             .ToArray();
        }

        /// <summary>
        /// Returns true if <paramref name="reliableNames"/> does not match <paramref name="fieldNames"/>.
        /// </summary>
        private static bool NamesDoNotMatch(IEnumerable<string> reliableNames, string[] fieldNames, NameComparer comparer)
        {
            // Counts the tokens on each side that have a fuzzy match on the other; NameComparer
            // rejects any token shorter than two characters. A mismatch needs the better count to
            // be below min(2, field tokens longer than one character). Example: [JOHN, SMITH]
            // against [J, SMITH] gives counts 1 and 1 against min(2, 1) = 1, so the names match.
            // Against [JANE, DOE] the count is 0 < 2, a mismatch. A field with only single-letter
            // tokens never mismatches.
            var reliableNamesCount = reliableNames.Where(name => fieldNames.Contains(name, comparer)).Count();
            var fieldNamesCount = fieldNames.Where(name => reliableNames.Contains(name, comparer)).Count();
            var fieldNamesLongerThanOneChar = fieldNames.Where(name => name.Length > 1).Count();
            return Math.Max(reliableNamesCount, fieldNamesCount) < Math.Min(2, fieldNamesLongerThanOneChar);
        }

        /// <summary>
        /// Returns true if the surnames do not match.
        /// </summary>
        private static bool SurnameDoesNotMatch(string reliableValue, string fieldSurnameValue, string[] fieldNames, NameComparer comparer)
        {
            // Check one surname against all the candidates. (Including first names and middle names).
            if (fieldNames.Contains(reliableValue, comparer))
            {
                return false;
            }

            // Failing that, the candidate's own surname field must match; an empty candidate never
            // does.
            if (comparer.Equals(reliableValue, fieldSurnameValue))
            {
                return false;
            }

            return true;
        }

        #region Reliable Details
        /// <summary>
        /// Enscapsulates information about the reliable name and surname.
        /// </summary>
        private class ReliableField
        {
            /// <summary>
            /// FullNameValue holds the raw value until GetReliableValue stores the transformed one.
            /// </summary>
            public ReliableField(DocumentField fullName, DocumentField surname, bool confusion)
            {
                this.FullNameField = fullName;
                this.SurnameField = surname;
                this.Confusion = confusion;
                this.FullNameValue = fullName.Value as string;
            }

            private bool Confusion { get; }

            public DocumentField FullNameField { get; }

            public DocumentField SurnameField { get; }

            public DocumentField GivennameField { get; }

            public string FullNameValue { get; set; }

            public string GetReliableValue(int iteration)
            {
                this.FullNameValue = DocumentFieldNameCrosscheck.GetFieldValue(this.FullNameField, this.Confusion, iteration);
                return FullNameValue;
            }

            public IEnumerable<string> Names => DocumentFieldNameCrosscheck.Split(this.FullNameValue);

            /// <summary>
            /// The reliable field's risk, which UpdateRisk multiplies by each disagreeing field's
            /// risk.
            /// </summary>
            public float Risk => DocumentFieldCrosscheck.GetFieldRisk(this.FullNameField);

            public bool HasValue => FullNameField != null;

            /// <summary>
            /// Tests the raw surname value, not a transliterated one; a null, non-string or empty
            /// surname turns off the surname check in findScore.
            /// </summary>
            public bool HasSurname => !string.IsNullOrEmpty(this.SurnameField?.Value as string);
        }
        #endregion
    }
}

using System.Collections.Generic;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Parses the information for the name check through the settings.
    /// </summary>
    internal sealed class DocumentFieldNameCrosscheckInfo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DocumentFieldNameCrosscheckInfo(ISettingCollection settings)
        {
            // Defaults: confusion off, Levenshtein matching, and 100 percent required.
            this.Confusion = settings.Get("confusion", false);
            this.MatchMethod = settings.Get("matchMethod", TextMatchMethod.Levenshtein);
            // NameComparer divides this by 100 and requires the match score to be strictly
            // greater.
            this.MatchPercentage = settings.Get("matchPercentage", 100);
            this.Excludes = new List<string>();
            // With no "excludes" setting the list stays empty. Each entry's value is added as a
            // string, and non-string values become null entries.
            foreach (object item in settings.Get<ISettingCollection>("excludes", SettingCollection<ISetting>.Empty))
            {
                var setting = item as ISetting;
                var data = setting.Value as string;
                (this.Excludes as IList<string>).Add(data);
            }

            // The scorer reads its own options from the same settings collection.
            this.Scorer = new ChiSquaredScoringModelCalculator(settings);
        }

        /// <summary>
        /// Indicates if confusion should be used in comparisons of 0 for 'O' and vice versa,
        /// 5 for 'S' and vice versa, 8 for 'B' and vice versa, 1 for 'I', vice versa, and
        /// as many other confusions as desired.
        /// </summary>
        public bool Confusion { get; private set; }

        /// <summary>
        /// The method to use when comparing two strings to determine the percentage match.
        /// </summary>
        public TextMatchMethod MatchMethod { get; private set; }

        /// <summary>
        /// The percentage required when comparing two strings.
        /// </summary>
        public int MatchPercentage { get; private set;}

        /// <summary>
        /// Specifies the columns within each row that should be excluded from the crosscheck.
        /// </summary>
        public IEnumerable<string> Excludes { get; private set; }

        /// <summary>
        /// Provides the scoring model for the crosscheck.
        /// </summary>
        public ChiSquaredScoringModelCalculator Scorer { get; private set; }
    }
}

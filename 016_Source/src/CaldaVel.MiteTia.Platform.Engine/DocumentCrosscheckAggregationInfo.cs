using System.Collections.Generic;
using System.Linq;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
  /// <summary>
  /// Provides strongly-typed access to crosscheck aggregation settings.
  /// </summary>
  internal class DocumentCrosscheckAggregationInfo
  {
    /// <summary>
    /// Only Excludes is initialised, to an empty list. The other properties keep their type
    /// defaults: false, null, zero and the default enum value.
    /// </summary>
    public DocumentCrosscheckAggregationInfo(ISettingCollection settings)
    {
      Excludes = new List<string>();
    }

    /// <summary>Gets a value indicating whether or not to include fields with "confusion" data.</summary>
    /// <value>True to include fields with "confusion" data; otherwise, false.</value>
    public bool Confusion { get; private set; }

    /// <summary>Gets the LibraryField name of the field data is taken from.</summary>
    /// <value>The name of the field to take data from.</value>
    public string Field { get; private set; }

    /// <summary>Gets the method of text comparison to use when comparing fields.</summary>
    /// <value>The method to test fields for differences.</value>
    public TextMatchMethod MatchMethod { get; private set; }

    /// <summary>Gets the match percentage a field must exceed to be considered a match.</summary>
    public int MatchPercentage { get; private set; }

    /// <summary>Gets a collection of excluded field names.</summary>
    public IEnumerable<string> Excludes { get; private set; }

    /// <summary>Gets the scoring model calculator used to generate a z-score and normalized z-score.</summary>
    /// <value>The scoring model calculator.</value>
    public ChiSquaredScoringModelCalculator Scorer { get; private set; }
  } // DocumentCrosscheckAggregationInfo
} // CaldaVel.MiteTia.Platform.Engine

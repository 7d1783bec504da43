using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
  /// <summary>
  /// Encapsulates the possible DocumentFieldDateCrosscheck "column" settings and provides an external interface
  /// for use by DocumentFieldDateCrosscheck.
  /// </summary>
  /// <remarks>
  /// This class provides strongly-typed access to column settings and initializes default values for each setting.
  /// The idea is to prevent each consumer (i.e. DocumentFieldDateCrosscheck) from needing a hard-coded reference to
  /// 'magic' values that could be mistyped.
  /// </remarks>
  internal sealed class DocumentFieldDateCrosscheckInfo
  {
    /// <summary>
    /// Only the field name and excludes are read here. When they are absent, the field name is
    /// empty and there are no excludes.
    /// </summary>
    public DocumentFieldDateCrosscheckInfo(ISettingCollection settings)
    {
      Field = settings.Get<string>("field", string.Empty);
      Excludes = new List<string>();
      foreach (ISetting exclude in settings.Get<ISettingCollection>("excludes", SettingCollection<ISetting>.Empty))
      {
        // An exclude whose value is not a string is added as null rather than skipped.
        var text = exclude.Value as string;
        ((IList<string>)Excludes).Add(text);
      }
      // The scorer takes its settings from this same collection, so scoring settings sit beside
      // field and excludes.
      Scorer = new ChiSquaredScoringModelCalculator(settings);
    }

    /// <summary>Gets Field.</summary>
    /// <value>The name of the field to take data from.</value>
    /// <remarks>
    /// This reads the data contained in the setting 'field'. The default value is string.Empty ("").
    /// </remarks>
    public string Field { get; private set; }

    /// <summary>Gets a setting containing a collection of settings found in the 'excludes' setting.</summary>
    public IEnumerable<string> Excludes { get; private set; }

    /// <summary>Gets the scoring model calculator used to generate a z-score and normalized z-score.</summary>
    /// <value>The scoring model calculator loaded with the necessary settings.</value>
    public ChiSquaredScoringModelCalculator Scorer { get; private set; }
  } // DocumentFieldDateCrosscheckInfo
} // CaldaVel.MiteTia.Platform.Engine

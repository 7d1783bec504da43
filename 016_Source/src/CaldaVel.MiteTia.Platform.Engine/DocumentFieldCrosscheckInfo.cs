using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
  /// <summary>
  /// Encapsulates the possible DocumentFieldCrosscheck "column" settings and provides an external interface
  /// for use by DocumentFieldCrosscheck.
  /// </summary>
  /// <remarks>
  /// This class provides strongly-typed access to column settings and initializes default values for each setting.
  /// The idea is to prevent each consumer (i.e. DocumentFieldCrosscheck) from needing a hard-coded reference to
  /// 'magic' values that could be mistyped.
  /// </remarks>
  internal class DocumentFieldCrosscheckInfo
  {
    /// <summary>
    /// A missing setting falls back to its default: no confusion, an empty field name, Simple
    /// matching, 100 percent, and no excludes.
    /// </summary>
    public DocumentFieldCrosscheckInfo(ISettingCollection settings)
    {
      Confusion = settings.Get<bool>("confusion", false);
      Field = settings.Get<string>("field", string.Empty);
      MatchMethod = settings.Get<TextMatchMethod>("matchMethod", TextMatchMethod.Simple);
      MatchPercentage = settings.Get<int>("matchPercentage", 100);
      // Excludes is exposed as IEnumerable but built as a List, hence the cast when adding.
      Excludes = new List<string>();
      foreach (ISetting exclude in settings.Get<ISettingCollection>("excludes", SettingCollection<ISetting>.Empty))
      {
        // An exclude whose value is not a string is added as a null entry rather than skipped.
        var text = exclude.Value as string;
        ((IList<string>)Excludes).Add(text);
      }
      // The scorer reads its own settings from the same collection passed in here.
      Scorer = new ChiSquaredScoringModelCalculator(settings);
    }

    /// <summary>Gets a value indicating whether or not to include fields with "confusion" data.</summary>
    /// <value>True to include fields with "confusion" data; otherwise, false.</value>
    public bool Confusion { get; private set; }

    /// <summary>Gets Field.</summary>
    /// <value>The name of the field to take data from.</value>
    /// <remarks>
    /// This reads the data contained in the setting 'field'. The default value is string.Empty ("").
    /// </remarks>
    public string Field { get; private set; }

    /// <summary>Gets the method of text comparison to use when comparing fields.</summary>
    /// <value>The method to test fields for differences.</value>
    /// <remarks>
    /// This reads the data contained in the setting 'matchMethod'. The default value is TextMatchMethod.Simple.
    /// </remarks>
    public TextMatchMethod MatchMethod { get; private set; }

    /// <summary>Gets the match percentage a field must exceed to be considered a match.</summary>
    /// <remarks>
    /// This reads the data contained in the setting 'matchPercentage'. The default value is 100.
    /// </remarks>
    public int MatchPercentage { get; private set; }

    /// <summary>Gets a setting containing a collection of settings found in the 'excludes' setting.</summary>
    public IEnumerable<string> Excludes { get; private set; }

    /// <summary>Gets the scoring model calculator used to generate a z-score and normalized z-score.</summary>
    /// <value>The scoring model calculator loaded with the necessary settings.</value>
    public ChiSquaredScoringModelCalculator Scorer { get; private set; }
  } // DocumentFieldCrosscheckInfo
} // CaldaVel.MiteTia.Platform.Engine

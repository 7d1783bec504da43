using System.Runtime.InteropServices;
using FREngine;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
  /// <summary>
  /// Format of a text field: the letters it may hold and a regular expression it matches,
  /// from the settings <c>alphabet</c>, <c>regularExpression</c> and <c>forceRegularExpression</c>
  /// </summary>
  public class TextFormat
  {
    /// <summary>
    /// Empty strings rather than null, so the properties can be tested without null checks.
    /// </summary>
    public TextFormat()
    {
      Alphabet = string.Empty;
      RegularExpression = string.Empty;
    }

    /// <summary>
    /// Null settings keep the defaults; a missing key keeps the value already set.
    /// </summary>
    public TextFormat(ISettingCollection settings) : this()
    {
      if (settings != null)
      {
        Alphabet = settings.Get<string>("alphabet", Alphabet);
        RegularExpression = settings.Get<string>("regularExpression", RegularExpression);
        ForceRegularExpression = settings.Get<bool>("forceRegularExpression", ForceRegularExpression);
      }
    }

    /// <summary>Letters the text may hold (all letters of the engine when empty)</summary>
    public string Alphabet { get; set; }

    /// <summary>Regular expression the text matches</summary>
    public string RegularExpression { get; set; }

    /// <summary>Only words that match the regular expression are read</summary>
    public bool ForceRegularExpression { get; set; }

    /// <summary>
    /// Creates a FineReader recognition language of one base language with the alphabet and the regular expression
    /// </summary>
    public ITextLanguage CreateTextLanguage()
    {
      // The caller owns the returned language. Only the intermediate objects are released here.
      ITextLanguage textLanguage = PCREngine.LanguageDatabase.CreateTextLanguage();
      IBaseLanguages baseLanguages = null; IBaseLanguage baseLanguage = null; IDictionaryDescriptions dictionaries = null; IDictionaryDescription dictionary = null;
      try
      {
        baseLanguages = textLanguage.BaseLanguages;
        baseLanguage = baseLanguages.AddNew();
        // An empty alphabet leaves the letter set of the new base language unchanged.
        if (!string.IsNullOrEmpty(Alphabet)) baseLanguage[BaseLanguageLetterSetEnum.BLLS_Alphabet] = Alphabet;
        if (!string.IsNullOrEmpty(RegularExpression))
        {
          dictionaries = baseLanguage.DictionaryDescriptions;
          dictionary = dictionaries.AddNew(DictionaryTypeEnum.DT_RegularExpression);
          dictionary.GetAsRegExpDictionaryDescription().SetText(RegularExpression);
          // ForceRegularExpression takes effect only when a regular expression is given.
          baseLanguage.AllowWordsFromDictionaryOnly = ForceRegularExpression;
        }
        return textLanguage;
      }
      finally
      {
        if (dictionary != null) Marshal.ReleaseComObject(dictionary);
        if (dictionaries != null) Marshal.ReleaseComObject(dictionaries);
        if (baseLanguage != null) Marshal.ReleaseComObject(baseLanguage);
        if (baseLanguages != null) Marshal.ReleaseComObject(baseLanguages);
      }
    }
  }
}

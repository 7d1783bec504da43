namespace CaldaVel.Common
{
  /// <summary>
  /// Interface to a similarity algorithm
  /// </summary>
  internal interface ISimilarity
  {
    /// <summary>
    /// Calculates the similarity of the specified strings
    /// </summary>
    /// <param name="string1">String 1</param>
    /// <param name="string2">String 2</param>
    /// <returns>A value between 0 and 100 indicating how similar the 2 strings are.</returns>
    float GetSimilarity(string string1, string string2);
  }

  /// <summary>
  /// Generic similarity method
  /// </summary>
  /// <param name="s1">String 1</param>
  /// <param name="s2">String 2</param>
  /// <returns>A value between 0 and 100 indicating how similar the 2 strings are.</returns>
  public delegate float Similarity(string s1, string s2);

  /// <summary>
  /// Text matching options
  /// </summary>
  public enum TextMatchMethod
  {
    /// <summary>
    /// Proximity similarity algorithm
    /// </summary>
    Proximity = 0,

    /// <summary>
    /// Histogram unordered algorithm
    /// </summary>
    HistogramUnordered,

    /// <summary>
    /// Levenshtein unordered algorithm
    /// </summary>
    LevenshteinUnordered,

    /// <summary>
    /// Levenshtein ordered algorithm
    /// </summary>
    LevenshteinOrdered,

    /// <summary>
    /// Soundex algorithm
    /// </summary>
    Soundex,

    /// <summary>Exact (ordinal) comparison</summary>
    Exact,

    /// <summary>Alias of <see cref="Proximity"/></summary>
    Simple = Proximity,

    /// <summary>Alias of <see cref="LevenshteinOrdered"/></summary>
    Levenshtein = LevenshteinOrdered
  }
}

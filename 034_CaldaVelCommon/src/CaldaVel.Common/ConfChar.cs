using System;

namespace CaldaVel.Common
{
  /// <summary>
  /// Character with associated confidence
  /// </summary>
  public struct ConfChar
  {
    /// <summary>
    /// Default confidence
    /// </summary>
    internal const float defaultConfidence = 1.0f;

    /// <summary>
    /// Character
    /// </summary>
    public char Char;

    /// <summary>
    /// Confidence of character being correct
    /// </summary>
    public float Confidence;
  }
}

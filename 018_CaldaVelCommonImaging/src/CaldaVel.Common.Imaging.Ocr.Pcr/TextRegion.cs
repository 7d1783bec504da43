using System.Drawing;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
  /// <summary>
  /// A region of an image to read as text, with how its text is printed and which language it is in
  /// </summary>
  public class TextRegion
  {
    /// <summary>Where the language of the region comes from</summary>
    public enum LanguageTypeEnum
    {
      /// <summary>
      /// None is 0, the value LanguageType has until it is set.
      /// </summary>
      None,
      /// <summary>FineReader built-in languages, named (comma separated) in <see cref="Language"/></summary>
      Predefined,
      /// <summary>Languages of the language database, named (comma separated) in <see cref="Language"/></summary>
      UserDefined,
      /// <summary>The alphabet and regular expression of <see cref="TextFormat"/></summary>
      TextFormat
    }

    /// <summary>Kind of print</summary>
    public enum TextType
    {
      /// <summary>
      /// Typographic is 0, the default for Type.
      /// </summary>
      Typographic,
      Impact,
      DotMatrix,
      OCR_A,
      OCR_B,
      MICR_E13B
    }

    /// <summary>Letter case of the text</summary>
    public enum TextCase
    {
      Lower,
      Mixed,
      Upper
    }

    public Rectangle Rectangle { get; set; }
    public bool Invert { get; set; }
    public bool RemoveGarbage { get; set; }
    public bool RemoveTexture { get; set; }
    /// <summary>Orientation of the text in degrees (0, 90, 180, 270)</summary>
    public int Rotate { get; set; }
    public bool BalancedMode { get; set; }
    public bool FastMode { get; set; }
    /// <summary>User pattern file, relative to the engine folder</summary>
    public string FontName { get; set; }
    public bool OneWord { get; set; }
    public bool OneLine { get; set; }
    public bool AllowSuperScript { get; set; }
    public bool AllowSubScript { get; set; }
    public bool AllowItalic { get; set; }
    public bool AllowHyphenation { get; set; }
    /// <summary>Use the built-in (omnifont) patterns</summary>
    public bool Omnifont { get; set; } = true;
    public TextType Type { get; set; }
    public TextCase Case { get; set; } = TextCase.Mixed;
    public LanguageTypeEnum LanguageType { get; set; }
    public string Language { get; set; }
    public TextFormat TextFormat { get; set; }
  }
}

/*
 * Holds one recognized character or barcode symbol as a value, a confidence on a 0 to 1 scale and
 * an inclusive-pixel bounding rectangle, all read from the engine once in the constructor.
 */
using System;
using System.Drawing;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
  public class Character
  {
    private float m_Confidence;
    private Rectangle m_Rectangle;
    private char m_Value;
    internal Character(FREngine.ICharParams character)
    {
      FREngine.ICharacterRecognitionVariant characterRecognitionVariant = null;
      try
      {
        characterRecognitionVariant = character.SelectedCharacterRecognitionVariant;
        if (characterRecognitionVariant != null)
        {
          // Engine confidence runs from 0 to 100, and -1 means it is not available, in which case
          // the older confidence field is used instead; for example, 87 becomes 0.87f.
          m_Confidence = ((characterRecognitionVariant.CharConfidence != -1 ? characterRecognitionVariant.CharConfidence : characterRecognitionVariant.OldCharConfidence) / 100f);
          // The Unicode replacement character is mapped to '^'; Convert.ToChar throws unless the
          // string has exactly one character.
          m_Value = Convert.ToChar(characterRecognitionVariant.Character != "�" ? characterRecognitionVariant.Character : "^");
        }
        else
        {
          // With no selected variant, the character is treated as a space with full confidence.
          m_Confidence = 1;
          m_Value = ' ';
        }
        // Engine coordinates are inclusive, hence the +1: Left 10 and Right 19 give a width of 10.
        m_Rectangle = new Rectangle(character.Left, character.Top, character.Right - character.Left + 1, character.Bottom - character.Top + 1);
      }
      finally { if (characterRecognitionVariant != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(characterRecognitionVariant); }
    }
    internal Character(FREngine.IBarcodeSymbol symbol)
    {
      // For barcode symbols, a confidence of -1 counts as 0 instead of falling back to another
      // field.
      m_Confidence = (symbol.CharConfidence != -1 ? symbol.CharConfidence : 0) / 100f;
      m_Rectangle = new Rectangle(symbol.Left, symbol.Top, symbol.Right - symbol.Left + 1, symbol.Bottom - symbol.Top + 1);
      m_Value = Convert.ToChar(symbol.Character);
    }
    public float Confidence { get { return m_Confidence; } }
    public Rectangle Rectangle { get { return m_Rectangle; } }
    public char Value { get { return m_Value; } }
  }
}

/*
 * Represents one line of recognized text, or the full symbol string of a barcode, with its
 * characters, an average confidence, a bounding rectangle and the joined text. The barcode
 * constructor derives the rectangle from its symbols, while the text constructor takes the
 * rectangle from the engine's line and reads characters from the enclosing paragraph by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
  public class Line
  {
    private List<Character> m_Characters = new List<Character>();
    private float m_Confidence;
    private Rectangle m_Rectangle;
    private string m_Text;
    internal Line(FREngine.IBarcodeBlock block)
    {
      FREngine.IBarcodeText text = null;
      try
      {
        text = block.BarcodeText;
        for (int index = 0; index < text.Count; index++)
        {
          FREngine.IBarcodeSymbol barcodeSymbol = null;
          try
          {
            barcodeSymbol = text.Item(index);
            m_Characters.Add(new Character(barcodeSymbol));
          }
          finally
          {
            if (barcodeSymbol != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(barcodeSymbol);
          }
        }
      }
      finally
      {
        if (text != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(text);
      }
      // With no symbols, Confidence stays 0 and Rectangle stays empty, while Text is still set to
      // an empty string below.
      if (m_Characters.Count > 0)
      {
        m_Confidence = m_Characters.Average(it => it.Confidence);
        int left = m_Characters.Min(it => it.Rectangle.Left);
        int top = m_Characters.Min(it => it.Rectangle.Top);
        // The box runs from the smallest Left and Top to the largest Right and Bottom of the
        // symbol rectangles.
        m_Rectangle = new Rectangle(left, top, m_Characters.Max(it => it.Rectangle.Right) - left + 1, m_Characters.Max(it => it.Rectangle.Bottom) - top + 1);
      }
      // Barcode text is kept untrimmed, unlike the text of text lines.
      m_Text = string.Concat(m_Characters.Select(it => it.Value));
    }
    internal Line(FREngine.IParagraph paragraph, FREngine.IParagraphLine line)
    {
      // Characters are addressed by paragraph-wide index: FirstCharIndex 12 with CharactersCount 5
      // reads indexes 12 to 16.
      for (int index = line.FirstCharIndex; index < line.FirstCharIndex + line.CharactersCount; index++)
      {
        FREngine.IEngine engine = null; FREngine.ICharParams character = null;
        try
        {
          engine = line.Application;
          // A new CharParams is created for each character and filled by GetCharParams, and both
          // it and the engine reference are released on every pass.
          character = engine.CreateCharParams();
          paragraph.GetCharParams(index, character);
          m_Characters.Add(new Character(character));
        }
        finally { if (character != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(character); if (engine != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(engine); }
      }
      // With no characters, Confidence stays 0 and Text stays null.
      if (m_Characters.Count > 0)
      {
        m_Confidence = m_Characters.Average(it => it.Confidence);
        // Trimming also drops the leading and trailing spaces that Character produces when no
        // variant is selected.
        m_Text = string.Concat(m_Characters.Select(it => it.Value)).Trim();
      }
      // The line's inclusive engine coordinates get a +1 on width and height, as in Character.
      m_Rectangle = new Rectangle(line.Left, line.Top, line.Right - line.Left + 1, line.Bottom - line.Top + 1);
    }
    public Character[] Characters { get { return m_Characters.ToArray(); } }
    public float Confidence { get { return m_Confidence; } }
    public Rectangle Rectangle { get { return m_Rectangle; } }
    public string Text { get { return m_Text; } }
  }
}

/*
 * Groups recognized Lines into a paragraph with an average confidence, a bounding rectangle and
 * text joined across lines. A barcode block becomes a one-line paragraph that copies that line's
 * values, while a text paragraph gets one Line for each engine paragraph line.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FREngine;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
  public class Paragraph
  {
    private float m_Confidence;
    private List<Line> m_Lines = new List<Line>();
    private Rectangle m_Rectangle;
    private string m_Text;
    internal Paragraph(FREngine.IBarcodeBlock block)
    {
      m_Lines.Add(new Line(block));
      // A barcode paragraph always has exactly one line, so that line's values are copied
      // unchanged.
      m_Confidence = m_Lines[0].Confidence;
      m_Rectangle = m_Lines[0].Rectangle;
      m_Text = m_Lines[0].Text;
    }
    internal Paragraph(IParagraph paragraph)
    {
      IParagraphLines paragraphLines = null;
      try
      {
        paragraphLines = paragraph.Lines;
        for (int index = 0; index < paragraphLines.Count; index++)
        {
          IParagraphLine paragraphLine = null;
          try
          {
            paragraphLine = paragraphLines.Item(index);
            m_Lines.Add(new Line(paragraph, paragraphLine));
          }
          finally
          {
            if (paragraphLine != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(paragraphLine);
          }
        }
      }
      finally
      {
        if (paragraphLines != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(paragraphLines);
      }
      // With no lines, Confidence stays 0 and Text stays null.
      if (m_Lines.Count > 0)
      {
        m_Confidence = m_Lines.Average(it => it.Confidence);
        m_Text = string.Join("\u2028", m_Lines.Select(it => it.Text));
      }
      // Inclusive engine coordinates get a +1 on width and height, as in Line.
      m_Rectangle = new Rectangle(paragraph.Left, paragraph.Top, paragraph.Right - paragraph.Left + 1, paragraph.Bottom - paragraph.Top + 1);
    }
    public float Confidence { get { return m_Confidence; } }
    /// <summary>
    /// Returns a fresh array copy on each call.
    /// </summary>
    public Line[] Lines { get { return m_Lines.ToArray(); } }
    public Rectangle Rectangle { get { return m_Rectangle; } }
    public string Text { get { return m_Text; } }
  }
}

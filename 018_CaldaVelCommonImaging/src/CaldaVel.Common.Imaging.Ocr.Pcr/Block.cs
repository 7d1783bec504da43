/*
 * Wraps one recognized layout block as a list of Paragraph objects, copying all data out of the
 * engine's COM objects during construction so that none are held afterwards. A text block yields
 * one Paragraph per engine paragraph, a barcode block yields exactly one Paragraph built from the
 * barcode, and any other block type yields an empty list.
 */
using System;
using System.Collections.Generic;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
  public class Block
  {
    private List<Paragraph> m_Paragraphs = new List<Paragraph>();
    internal Block(FREngine.IBlock block)
    {
      // Block types other than text and barcode match no case, so Paragraphs stays empty.
      switch (block.Type)
      {
        case FREngine.BlockTypeEnum.BT_Text:
          FREngine.ITextBlock textBlock = null;
          FREngine.IText text = null;
          FREngine.IParagraphs paragraphs = null;
          try
          {
            textBlock = block.GetAsTextBlock();
            text = textBlock.Text;
            paragraphs = text.Paragraphs;
            for (int index = 0; index < paragraphs.Count; index++)
            {
              FREngine.IParagraph paragraph = null;
              try
              {
                paragraph = paragraphs.Item(index);
                m_Paragraphs.Add(new Paragraph(paragraph));
              }
              finally
              {
                // Each paragraph wrapper is released as soon as its Paragraph is built, even if
                // construction throws, so the loop holds at most one at a time.
                if (paragraph != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(paragraph);
              }
            }
          }
          finally
          {
            // Released in reverse order of acquisition; a null here means an earlier getter threw
            // before the object was obtained.
            if (paragraphs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(paragraphs);
            if (text != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(text);
            if (textBlock != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(textBlock);
          }
          break;
        case FREngine.BlockTypeEnum.BT_Barcode:
          FREngine.IBarcodeBlock barcodeBlock = null;
          try
          {
            barcodeBlock = block.GetAsBarcodeBlock();
            m_Paragraphs.Add(new Paragraph(barcodeBlock));
          }
          finally
          {
            if (barcodeBlock != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(barcodeBlock);
          }
          break;
      }
    }
    /// <summary>
    /// Returns a fresh array copy on each call, so callers cannot alter the internal list.
    /// </summary>
    public Paragraph[] Paragraphs { get { return m_Paragraphs.ToArray(); } }
  }
}

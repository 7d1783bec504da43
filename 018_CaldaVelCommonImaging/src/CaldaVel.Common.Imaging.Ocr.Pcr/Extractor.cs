/*
 * Loads a single bitmap into the recognition engine as a one-page document and runs region-based
 * text or barcode recognition on that page. The constructor copies the pixels into an engine
 * document and creates extraction options that later calls reuse; each public method then fetches
 * page 0 again and releases the COM objects it obtained in finally blocks. A typical sequence
 * defines a region with SetTextRegion or SetBarcodeRegion, then calls RecognizeText or
 * ExtractBarcode, which wrap the page's first layout block into the Block property. After Dispose,
 * m_FRDocument is null and any further call throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using FREngine;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
  public class Extractor : IDisposable
  {
    /// <summary>
    /// Result of the last RecognizeText or ExtractBarcode call that found a layout block; null
    /// until then.
    /// </summary>
    private Block m_Block;
    /// <summary>
    /// Engine document holding the single page built from the constructor's bitmap; owned by this
    /// instance and released in Dispose.
    /// </summary>
    private FRDocument m_FRDocument;
    /// <summary>
    /// Garbage and texture removal options, shared by ExtractBarcode, RecognizeText and
    /// SetBarcodeRegion.
    /// </summary>
    private ObjectsExtractionParams m_ExtractionParams;
    /// <summary>
    /// orientationAngle is matched only against 0, 90, 180 and 270; any other value leaves Rotation
    /// as the engine created it. Only 1-bit indexed, 8-bit indexed and 24-bit RGB bitmaps are
    /// accepted, and any other format throws CaldaVelException.
    /// </summary>
    internal Extractor(Bitmap bitmap, bool inverted, int orientationAngle, bool removeGarbage, bool removeTexture)
    {
      if (bitmap == null) throw new ArgumentNullException("bitmap");
      PrepareImageMode prepareImageMode = PCREngine.Engine.CreatePrepareImageMode();
      BitmapBitsFormatEnum bitmapBitsFormat; BitmapData bitmapData = null; ImageDocument imageDocument = null;
      try
      {
        prepareImageMode.InvertImage = inverted;
        switch (orientationAngle)
        {
          case 0: prepareImageMode.Rotation = RotationTypeEnum.RT_NoRotation; break;
          case 90: prepareImageMode.Rotation = RotationTypeEnum.RT_Clockwise; break;
          case 180: prepareImageMode.Rotation = RotationTypeEnum.RT_Upsidedown; break;
          case 270: prepareImageMode.Rotation = RotationTypeEnum.RT_Counterclockwise; break;
        }
        switch (bitmap.PixelFormat)
        {
          case PixelFormat.Format1bppIndexed: bitmapBitsFormat = BitmapBitsFormatEnum.BBF_BlackAndWhite; break;
          case PixelFormat.Format8bppIndexed: bitmapBitsFormat = BitmapBitsFormatEnum.BBF_Gray; break;
          case PixelFormat.Format24bppRgb: bitmapBitsFormat = BitmapBitsFormatEnum.BBF_Color; break;
          default: throw new CaldaVelException("Invalid pixel format [{0}]", bitmap.PixelFormat);
        }
        // The bits are locked read-only in the bitmap's own format and unlocked in the finally
        // block, after the engine document has been opened from Scan0.
        bitmapData = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, bitmap.PixelFormat);
        // Resolution is rounded to whole dots per inch, for example 299.7 becomes 300.
        imageDocument = PCREngine.Engine.OpenBitmapBits(bitmapBitsFormat, bitmapData.Width, bitmapData.Height, bitmapData.Stride, (int)Math.Round(bitmap.HorizontalResolution, 0), (int)Math.Round(bitmap.VerticalResolution, 0), bitmapData.Scan0.ToInt64(), prepareImageMode);
        m_FRDocument = PCREngine.Engine.CreateFRDocument();
        m_FRDocument.AddImageDocument(imageDocument);
        m_ExtractionParams = PCREngine.Engine.CreateObjectsExtractionParams();
        m_ExtractionParams.RemoveGarbage = removeGarbage;
        m_ExtractionParams.RemoveTexture = removeTexture;
      }
      finally
      {
        // Only the temporary image document, the bitmap lock and the prepare mode are released
        // here; the engine document and extraction parameters are kept for later calls.
        if (imageDocument != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(imageDocument);
        if (bitmapData != null) bitmap.UnlockBits(bitmapData);
        System.Runtime.InteropServices.Marshal.ReleaseComObject(prepareImageMode);
      }
    }
    /// <summary>
    /// Performs the same release as Dispose when the caller never disposed.
    /// </summary>
    ~Extractor()
    {
      Dispose(false);
    }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Returns the barcode type of the first layout block, cast to BarcodeTypeEnum, or Unknown when
    /// the layout has no blocks, in which case m_Block keeps its previous value. Barcode extraction
    /// runs only when the page layout already holds at least one block.
    /// </summary>
    public BarcodeTypeEnum ExtractBarcode()
    {
      FRPages pages = m_FRDocument.Pages; FRPage page = null; ILayout layout = null; ILayoutBlocks layoutBlocks = null; IBarcodeBlock barcodeBlock = null; IBlock iBlock = null;
      BarcodeTypeEnum barcodeType = BarcodeTypeEnum.Unknown;
      try
      {
        page = pages.Item(0);
        layout = page.Layout;
        layoutBlocks = layout.Blocks;
        if (layoutBlocks.Count > 0)
        {
          page.ExtractBarcodes(null, m_ExtractionParams);
          iBlock = layoutBlocks.Item(0);
          // Block 0 is read as a barcode block for its type, then wrapped as a Block, which copies
          // its symbols into a single Paragraph.
          barcodeBlock = iBlock.GetAsBarcodeBlock();
          barcodeType = (BarcodeTypeEnum)barcodeBlock.BarcodeType;
          m_Block = new Block(iBlock);
        }
      }
      finally
      {
        if (barcodeBlock != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(barcodeBlock);
        if (iBlock != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(iBlock);
        if (layoutBlocks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(layoutBlocks);
        if (layout != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(layout);
        if (page != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(page);
      }
      return barcodeType;
    }
    /// <summary>
    /// Returns page 0's image as a binarized Bitmap produced by PCREngine.ImgDoc2BinBmp, inverted
    /// when invert is true.
    /// </summary>
    public Bitmap GetBinarizedBitmap(bool invert)
    {
      FRPages pages = m_FRDocument.Pages; FRPage page = null; ImageDocument imageDocument = null;
      try
      {
        page = pages.Item(0);
        imageDocument = page.ImageDocument;
        return PCREngine.ImgDoc2BinBmp(imageDocument, invert);
      }
      finally
      {
        if (imageDocument != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(imageDocument);
        if (page != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(page);
        System.Runtime.InteropServices.Marshal.ReleaseComObject(pages);
      }
    }
    /// <summary>
    /// Recognizes page 0 using the blocks already in its layout, then wraps only the first block
    /// into Block; with an empty layout nothing is recognized and Block keeps its previous value.
    /// </summary>
    public void RecognizeText()
    {
      FRPages pages = m_FRDocument.Pages; FRPage page = null; ILayout layout = null; ILayoutBlocks layoutBlocks = null; SynthesisParamsForPage synthesisParamsForPage = null; IBlock iBlock = null;
      try
      {
        page = pages.Item(0);
        layout = page.Layout;
        layoutBlocks = layout.Blocks;
        if (layoutBlocks.Count > 0)
        {
          synthesisParamsForPage = PCREngine.Engine.CreateSynthesisParamsForPage();
          // Only characters and their positions are read back into Block, so colour and link
          // detection are turned off.
          synthesisParamsForPage.DetectBackgroundColor = ThreeStatePropertyValueEnum.TSPV_No;
          synthesisParamsForPage.DetectDocumentLinks = false;
          synthesisParamsForPage.DetectHyperlinks = false;
          synthesisParamsForPage.DetectTextColor = ThreeStatePropertyValueEnum.TSPV_No;
          page.Recognize(synthesisParamsForPage, m_ExtractionParams);
          // Only block 0 is wrapped, so when several regions were added, the later ones are
          // recognized but not exposed through Block.
          iBlock = layoutBlocks.Item(0);
          m_Block = new Block(iBlock);
        }
      }
      finally
      {
        if (iBlock != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(iBlock);
        if (synthesisParamsForPage != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(synthesisParamsForPage);
        if (layoutBlocks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(layoutBlocks);
        if (layout != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(layout);
        if (page != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(page);
        System.Runtime.InteropServices.Marshal.ReleaseComObject(pages);
      }
    }
    /// <summary>
    /// Adds a text block covering textRegion.Rectangle to page 0 and configures its recognizer from
    /// the region's settings. Returns false only when a Predefined language list has no language
    /// that the engine provides, and by then the block has already been added. Throws
    /// CaldaVelException when a Predefined or UserDefined language string is null or empty.
    /// </summary>
    public bool SetTextRegion(TextRegion textRegion)
    {
      FRPages pages = m_FRDocument.Pages; FRPage page = null; ILayout layout = null; ILayoutBlocks layoutBlocks = null; IRegion region = null; ITextBlock textBlock = null; RecognizerParams recognizerParams = null;
      try
      {
        page = pages.Item(0);
        layout = page.Layout;
        layoutBlocks = layout.Blocks;
        region = PCREngine.Engine.CreateRegion();
        // AddRect takes left, top, right and bottom, so width and height are turned into edges: X
        // 10 and Width 50 give a right edge of 60.
        region.AddRect(textRegion.Rectangle.X, textRegion.Rectangle.Y, textRegion.Rectangle.X + textRegion.Rectangle.Width, textRegion.Rectangle.Y + textRegion.Rectangle.Height);
        textBlock = (ITextBlock)layoutBlocks.AddNew(FREngine.BlockTypeEnum.BT_Text, region, -1);
        recognizerParams = textBlock.RecognizerParams;
        recognizerParams.BalancedMode = textRegion.BalancedMode;
        recognizerParams.ExactConfidenceCalculation = true;
        recognizerParams.FastMode = textRegion.FastMode;
        recognizerParams.OneLinePerBlock = textRegion.OneLine;
        recognizerParams.OneWordPerLine = textRegion.OneWord;
        // TextRegion holds permissions while the recognizer takes prohibitions, so the
        // hyphenation, italic, subscript and superscript flags are negated.
        recognizerParams.ProhibitHyphenation = !textRegion.AllowHyphenation;
        recognizerParams.ProhibitInterblockHyphenation = true;
        recognizerParams.ProhibitItalic = !textRegion.AllowItalic;
        recognizerParams.ProhibitSubscript = !textRegion.AllowSubScript;
        recognizerParams.ProhibitSuperscript = !textRegion.AllowSuperScript;
        recognizerParams.UseBuiltInPatterns = textRegion.Omnifont;
        // A font pattern file name is combined with the engine's Path.
        if (!string.IsNullOrEmpty(textRegion.FontName)) recognizerParams.UserPatternsFile = System.IO.Path.Combine(PCREngine.Engine.Path, textRegion.FontName);
        switch (textRegion.LanguageType)
        {
          case TextRegion.LanguageTypeEnum.Predefined:
            if (string.IsNullOrEmpty(textRegion.Language)) throw new CaldaVelException("No built-in text language specified");
            // Names are split on commas without trimming, so "English, German" checks " German"
            // with its leading space; names the engine lacks are logged and dropped, and the rest
            // are rejoined with commas.
            string[] textLanguage = textRegion.Language.Split(',');
            // defined is a deferred query, evaluated again by both Join and Except.
            var defined = textLanguage.Where(l => PCREngine.Engine.AvailablePredefinedLanguages.Find(l) != null);
            string definedText = string.Join(",", defined);
            foreach (string l in textLanguage.Except(defined))
            {
              Log.Debug($"Predefined Language '{l}' ignored because it is not available");
            }

            // Returning false here skips the text type and case settings below.
            if (definedText.Length == 0) 
            { 
              Log.Debug("No predefined languages available to extract field.");
              return false;
            }
            recognizerParams.SetPredefinedTextLanguage(definedText.ToString());
            break;
          case TextRegion.LanguageTypeEnum.TextFormat:
            // The language object from the region's TextFormat is released right after it is
            // assigned.
            ITextLanguage textLanguageFormat = textRegion.TextFormat.CreateTextLanguage();
            try { recognizerParams.TextLanguage = textLanguageFormat; }
            finally { System.Runtime.InteropServices.Marshal.ReleaseComObject(textLanguageFormat); }
            break;
          case TextRegion.LanguageTypeEnum.UserDefined:
            if (string.IsNullOrEmpty(textRegion.Language)) throw new CaldaVelException("No user-defined text language specified");
            else
            {
              // Each comma-separated name gets an "@" prefix and keeps its trailing comma: for
              // "a,b" the first pass finds the comma at 1, takes "a," and the second takes "b",
              // giving "@a,@b".
              System.Text.StringBuilder compoundLanguageString = new System.Text.StringBuilder();
              int offset = 0; int index; int count;
              do
              {
                index = textRegion.Language.IndexOf(',', offset);
                count = index == -1 ? textRegion.Language.Length - offset : index - offset + 1;
                string language = textRegion.Language.Substring(offset, count);
                compoundLanguageString.AppendFormat("@{0}", language);
                offset = index + 1;
              } while (index != -1);
              ITextLanguage textLanguageDefined = PCREngine.LanguageDatabase.CreateCompoundTextLanguage(compoundLanguageString.ToString());
              try { recognizerParams.TextLanguage = textLanguageDefined; }
              finally { System.Runtime.InteropServices.Marshal.ReleaseComObject(textLanguageDefined); }
            }
            break;
        }
        // A TextType value with no matching case leaves TextTypes at the block's default, and the
        // same holds for Case below.
        switch (textRegion.Type)
        {
          case TextRegion.TextType.Typographic: recognizerParams.TextTypes = (int)TextTypeEnum.TT_Normal; break;
          case TextRegion.TextType.Impact: recognizerParams.TextTypes = (int)TextTypeEnum.TT_Typewriter; break;
          case TextRegion.TextType.DotMatrix: recognizerParams.TextTypes = (int)TextTypeEnum.TT_Matrix; break;
          case TextRegion.TextType.OCR_A: recognizerParams.TextTypes = (int)TextTypeEnum.TT_OCR_A; break;
          case TextRegion.TextType.OCR_B: recognizerParams.TextTypes = (int)TextTypeEnum.TT_OCR_B; break;
          case TextRegion.TextType.MICR_E13B: recognizerParams.TextTypes = (int)TextTypeEnum.TT_MICR_E13B; break;
        }
        switch (textRegion.Case)
        {
          case TextRegion.TextCase.Lower: recognizerParams.CaseRecognitionMode = CaseRecognitionModeEnum.CRM_SmallCase; break;
          case TextRegion.TextCase.Mixed: recognizerParams.CaseRecognitionMode = CaseRecognitionModeEnum.CRM_AutoCase; break;
          case TextRegion.TextCase.Upper: recognizerParams.CaseRecognitionMode = CaseRecognitionModeEnum.CRM_CapitalCase; break;
        }
        return true;
      }
      finally
      {
        // Every object obtained above is released here, whether the method returns true, returns
        // false or throws.
        if (recognizerParams != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(recognizerParams);
        if (textBlock != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(textBlock);
        if (region != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(region);
        if (layoutBlocks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(layoutBlocks);
        if (layout != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(layout);
        if (page != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(page);
        System.Runtime.InteropServices.Marshal.ReleaseComObject(pages);
      }
    }
    /// <summary>
    /// Analyzes only the given region of page 0, with every detector except barcodes switched off,
    /// passing the region's barcode type and orientation to the engine as integers. Nothing is
    /// returned; ExtractBarcode reads the page layout afterwards.
    /// </summary>
    public void SetBarcodeRegion(BarcodeRegion barcodeRegion)
    {
      FRPages pages = m_FRDocument.Pages; FRPage page = null; IRegion region = null; PageAnalysisParams pageAnalysisParams = null; BarcodeParams barcodeParams = null;
      try
      {
        page = pages.Item(0);
        region = PCREngine.Engine.CreateRegion();
        // Width and height become right and bottom edges, as in SetTextRegion.
        region.AddRect(barcodeRegion.Rectangle.X, barcodeRegion.Rectangle.Y, barcodeRegion.Rectangle.X + barcodeRegion.Rectangle.Width, barcodeRegion.Rectangle.Y + barcodeRegion.Rectangle.Height);
        pageAnalysisParams = PCREngine.Engine.CreatePageAnalysisParams();
        pageAnalysisParams.DetectBarcodes = true;
        pageAnalysisParams.DetectPictures = false;
        pageAnalysisParams.DetectSeparators = false;
        pageAnalysisParams.DetectTables = false;
        pageAnalysisParams.DetectText = false;
        pageAnalysisParams.DetectVectorGraphics = false;
        barcodeParams = pageAnalysisParams.BarcodeParams;
        barcodeParams.Type = (int)barcodeRegion.BarcodeType;
        barcodeParams.Orientation = (int)barcodeRegion.BarcodeOrientation;
        page.AnalyzeRegion(region, pageAnalysisParams, m_ExtractionParams, null);
      }
      finally
      {
        if (barcodeParams != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(barcodeParams);
        if (pageAnalysisParams != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(pageAnalysisParams);
        if (region != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(region);
        if (page != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(page);
        System.Runtime.InteropServices.Marshal.ReleaseComObject(pages);
      }
    }
    /// <summary>
    /// Null until RecognizeText or ExtractBarcode finds a layout block.
    /// </summary>
    public Block Block { get { return m_Block; } }
    /// <summary>
    /// Reads page 0's layout width and height on every access, fetching and releasing the page each
    /// time.
    /// </summary>
    public Size Size
    {
      get
      {
        FRPages pages = m_FRDocument.Pages; FRPage page = null; ILayout layout = null;
        try
        {
          page = pages.Item(0);
          layout = page.Layout;
          return new Size(layout.Width, layout.Height);
        }
        finally
        {
          if (layout != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(layout);
          if (page != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(page);
          System.Runtime.InteropServices.Marshal.ReleaseComObject(pages);
        }
      }
    }
    /// <summary>
    /// disposing is not checked: both paths release the same COM objects, and nulling the fields
    /// turns a second call into a no-op.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (m_ExtractionParams != null)
      {
        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ExtractionParams);
        m_ExtractionParams = null;
      }
      if (m_FRDocument != null)
      {
        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_FRDocument);
        m_FRDocument = null;
      }
    }
  }
}

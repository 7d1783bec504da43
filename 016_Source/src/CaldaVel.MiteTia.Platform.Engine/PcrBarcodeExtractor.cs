/*
 * Extracts a barcode field from a document region. It first tries barcode data already decoded by
 * the capture device and otherwise decodes the region bitmap with a PCR engine. A single engine is
 * shared by all instances through static fields: the first constructor creates it, and it is
 * disposed when the reference count returns to zero, all under one lock. The decoded text, region
 * of interest, reliability and data source are written to the DocumentField, and fixed-position
 * subfields are then cut from the text.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Ocr.Pcr;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using static CaldaVel.Common.Measure;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [Obfuscation(Exclude = true)]
    sealed class PcrBarcodeExtractor : IDisposable, IFieldExtractor
    {
        #region Private Members
        /// <summary>
        /// m_Pcr is the shared engine and m_RefCount counts the instances holding it. m_SyncObject
        /// guards both, so creation, counting and disposal never interleave across threads.
        /// </summary>
        static PCREngine m_Pcr = null;
        static int m_RefCount = 0;
        static object m_SyncObject = new object();
        /// <summary>
        /// Fixed reliability given to a field filled from device barcode data; fields decoded by
        /// the engine take their confidence from ParseBlock instead.
        /// </summary>
        double m_Reliability = 0.99;
        #endregion

        #region Constructor/Destructor
        public PcrBarcodeExtractor(ISettingCollection settings)
        {
            try
            {
                lock (m_SyncObject)
                {
                    LoadEngine();
                    m_RefCount++; // Reference counter.  Doesn't count if LoadEngine failed
                }
            }
            catch (Exception ex)
            {
                // Suppressing the finalizer keeps this unconstructed instance from later
                // decrementing a count it never added to.
                GC.SuppressFinalize(this);
                throw new CaldaVelException(ex, "PcrBarcodeExtractor:  Failed to load OCR engine", ex);
            }
        }

        ~PcrBarcodeExtractor()
        {
            // The finalizer runs the same path as Dispose and releases this instance's reference
            // to the shared engine.
            Dispose(false);
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region IFieldExtractor Members
        public void ExtractField([Obfuscation (Exclude=false)] IDocument document,
            [Obfuscation (Exclude=false)] DocumentField documentField,
            [Obfuscation(Exclude = false)] IAuditEntry audit)
        {
            // Initialize reference and IsNull
            DocumentRegion docRegion = document.GetRegion(documentField.LibraryField.Region);
            // IsNull is recorded first, so a missing region leaves the field untouched apart from
            // this audit flag.
            audit.SetPropertyValue(Audit.IsNull, docRegion == null);
            if (docRegion == null) return;

            // Get extractor info
            PcrBarcodeExtractorInfo extractorInfo = new PcrBarcodeExtractorInfo(documentField.LibraryField.Processor.Settings);

            // First, check for device barcode (if applicable)
            if (!ExtractField(document, documentField, extractorInfo.BarcodeType, document.GetEData("BARCODE")))
            {
                // Device barcode not found, continue with PCR engine barcode extraction
                using (Extractor extractor = m_Pcr.CreateExtractor(
                    docRegion.Bitmap, extractorInfo.Inverted,
                    (int)extractorInfo.OrientationAngle, extractorInfo.RemoveGarbage, extractorInfo.RemoveTexture))
                {
                    // An empty rectangle makes AddBarcodeRegion cover the whole bitmap the
                    // extractor was created from.
                    AddBarcodeRegion(extractor, extractorInfo, System.Drawing.Rectangle.Empty);

                    // Extract barcode
                    Log.Debug("PcrExtractor: Calling ExtractBarcode for region {0} (type={1})", docRegion.LibraryRegion.Name, extractorInfo.BarcodeType);
                    // The returned value is the type actually decoded, which can differ from a
                    // configured search such as DefaultSearch; None means nothing was found.
                    BarcodeTypeEnum pcrBarcodeTypeExtracted = extractor.ExtractBarcode();

                    // Extract block
                    if (pcrBarcodeTypeExtracted != BarcodeTypeEnum.None)
                    {
                        // ParseBlock always returns an object, with an empty rectangle and no text
                        // when the engine produced no block; the region's ROI is updated even when
                        // the text turns out empty.
                        DocumentRegionText region = ParseBlock(extractor.Block);
                        docRegion.RegionOfInterest = region.Rectangle;
                        // Field values are overwritten only when text exists, so an empty decode
                        // leaves whatever the field already held.
                        if (region != null && !String.IsNullOrEmpty(region.Text))
                        {
                            documentField.Text = region;
                            documentField.Value = region.Text;
                            documentField.RegionOfInterest = region.Rectangle;
                            documentField.Reliability = region.Confidence;
                        }
                    }

                    if (documentField.Value != null)
                    {
                        // The data source depends on the decoded type: the five listed types are
                        // tagged as barcode data, and every other type, Pdf417 included, is tagged
                        // as OCR.
                        switch (pcrBarcodeTypeExtracted)
                        {
                            case BarcodeTypeEnum.MaxiCode:
                            case BarcodeTypeEnum.MicroPdf417:
                            case BarcodeTypeEnum.MicroQr:
                            case BarcodeTypeEnum.HanXin:
                            case BarcodeTypeEnum.DotCode:
                                documentField.DataSource = TransactionDocument.DocumentDataSource.BarcodeData;
                                break;
                            default: //Pdf417 and anything else
                                documentField.DataSource = TransactionDocument.DocumentDataSource.Ocr;
                                break;
                        }

                        // The length is counted as ASCII bytes of the text, and the value itself
                        // is logged only when internal logging is on; otherwise a placeholder is
                        // logged.
                        byte[] barcodeBytes = Encoding.ASCII.GetBytes(documentField.Text.Text);
                        if (Log.IsInternalEnabled)
                            Log.Internal("PcrBarcodeExtractor: Extracted barcode (type={0}, length={1} bytes, value={2})", pcrBarcodeTypeExtracted, barcodeBytes.Length, documentField.Text.Text);
                        else
                            Log.Debug("PcrBarcodeExtractor: Extracted barcode (type={0}, length={1} bytes, value=<private>)", pcrBarcodeTypeExtracted, barcodeBytes.Length);
                    }
                    else
                    {
                        Log.Debug("PcrBarcodeExtractor: Barcode not found");
                    }
                }
            }


            // Check whether a data source has been set
            if (documentField.DataSource == TransactionDocument.DocumentDataSource.Unspecified)
            {
                // Fields filled from device data, or left without a decode, reach this point with
                // no source and are marked as OCR.
                documentField.DataSource = TransactionDocument.DocumentDataSource.Ocr;
            }

            // Store doc region as a reference on the field
            documentField.References.Add(docRegion);

            if (!String.IsNullOrEmpty(documentField.Text.Text))
            {
                foreach (CaldaVel.MiteTia.DocumentLibrary.SubField libSubfield in documentField.LibraryField.SubFields)
                {
                    // Subfields are fixed slices of the text. For "ABCDEFGH", Position 2 and
                    // Length 3 give "CDE", while Position 6 and Length 3 need 9 characters and are
                    // skipped with a warning.
                    if (libSubfield.Position + libSubfield.Length > documentField.Text.Text.Length)
                    {
                        Log.Warning("PcrBarcodeExtractor: {0} subfield {1} skipped due to insufficient length", documentField.LibraryField.Name, libSubfield.Name);
                        continue;
                    }

                    string subfieldStr = documentField.Text.Text.Substring((int)libSubfield.Position, (int) libSubfield.Length);
                    documentField.Subfields.Add(libSubfield.Name, subfieldStr);
                }
            }
        }

        // no-op because the extractor doesnt parse individual images
        public void QueueCaptures(IDocument document, CaldaVel.MiteTia.DocumentLibrary.Field libraryField) { }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns true only when the device's "BARCODE" data holds exactly one barcode of the
        /// configured type on the capture side with non-empty raw data; in that case its text and
        /// fixed reliability have already been written to the field. Any exception is logged as a
        /// warning and counts as not found, which sends the caller to the PCR engine.
        /// </summary>
        bool ExtractField(
            [Obfuscation(Exclude = false)] IDocument document,
            [Obfuscation(Exclude = false)] DocumentField documentField,
            BarcodeTypeEnum barcodeType,
            DocumentEData barcodeData)
        {
            if (barcodeData == null) return false;

            Log.Debug("PcrBarcodeExtractor: Searching for device barcode (type={0})", barcodeType);

            Common.BarcodeData barcodeDataToParse = null;
            try
            {
                // Configured types with no case below, such as DefaultSearch, stay Unspecified and
                // skip the device search entirely.
                DocumentBarcodeType documentBarcodeType = DocumentBarcodeType.Unspecified;

                // Convert from PCR enum type to MiteTia enum type
                switch (barcodeType)
                {
                    case BarcodeTypeEnum.Pdf417: documentBarcodeType = DocumentBarcodeType.Pdf417; break;
                    case BarcodeTypeEnum.Aztec: documentBarcodeType = DocumentBarcodeType.Aztec; break;
                    case BarcodeTypeEnum.DataMatrix: documentBarcodeType = DocumentBarcodeType.DataMatrix; break;
                    case BarcodeTypeEnum.Qr: documentBarcodeType = DocumentBarcodeType.Qr; break;
                    case BarcodeTypeEnum.Code128:
                    case BarcodeTypeEnum.Code128Strict: documentBarcodeType = DocumentBarcodeType.Code128; break;
                    case BarcodeTypeEnum.Code39: documentBarcodeType = DocumentBarcodeType.Code39; break;
                    case BarcodeTypeEnum.Code93: documentBarcodeType = DocumentBarcodeType.Code93; break;
                    case BarcodeTypeEnum.IsbtCode128: documentBarcodeType = DocumentBarcodeType.IsbtCode128; break;
                }
                bool tooManyBarcodesFoundOfThisType = false;
                if (documentBarcodeType != DocumentBarcodeType.Unspecified)
                {
                    DocumentSide captureSide;
                    // When the document info reports a changed presentation, the side is flipped:
                    // a current Front searches Back-side barcodes, and any other current side
                    // searches Front.
                    if(document.DocumentInfo.PresentationChanged)
                        captureSide = document.CurrentSide == DocumentSide.Front ? DocumentSide.Back : DocumentSide.Front;
                    else
                        captureSide = document.CurrentSide;
                    

                    // Find eligible barcodes of the same type
                    BarcodeData[] barcodes = ((BarcodeData[])barcodeData.Data).Where(it => it.Side == captureSide && it.Type == documentBarcodeType).OrderByDescending(it=>it.Size.Width*it.Size.Height).ToArray();
                    // Exactly one match is required; with two or more of the same type on that
                    // side, none is taken and the PCR engine decides instead.
                    if (barcodes.Length==1)
                    {
                        barcodeDataToParse = barcodes.First();
                        if (barcodeDataToParse != null && barcodeDataToParse.RawData.Length > 0)
                        {
                            DocumentRegionText region = new DocumentRegionText();
                            // Raw bytes become text through ASCII decoding; this path sets no
                            // region of interest on the field.
                            region.Text = Encoding.ASCII.GetString(barcodeDataToParse.RawData);
                            documentField.Text = region;
                            documentField.Value = region.Text;
                            documentField.Reliability = m_Reliability;

                            if (Log.IsInternalEnabled)
                                Log.Internal("PcrBarcodeExtractor: Extracted device barcode (type={0}, length={1} bytes, value={2})", documentBarcodeType, barcodeDataToParse.RawData.Length, region.Text);
                            else
                                Log.Debug("PcrBarcodeExtractor: Extracted device barcode (type={0}, length={1} bytes, value=<private>)", documentBarcodeType, barcodeDataToParse.RawData.Length);
                        }
                    }
                    else if(barcodes.Length>1)
                    {
                        tooManyBarcodesFoundOfThisType = true;
                        Log.Debug("PcrBarcodeExtractor: Multiple device barcodes of the same type found, skipping extraction (count={0})", barcodes.Length);
                    }
                }
                // The not-found message is skipped when the multiple-barcodes message has already
                // been logged.
                if (barcodeDataToParse == null && !tooManyBarcodesFoundOfThisType)
                {
                    Log.Debug("PcrBarcodeExtractor: Device barcode not found");
                }
            }
            catch (Exception ex)
            {
                Log.Warning("PcrBarcodeExtractor: Failed to extract device barcode, reason={0}", ex.Message);
            }

            return barcodeDataToParse != null && barcodeDataToParse.RawData.Length > 0;
        }

        void LoadEngine()
        {
            // Only the first load creates the engine, at the "pcr" path resolved by AbsolutePath.
            // Callers hold m_SyncObject, so two constructors cannot both see null and create two
            // engines.
            if (m_Pcr == null)
            {
                m_Pcr = new PCREngine(AbsolutePath.GetAbsolutePath("pcr"));
            }
        }

        /// <summary>
        /// The disposing flag is not consulted: Dispose and the finalizer each drop one reference.
        /// The last reference disposes the shared engine and clears it, so a later constructor
        /// loads a fresh one.
        /// </summary>
        void Dispose(bool disposing)
        {
            lock (m_SyncObject)
            {
                m_RefCount--;
                if (m_RefCount == 0 && m_Pcr != null)
                {
                    m_Pcr.Dispose();
                    m_Pcr = null;
                }
            }
        }
        #endregion

        #region Static Methods

        void AddBarcodeRegion(Extractor extractor, PcrBarcodeExtractorInfo extractorInfo, System.Drawing.Rectangle roi)
        {
            // Barcode region
            CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeRegion barcodeRegion = new CaldaVel.Common.Imaging.Ocr.Pcr.BarcodeRegion();
            // An empty roi means the whole extractor image, from the origin to extractor.Size.
            if (roi.IsEmpty)
            {
                barcodeRegion.Rectangle = new System.Drawing.Rectangle(System.Drawing.Point.Empty, extractor.Size);
            }
            else
            {
                barcodeRegion.Rectangle = roi;
            }
            // These options repeat the ones passed to CreateExtractor and add the configured
            // barcode type and orientation.
            barcodeRegion.Invert = extractorInfo.Inverted;
            barcodeRegion.RemoveGarbage = extractorInfo.RemoveGarbage;
            barcodeRegion.RemoveTexture = extractorInfo.RemoveTexture;
            barcodeRegion.Rotate = (int)extractorInfo.OrientationAngle;
            barcodeRegion.BarcodeType = extractorInfo.BarcodeType;
            barcodeRegion.BarcodeOrientation = extractorInfo.BarcodeOrientation;

            extractor.SetBarcodeRegion(barcodeRegion);
        }

        /// <summary>
        /// Converts an engine block into a DocumentRegionText tree of paragraphs, lines and
        /// characters; a null block gives a result with an empty rectangle, null text and no
        /// confidence set here.
        /// </summary>
        public static DocumentRegionText ParseBlock(CaldaVel.Common.Imaging.Ocr.Pcr.Block pcrBlock)
        {
            DocumentRegionText block = new DocumentRegionText();
            block.Rectangle = Rectangle.Empty;

            if (pcrBlock != null)
            {
                // Block confidence starts at 1.0, or at 0.0 when there are no paragraphs, and
                // falls to the lowest paragraph confidence: paragraphs at 0.9 and 0.7 give 0.7.
                block.Confidence = (pcrBlock.Paragraphs.Length == 0) ? 0.0 : 1.0;

                foreach (CaldaVel.Common.Imaging.Ocr.Pcr.Paragraph pcrParagraph in pcrBlock.Paragraphs)
                {
                    TextParagraph paragraph = new TextParagraph();
                    paragraph.Rectangle = pcrParagraph.Rectangle;
                    paragraph.Text = pcrParagraph.Text;
                    paragraph.Confidence = pcrParagraph.Confidence;

                    if (pcrParagraph.Confidence < block.Confidence)
                        block.Confidence = pcrParagraph.Confidence;

                    // The block rectangle is the union of the non-empty paragraph rectangles, with
                    // the first non-empty one as the starting value.
                    if (block.Rectangle.IsEmpty)
                        block.Rectangle = pcrParagraph.Rectangle;
                    else if (!pcrParagraph.Rectangle.IsEmpty)
                        block.Rectangle = Rectangle.Union(block.Rectangle, pcrParagraph.Rectangle);

                    // Paragraph texts are joined with no separator, so "AB" and "CD" give "ABCD".
                    if (block.Text == null)
                        block.Text = pcrParagraph.Text;
                    else
                        block.Text += pcrParagraph.Text;

                    foreach (CaldaVel.Common.Imaging.Ocr.Pcr.Line pcrLine in pcrParagraph.Lines)
                    {
                        TextLine line = new TextLine();
                        line.Rectangle = pcrLine.Rectangle;
                        line.Text = pcrLine.Text;
                        line.Confidence = pcrLine.Confidence;

                        // Lines and characters are copied one to one with their own rectangles and
                        // confidences; only block-level values are aggregated.
                        foreach (CaldaVel.Common.Imaging.Ocr.Pcr.Character pcrChar in pcrLine.Characters)
                        {
                            TextCharacter character = new TextCharacter();
                            character.Rectangle = pcrChar.Rectangle;
                            character.Char = pcrChar.Value;
                            character.Confidence = pcrChar.Confidence;

                            line.Characters.Add(character);
                        }

                        paragraph.Lines.Add(line);
                    }

                    block.Paragraphs.Add(paragraph);
                }
            }
            return block;
        }

        #endregion
    }
}

using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.Common.Imaging.Ocr.Pcr;
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [Obfuscation(Exclude = true)]
    sealed class PcrExtractor : IDisposable, IFieldExtractor, IAnchorable
    {
        static PCREngine m_Pcr = null;
        static int m_RefCount = 0;
        static object m_SyncObject = new Object();

        ArrayList m_FieldFormats = new ArrayList();
        string m_TextFormatTemplateFilename = string.Empty;
        Hashtable m_FontTable = new Hashtable();
        bool m_Counted = false;

        #region Public Methods

        public PcrExtractor(ISettingCollection settings)
        {
            try
            {
                if (settings != null)
                {
                    foreach (ISetting fontSetting in settings.Get<ISettingCollection>("fonts"))
                    {
                        ISettingCollection fontSettings = fontSetting.Value as ISettingCollection;
                        Hashtable resTable = new Hashtable();
                        foreach (ISetting fileSetting in fontSettings.Get<ISettingCollection>("files"))
                        {
                            ISettingCollection fileSettings = fileSetting.Value as ISettingCollection;
                            resTable.Add(fileSettings.Get<float>("resolution"), fileSettings.Get<string>("name"));
                        }
                        if (resTable.Count > 0)
                        {
                            m_FontTable.Add(fontSettings.Get<string>("name").ToUpper(), resTable);
                        }
                    }
                }

                lock (m_SyncObject)
                {
                    LoadEngine();
                    m_RefCount++;
                    m_Counted = true;
                }
            }
            catch (Exception e)
            {
                throw new CaldaVelException(e, "PcrExtractor:  Failed to load OCR engine", e);
            }
        }

        ~PcrExtractor()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IFieldExtractor

        public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
        {
            DocumentRegionText extractedText = null;

            // Extract the text
            Anchor anchor = documentField.LibraryField.Document.Anchors.FirstOrDefault(it => it.Object.Equals(documentField.LibraryField));
            DocumentRegion docRegion = null;
            if (anchor == null)
            {
                // No anchor so use regions attached to field use OCR engine
                extractedText = Extract(document, documentField.LibraryField, out docRegion);
                if (docRegion != null)
                {
                    documentField.References.Add(docRegion);
                }
            }
            else
            {
                // Check for anchor override before doing anything else.
                DocumentAnchor documentAnchor = document.GetAnchor(anchor);
                if (documentAnchor != null)
                {
                    // Use anchor results
                    extractedText = (DocumentRegionText)documentAnchor.Results;
                }
            }
            audit.SetPropertyValue(Audit.IsNull, docRegion == null);

            if (extractedText != null && !string.IsNullOrEmpty(extractedText.Text))
            {
                documentField.Text = extractedText;
                documentField.Value = extractedText.Text;
                documentField.RegionOfInterest = extractedText.Rectangle;
                documentField.Reliability = extractedText.Confidence;
                documentField.DataSource = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentDataSource.OCR;
            }
        }

        public void QueueCaptures(IDocument document, Field libraryField)
        {
        }

        #endregion

        #region IAnchorable

        public DocumentAnchor Anchor(IDocument document, DocumentLibrary.Anchor libraryAnchor)
        {
            Field textField = libraryAnchor.Object as Field;
            if (textField == null)
            {
                Log.Error("PCRExtractor: Invalid anchor object");
                return null;
            }
            Log.Debug("PcrExtractor: Setting anchor {0}", textField.Name);

            DocumentRegion docRegion = null;
            DocumentRegionText extractedText = Extract(document, textField, out docRegion);
            if (docRegion == null)
            {
                return null;
            }

            DocumentAnchor anchor = new DocumentAnchor(libraryAnchor);
            Point pos = docRegion.ClipRectangle.Location;
            pos.Offset(extractedText.Rectangle.X, extractedText.Rectangle.Y);
            anchor.SetPosition(pos, docRegion.Bitmap.HorizontalResolution);
            anchor.Results = extractedText;
            return anchor;
        }

        #endregion
        #region PCR Handling

        void LoadEngine()
        {
            if (m_Pcr == null)
            {
                // Get the pathname for the PCR files.
                string pcrDir = AbsolutePath.GetAbsolutePath("pcr");

                // Create the PCR Engine object.
                Log.Debug("Create the PCREngine with the following path {0}", pcrDir);

                // Create the PCREngine.
                m_Pcr = new PCREngine(pcrDir);

                // PCR created.
                Log.Info("PCREngine is successfully created");
            }
        }

        void Dispose(bool disposing)
        {
            // Desconstructor
            lock (m_SyncObject)
            {
                if (!m_Counted)
                {
                    return;
                }
                m_Counted = false;
                m_RefCount--;
                if (m_RefCount == 0)
                {
                    if (m_Pcr != null)
                    {
                        m_Pcr.Dispose();
                        m_Pcr = null;
                    }
                }
            }
        }

        bool AddTextRegion(Extractor extractor, PCRExtractorInfo extractorInfo, string fontFilename, Rectangle roi)
        {
            // Initialize the text region passing in the desired parameters.
            TextRegion textRegion = new TextRegion();
            if (roi.IsEmpty)
            {
                textRegion.Rectangle = new Rectangle(Point.Empty, extractor.Size);
            }
            else
            {
                textRegion.Rectangle = roi;
            }
            textRegion.Invert = extractorInfo.Inverted;
            textRegion.RemoveGarbage = extractorInfo.RemoveGarbage;
            textRegion.RemoveTexture = extractorInfo.RemoveTexture;
            textRegion.Rotate = (int)extractorInfo.OrientationAngle;
            textRegion.BalancedMode = extractorInfo.BalancedMode;
            textRegion.FastMode = extractorInfo.FastMode;
            textRegion.FontName = fontFilename;
            textRegion.OneWord = extractorInfo.OneWord;
            textRegion.OneLine = extractorInfo.OneLine;
            textRegion.AllowSuperScript = extractorInfo.AllowSuperscript;
            textRegion.AllowSubScript = extractorInfo.AllowSubscript;
            textRegion.AllowItalic = extractorInfo.AllowItalic;
            textRegion.AllowHyphenation = extractorInfo.AllowHyphenation;
            textRegion.Omnifont = extractorInfo.Omnifont;

            switch (extractorInfo.TextType)
            {
                case PCRTextType.Typographic:
                    textRegion.Type = TextRegion.TextType.Typographic;
                    break;
                case PCRTextType.Impact:
                    textRegion.Type = TextRegion.TextType.Impact;
                    break;
                case PCRTextType.DotMatrix:
                    textRegion.Type = TextRegion.TextType.DotMatrix;
                    break;
                case PCRTextType.OCR_A:
                    textRegion.Type = TextRegion.TextType.OCR_A;
                    break;
                case PCRTextType.OCR_B:
                    textRegion.Type = TextRegion.TextType.OCR_B;
                    break;
                case PCRTextType.MICR_E13B:
                    textRegion.Type = TextRegion.TextType.MICR_E13B;
                    break;
                default:
                    throw new CaldaVelException("Invalid text type ({0}) specified for PCR", extractorInfo.TextType);
            }
            switch (extractorInfo.Case)
            {
                case PCRCharacterCase.Lower:
                    textRegion.Case = TextRegion.TextCase.Lower;
                    break;
                case PCRCharacterCase.Mixed:
                    textRegion.Case = TextRegion.TextCase.Mixed;
                    break;
                case PCRCharacterCase.Upper:
                    textRegion.Case = TextRegion.TextCase.Upper;
                    break;
                default:
                    throw new CaldaVelException("Invalid print case ({0}) specified for PCR", extractorInfo.Case);
            }
            textRegion.LanguageType = (CaldaVel.Common.Imaging.Ocr.Pcr.TextRegion.LanguageTypeEnum)extractorInfo.LanguageType;
            if (extractorInfo.LanguageType == PCRLanguageTypeEnum.TextFormat)
            {
                textRegion.TextFormat = extractorInfo.TextFormat;
            }
            else if (extractorInfo.LanguageType != 0)
            {
                textRegion.Language = extractorInfo.LanguageName;
            }

            return extractor.SetTextRegion(textRegion);
        }

        DocumentRegionText ParseBlock(Block pcrBlock, PCRExtractorInfo info, float fontRes, float clipRes)
        {
            DocumentRegionText regionText = new DocumentRegionText();
            regionText.Rectangle = Rectangle.Empty;

            if (pcrBlock != null)
            {
                regionText.Confidence = pcrBlock.Paragraphs.Length == 0 ? 0 : 1;
                int textIndex = 0;
                foreach (Paragraph pcrParagraph in pcrBlock.Paragraphs)
                {
                    // Create paragraph
                    TextParagraph paragraph = new TextParagraph();
                    paragraph.Rectangle = ScaleRectangle(pcrParagraph.Rectangle, fontRes, clipRes);
                    paragraph.Text = pcrParagraph.Text;
                    paragraph.Confidence = pcrParagraph.Confidence;

                    if (pcrParagraph.Confidence < regionText.Confidence)
                    {
                        regionText.Confidence = pcrParagraph.Confidence;
                    }

                    // Update region for this paragraph ...
                    if (regionText.Rectangle.IsEmpty)
                    {
                        regionText.Rectangle = ScaleRectangle(pcrParagraph.Rectangle, fontRes, clipRes);
                    }
                    else if (!pcrParagraph.Rectangle.IsEmpty)
                    {
                        regionText.Rectangle = Rectangle.Union(regionText.Rectangle, ScaleRectangle(pcrParagraph.Rectangle, fontRes, clipRes));
                    }

                    // ... and merge text, separating by column seperator for consistency with MICR and Barcode
                    if (regionText.Text == null)
                    {
                        regionText.Text = pcrParagraph.Text;
                    }
                    else
                    {
                        regionText.Text = regionText.Text + "\u2028" + pcrParagraph.Text;
                    }
                    int paragraphIndex = 0;

                    foreach (Line pcrLine in pcrParagraph.Lines)
                    {
                        // Create line
                        TextLine line = new TextLine();
                        line.Rectangle = ScaleRectangle(pcrLine.Rectangle, fontRes, clipRes);
                        line.Text = pcrLine.Text;
                        line.Confidence = pcrLine.Confidence;

                        int medianCharacterWidth = 0;
                        if (info.DetectMissingSpaces && !info.OneWord)
                        {
                            medianCharacterWidth = GetMedianCharacterWidth(pcrLine);
                        }

                        int lineIndex = 0;
                        int charIndex = 0;
                        foreach (Character pcrChar in pcrLine.Characters)
                        {
                            // Create character
                            TextCharacter character = new TextCharacter();
                            character.Rectangle = ScaleRectangle(pcrChar.Rectangle, fontRes, clipRes);
                            character.Char = pcrChar.Value;
                            character.Confidence = pcrChar.Confidence;

                            line.Characters.Add(character);

                            // Check for missing space
                            if (medianCharacterWidth > 0)
                            {
                                TextCharacter missingSpace = DetectMissingSpace(medianCharacterWidth, charIndex, pcrChar, pcrLine);
                                if (missingSpace != null)
                                {
                                    Log.Debug("PcrExtractor: Detected missing space at character offset {0}", charIndex + 1);

                                    // Add missing character space
                                    line.Characters.Add(missingSpace);
                                    line.Text = line.Text.Insert(++lineIndex, missingSpace.Text);
                                    paragraph.Text = paragraph.Text.Insert(++paragraphIndex, missingSpace.Text);
                                    regionText.Text = regionText.Text.Insert(++textIndex, missingSpace.Text);
                                }
                            }

                            // Advance
                            textIndex++;
                            paragraphIndex++;
                            lineIndex++;
                            charIndex++;
                        }
                        // Step over the separator that follows the line in the paragraph text and in the block text
                        paragraphIndex++;
                        textIndex++;
                        paragraph.Lines.Add(line);
                    }
                    regionText.Paragraphs.Add(paragraph);
                }
            }

            if (Log.IsInternalEnabled)
            {
                Log.Internal("PcrExtractor: Block read, text=[{0}]", regionText.Text);
            }
            else
            {
                Log.Debug("PcrExtractor: Block read");
            }

            return regionText;
        }

        int GetMedianCharacterWidth(Line pcrLine)
        {
            int medianCharacterWidth = 0;
            ArrayList widths = new ArrayList();
            foreach (Character pcrChar in pcrLine.Characters)
            {
                widths.Add(pcrChar.Rectangle.Width);
            }
            widths.Sort();
            if (widths.Count > 0)
            {
                medianCharacterWidth = (int)widths[widths.Count / 2];
            }
            return medianCharacterWidth;
        }

        TextCharacter DetectMissingSpace(int medianCharacterWidth, int charIndex, Character pcrChar, Line pcrLine)
        {
            TextCharacter missingSpace = null;
            if (charIndex < pcrLine.Characters.Length - 1)
            {
                int margin = medianCharacterWidth * 4 / 10;
                Character nextchar = pcrLine.Characters.ElementAt(charIndex + 1);
                int charX = pcrChar.Rectangle.X;
                int charWidth = pcrChar.Rectangle.Width;
                int nextcharX = nextchar.Rectangle.X;
                if ((charX + charWidth) < (nextcharX - margin))
                {
                    missingSpace = new TextCharacter();
                    missingSpace.Text = " ";
                    missingSpace.Rectangle = new Rectangle(charX + charWidth, pcrChar.Rectangle.Y, nextcharX - (charX + charWidth), pcrChar.Rectangle.Height);
                    missingSpace.Confidence = 1;
                }
            }
            return missingSpace;
        }

        // The val of the inputted field from the OCR engine is used to determine how confident it thinks it is at having recognised that field.
        // Since it generates it this confidence val, the val can be impl using verifiable field properties.
        // The resulting val will be used as a threholding function to figure out if this region needs to be reanalysed using a different algo
        float OcrScore(DocumentLibrary.Field libraryField, string fieldValue)
        {
            if (libraryField.Document.Issuer == null)
            {
                return 1.0f;
            }

            // First get the boolean to test if the document was created through presearch, otherwise short circuit.
            bool isPresearch = libraryField.Document.Issuer.IssuerType == IssuerType.Other && libraryField.Document.Issuer.Name == "Australia";

            if (libraryField.Document.Issuer.IssuerType != IssuerType.Driver && libraryField.Document.Issuer.IssuerType != IssuerType.Identity && !isPresearch)
            {
                return 1.0f;
            }

            float score = 0.0f;
            if (libraryField.Name == "VIZ Address")
            {
                bool isDriver = libraryField.Document.Issuer.IssuerType == IssuerType.Driver;
                bool isIdentity = libraryField.Document.Issuer.IssuerType == IssuerType.Identity;

                // First check that it is likely that there is a state code in this address.
                if (isDriver)
                {              
                    score += Regex.IsMatch(fieldValue, string.Format(@".*{0}\s?[0-9]+.?[0-9]+$", libraryField.Document.Issuer.Code)) ? 0.25f : 0.0f;
                }
                else if (isIdentity)
                {
                    score += Regex.IsMatch(fieldValue, string.Format(@".*{0}", libraryField.Document.Issuer.Code) + @"\s?[A-Z0-9]{3}.?[A-Z0-9]{3}$") ? 0.25f : 0.0f;
                }
                else if (isPresearch)
                {
                    score += 0.25f;
                }
                else
                {
                    score += 0.25f;
                }

                // Next check that the attached zip code is in a likely format.
                if (isDriver)
                {
                    score += Regex.IsMatch(fieldValue, @".*[0-9]{5}(.?[0-9]{4})?$") ? 0.25f : 0.0f;
                }
                else if (isIdentity)
                {
                    score += Regex.IsMatch(fieldValue, @".*[A-Z][0-9][A-Z].?[[0-9][A-Z][0-9]$") ? 0.25f : 0.0f;
                }
                else if (isPresearch)
                {
                    score += Regex.IsMatch(fieldValue, ".*[0-9][0-9][0-9][0-9]$") ? 0.25f : 0.0f;
                }
                else
                {
                    score += 0.25f;
                }
                
                // Next check that the address itself is of valid characters.
                if (isDriver || isIdentity)
                {
                    score += Regex.IsMatch(fieldValue, @"^[A-Z0-9\s\,\.\#\-\/]+$") ? 0.25f : 0.0f;
                }
                else if (isPresearch)
                {
                    score += Regex.IsMatch(fieldValue, @"^[A-Za-z0-9\s\-\/]+$") ? 0.25f : 0.0f;
                }
                else
                {
                    score += 0.25f;
                }
            }
            else if (libraryField.Name == "VIZ Full Name" || libraryField.Name == "VIZ Given Name" || libraryField.Name == "VIZ Surname")
            {
                // If the string is of the expected form then this increases the level of trust in the output.
                score += 0.5f;
                score += Regex.IsMatch(fieldValue, @"^[A-Za-z0-9\s\-\'\,\.]+$") ? 0.25f : 0.0f;
            }
            else
            {
                score += 0.75f;
            }

            // Some VIZ feilds that are in the driver or id cards use the superscript characters (x) to denote the result was obtained using less confidence.
            if (Regex.IsMatch(fieldValue, @"^[^\^]+$"))
            {
                score += 0.25f;
            }

            return score;
        }

        /// <summary>
        /// Extract region of digits and letters from region on document
        /// </summary>
        /// <param name="document">Document to be read</param>
        /// <param name="libraryField">Document library field description</param>
        /// <param name="docRegion">if not null, points to a DocumentRegion that contains the clip.</param>
        /// <returns></returns>
        DocumentRegionText Extract(IDocument document, Field libraryField, out DocumentRegion docRegion)
        {
            DocumentRegionText bestResult = null;
            DocumentRegion bestDocRegion = null;
            bool bestMatch = false;
            int attemptCount = 0;

            // Create extractor info from field processor settings
            PCRExtractorInfo extractorInfo = new PCRExtractorInfo(libraryField.Processor.Settings);

            // Get both the normal and alternate regions.
            DocumentLibrary.Region regionDef = libraryField.Region;
            DocumentLibrary.Region altRegionDef = extractorInfo.AlternateRegion;

            DocumentRegion normalImageAlgosRegion = regionDef == null ? null : document.GetRegion(regionDef);
            DocumentRegion altImageAlgosRegion = altRegionDef == null ? null : document.GetRegion(altRegionDef);
            DocumentRegion defaultImageAlgoRegion = normalImageAlgosRegion != null ? normalImageAlgosRegion : altImageAlgosRegion != null ? altImageAlgosRegion : null;

            if (defaultImageAlgoRegion == null)
            {
                docRegion = null;
                return null;
            }

            // Make a regex object to be able to check if the returned value is conformant to the specified regular expression.
            Regex regex = null;
            float bestScore = 0.0f;

            if (extractorInfo != null && extractorInfo.TextFormat != null && !string.IsNullOrEmpty(extractorInfo.TextFormat.RegularExpression) && extractorInfo.TextFormat.ForceRegularExpression)
                regex = new Regex(string.Format("^{0}$", extractorInfo.TextFormat.RegularExpression));

            // This flag is used to determine if the clip is customised due to special circumstances i.e. this only occurs when the defined alternate clip is being used.
            float clipResolution = regex == null ? defaultImageAlgoRegion.Bitmap.HorizontalResolution : 200;

            // There are three opportunities for extraction:
            // 1) Default image
            // 2) Alternate image (if defined)
            // 3) Default image after exception due to low DPI

            // (1) Process the default image first.
            if (normalImageAlgosRegion != null && normalImageAlgosRegion.Bitmap != null)
            {
                DocumentRegionText normalImageAlgosResult = Extract(normalImageAlgosRegion.Bitmap, extractorInfo, Rectangle.Empty, clipResolution);
                attemptCount++;

                if (normalImageAlgosResult != null && !string.IsNullOrEmpty(normalImageAlgosResult.Text))
                {
                    float normalImageAlgosScore = OcrScore(libraryField, normalImageAlgosResult.Text);
                    bool normalImageAlgosMatch = (regex == null || regex.IsMatch(normalImageAlgosResult.Text));

                    if (normalImageAlgosResult.Text != null)
                    {
                        if (bestResult == null || (!bestMatch && normalImageAlgosMatch) || (bestMatch == normalImageAlgosMatch && normalImageAlgosScore > bestScore))
                        {
                            bestDocRegion = normalImageAlgosRegion;
                            bestResult = normalImageAlgosResult;
                            bestMatch = (regex == null || regex.IsMatch(normalImageAlgosResult.Text));
                            bestScore = normalImageAlgosScore;
                        }
                    }
                }
            }

            // (2) Process the alternate image if the defined alternate region has been included on the library field, and the initial extraction attempt failed, or did not comply with format requirements.
            if (bestResult == null || !bestMatch || bestScore < 1.0f)
            {
                if (altImageAlgosRegion != null && altImageAlgosRegion.Bitmap != null)
                {
                    DocumentRegionText altImageAlgosResult = Extract(altImageAlgosRegion.Bitmap, extractorInfo, Rectangle.Empty, clipResolution);
                    attemptCount++;

                    if (altImageAlgosResult != null && !string.IsNullOrEmpty(altImageAlgosResult.Text))
                    {
                        float altImageAlgosScore = OcrScore(libraryField, altImageAlgosResult.Text);
                        bool altImageAlgosMatch = (regex == null || regex.IsMatch(altImageAlgosResult.Text));

                        if (altImageAlgosResult.Text != null)
                        {
                            if (bestResult == null || (!bestMatch && altImageAlgosMatch) || (bestMatch == altImageAlgosMatch && altImageAlgosScore > bestScore))
                            {
                                bestDocRegion = altImageAlgosRegion;
                                bestResult = altImageAlgosResult;
                                bestMatch = (regex == null || regex.IsMatch(altImageAlgosResult.Text));
                                bestScore = altImageAlgosScore;
                            }
                        }
                    }
                }
            }


            // The address does not need a text template check as we have designed a new algorithm that does not use one.
            if (defaultImageAlgoRegion != null)
            {
                // (3) Process the default image if the region has a lower clock than that defined in the field properties and the extraction failed, or did not comply with format requirements.
                if (bestResult == null || !bestMatch || bestScore < 1.0f) // NB: regular expression may be defined, but not enforced.
                {
                    if (defaultImageAlgoRegion.Bitmap != null && defaultImageAlgoRegion.Bitmap.HorizontalResolution >= (clipResolution * 1.1f))
                    {
                        DocumentRegionText clippedBitmapResult = Extract(defaultImageAlgoRegion.Bitmap, extractorInfo, Rectangle.Empty, defaultImageAlgoRegion.Bitmap.HorizontalResolution);
                        attemptCount++;

                        if (clippedBitmapResult != null && !string.IsNullOrEmpty(clippedBitmapResult.Text))
                        {
                            float clippedBitmapScore = OcrScore(libraryField, clippedBitmapResult.Text);
                            bool clippedBitmapMatch = (regex == null || regex.IsMatch(clippedBitmapResult.Text));

                            if (clippedBitmapResult.Text != null)
                            {
                                if (bestResult == null || (!bestMatch && clippedBitmapMatch) || (bestMatch == clippedBitmapMatch && clippedBitmapScore > bestScore))
                                {
                                    bestDocRegion = defaultImageAlgoRegion;
                                    bestResult = clippedBitmapResult;
                                    bestMatch = (regex == null || regex.IsMatch(clippedBitmapResult.Text));
                                    bestScore = clippedBitmapScore;
                                }
                            }
                        }
                    }
                }

                // (4) Process the default image if the Log.Warning has been triggered by low DPI mechanism and extraction failed, or did not comply with format requirements.
                if (bestResult == null || !bestMatch || bestScore < 1.0f)
                {
                    if (regex != null)
                    {
                        // Reverse the regex match condition this time.
                        extractorInfo.TextFormat.ForceRegularExpression = !extractorInfo.TextFormat.ForceRegularExpression;
                        DocumentRegionText wrongMatchResult = Extract(defaultImageAlgoRegion.Bitmap, extractorInfo, Rectangle.Empty, clipResolution);
                        attemptCount++;

                        if (wrongMatchResult != null && !string.IsNullOrEmpty(wrongMatchResult.Text))
                        {
                            float wrongMatchScore = OcrScore(libraryField, wrongMatchResult.Text);
                            bool wrongMatch = (regex != null && regex.IsMatch(wrongMatchResult.Text));

                            if (wrongMatchResult.Text != null)
                            {
                                if (bestResult == null || (!bestMatch && wrongMatch) || (bestMatch == wrongMatch && wrongMatchScore > bestScore))
                                {
                                    bestDocRegion = defaultImageAlgoRegion;
                                    bestResult = wrongMatchResult;
                                    bestMatch = regex == null || regex.IsMatch(wrongMatchResult.Text);
                                    bestScore = wrongMatchScore;
                                }
                            }
                        }
                    }
                }

                // (5) Process the default image if the Log.Warning has been triggered by low DPI mechanism and extraction failed, or did not comply with format requirements.
                if (bestResult == null || !bestMatch || bestScore < 1.0f)
                {
                    if (regex != null)
                    {
                        // With regexes, remove the regex, thus removing the text format altogether
                        extractorInfo.TextFormat.RegularExpression = string.Empty;
                        extractorInfo.TextFormat.ForceRegularExpression = false;
                        DocumentRegionText wrongMatchResult = Extract(defaultImageAlgoRegion.Bitmap, extractorInfo, Rectangle.Empty, clipResolution);
                        attemptCount++;

                        if (wrongMatchResult != null && !string.IsNullOrEmpty(wrongMatchResult.Text))
                        {
                            float wrongMatchScore = OcrScore(libraryField, wrongMatchResult.Text);
                            bool wrongMatch = (regex != null && regex.IsMatch(wrongMatchResult.Text));

                            if (wrongMatchResult.Text != null)
                            {
                                if (bestResult == null || (!bestMatch && wrongMatch) || (bestMatch == wrongMatch && wrongMatchScore > bestScore))
                                {
                                    bestDocRegion = defaultImageAlgoRegion;
                                    bestResult = wrongMatchResult;
                                    bestMatch = regex == null || regex.IsMatch(wrongMatchResult.Text);
                                    bestScore = wrongMatchScore;
                                }
                            }
                        }
                    }
                }
                

                // (6) Process the default image if the Log.Warning has been triggered by low DPI mechanism and extraction failed, or did not comply with format requirements.
                if (bestResult == null || !bestMatch || bestScore < 1.0f)
                {
                    if (defaultImageAlgoRegion.LibraryRegion.ImageProcesses.Count() > 0 && defaultImageAlgoRegion.RawBitmap != null)
                    {
                        DocumentRegionText previousAlgosResult = Extract(defaultImageAlgoRegion.RawBitmap, extractorInfo, Rectangle.Empty, clipResolution);
                        attemptCount++;

                        if (previousAlgosResult != null && !string.IsNullOrEmpty(previousAlgosResult.Text))
                        {
                            float previousAlgosScore = OcrScore(libraryField, previousAlgosResult.Text);
                            bool previousAlgosMatch = (regex == null || regex.IsMatch(previousAlgosResult.Text));

                            if (previousAlgosResult.Text != null)
                            {
                                if (bestResult == null || (!bestMatch && previousAlgosMatch) || (bestMatch == previousAlgosMatch && previousAlgosScore > bestScore))
                                {
                                    bestDocRegion = defaultImageAlgoRegion;
                                    bestResult = previousAlgosResult;
                                    bestMatch = (regex == null || regex.IsMatch(previousAlgosResult.Text));
                                    bestScore = previousAlgosScore;
                                }
                            }
                        }
                    }
                }
            }

            Log.Debug("PcrExtractor: Field '{0}', match={1}, best score={2:F}, attempts={3}", libraryField.Name, regex == null ? "" : bestMatch.ToString(), bestScore, attemptCount);

            // Return the best result from the attempts above. We do not need to perform resource management, because no clip was created i.e. the clip was created elsewhere.
            if (bestDocRegion != null)
            {
                docRegion = bestDocRegion;
                bestDocRegion.RegionOfInterest = bestResult.Rectangle;
                return bestResult;
            }
            else
            {
                docRegion = null;
                return null;
            }
        }

        /// <summary>
        /// Extract region of digits and letters from a clip of the document
        /// </summary>
        /// <param name="originalBitmap"></param>
        /// <param name="extractorInfo"></param>
        /// <param name="roi"></param>
        /// <returns></returns>
        public DocumentRegionText Extract(Bitmap originalBitmap, PCRExtractorInfo extractorInfo, Rectangle roi)
        {
            return Extract(originalBitmap, extractorInfo, roi, 200.0f);
        }

        public DocumentRegionText Extract(Bitmap originalBitmap, PCRExtractorInfo extractorInfo, Rectangle roi, float targetResolution)
        {
            Log.Debug("PcrExtractor: Extracting from image (non-region) enter");
            
            // Initialize clipResolution with the current clip resolution.
            float clipResolution = originalBitmap.HorizontalResolution;

            // Initialize fontResolution to be same as the fontResolution till font match is done again.
            float fontResolution = originalBitmap.HorizontalResolution;

            // Font may have to be scaled to font point size
            Bitmap fontSizedClip = null;

            string fontFilename = extractorInfo.FontName;
            if (!string.IsNullOrEmpty(extractorInfo.FontName))
            {
                // Do a font match and get the matching fontResolution.
                fontFilename = MatchFont(extractorInfo.FontName, clipResolution, out fontResolution);
                if (string.IsNullOrEmpty(fontFilename) || fontResolution == 0)
                {
                    throw new CaldaVelException("PcrExtractor: Font [{0}] not defined for [{1}] DPI", extractorInfo.FontName, clipResolution);
                }
            }

            // Allow for rounding errors
            float delta = fontResolution * 0.01f;
            if (Math.Abs(fontResolution - clipResolution) > delta)
            {
                fontSizedClip = ScaleClipToFont(originalBitmap, fontResolution, fontFilename.Length > 0);   
            }
            else
            {
                // Scale now if clipResolution is much higher than target clipResolution
                if (clipResolution > (targetResolution * 1.1))
                {
                    fontSizedClip = ScaleClipToFont(originalBitmap, targetResolution);
                }
            }

            // Use font sized clip if we have one
            Bitmap bitmap = fontSizedClip != null ? fontSizedClip : originalBitmap;

            DocumentRegionText regionText = null;

            // Section that initializes the pcr extractor.
            using (Extractor pcrExtractor = m_Pcr.CreateExtractor(bitmap, extractorInfo.Inverted, (int)extractorInfo.OrientationAngle, extractorInfo.RemoveGarbage, extractorInfo.RemoveTexture))
            {
                // Copy extractor information to the text region information
                if (AddTextRegion(pcrExtractor, extractorInfo, fontFilename, roi))
                {
                    // This implements the actual call to the PCR to extract the characters from OCR text.
                    Log.Internal("PcrExtractor:  Calling RecognizeText for image (non-region)");
                    DateTime timer = DateTime.Now;
                    pcrExtractor.RecognizeText();
                    TimeSpan elapsedTime = DateTime.Now - timer;
                    Log.Internal("PcrExtractor:  RecognizeText called, {0} ms", elapsedTime.TotalMilliseconds);

                    // Save the block (OCR Text) into the document object which is a clip object.
                    regionText = ParseBlock(pcrExtractor.Block, extractorInfo, fontResolution, clipResolution);
                }
                else
                {
                    Log.Debug("PcrExtractor:  Field not extracted because required settings were unavailable");
                    regionText = ParseBlock(null, extractorInfo, fontResolution, clipResolution);
                }

                if (fontSizedClip != null)
                {
                    fontSizedClip.Dispose();
                }
            }

            Log.Debug("PcrExtractor: Extracting from image (non-region) exit");
            return regionText;
        }

        /// <summary>
        /// Find closest matching font at higher DPI
        /// </summary>
        /// <param name="fontName"></param>
        /// <param name="clipResolution"></param>
        /// <param name="fontResolution"></param>
        /// <returns>Font filename</returns>
        string MatchFont(string fontName, float clipResolution, out float fontResolution)
        {
            // Make font names upper case.
            fontName = fontName.ToUpper();

            // Check if the font is defined.
            Hashtable fontDefn = (Hashtable)m_FontTable[fontName];
            if (fontDefn == null)
            {
                fontResolution = 0;
                return null;
            }

            // Check for exact match first
            string fontFilename = (string)fontDefn[clipResolution];
            if (fontFilename != null)
            {
                fontResolution = clipResolution;
                return fontFilename;
            }

            // No exact match so we need to find the best fit
            float best1 = 0;
            float best2 = 0;

            foreach (DictionaryEntry entry in fontDefn)
            {
                float fontRes = Convert.ToSingle(entry.Key);

                // If the font is bigger than the clip resulotion then we can scale it
                // down to the clip resulotion.
                if (fontRes > clipResolution)
                {
                    if (best1 == 0 || fontRes < best1)
                    {
                        best1 = fontRes;
                        continue;
                    }
                }

                // If the font is smaller than the clip resulotion then we can scale it, 
                // but get copy of best available resolution before OCR engine starts tweaking
                if (fontRes < clipResolution)
                {
                    if (fontRes > best2)
                    {
                        best2 = fontRes;
                        continue;
                    }
                }
            }

            // Choose the font resolution closest to the clip (essentially avoiding tweaking)
            if ((clipResolution - best2) < (clipResolution * 0.01))
            {
                fontResolution = best2;
            }
            else if (best1 > 0)
            {
                fontResolution = best1;
            }
            else
            {
                fontResolution = best2;
            }

            // If font does not exist at all then no OCR can be done so let exception happen
            fontFilename = (string)fontDefn[fontResolution];

            // Returns the fontFilename to be used.
            return fontFilename;
        }

        Bitmap ScaleClipToFont(Bitmap bitmap, float fontResolution, bool customFont = false)
        {
            // The aspect ratio of the output scaled image will be the same as the source image.
            float scalingFactor = fontResolution / bitmap.HorizontalResolution;

            // Perform the resize operation.
            Bitmap scaledBitmap = null;

            // Custom fonts always use cubic interpolation; standard fonts use Super Sampling
            // when downscaling and cubic interpolation otherwise.
            if (customFont)
            {
                CaldaVel.Common.Imaging.ImageOp.Resize.Execute(bitmap, Rectangle.Empty, ref scaledBitmap, Rectangle.Empty, scalingFactor, InterpolationType.Cubic);
            }
            else
            {
                CaldaVel.Common.Imaging.ImageOp.Resize.Execute(bitmap, Rectangle.Empty, ref scaledBitmap, Rectangle.Empty, scalingFactor, scalingFactor < 1.0f ? InterpolationType.SuperSampling : InterpolationType.Cubic);
            }

            // Assign the new resolution to the bitmap.
            scaledBitmap.SetResolution(fontResolution, fontResolution);

            // Return the scaled clip.
            return scaledBitmap;
        }

        Rectangle ScaleRectangle(Rectangle rect, float fontRes, float clipRes)
        {
            float delta = fontRes * 0.01f;          // allow for rounding errors
            if (Math.Abs(fontRes - clipRes) > delta)
            {
                // Clip was scaled to font size
                float scalingFactor = clipRes / fontRes;

                int x = (int)System.Math.Round(rect.X * scalingFactor);
                int y = (int)System.Math.Round(rect.Y * scalingFactor);
                int w = (int)System.Math.Round(rect.Width * scalingFactor);
                int h = (int)System.Math.Round(rect.Height * scalingFactor);
                return new Rectangle(x, y, w, h);
            }
            return rect;    // rectangle text relative to clip and fontRes == clipRes
        }

        #endregion
    }
}

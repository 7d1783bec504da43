/*
 * Reads a single MRZ row as region text and keeps the first result that passes VerifyMRZLine. It
 * tries the device's MRZ data, then the RS and PCR engines on the field's region, then RS and PCR
 * on an optional alternate region. ExtractField either runs that chain itself or, when the library
 * document anchors this field, reuses the DocumentField that Anchor stored in the anchor's
 * results. Per-field options come from MRZFieldExtractorInfo, rebuilt from the processor settings
 * on each extraction. The class owns one RSOcrExtractor and one PcrExtractor, created from its
 * settings and released by Dispose or the finalizer.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Text;

    using CaldaVel.Common;
    using CaldaVel.Common.Imaging;
    using CaldaVel.MiteTia.Common;
    using CaldaVel.MiteTia.DocumentAudit;
    using CaldaVel.MiteTia.DocumentLibrary;
    using CaldaVel.MiteTia.SDK;

    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class MRZFieldExtractor : IDisposable, IFieldExtractor, IAnchorable
    {
        #region Private Constants

        /// <summary>
        /// Engine selectors understood by ReadMRZLine; any other value logs a warning and yields
        /// null.
        /// </summary>
        private const int Device = 0;
        private const int RSEngine = 1;
        private const int PCREngine = 2;

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// Both OCR engines are created only when settings are supplied, and are owned and released
        /// here.
        /// </summary>
        private RSOcrExtractor m_RSOcrExtractor;
        private PcrExtractor m_PcrExtractor;

        /// <summary>
        /// Read from "textFormatTemplatesFile"; stays empty without settings.
        /// </summary>
        private string m_TextFormatTemplateFilename = string.Empty;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MRZFieldExtractor"/> class.
        /// </summary>
        public MRZFieldExtractor(ISettingCollection settings)
        {
            if (settings != null)
            {
                // Set properties in your config file if any.
                m_RSOcrExtractor = new RSOcrExtractor(settings.Get<ISettingCollection>("rsExtractorConfiguration"));
                m_PcrExtractor = new PcrExtractor(settings.Get<ISettingCollection>("pcrExtractorConfiguration"));
                m_TextFormatTemplateFilename = settings.Get<string>("textFormatTemplatesFile", m_TextFormatTemplateFilename);
            }
        }

        #endregion Public Constructors

        #region Destructor/Dispose

        /// <summary>
        /// Finalizes an instance of the <see cref="MRZFieldExtractor"/> class.
        /// </summary>
        ~MRZFieldExtractor()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running once the engines are released.
            GC.SuppressFinalize(this);
        }

        #endregion Destructor/Dispose

        #region Public Methods

        /// <summary>
        /// Extracts the field.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="documentField">The document field.</param>
        public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
        {
            DocumentRegionText text = null;

            // An anchor whose object is this library field means Anchor already ran the
            // extraction, so its stored result is reused instead of reading the MRZ again.
            var anchor = documentField.LibraryField.Document.Anchors.FirstOrDefault(it => it.Object.Equals(documentField.LibraryField));
            if (anchor == null)
            {
                CaldaVel.MiteTia.DocumentLibrary.Region usedRegion = null;
                // usedRegion reports which region produced the text, primary or alternate; it
                // stays null when every attempt fails, and then no region reference is added.
                text = Extract(document, documentField.LibraryField, ref usedRegion);

                if (usedRegion != null)
                {
                    DocumentRegion region = document.GetRegion(usedRegion);
                    if (region != null)
                    {
                        documentField.References.Add(region);
                    }
                }
            }
            else
            {
                // A missing document anchor, or one without results, leaves text null and so
                // yields an empty field.
                DocumentAnchor documentAnchor = document.GetAnchor(anchor);
                if (documentAnchor != null)
                {
                    // Results is set by Anchor to a DocumentField; the region references gathered
                    // there are carried over to this field.
                    DocumentField results = (DocumentField)documentAnchor.Results;
                    if (results != null)
                    {
                        text = results.Text;

                        foreach (var item in results.References)
                            documentField.References.Add(item);
                    }
                }
            }

            // A null text gives a null Value, an empty region of interest and reliability 0;
            // otherwise the text's own confidence becomes the reliability.
            documentField.Text = text;
            documentField.Value = text != null ? text.Text : null;
            documentField.RegionOfInterest = text != null ? text.Rectangle : Rectangle.Empty;
            documentField.Reliability = text != null ? text.Confidence : 0;
            documentField.DataSource = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentDataSource.Computed;
        }

        /// <summary>
        /// Queues the captures.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="libraryField">The library field.</param>
        public void QueueCaptures(IDocument document, Field libraryField)
        {
        }

        /// <summary>
        /// Anchors the specified document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="libraryAnchor">The library anchor.</param>
        public DocumentAnchor Anchor(IDocument document, Anchor libraryAnchor)
        {
            // Only anchors whose object is a library field can be placed; anything else is logged
            // and yields null.
            CaldaVel.MiteTia.DocumentLibrary.Field libraryField = libraryAnchor.Object as CaldaVel.MiteTia.DocumentLibrary.Field;
            if (libraryField == null)
            {
                Log.Error("MRZFieldExtractor: Invalid anchor object");
                return null;
            }

            Log.Debug("MRZFieldExtractor: Setting anchor {0}", libraryField.Name);
            DocumentField documentField = new DocumentField(libraryField);

            DocumentRegion groupedRegion = null;
            CaldaVel.MiteTia.DocumentLibrary.Region usedRegion = null;
            // Runs the same Extract chain that ExtractField uses when no anchor exists.
            documentField.Text = Extract(document, libraryField, ref usedRegion);
            if (usedRegion != null)
            {
                groupedRegion = document.GetRegion(usedRegion);
                if (groupedRegion != null)
                {
                    documentField.References.Add(groupedRegion);
                }
            }

            // Setup the anchor position if value is not null.
            DocumentAnchor documentAnchor = new DocumentAnchor(libraryAnchor);
            // With no text the anchor is returned without a position or results, so ExtractField
            // later finds Results null and leaves the field empty.
            if (documentField.Text == null)
            {
                // Nothing we can do as we have a null value.
                return documentAnchor;
            }

            // Text without a document region leaves no origin to position from, so no anchor is
            // returned.
            if (groupedRegion == null)
            {
                return null;
            }

            // The anchor point is the region's clip origin offset by the text rectangle, which is
            // relative to that clip; e.g. a clip at (100, 400) and text at (12, 8) give (112,
            // 408).
            Point position = groupedRegion.ClipRectangle.Location;
            position.Offset(documentField.Text.Rectangle.X, documentField.Text.Rectangle.Y);
            documentAnchor.SetPosition(position, groupedRegion.Bitmap.HorizontalResolution);
            documentAnchor.Results = documentField;

            return documentAnchor;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Releases both engines for either value of disposing and nulls them, so repeated calls do
        /// nothing more.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (m_RSOcrExtractor != null)
            {
                m_RSOcrExtractor.Dispose();
                m_RSOcrExtractor = null;
            }

            if (m_PcrExtractor != null)
            {
                m_PcrExtractor.Dispose();
                m_PcrExtractor = null;
            }
        }

        /// <summary>
        /// Acceptance test for a candidate row: null settings accept anything, null text is
        /// rejected, and the count and confidence checks apply only when enabled. E.g. with
        /// verifyCharacterCount on and characterCount 44, a 43-character read fails while 44 or
        /// more pass.
        /// </summary>
        private static bool VerifyMRZLine(DocumentRegionText text, MRZFieldExtractorInfo info)
        {
            Log.Internal("MRZ: Verifying MRZ line enter");

            if (info == null)
            {
                return true;
            }

            if (text == null)
            {
                return false;
            }

            bool ret = true;

            if (info.VerifyCharacterCount)
            {
                if (text.Text == null)
                {
                    return false;
                }

                if (text.Text.Length < info.CharacterCount)
                {
                    return false;
                }
            }

            // Rejects text whose confidence is below the threshold; with the default level of 0,
            // any non-negative confidence passes.
            if (info.VerifyConfidence == true)
            {
                if (text.Confidence < info.ConfidenceLevel)
                {
                    return false;
                }
            }

            Log.Internal("MRZ: Verifying MRZ line Verify[{0}] exit", ret);

            return ret;
        }

        /// <summary>
        /// Returns the first verified row and reports the region used through libraryRegion, which
        /// is assigned only on success. The alternate region, when set, gets RS and PCR attempts
        /// only, because device data is read independently of any region. If every attempt fails
        /// the result is null.
        /// </summary>
        private DocumentRegionText Extract(IDocument document, Field libraryField, ref CaldaVel.MiteTia.DocumentLibrary.Region libraryRegion)
        {
            DocumentRegionText text = null;

            Log.Debug("MRZFieldExtractor: Extracting field {0}", libraryField.Name);

            // Settings are rebuilt per call from the field's processor, so the row number, checks
            // and engine switches follow the field being read.
            MRZFieldExtractorInfo info = new MRZFieldExtractorInfo(libraryField.Processor.Settings);

            CaldaVel.MiteTia.DocumentLibrary.Region region1 = libraryField.Region;    // Use field region
            CaldaVel.MiteTia.DocumentLibrary.Region region2 = info.AlternateRegion;   // Use alternate specified region

            // Try and use the hardware provided data first.
            Log.Debug("MRZFieldExtractor: Reading MRZ line {0} using device", info.Line);
            text = ReadMRZLine(document, region1, info, MRZFieldExtractor.Device);
            if (text != null)
            {
                libraryRegion = region1;
                return text;
            }

            // Revert to using RS created data
            Log.Debug("MRZFieldExtractor: Reading MRZ line {0} using RS and primary region", info.Line);
            text = ReadMRZLine(document, region1, info, MRZFieldExtractor.RSEngine);
            if (text != null)
            {
                libraryRegion = region1;
                return text;
            }

            // If still no value then revert to PCR created data
            Log.Debug("MRZFieldExtractor: Reading MRZ line {0} using PCR and primary region", info.Line);
            text = ReadMRZLine(document, region1, info, MRZFieldExtractor.PCREngine);
            if (text != null)
            {
                libraryRegion = region1;
                return text;
            }

            if (region2 != null)
            {
                // If still no value then revert to alternate region RS created data
                Log.Debug("MRZFieldExtractor: Reading MRZ line {0} using RS and secondary region", info.Line);
                text = ReadMRZLine(document, region2, info, MRZFieldExtractor.RSEngine);
                if (text != null)
                {
                    libraryRegion = region2;
                    return text;
                }

                // If still no value then revert to alternate region PCR created data
                Log.Debug("MRZFieldExtractor: Reading MRZ line {0} using PCR and secondary region", info.Line);
                text = ReadMRZLine(document, region2, info, MRZFieldExtractor.PCREngine);
                if (text != null)
                {
                    libraryRegion = region2;
                    return text;
                }
            }

            return text;
        }

        private DocumentRegionText ReadMRZLine(IDocument document, CaldaVel.MiteTia.DocumentLibrary.Region libraryRegion, MRZFieldExtractorInfo info, int engine)
        {
            DocumentRegionText text = null;

            // The device path reads the document's electronic "MRZ" data rather than an image; the
            // region is used only to place the text rectangle.
            if (engine == Device)
            {
                try
                {
                    DocumentEData data = document.GetEData("MRZ");
                    if (data != null && data.Data != null)
                    {
                        // Splitting on CR and LF with empty entries removed gives one entry per
                        // MRZ row.
                        string[] mrzLines = Encoding.ASCII.GetString((byte[])data.Data).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        MRZParser parser = new MRZParser(mrzLines);
                        var document_ = document.GetLibraryDocument(document.CurrentSide);
                        if (document_.Size != StandardSize.Undefined) parser.DocumentSize = document_.Size;

                        if (parser.Parse() == true && mrzLines.Length >= info.Line)
                        {
                            // Device text gets confidence 1 for every character, for the line, the
                            // paragraph and the whole text.
                            StringBuilder stringBuilder = new StringBuilder();
                            var line = new TextLine();
                            foreach (char it in mrzLines[info.Line - 1].ToCharArray())
                            {
                                stringBuilder.Append(it);

                                TextCharacter character = new TextCharacter();
                                character.Confidence = 1;
                                character.Char = it;
                                line.Characters.Add(character);
                            }

                            line.Confidence = 1;
                            line.Text = stringBuilder.ToString();

                            var paragraph = new TextParagraph();
                            paragraph.Lines.Add(line);
                            paragraph.Confidence = 1;
                            paragraph.Text = line.Text;

                            text = new DocumentRegionText();
                            text.Paragraphs.Add(paragraph);
                            text.Confidence = 1;
                            text.Text = paragraph.Text;

                            var location = new MRZLocation();

                            // Stored MRZ locations are keyed by document size; the infrared one is
                            // preferred, and the visible one is looked up only when no infrared
                            // entry exists.
                            string s = string.Format("MRZ-InfraredLocation-{0}", document.DocumentInfo.DocumentSize);
                            object loc = document.GetInternalValue(s);
                            if (loc != null)
                            {
                                if (loc is MRZLocation)
                                {
                                    location = (MRZLocation)loc;
                                }
                            }
                            else
                            {
                                s = string.Format("MRZ-VisibleLocation-{0}", document.DocumentInfo.DocumentSize);
                                loc = document.GetInternalValue(s);
                                if (loc != null)
                                {
                                    if (loc is MRZLocation)
                                    {
                                        location = (MRZLocation)loc;
                                    }
                                }
                            }

                            // Without any stored location the text keeps its default rectangle.
                            if (loc != null)
                            {
                                DocumentRegion dr = document.GetRegion(libraryRegion);
                                if (dr != null)
                                {
                                    // The rectangle covers the entire MRZ, not only the chosen
                                    // row, inset 0.05 inch at left and right and 1/24 inch at top
                                    // and bottom. At 300 pixels per inch that is 15 and 12.5
                                    // pixels. It is then shifted to be relative to the region's
                                    // clip rectangle.
                                    var rect = new CaldaVel.Common.RectangleM(
                                        location.EntireMRZ.Location
                                            + new CaldaVel.Common.PointM(new PointF(0.05f, 1/6F/4), Measure.MeasureUnit.Inches, dr.Bitmap.HorizontalResolution, Measure.ResolutionUnit.PixelsPerInch),
                                        location.EntireMRZ.Size - new CaldaVel.Common.SizeM(new SizeF(0.1f, 1/3F/4), Measure.MeasureUnit.Inches, dr.Bitmap.HorizontalResolution, Measure.ResolutionUnit.PixelsPerInch));
                                    Rectangle r = rect.Pixels;
                                    r.Location = r.Location - new Size(dr.ClipRectangle.Location);
                                    text.Rectangle = r;
                                }
                            }
                        }
                        else
                        {
                            Log.Debug("MRZFieldExtractor: Device MRZ data invalid or line {0} not present", info.Line);
                            return null;
                        }
                    }
                    else
                    {
                        Log.Debug("MRZFieldExtractor: Device MRZ data not present");
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure reading or parsing device data is logged and treated as no
                    // result, so Extract moves on to RS.
                    Log.Error(ex, "MRZFieldExtractor: Device extract failed");
                    return null;
                }
            }
            else
            {
                // Do not continue if the current engine is disabled
                if (engine == PCREngine && !info.EnablePCR)
                {
                    return null;
                }
                if (engine == RSEngine && !info.EnableRS)
                {
                    return null;
                }

                // A library region with no document region leaves nothing to read.
                DocumentRegion region = document.GetRegion(libraryRegion);
                if (region == null)
                {
                    return null;
                }

                switch (engine)
                {
                    case RSEngine:
                        {
                            // Setup RS information.
                            RSOcrExtractorInfo rsInfo = info.RSSettings;

                            // Perform extraction
                            try
                            {
                                // RS reads within the region's clip rectangle; PCR below is given
                                // Rectangle.Empty instead.
                                text = m_RSOcrExtractor.Extract(region.Bitmap, rsInfo, region.ClipRectangle);
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex, "MRZFieldExtractor: RS extract failed");
                                return null;
                            }
                            break;
                        }
                    case PCREngine:
                        {
                            // Setup PCR information.
                            PCRExtractorInfo rsInfo = info.PCRSettings;

                            // Perform extraction
                            try
                            {
                                text = m_PcrExtractor.Extract(region.Bitmap, rsInfo, Rectangle.Empty);
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex, "MRZFieldExtractor: PCR Extract failed");
                                return null;
                            }
                            break;
                        }
                    default:
                        {
                            Log.Warning("Invalid character engine specified.");
                            return null;
                        }
                }

                // The OCR result's rectangle is recorded on the region as its region of interest
                // before verification.
                region.RegionOfInterest = text.Rectangle;
            }

            // Verify the line
            if (VerifyMRZLine(text, info))
            {
                // The MRZ text itself is logged only at internal level; debug output carries just
                // the row number.
                if (!Log.IsInternalEnabled)
                {
                    Log.Debug("MRZFieldExtractor: Read MRZ line {0}", info.Line);
                }
                else
                {
                    Log.Internal("MRZFieldExtractor: Read MRZ line {0}: {1}", info.Line, text.Text);
                }
                return text;
            }

            Log.Warning("MRZ: Failed to read text for MRZ line {0}", info.Line);
            return null;
        }

        #endregion Private Methods
    }

    #region MRZFieldExtractorInfo
    /// <summary>
    /// MRZFieldExtractor information class
    /// </summary>
    internal sealed class MRZFieldExtractorInfo
    {
        #region Private Fields

        /// <summary>
        /// Defines what line of MRZ data we are extracting
        /// </summary>
        private int m_Line = 1;

        private bool m_RevertToVisible = true;

        private bool m_VerifyCharacterCount;

        /// <summary>
        /// Defines the character count we are verifying.
        /// </summary>
        private int m_CharacterCount;

        /// <summary>
        /// Defines whether we need to verify confidence
        /// </summary>
        private bool m_VerifyConfidence;

        /// <summary>
        /// The confidence level setting of 0.0F - 1.0F.
        /// </summary>
        private double m_ConfidenceLevel;

        private bool m_VerifyCheckDigit;

        /// <summary>
        /// Both engines are on by default, also when no settings are given.
        /// </summary>
        private bool m_EnablePCR = true;
        private bool m_EnableRS = true;

        /// <summary>
        /// Null unless "alternateRegionID" resolves to a region; Extract then skips the
        /// alternate-region attempts.
        /// </summary>
        private CaldaVel.MiteTia.DocumentLibrary.Region m_AlternateRegion;

        private PCRExtractorInfo m_PCRSettings;

        /// <summary>
        /// The RS settings.
        /// </summary>
        private RSOcrExtractorInfo m_RSSettings;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MRZFieldExtractorInfo"/> class.
        /// </summary>
        public MRZFieldExtractorInfo(ISettingCollection settings)
        {
            // Without settings every field keeps its initializer: row 1, no verification, both
            // engines on, no alternate region and null engine settings.
            if (settings != null)
            {
                // Set properties in your config file if any.
                m_Line = settings.Get<int>("line", 1);
                m_RevertToVisible = settings.Get<bool>("revertToVisible", true);
                m_VerifyCheckDigit = settings.Get<bool>("verifyCheckDigit", m_VerifyCheckDigit);
                m_VerifyCharacterCount = settings.Get<bool>("verifyCharacterCount", m_VerifyCharacterCount);
                m_VerifyConfidence = settings.Get<bool>("verifyConfidence", m_VerifyConfidence);
                m_CharacterCount = settings.Get<int>("characterCount", m_CharacterCount);
                // A threshold from 0.0 to 1.0 compared with the read's confidence; it is used only
                // when verifyConfidence is on.
                m_ConfidenceLevel = settings.Get<double>("confidenceLevel", m_ConfidenceLevel);
                m_EnablePCR = settings.Get<bool>("enablePCR", m_EnablePCR);
                m_EnableRS = settings.Get<bool>("enableRS", m_EnableRS);
                m_AlternateRegion = settings.Get<CaldaVel.MiteTia.DocumentLibrary.Region>("alternateRegionID", null);
                // Engine settings objects are built whenever settings exist, even when the
                // subsection is missing and null is passed to their constructors.
                m_PCRSettings = new PCRExtractorInfo(settings.Get<ISettingCollection>("pcrSettings", null));
                m_RSSettings = new RSOcrExtractorInfo(settings.Get<ISettingCollection>("rsSettings", null));
            }
        }

        #endregion Public Constructors

        #region Public Properties

        public int Line
        {
            get
            {
                return m_Line;
            }
        }

        public bool RevertToVisible
        {
            get
            {
                return m_RevertToVisible;
            }
        }

        public bool VerifyCharacterCount
        {
            get
            {
                return m_VerifyCharacterCount;
            }
        }

        public int CharacterCount
        {
            get
            {
                return m_CharacterCount;
            }
        }

        public bool VerifyCheckDigit
        {
            get
            {
                return m_VerifyCheckDigit;
            }
        }

        public bool VerifyConfidence
        {
            get
            {
                return m_VerifyConfidence;
            }
        }

        public double ConfidenceLevel
        {
            get
            {
                return m_ConfidenceLevel;
            }
        }

        public CaldaVel.MiteTia.DocumentLibrary.Region AlternateRegion
        {
            get
            {
                return m_AlternateRegion;
            }
        }

        public PCRExtractorInfo PCRSettings
        {
            get
            {
                return m_PCRSettings;
            }
        }

        public RSOcrExtractorInfo RSSettings
        {
            get
            {
                return m_RSSettings;
            }
        }

        public bool EnablePCR
        {
            get
            {
                return m_EnablePCR;
            }
        }

        public bool EnableRS
        {
            get
            {
                return m_EnableRS;
            }
        }

        #endregion Public Properties
    }
    #endregion
}

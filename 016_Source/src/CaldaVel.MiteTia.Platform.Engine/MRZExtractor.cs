/*
 * Builds the value of a whole-MRZ field from the device's raw MRZ data or, when that is absent or
 * fails to parse, from the separately read MRZ line fields. The same rows are fed to an MRZParser
 * cached on the document under "MRZParser", so its parsed state is shared across calls. The public
 * ExtractField tries the device path first through the private overload. Only on failure does it
 * gather the line fields named by MRZExtractorInfo, trimming each one and keeping the lowest
 * reliability. After either path, generic documents take their issuer from the parser's state
 * code.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
    using System;
    using System.Diagnostics;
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
    internal sealed class MRZExtractor : IFieldExtractor, IAnchorable
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MRZExtractor"/> class.
        /// </summary>
        public MRZExtractor(ISettingCollection settings)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Extracts the field.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="documentField">The document field.</param>
        /// <param name="audit">The audit.</param>
        public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
        {
            // Line field references and the third-line option come from the field's processor
            // settings, read again on every call.
            MRZExtractorInfo mrzInfo = new MRZExtractorInfo(documentField.LibraryField.Processor.Settings);
            // The parser is created once per document and then reused, so its DocumentSize and
            // rows carry over between fields.
            MRZParser mrz = document.GetInternalValue("MRZParser") as MRZParser;
            if (mrz == null)
            {
                mrz = new MRZParser();
                document.SetInternalValue("MRZParser", mrz);
            }

            DocumentLibrary.Document documentLibrary = document.GetLibraryDocument(document.CurrentSide);
            // An undefined library size leaves the parser's DocumentSize as it was, whether that
            // is its default or a value set by an earlier call.
            if (documentLibrary.Size != StandardSize.Undefined)
            {
                mrz.DocumentSize = documentLibrary.Size;
            }

            // Device data wins: when it parses, the line fields below are not consulted, and the
            // parser already holds the device rows.
            if (!ExtractField(document, documentField, document.GetEData("MRZ"), mrzInfo, mrz))
            {
                string line1 = string.Empty;
                string line2 = string.Empty;
                string line3 = string.Empty;

                // Fallback path: the MRZ is rebuilt from the OCR line fields, and a missing field
                // or one with a null value contributes an empty string.
                DocumentField line1Field = document.GetField(mrzInfo.Line1Field);
                DocumentField line2Field = document.GetField(mrzInfo.Line2Field);
                DocumentField line3Field = null;
                // Line3Field is null for two-line layouts, so no third field is fetched.
                if (mrzInfo.Line3Field != null)
                {
                    line3Field = document.GetField(mrzInfo.Line3Field);
                }

                // Reliability becomes the minimum of the contributing lines, e.g. lines at 0.92
                // and 0.81 give 0.81; with no line values it stays 1.0 while Value is null.
                double reliability = 1.0F;
                if (line1Field != null && line1Field.Value != null)
                {
                    // Leading and trailing whitespace is dropped so the concatenation below has no
                    // gaps between rows.
                    line1 = TrimWhiteSpace(line1Field.Value.ToString());

                    // MRZ Data is a result of all the MRZ lines and entire
                    // document (e.g. MRZ Info) fields so it can't be a sub-
                    // result of any.
                    documentField.References.Add(line1Field);
                    if (line1Field.Reliability < reliability)
                    {
                        reliability = line1Field.Reliability;
                    }
                }

                if (line2Field != null && line2Field.Value != null)
                {
                    line2 = TrimWhiteSpace(line2Field.Value.ToString());

                    // MRZ Data is a result of all the MRZ lines and entire
                    // document (e.g. MRZ Info) fields so it can't be a sub-
                    // result of any.
                    documentField.References.Add(line2Field);
                    if (line2Field.Reliability < reliability)
                    {
                        reliability = line2Field.Reliability;
                    }
                }

                if (line3Field != null && line3Field.Value != null)
                {
                    line3 = TrimWhiteSpace(line3Field.Value.ToString());

                    // MRZ Data is a result of all the MRZ lines and entire
                    // document (e.g. MRZ Info) fields so it can't be a sub-
                    // result of any.
                    documentField.References.Add(line3Field);
                    if (line3Field.Reliability < reliability)
                    {
                        reliability = line3Field.Reliability;
                    }
                }

                Log.Internal("line 1: [{0}]", line1);
                Log.Internal("line 2: [{0}]", line2);
                Log.Internal("line 3: [{0}]", line3);

                // Rows are joined without separators, e.g. two 44-character rows give an
                // 88-character value; an all-empty join stores null rather than an empty string.
                string data = line1 + line2 + line3;
                documentField.Value = string.IsNullOrEmpty(data) ? null : data;
                documentField.Reliability = reliability;
                documentField.DataSource = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentDataSource.Computed;

                // The parser is loaded with the same trimmed rows, so later readers of the cached
                // parser see this fallback data.
                mrz.Row1 = line1;
                mrz.Row2 = line2;
                mrz.Row3 = line3;
                mrz.Parse();
            }

            // Only generic library documents are updated, and only when the state code maps to an
            // issuer of type State; otherwise GenericIssuerCode and GenericIssuerName keep their
            // values.
            if (documentLibrary.IsGeneric)
            {
                Issuer issuer = DocumentLibraryManager.GetIssuerByCode(mrz.StateCode);
                if (issuer != null && issuer.IssuerType == IssuerType.State)
                {
                    document.DocumentInfo.GenericIssuerCode = issuer.Code;
                    document.DocumentInfo.GenericIssuerName = issuer.Name;
                }
            }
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
            // The anchor object must be a library field; anything else is logged and yields no
            // anchor.
            CaldaVel.MiteTia.DocumentLibrary.Field libraryField = libraryAnchor.Object as CaldaVel.MiteTia.DocumentLibrary.Field;
            if (libraryField == null)
            {
                Log.Error("MRZExtractor: Invalid anchor object");
                return null;
            }

            MRZExtractorInfo mrzInfo = new MRZExtractorInfo(libraryField.Processor.Settings);
            // The line-1 field is requested from the document before the anchor is built; the
            // returned field is not kept.
            document.GetField(mrzInfo.Line1Field);

            return new DocumentAnchor(libraryAnchor);
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns null when the library field is disabled, inactive, inhibited on this side or
        /// overridden, so callers must skip a null result; reliability is 1 for non-empty text and
        /// 0 for an empty row.
        /// </summary>
        private DocumentField CreateMRZLineField(IDocument document, Field libraryField, string text)
        {
            DocumentField documentField = null;
            Log.Debug("MRZExtractor CreateMRZLineField({0}) called.", libraryField.Name);
            var doc = document.GetLibraryDocument(document.CurrentSide);
            if (libraryField.Enabled && libraryField.Active && !doc.GetIsInhibited(libraryField) && doc.GetFieldOverride(libraryField) == null)
            {
                documentField = new DocumentField(libraryField);
                documentField.Reliability = text.Length > 0 ? 1 : 0;
                documentField.DataSource = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentDataSource.Computed;
                documentField.Text = CreateMRZLineRegionText(text);
                documentField.Value = text;
            }

            return documentField;
        }

        /// <summary>
        /// Wraps the device text in the same paragraph, line and character structure that OCR
        /// produces, with confidence 1 at every level; e.g. "P&lt;" gives one paragraph holding one
        /// line of two characters.
        /// </summary>
        private DocumentRegionText CreateMRZLineRegionText(string text)
        {
            StringBuilder stringBuilder = new StringBuilder();
            var line = new TextLine();
            foreach (char it in text.ToCharArray())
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

            return new DocumentRegionText()
            {
                Paragraphs = { paragraph },
                Confidence = 1,
                Text = paragraph.Text
            };
        }

        /// <summary>
        /// Returns true only when device MRZ data exists and the parser accepts it. False sends the
        /// caller to the line-field fallback with documentField untouched, though the parser's rows
        /// have already been overwritten whenever data was present.
        /// </summary>
        private bool ExtractField(
            IDocument document,
            DocumentField documentField,
            DocumentEData mrzData,
            MRZExtractorInfo info,
            MRZParser parser)
        {
            if (mrzData != null && mrzData.Data != null)
            {
                // Decodes as ASCII and splits on CR and LF with empty entries removed, so "\r\n"
                // separators add no blank rows: "AAA\r\nBBB\r\n" gives two rows and an empty
                // third.
                string[] lines = Encoding.ASCII.GetString((byte[])mrzData.Data).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                string line1 = lines.Length >= 1 ? lines[0] : string.Empty;
                string line2 = lines.Length >= 2 ? lines[1] : string.Empty;
                string line3 = lines.Length >= 3 ? lines[2] : string.Empty;

                parser.Row1 = line1;
                parser.Row2 = line2;
                // Row3 is set only when the configuration names a third line field.
                if (info.Line3Field != null)
                {
                    parser.Row3 = line3;
                }

                if (parser.Parse())
                {
                    // The cast requires the runtime document to be a DocumentContext; the lock
                    // serialises changes to its field list and this field's references.
                    var dc = (DocumentContext) document;
                    lock (dc)
                    {
                        // The line fields join the document once it is classified: the MRZ Data extracted earlier (as the chip's
                        // key field) is extracted again then, as every field extracted during classification is.
                        DocumentField line1Field = CreateMRZLineField(document, info.Line1Field, line1);
                        // A null line field or an unclassified document skips both the reference
                        // and the field list, so nothing is added until the classified pass.
                        if (line1Field != null && dc.IsClassified)
                        {
                            documentField.References.Add(line1Field);
                            dc.Document.Fields.Add(line1Field);
                        }

                        DocumentField line2Field = CreateMRZLineField(document, info.Line2Field, line2);
                        if (line2Field != null && dc.IsClassified)
                        {
                            documentField.References.Add(line2Field);
                            dc.Document.Fields.Add(line2Field);
                        }

                        if (info.Line3Field != null)
                        {
                            DocumentField line3Field = CreateMRZLineField(document, info.Line3Field, line3);
                            if (line3Field != null && dc.IsClassified)
                            {
                                documentField.References.Add(line3Field);
                                dc.Document.Fields.Add(line3Field);
                            }
                        }
                    }

                    Log.Internal("line 1: [{0}]", line1);
                    Log.Internal("line 2: [{0}]", line2);
                    Log.Internal("line 3: [{0}]", line3);

                    // Device data counts as fully reliable; the value joins every split row,
                    // including any beyond the third, with no separator.
                    documentField.Reliability = 1;
                    documentField.DataSource = CaldaVel.MiteTia.SDK.TransactionDocument.DocumentDataSource.Computed;
                    documentField.Value = string.Join(string.Empty, lines);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Strips whitespace one character at a time from each end; e.g. " \tP&lt;ABC  " becomes
        /// "P&lt;ABC", and an all-whitespace input becomes an empty string.
        /// </summary>
        private string TrimWhiteSpace(string trimString)
        {
            //remove leading white space from beginning of string
            while (trimString.Length > 0 && char.IsWhiteSpace(trimString[0]))
            {
                trimString = trimString.Substring(1);
            }

            //remove trailing white space from end of string
            while (trimString.Length > 0 && char.IsWhiteSpace(trimString[trimString.Length - 1]))
            {
                trimString = trimString.Substring(0, trimString.Length - 1);
            }

            return trimString;
        }

        #endregion Private Methods
    }

    /// <summary>
    /// Reads the line field references and MRZ type from a processor's settings; a null collection
    /// keeps the defaults of TD3 and no line fields.
    /// </summary>
    internal sealed class MRZExtractorInfo
    {
        #region Private Fields

        private CaldaVel.MiteTia.DocumentLibrary.Field m_Line1Field = null;
        private CaldaVel.MiteTia.DocumentLibrary.Field m_Line2Field = null;
        /// <summary>
        /// Null means the layout has no third row; both ExtractField overloads test for this.
        /// </summary>
        private CaldaVel.MiteTia.DocumentLibrary.Field m_Line3Field = null;
        /// <summary>
        /// TD3 is used when "mrzType" is absent.
        /// </summary>
        private MRZType m_MRZType = MRZType.TD3;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MRZExtractorInfo"/> class.
        /// </summary>
        public MRZExtractorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                // Set properties in your config file if any.
                m_MRZType = settings.Get<MRZType>("mrzType", m_MRZType);
                m_Line1Field = settings.Get<CaldaVel.MiteTia.DocumentLibrary.Field>("line1Region", m_Line1Field);
                m_Line2Field = settings.Get<CaldaVel.MiteTia.DocumentLibrary.Field>("line2Region", m_Line2Field);
                m_Line3Field = settings.Get<CaldaVel.MiteTia.DocumentLibrary.Field>("line3Region", m_Line3Field);
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The mrz type.
        /// </summary>
        public MRZType MRZType
        {
            get
            {
                return m_MRZType;
            }
        }

        public CaldaVel.MiteTia.DocumentLibrary.Field Line1Field
        {
            get
            {
                return m_Line1Field;
            }
        }

        public CaldaVel.MiteTia.DocumentLibrary.Field Line2Field
        {
            get
            {
                return m_Line2Field;
            }
        }

        public CaldaVel.MiteTia.DocumentLibrary.Field Line3Field
        {
            get
            {
                return m_Line3Field;
            }
        }

        #endregion Public Properties
    }
}

/*
 * Decides whether a configured field's barcode fits at least one allowed encoding format. If the
 * document holds a BarcodeMetadata object under "BarcodeMetadata-" plus the field id, each
 * format's inclusive ranges for columns, rows, error correction level and length are checked.
 * Without that metadata, only the length of the field value is checked against the byte range. The
 * first match ends the search and gives a raw result of 1; no match gives 0. Z scores use the
 * front visible image's resolution, and the metadata is written to the audit when present.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using CaldaVel.Common;
    using CaldaVel.MiteTia.Common;
    using CaldaVel.MiteTia.DocumentAudit;
    using CaldaVel.MiteTia.DocumentLibrary;

    /// <summary>
    /// Determines whether the data in a barcode was encoded with a specific barcode standard by
    /// examining its length and (if possible) structure.
    /// </summary>
    [Obfuscation(Exclude = true)]
    sealed class BarcodeEncodingAuthenticator : Authenticator
    {
        public BarcodeEncodingAuthenticator(ISettingCollection settings)
            : base(settings)
        { }

        /// <summary>
        /// Determines whether the data in a barcode was encoded with a specific barcode standard.
        /// </summary>
        /// <param name="document">The document to authenticate.</param>
        /// <param name="docAuth">Instance to contain the results of the authentication.</param>
        /// <param name="audit">Audit into which to record the results of the test.</param>
        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            docAuth.Reliability = this.Reliability;

            BarcodeEncodingAuthenticatorInfo info = new BarcodeEncodingAuthenticatorInfo(docAuth.LibraryAuthentication.Processor.Settings);
            DocumentField field = document.GetField(info.Field);
            // A missing field or a null value sets the Result to Skipped and returns before any
            // reference or score is recorded.
            if (field == null || field.Value == null)
            {
                docAuth.Result = CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult.Skipped;
                return;
            }

            string key = "BarcodeMetadata-" + field.Id;
            object value = document.GetInternalValue(key);
            BarcodeMetadata metaData = null;
            if (value is BarcodeMetadata)
            {
                metaData = value as BarcodeMetadata;
            }

            bool matches = false;

            // An empty format list leaves matches false, which gives a raw result of 0.
            foreach (BarcodeEncodingPossibility bep in info.AllowedFormats)
            {
                if (metaData != null)
                {
                    matches = (metaData.Columns >= bep.minimumColumns && metaData.Columns <= bep.maximumColumns &&
                               metaData.Rows >= bep.minimumRows && metaData.Rows <= bep.maximumRows &&
                               metaData.ErrorCorrectionLevel >= bep.minimumErrorCorrection && metaData.ErrorCorrectionLevel <= bep.maximumErrorCorrection &&
                               metaData.Length >= bep.minimumBytes && metaData.Length <= bep.maximumBytes);
                }
                else
                {
                    int dataLength = 0;
                    // A byte array is measured in bytes and a string in characters. Any other
                    // value type counts as length 0, so it matches only a format whose
                    // minimumBytes is 0. For example, a 120-byte value fits a 100 to 300 range.
                    if (field.Value is byte[])
                    {
                        dataLength = (field.Value as byte[]).Length;
                    }
                    else if (field.Value is string)
                    {
                        dataLength = (field.Value as string).Length;
                    }
                    matches = dataLength >= bep.minimumBytes && dataLength <= bep.maximumBytes;
                }
                if (matches)
                {
                    // We need just one match to pass this test.
                    break;
                }
            }

            docAuth.References.Add(field);

            // Without a front visible image, hRes stays 0 and is passed to the scorer as 0.
            double hRes = 0;
            DocumentImage frontVis = document.GetImage(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.Visible, DocumentLighting.LightAxis.FrontLighting));
            if (frontVis != null)
            {
                hRes = frontVis.Bitmap.HorizontalResolution;
            }

            Single result = matches ? 1.0f : 0.0f;
            docAuth.RawResult = result;
            docAuth.Reliability = this.Reliability;
            docAuth.ZScore = info.Scorer.CalculateZScore(result, hRes, document.DeviceInfo);
            docAuth.NormalizedZScore = info.Scorer.CalculateZScore(result, hRes, document.DeviceInfo, true);

            Log.Debug("BarcodeEncodingAuthenticator: Format matched={0}", matches);

            if (metaData != null)
            {
                audit.SetPropertyValue(Audit.Length, metaData.Length);
                audit.SetPropertyValue(Audit.Rows, metaData.Rows);
                audit.SetPropertyValue(Audit.Columns, metaData.Columns);
                audit.SetPropertyValue(Audit.ErrorCorrectionLevel, metaData.ErrorCorrectionLevel);
            }
        }
    }

    /// <summary>
    /// Describes one allowed format as inclusive ranges. Each bound missing from the settings
    /// defaults to 0 or int.MaxValue, so that side of the range is left open.
    /// </summary>
    sealed class BarcodeEncodingPossibility
    {
        public BarcodeEncodingPossibility(ISettingCollection settings)
        {
            minimumRows = settings.Get<int>("minimumRows", 0);
            maximumRows = settings.Get<int>("maximumRows", int.MaxValue);
            minimumColumns = settings.Get<int>("minimumColumns", 0);
            maximumColumns = settings.Get<int>("maximumColumns", int.MaxValue);
            minimumErrorCorrection = settings.Get<int>("minimumErrorCorrection", 0);
            maximumErrorCorrection = settings.Get<int>("maximumErrorCorrection", int.MaxValue);
            minimumBytes = settings.Get<int>("minimumBytes", 0);
            maximumBytes = settings.Get<int>("maximumBytes", int.MaxValue);
        }

        public int minimumRows { get; set; }

        public int maximumRows { get; set; }

        public int minimumColumns { get; set; }

        public int maximumColumns { get; set; }

        public int minimumErrorCorrection { get; set; }

        public int maximumErrorCorrection { get; set; }

        public int minimumBytes { get; set; }

        public int maximumBytes { get; set; }
    }

    sealed class BarcodeEncodingAuthenticatorInfo
    {
        private Field m_Field;
        private List<BarcodeEncodingPossibility> m_Possibilities;
        private ChiSquaredScoringModelCalculator m_Scorer;

        /// <summary>
        /// Formats and the Scorer are read only when the "field" setting is present; otherwise
        /// AllowedFormats is empty and Scorer is null.
        /// </summary>
        public BarcodeEncodingAuthenticatorInfo(ISettingCollection settings)
        {
            m_Possibilities = new List<BarcodeEncodingPossibility>();

            if (settings != null)
            {
                Field field = settings.Get<Field>("field");
                if (field != null)
                {
                    m_Field = field;
                    // Each child of the "formats" collection becomes one possibility, kept in
                    // configured order, and that order sets the order in which matches are tried.
                    foreach (ISetting setting in settings.Get<ISettingCollection>("formats"))
                    {
                        BarcodeEncodingPossibility bep = new BarcodeEncodingPossibility(setting.Value as ISettingCollection);
                        m_Possibilities.Add(bep);
                    }
                    m_Scorer = new ChiSquaredScoringModelCalculator(settings);
                }
            }
        }

        public Field Field
        {
            get { return m_Field; }
        }

        public IEnumerable<BarcodeEncodingPossibility> AllowedFormats
        {
            get { return m_Possibilities; }
        }

        public ChiSquaredScoringModelCalculator Scorer
        {
            get { return m_Scorer; }
        }
    }
}

/*
 * Fills document fields from data read off a contactless chip. It also holds a color-difference
 * image filter, a field concatenator and a date layout holder. Each extractor reads its settings
 * from the library field's processor settings on every call. Chip extractors look up electronic
 * data under the key "ContactlessChip_" plus a data group name, then write Value, Reliability,
 * DataSource and References on the DocumentField. ChipDataGroupExtractor requests a group in
 * QueueCaptures and later copies its raw bytes. ChipFieldExtractor walks a colon-separated path
 * through a group's field tree, and ChipImageExtractor decodes bytes that other chip fields
 * already hold.
 */
using System;
using System.Drawing;
using System.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using Field = CaldaVel.MiteTia.DocumentLibrary.Field;
using CaldaVel.MiteTia.SDK;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class to extract a field from the contactless chip
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ChipDataGroupExtractor : IFieldExtractor
    {
        #region Member Variables
        /// <summary>
        /// Reliability given to every field this extractor fills. It starts at 0.99 and can be
        /// replaced by the "reliability" setting.
        /// </summary>
        private double m_Reliability = 0.99;
        #endregion

        #region Initialization
        public ChipDataGroupExtractor(ISettingCollection settings)
        {
            if (settings != null)
            {
                // The field's initial value is passed as the second argument, so the setting
                // lookup is given 0.99 as its default.
                m_Reliability = settings.Get<double>("reliability", m_Reliability);
            }
        }
        #endregion

        #region IFieldExtractor Members
        /// <summary>
        /// Extract the field from the document
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="documentField">DocumentField to extract</param>
        /// <param name="audit">Audit</param>
        public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
        {
            // Without a chip reader the method returns before touching the field or the audit, so
            // the field keeps whatever value it had.
            if (!document.DeviceInfo.HasContactlessChipReader) return;

            // Settings come from the library field being extracted, not from the constructor, so
            // one extractor instance can serve fields bound to different data groups.
            ChipDataGroupExtractorInfo info = new ChipDataGroupExtractorInfo(documentField.LibraryField.Processor.Settings);

            // The key must match the one requested in QueueCaptures. For example, a "dataGroup"
            // setting of "DG2" gives "ContactlessChip_DG2" in both places.
            DocumentEData eData = document.GetEData("ContactlessChip_" + info.DataGroupName);
            
            // The audit flag is written before the early return, so the audit records an absent
            // group even though the field is left unchanged.
            audit.SetPropertyValue(global::CaldaVel.MiteTia.DocumentAudit.Audit.IsNull, eData == null);

            if (eData == null) return;

            // The stored object must be a ChipData, or the cast throws. The group's whole raw data
            // becomes the field value without being parsed into sub-fields.
            ChipData chipData = (ChipData)eData.Data;

            // Reliability and source are set only when the group was found.
            documentField.Reliability = m_Reliability;
            documentField.DataSource = DocumentDataSource.ContactlessChip;
            documentField.Value = chipData.RawData;
        }

        /// <summary>
        /// Queue server-side captures
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="libraryField">LibraryField being extracted</param>
        public void QueueCaptures(IDocument document, Field libraryField)
        {
            // This request is what asks for the group's capture, and ExtractField reads the same
            // key afterwards. A group that was never requested here is one ExtractField can find
            // missing, and it then returns without a value.
            ChipDataGroupExtractorInfo info = new ChipDataGroupExtractorInfo(libraryField.Processor.Settings);
            document.RequestEData("ContactlessChip_" + info.DataGroupName);
        }
        #endregion
    }

    /// <summary>
    /// Contactless Chip data group field extractor settings
    /// </summary>
    internal sealed class ChipDataGroupExtractorInfo
    {
        #region Member Variables

        /// <summary>
        /// Starts as an empty string, so DataGroupName is not null when no settings or no
        /// "dataGroup" key are supplied.
        /// </summary>
        private string m_DataGroupName = string.Empty;

        #endregion

        #region Initialization

        public ChipDataGroupExtractorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                m_DataGroupName = settings.Get<string>("dataGroup", m_DataGroupName);
            }
        }

        #endregion

        #region Public Properties

        public string DataGroupName
        {
            get { return m_DataGroupName; }
        }

        #endregion
    }

    /// <summary>
    /// Class to extract a field from the contactless chip
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ChipFieldExtractor : IFieldExtractor
    {
        #region Member Variables

        /// <summary>
        /// Same role as in ChipDataGroupExtractor: 0.99 unless the "reliability" setting replaces
        /// it. It is assigned only when a chip value is found.
        /// </summary>
        private double m_Reliability = 0.99;

        #endregion

        #region Initialization

        public ChipFieldExtractor(ISettingCollection settings)
        {
            if (settings != null)
            {
                m_Reliability = settings.Get<double>("reliability", m_Reliability);
            }
        }

        #endregion

        #region IFieldExtractor Members

        /// <summary>
        /// Queues the captures
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="libraryField">The library field.</param>
        public void QueueCaptures(IDocument document, global::CaldaVel.MiteTia.DocumentLibrary.Field libraryField)
        {
            // Do nothing
        }


        /// <summary>
        /// Maps a library field name to the data group that holds it for DoD and ISO chips. It
        /// returns null for unlisted names and for every other standard, which makes ExtractField
        /// fall back to the configured "dataGroup" setting. Matching is exact and case-sensitive.
        /// For example, "SC Photo Compressed" gives "DG2" on a DoD chip but "DG6" on an ISO chip.
        /// </summary>
        static string FindChipDataGroup(ChipEncodingStandard standard, DocumentField documentField)
        {
            // In the DoD layout, identity text and the MRZ live in DG1 and fingerprints in DG3.
            // The document signer certificate comes from SOD.
            if (standard == ChipEncodingStandard.DoD)
            {
                switch (documentField.LibraryField.Name)
                {
                    case "SC Birth Date":
                    case "SC Document Number":
                    case "SC Expiration Date":
                    case "SC Issuing State Code":
                    case "SC MRZ":
                    case "SC Nationality Code":
                    case "SC Personal Number":
                    case "SC Sex":
                    case "SC Surname":
                    case "SC Given Name":
                        return "DG1";

                    case "SC Photo Compressed":
                    case "SC Photo Encoding":
                        return "DG2";

                    case "SC Signature Compressed":
                    case "SC Signature Encoding":
                        return "DG7";

                    case "SC Document Signer Certificate":
                        return "SOD";

                    case "SC Fingerprint Encoding":
                    case "SC Fingerprint Compressed (Left Index)":
                    case "SC Fingerprint Compressed (Left Little)":
                    case "SC Fingerprint Compressed (Left Middle)":
                    case "SC Fingerprint Compressed (Left Ring)":
                    case "SC Fingerprint Compressed (Left Thumb)":
                    case "SC Fingerprint Compressed (Plain Left Four)":
                    case "SC Fingerprint Compressed (Plain Left Thumb)":
                    case "SC Fingerprint Compressed (Plain Right Four)":
                    case "SC Fingerprint Compressed (Plain Right Thumb)":
                    case "SC Fingerprint Compressed (Plain Thumbs)":
                    case "SC Fingerprint Compressed (Right Index)":
                    case "SC Fingerprint Compressed (Right Little)":
                    case "SC Fingerprint Compressed (Right Middle)":
                    case "SC Fingerprint Compressed (Right Ring)":
                    case "SC Fingerprint Compressed (Right Thumb)":
                        return "DG3";

                    // These names are listed but share the default branch, so on DoD chips their
                    // group comes from settings.
                    case "SC Birth Place":
                    case "SC Issuing Authority":
                    case "SC Address":
                    default:
                        return null;
                }
            }
            else if (standard == ChipEncodingStandard.ISO)
            {
                // In the ISO layout, DG1 also carries birth place, issuing authority, issue date
                // and address. Biometrics are spread over DG4 to DG8.
                switch (documentField.LibraryField.Name)
                {
                    case "SC Birth Date":
                    case "SC Document Number":
                    case "SC Expiration Date":
                    case "SC Nationality Code":
                    case "SC Sex":
                    case "SC Surname":
                    case "SC Given Name":
                    case "SC Birth Place":
                    case "SC Issuing Authority":
                    case "SC Issue Date":
                    case "SC Address":
                        return "DG1";

                    case "SC portrait Compressed":
                    case "SC portrait Encoding":
                        return "DG4";

                    case "SC Signature Compressed":
                    case "SC Signature Encoding":
                        return "DG5";

                    case "SC Photo Compressed":
                    case "SC Photo Encoding":
                        return "DG6";

                    // Only the finger-less fingerprint names map to DG7 here. The per-finger names
                    // below return null and use the configured group.
                    case "SC Fingerprint Compressed":
                    case "SC Fingerprint Encoding":
                        return "DG7";

                    case "SC Iris Compressed":
                    case "SC Iris Encoding":
                        return "DG8";

                    // None of these names has an ISO group, so the configured group is used for
                    // them.
                    case "SC Issuing State Code":
                    case "SC MRZ":
                    case "SC Personal Number":
                    case "SC Document Signer Certificate":
                    case "SC Fingerprint Compressed (Left Index)":
                    case "SC Fingerprint Compressed (Left Little)":
                    case "SC Fingerprint Compressed (Left Middle)":
                    case "SC Fingerprint Compressed (Left Ring)":
                    case "SC Fingerprint Compressed (Left Thumb)":
                    case "SC Fingerprint Compressed (Plain Left Four)":
                    case "SC Fingerprint Compressed (Plain Left Thumb)":
                    case "SC Fingerprint Compressed (Plain Right Four)":
                    case "SC Fingerprint Compressed (Plain Right Thumb)":
                    case "SC Fingerprint Compressed (Plain Thumbs)":
                    case "SC Fingerprint Compressed (Right Index)":
                    case "SC Fingerprint Compressed (Right Little)":
                    case "SC Fingerprint Compressed (Right Middle)":
                    case "SC Fingerprint Compressed (Right Ring)":
                    case "SC Fingerprint Compressed (Right Thumb)":
                    default:
                        return null;
                }
            }

            // Reached for any standard other than DoD and ISO.
            return null;
        }

        /// <summary>
        /// Extract the field from the document
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="documentField">DocumentField to extract</param>
        /// <param name="audit">Audit</param>
        public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
        {
            // Returns at once when the device has no contactless reader, leaving the field
            // unchanged.
            if (!document.DeviceInfo.HasContactlessChipReader) return;

            ChipFieldExtractorInfo info = new ChipFieldExtractorInfo(documentField.LibraryField.Processor.Settings);

            // The COM group is read only to learn the chip's encoding standard. If COM is missing
            // or empty, extraction stops even when the field's own group was captured.
            DocumentEData COMEData = document.GetEData("ContactlessChip_COM");
            if (COMEData == null || COMEData.Data == null) return;
            var chipData = (ChipData)COMEData.Data;
                   
            // DoD and ISO chips hold the field in the data group of its name, others in the library's (an ICAO chip's DG1)
            var dataGroup = FindChipDataGroup(chipData.chipEncodingStandard, documentField) ?? info.DataGroup;
            // Neither the name mapping nor the settings name a group, so no value is written.
            if (dataGroup == null) return;

            DocumentEData eData = document.GetEData("ContactlessChip_" + dataGroup);
            if (eData == null) return;

            ChipData chipDataContainer = (ChipData)eData.Data;
            // A group that was captured but not read successfully is logged at debug level and
            // leaves the field untouched.
            if (chipDataContainer.Result != ChipResult.Successful)
            {
                Log.Debug("ChipFieldExtractor:  Data group [{0}] not available", chipDataContainer.DataGroup);
                return;
            }

            // Holds the node reached so far while walking the mnemonic path. Null means the next
            // segment is searched in the group's top-level fields.
            ChipFieldInfo chipFieldInfo = null;
            // Each colon-separated segment goes one level deeper into the field tree. A segment is
            // either a ChipField name, or a ChipField name followed by a ChipFingerPosition name
            // in square brackets.
            string[] chipFieldIndices = info.FieldMnemonic.Split(':');

            foreach (string chipFieldIndex in chipFieldIndices)
            {
                // After the first segment, the search continues inside the previous node's value,
                // which must be a ChipFieldInfo array. For a leaf value the cast yields null, and
                // the break below keeps the previous node as the result.
                ChipFieldInfo[] fields =
                    chipFieldInfo == null ? chipDataContainer.Fields : chipFieldInfo.Value as ChipFieldInfo[];

                if (fields == null) break;

                // Splitting on both brackets and dropping empties turns "Name[Pos]" into {"Name",
                // "Pos"} and a plain "Name" into {"Name"}.
                string[] indices = chipFieldIndex.Split(new char[] {'[', ']'}, StringSplitOptions.RemoveEmptyEntries);
                // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
                // is not a ChipField member.
                ChipField field = (ChipField) Enum.Parse(typeof (ChipField), indices[0]);


                if (indices.Length == 1)
                {
                    // Plain segment: finds the first field of this type that holds a leaf value,
                    // searching nested levels when the current level has none.
                    chipFieldInfo = FindChipField(fields, field, null);
                }
                else if (indices.Length == 2)
                {
                    // Enum.IsDefined with a string is case-sensitive, so the position name must
                    // match a ChipFingerPosition member exactly.
                    if (Enum.IsDefined(typeof(ChipFingerPosition), indices[1]))
                    {
                        // Searches for a Finger entry whose value equals the position. When that
                        // entry sits one level down, FindChipField returns its container, so the
                        // container's type is what gets compared next.
                        chipFieldInfo = FindChipField(fields, ChipField.Finger, Enum.Parse(typeof(ChipFingerPosition), indices[1]));
                        if (chipFieldInfo != null)
                        {
                            // The container found for the finger must be of the type named before
                            // the bracket. Otherwise the segment counts as not found.
                            if (chipFieldInfo.Type != field)
                            {
                                chipFieldInfo = null;
                            }
                        }
                    }
                    else
                    {
                        throw new CaldaVelException("ChipFieldExtractor:  Field index [{0}] is not valid", indices[1]);
                    }
                }

                // A segment that finds nothing ends the walk with no result, so no value is
                // written.
                if (chipFieldInfo == null) break;
            }

            if (chipFieldInfo != null)
            {
				// Byte arrays become a Bitmap when the library field is declared as Bitmap and
				// stay raw bytes otherwise. Enum values are stored as their member name, and
				// anything else is stored as is.
				if (chipFieldInfo.Value is byte[])
				{
					if (documentField.LibraryField.Type == typeof(System.Drawing.Bitmap))
					{
						// The MemoryStream is left undisposed because GDI+ requires the source
						// stream of Image.FromStream to stay open for the image's lifetime.
						documentField.Value = System.Drawing.Image.FromStream(new System.IO.MemoryStream((byte[])chipFieldInfo.Value, false));
					}
					else
						documentField.Value = (byte[])chipFieldInfo.Value;
				}
				else if (chipFieldInfo.Value is Enum)
					documentField.Value = chipFieldInfo.Value.ToString();
				else
					documentField.Value = chipFieldInfo.Value;

                // Internal references

                string referenceName = string.Format(@"Data_SmartCard_EF.{0}", info.DataGroup);
                // The reference name is built from the configured "dataGroup" setting, not from
                // the group chosen through FindChipDataGroup. It links the field to the library
                // field "Data_SmartCard_EF.<group>" on the current side, if that field exists and
                // has been extracted.
                Field libraryField = document.GetLibraryDocument(document.CurrentSide).Fields.FirstOrDefault(it => it.Name == referenceName);
                if (libraryField != null)
                {
                    DocumentField dataSourceDocumentField = document.GetField(libraryField);
                    if (dataSourceDocumentField != null)
                    {
                        documentField.References.Add(dataSourceDocumentField);
                    }
                }

                // Reliability and source are set only when a value was found.
                documentField.Reliability = m_Reliability;
                documentField.DataSource = DocumentDataSource.ContactlessChip;
            }
        }

        /// <summary>
        /// Depth-first search through the chip field tree. Without fieldValue, it matches the first
        /// field of the type that holds a non-null leaf value. With fieldValue, it matches the type
        /// and a value equal to fieldValue. Nested containers are tried in order, and the first hit
        /// wins.
        /// </summary>
        private static ChipFieldInfo FindChipField(ChipFieldInfo[] fields, ChipField fieldType, object fieldValue)
        {
            ChipFieldInfo result;
            if (fieldValue == null)
            {
                result = fields.FirstOrDefault(it => it.Type == fieldType && it.Value != null && it.Value.GetType() != typeof (ChipFieldInfo[]));
            }
            else
            {
                result = fields.FirstOrDefault(it => it.Type == fieldType && it.Value != null && it.Value.Equals(fieldValue));
            }

            // Runs only when the current level has no direct match. Each container's array is
            // searched in turn.
            if (result == null)
            {
                foreach (var childField in fields.Where(it => it.Value is ChipFieldInfo[]))
                {
                    ChipFieldInfo child = FindChipField((ChipFieldInfo[]) childField.Value, fieldType, fieldValue);
                    if (child != null)
                    {
                        if (child.Type == fieldType)
                        {
                            // With a value, a match found one level down is replaced by its
                            // container. For example, top level [A: [Finger = RightIndex, …]]
                            // searched for Finger/RightIndex returns A. Deeper levels pass that
                            // container up unchanged, because its type is no longer the searched
                            // type.
                            result = fieldValue != null ? childField : child;
                        }
                        else
                        {
                            // The child already came back as a container from a deeper level, so
                            // it is returned as is.
                            result = child;
                        }
                        break;
                    }
                }
            }

            return result;
        }

        #endregion
    }

    /// <summary>
    /// Contactless chip field extractor settings
    /// </summary>
    internal sealed class ChipFieldExtractorInfo
    {
        #region Member Variables
        /// <summary>
        /// Read without a default, so it stays null when "dataGroup" is absent. ExtractField then
        /// relies on FindChipDataGroup to supply a group.
        /// </summary>
        private string m_DataGroup;
        /// <summary>
        /// Colon-separated path of ChipField names with optional bracketed finger positions, as
        /// parsed in ChipFieldExtractor.ExtractField.
        /// </summary>
        private string m_FieldMnemonic;
        #endregion

        #region Initialization
        public ChipFieldExtractorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                m_DataGroup = settings.Get<string>("dataGroup");
                m_FieldMnemonic = settings.Get<string>("fieldMnemonic");
            }
        }
        #endregion
        #region Public Properties 

        public string DataGroup
        {
            get { return m_DataGroup; }
        }

        public string FieldMnemonic
        {
            get { return m_FieldMnemonic; }
        }
        #endregion
    }

    /// <summary>
    /// Class to extract a field from the contactless chip
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ChipImageExtractor : IFieldExtractor
    {
        #region Initialization
        /// <summary>
        /// The settings are ignored. Everything this extractor needs is read per call from the
        /// library field's processor settings.
        /// </summary>
        public ChipImageExtractor(ISettingCollection settings)
        {
        }
        #endregion

        #region IFieldExtractor Members

        /// <summary>
        /// Queues the captures
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="libraryField">The library field.</param>
        public void QueueCaptures(IDocument document, global::CaldaVel.MiteTia.DocumentLibrary.Field libraryField)
        {
            // Do nothing
        }

        /// <summary>
        /// Extract the field from the document
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="documentField">DocumentField to extract</param>
        /// <param name="audit">Audit</param>
        public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
        {
            if (!document.DeviceInfo.HasContactlessChipReader) return;

            // Names two other library fields: one holding the image bytes and one holding the
            // encoding name.
            ChipImageExtractorInfo info = new ChipImageExtractorInfo(documentField.LibraryField.Processor.Settings);

            // Get the image

            DocumentField imageField = document.GetField(info.ImageField);
            // An image field that is missing or empty is logged at debug level and leaves this
            // field untouched.
            if (imageField == null || imageField.Value == null)
            {
                Log.Debug("ChipImageExtractor:  Image field does not exist or does not contain data");
                return;
            }
            byte[] imageBytes = imageField.Value as byte[];
            // Any non-null value that is not a byte array is treated as a configuration error and
            // throws.
            if (imageBytes == null)
            {
                throw new CaldaVelException("ChipImageExtractor:  Image field is of type [{0}] - expected [{1}]", imageField.Value.GetType().FullName, typeof(byte[]).FullName);
            }
            // References are added as each input is validated. If a later step returns early, the
            // references already added stay on the field without a value.
            documentField.References.Add(imageField);

            // Get the image encoding

            DocumentField encodingField = document.GetField(info.EncodingField);
            // The encoding field is read only after the image reference has been recorded.
            if (encodingField == null || encodingField.Value == null)
            {
                Log.Debug("ChipImageExtractor:  Image encoding field does not exist or does not contain data");
                return;
            }
            string encodingString = encodingField.Value as string;
            if (encodingString == null)
            {
                throw new CaldaVelException("ChipImageExtractor:  Image encoding field is of type [{0}] - expected [{1}]", encodingField.Value.GetType().FullName, typeof(string).FullName);
            }

            // Convert the image

            ChipImageEncoding encoding;
            try
            {
                // Parsing ignores case, so "jpeg2000" matches JPEG2000. Enum.Parse also accepts a
                // numeric string. An unknown name becomes a CaldaVelException.
                encoding = (ChipImageEncoding)Enum.Parse(typeof(ChipImageEncoding), encodingString, true);
            }
            catch (ArgumentException)
            {
                throw new CaldaVelException("ChipImageExtractor:  Image encoding value [{0}] is not defined", encodingString);
            }

            documentField.References.Add(encodingField);

            using (var imageStream = new System.IO.MemoryStream(imageBytes, false))
            {
                // The bytes' own signature wins over the declared encoding. A JP2 file or raw
                // codestream is decoded by Jpeg2000Image whatever the encoding says.
                if (CaldaVel.Common.Imaging.Jpeg2000Image.IsJp2Stream(imageStream) || CaldaVel.Common.Imaging.Jpeg2000Image.IsJp2CodeStream(imageStream))
                {
                    var fastImage = CaldaVel.Common.Imaging.Jpeg2000Image.Load(imageStream).ToBitmap();
                    documentField.Value = fastImage;
                }
                else if (encoding == ChipImageEncoding.JPEG2000)
                {
                    // Declared as JPEG2000 but not recognized as JP2 data: the value is set to
                    // null, while reliability and source are still set below.
                    documentField.Value = null;
                }
                else
                {
                    // Any other content goes to GDI+ through a second stream that is left open,
                    // since the image needs its stream for its lifetime. The using block disposes
                    // only the stream used for detection.
                    documentField.Value = System.Drawing.Image.FromStream(new System.IO.MemoryStream(imageBytes, false));
                }
            }

            // Reliability is copied from the image field only; the encoding field's reliability is
            // not considered.
            documentField.Reliability = imageField.Reliability;
            documentField.DataSource = DocumentDataSource.ContactlessChip;
        }

        #endregion
    }

    /// <summary>
    /// Contactless chip image extractor settings
    /// </summary>
    internal sealed class ChipImageExtractorInfo
    {
        #region Member Variables
        private Field m_EncodingField;
        private Field m_ImageField;
        #endregion

        #region Initialization
        public ChipImageExtractorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                m_EncodingField = settings.Get<Field>("encodingField");
                m_ImageField = settings.Get<Field>("imageField");
            }
        }
        #endregion
        #region Public Properties 

        public Field EncodingField
        {
            get { return m_EncodingField; }
        }

        public Field ImageField
        {
            get { return m_ImageField; }
        }
        #endregion
    }

    /// <summary>
    /// Color difference
    /// 
    /// CIE76 Color Difference formula:
    /// DeltaE = | pixel.color - color |
    /// This algorithm matches the color difference between a pixel and a RGB color.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class CIE76ColorDifference : IImageProcessor
    {
        /// <summary>
        /// Histogram of the last color-difference image, kept so callers can read it after Execute.
        /// </summary>
        private int[] m_Histogram;

        /// <summary>
        /// Lets engine code create the filter and call the internal Execute with a ready
        /// CIE76ColorDifferenceInfo.
        /// </summary>
        internal CIE76ColorDifference()
        {
        }

        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="settings">Settings</param>
        public CIE76ColorDifference(ISettingCollection settings)
        {
        }

        /// <summary>
        /// The setter copies the given values into the filter's own array, reallocating only when
        /// the length changes. Later changes to the caller's array do not affect the stored
        /// histogram.
        /// </summary>
        public int[] Histogram
        {
            get { return m_Histogram; }
            set
            {
                if (m_Histogram == null || m_Histogram.Length != value.Length)
                {
                    m_Histogram = new int[value.Length];
                }
                value.CopyTo(m_Histogram, 0);
            }
        }

        /// <summary>
        /// Execute the image filter
        /// </summary>
        /// <param name="settings">Image filter settings</param>
        /// <param name="bitmap">Bitmap</param>
        /// <returns>Resulting image</returns>
        public Bitmap Execute(ISettingCollection settings, Bitmap bitmap)
        {
            // Settings are parsed on every call, so one instance can run with different options.
            CIE76ColorDifferenceInfo info = new CIE76ColorDifferenceInfo(settings);

            return Execute(info, bitmap);
        }

        /// <summary>
        /// Run this processor in place
        /// </summary>
        public virtual bool InPlace
        {
            get { return false; }
        }

        #region Private Methods
        /// <summary>
        /// Steps: indexed 8-bit input is converted to 24-bit RGB, and ColorDifference turns each
        /// pixel into one byte of difference from RGBColor. The histogram of that byte is stored,
        /// and a threshold makes a binary mask. With ApplyMask, source pixels are copied through
        /// the mask onto a white or black background. Otherwise the mask itself is returned.
        /// </summary>
        internal Bitmap Execute(CIE76ColorDifferenceInfo info, Bitmap bitmap)
        {
            Bitmap result = null;
            try
            {
                Log.Debug("CIE76: Color Difference: Lightness={0}, Invert={1}, ApplyMask={2}, FillWhite={3}, RGBColor={4}, Threshold={5}",
                    info.Lightness, info.Invert, info.ApplyMask, info.FillWhite, info.RGBColor, info.Threshold);

                FastBitmap src = new FastBitmap(bitmap);
                FastBitmap colored = null;

                // ColorDifference and the three-channel mask copy below work on RGB pixels, so
                // palette images are expanded first.
                if (src.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                {
                    FastBitmap coloredBitmap =
                        new FastBitmap(src.Width, src.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    coloredBitmap.SetResolution(
                        src.HorizontalResolution, src.VerticalResolution);

                    // The original FastBitmap is disposed once converted. src then points at the
                    // RGB copy, which the inner finally disposes.
                    using (src)
                    {
                        (new CaldaVel.Common.Imaging.ImageOperations.GrayToColor()).Execute(src, ref coloredBitmap);
                    }

                    src = coloredBitmap;
                }

                (new CaldaVel.Common.Imaging.ImageOperations.ColorDifference()
                {
                    Lightness = info.Lightness,
                    RGBColor = info.RGBColor
                }).Execute(src, ref colored);

                CaldaVel.Common.Imaging.ImageOperations.Histogram hist = new CaldaVel.Common.Imaging.ImageOperations.Histogram();
                hist.Execute(colored);

                // Only the first channel's histogram is kept, which is the single channel of the
                // difference image.
                Histogram = hist.Data[0];

                byte value1 = 255;
                byte value2 = 0;

                // value1 goes to pixels below Threshold and value2 to pixels above it. When Invert
                // equals ApplyMask, below becomes 0 and above becomes 255. With the defaults
                // (Invert false, ApplyMask true), pixels close to RGBColor get 255 and far pixels
                // get 0.
                if (info.Invert && info.ApplyMask || !info.Invert && !info.ApplyMask)
                {
                    value1 = 0;
                    value2 = 255;
                }

                FastBitmap result1 = new FastBitmap(colored.Width, colored.Height, colored.PixelFormat);
                result1.SetResolution(colored.HorizontalResolution, colored.VerticalResolution);

                try
                {
                    // Under IPP's LTValGTVal rule, a pixel exactly equal to Threshold matches
                    // neither side and keeps its value. With threshold 128, a difference of 128
                    // stays 128 in the mask.
                    CaldaVel.Common.Imaging.Intel.Ipp.ippiThreshold_LTValGTVal_8u_C1R(colored.Bits.Scan0, colored.Bits.Stride, result1.Bits.Scan0, result1.Bits.Stride, result1.Size,
                        info.Threshold, value1,
                        info.Threshold, value2);

                    if (info.ApplyMask)
                    {
                        // Same size, format and resolution as the RGB source, because the masked
                        // copy writes three-channel pixels into it.
                        FastBitmap result2 = new FastBitmap(src.Width, src.Height, src.PixelFormat);
                        result2.SetResolution(src.HorizontalResolution, src.VerticalResolution);

                        try
                        {
                            // The background left where the mask is zero is white with FillWhite
                            // and black otherwise.
                            if (info.FillWhite)
                            {
                                CaldaVel.Common.Imaging.Intel.Ipp.ippiSet_8u_C3R(new byte[] {255, 255, 255}, result2.Bits.Scan0,
                                    result2.Bits.Stride,
                                    result2.Size);
                            }
                            else
                            {
                                CaldaVel.Common.Imaging.Intel.Ipp.ippiSet_8u_C3R(new byte[3], result2.Bits.Scan0,
                                    result2.Bits.Stride,
                                    result2.Size);
                            }

                            // Source pixels are copied where the mask byte is nonzero. Pixels left
                            // at the exact threshold value are copied too, because they are
                            // nonzero.
                            CaldaVel.Common.Imaging.Intel.Ipp.ippiCopy_8u_C3MR(src.Bits.Scan0, src.Bits.Stride, result2.Bits.Scan0,
                                result2.Bits.Stride, result2.Size,
                                result1.Bits.Scan0, result1.Bits.Stride);
                        }
                        finally
                        {
                            // Converted and disposed in finally, so result2's buffers are released
                            // even if the masked copy throws.
                            result = result2.ToBitmap();
                            result2.Dispose();
                        }
                    }
                    else
                    {
                        // Without ApplyMask, the caller receives the one-channel mask as the
                        // image.
                        result = result1.ToBitmap();
                    }
                }
                finally
                {
                    src.Dispose();
                    colored.Dispose();
                    result1.Dispose();
                }
            }
            finally
            {
                if (result == null)
                {
                    result = (Bitmap)bitmap.Clone();
                }
            }

            return result;
        }
        #endregion
    }

    /// <summary>
    /// CIE76 algorithm settings
    /// </summary>
    internal sealed class CIE76ColorDifferenceInfo : ICloneable
    {
        #region Member Variables

        /// <summary>
        /// Defaults used when a setting is absent: no inversion, black background, lightness on,
        /// mask applied, gray as the target color and a threshold of 128.
        /// </summary>
        private bool m_Invert = false;
        private bool m_FillWhite = false;
        private bool m_Lightness = true;
        private bool m_ApplyMask = true;
        private Color m_RGBColor = Color.Gray;
        private byte m_Threshold = 128;

        #endregion
        
        public CIE76ColorDifferenceInfo()
        {
        }

        /// <summary>
        /// Initialization
        /// </summary>
        public CIE76ColorDifferenceInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                m_Lightness = settings.Get<bool>("lightness", m_Lightness);
                m_Invert = settings.Get<bool>("invert", m_Invert);
                m_ApplyMask = settings.Get<bool>("applyMask", m_ApplyMask);
                m_FillWhite = settings.Get<bool>("fillWhite", m_FillWhite);
                // The color is stored in settings as a packed ARGB integer, with gray's ARGB as
                // the default. Color.FromArgb yields an unnamed color even when the value equals a
                // named one.
                m_RGBColor = Color.FromArgb(settings.Get<int>("rgbColor", m_RGBColor.ToArgb()));
                // Threshold is a byte, so it ranges from 0 to 255 and is compared against the
                // 8-bit difference image.
                m_Threshold = settings.Get<byte>("threshold", m_Threshold);
            }
        }

        #region Public Properties
        /// <summary>
        /// Lightness
        /// </summary>
        public bool Lightness
        {
            get { return m_Lightness; }
            set { m_Lightness = value; }
        }

        /// <summary>
        /// Invert
        /// </summary>
        public bool Invert
        {
            get { return m_Invert; }
            set { m_Invert = value; }
        }

        /// <summary>
        /// Apply mask
        /// </summary>
        public bool ApplyMask
        {
            get { return m_ApplyMask; }
            set { m_ApplyMask = value; }
        }

        /// <summary>
        /// Fill white
        /// </summary>
        public bool FillWhite
        {
            get { return m_FillWhite; }
            set { m_FillWhite = value; }
        }

        /// <summary>
        /// The RGB color to use
        /// </summary>
        public Color RGBColor
        {
            get { return m_RGBColor; }
            set { m_RGBColor = value; }
        }

        /// <summary>
        /// The arithmetic difference threshold
        /// </summary>
        public byte Threshold
        {
            get { return m_Threshold; }
            set { m_Threshold = value; }
        }
        #endregion

        /// <summary>
        /// Create a copy of this instance
        /// </summary>
        public object Clone()
        {
            // A member-by-member copy. Color is a struct, so the copy shares no state with this
            // instance.
            return new CIE76ColorDifferenceInfo
            {
                Lightness = this.Lightness,
                Invert = this.Invert,
                ApplyMask = this.ApplyMask,
                FillWhite = this.FillWhite,
                RGBColor = this.RGBColor,
                Threshold = this.Threshold
            };
        }
    }

    /// <summary>
    /// Concatenation field extractor
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class ConcatenationFieldExtractor : IFieldExtractor
    {
        /// <summary>
        /// Initialization
        /// </summary>
        public ConcatenationFieldExtractor(ISettingCollection settings)
        {
        }

        #region IFieldExtractor Members

        /// <summary>
        /// Queue server-side captures
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="libraryField">LibraryField being extracted</param>
        public void QueueCaptures(IDocument document, Field libraryField)
        {
            // Do nothing
        }

        /// <summary>
        /// Extract the field from the document
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="documentField">DocumentField to extract</param>
        /// <param name="audit">Audit</param>
        public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
        {
            // Load settings

            ConcatenationFieldExtractorInfo info = new ConcatenationFieldExtractorInfo(documentField.LibraryField.Processor.Settings);

            // Iterate

            documentField.Value = null;
            // Starts at 1.0 and drops to the lowest reliability among the fields that contribute
            // text. With no contributors it stays 1.0.
            double reliability = 1.0;
            // Builder length right after the last appended field value. It serves to trim trailing
            // separators, and while it is 0 it marks that no field has set the source yet.
            int lastIndex = 0;
            // Stays Calculation when nothing contributes, or becomes Calculation when contributing
            // fields disagree on their source.
            DocumentDataSource source = DocumentDataSource.Calculation;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (object item in info.Fields)
            {
                if (item is Separator)
                {
                    string separatorString = string.Empty;

                    switch ((Separator)item)
                    {
                        case Separator.Period:
                            separatorString = ".";
                            break;
                        case Separator.Slash:
                            separatorString = "/";
                            break;
                        case Separator.Hyphen:
                            separatorString = "-";
                            break;
                        case Separator.Comma:
                            separatorString = ",";
                            break;
                        case Separator.Space:
                            separatorString = " ";
                            break;
                        case Separator.Line:
                            // Line becomes U+2028, the Unicode line separator. Values without a
                            // case, such as None, add nothing.
                            separatorString = char.ToString((char)0x2028);
                            break;
                    }

                    // Separators are added only after some text, so leading ones are dropped.
                    // Separators around a missing field still pile up: "12", Slash, a missing
                    // field, Slash, "2020" gives "12//2020".
                    if (sb.Length > 0)
                        sb=sb.Append(separatorString);
                }
                else if (item is Field)
                {
                    DocumentField sourceDocumentField = document.GetField((Field)item);
                    if (sourceDocumentField != null && sourceDocumentField.Value != null)
                    {
                        // Byte arrays are turned into one character per byte instead of the array
                        // type's name.
                        if (sourceDocumentField.Value is byte[])
                        {
                            sb.Append(ByteArrayToString((byte[])sourceDocumentField.Value));
                        }
                        else
                        {
                            // Other values are appended through their ToString.
                            sb.Append(sourceDocumentField.Value);
                        }

                        // The first contributing field sets the source. If its text is empty,
                        // lastIndex stays 0 and the next contributor sets the source again.
                        if (lastIndex == 0)
                        {
                            source = sourceDocumentField.DataSource;
                        }
                        else
                        {
                            if (source != sourceDocumentField.DataSource)
                            {
                                source = DocumentDataSource.Calculation;
                            }
                        }

                        lastIndex = sb.Length;

                        if (sourceDocumentField.Reliability < reliability)
                        {
                            reliability = sourceDocumentField.Reliability;
                        }

                        // Only fields that actually held a value are recorded as references.
                        documentField.References.Add(sourceDocumentField);
                    }
                }
                else
                {
                    // Every configured item must be a Separator or a Field. Anything else stops
                    // extraction.
                    throw new CaldaVelException("Unknown concatentation object of type {0} in ConcatenationFieldExtractor", item.GetType());
                }
            }

            // Trailing separators are removed: "Smith", Comma, then a missing field leaves
            // "Smith," with lastIndex 5, which is trimmed to "Smith".
            if (lastIndex < sb.Length)
            {
                sb.Remove(lastIndex, sb.Length - lastIndex);
            }

            if (sb.Length > 0)
            {
                // An empty result leaves Value null from the reset above, while reliability and
                // source are still assigned.
                documentField.Value = sb.ToString();
            }

            documentField.Reliability = reliability;
            documentField.DataSource = source;
        }

        public string ByteArrayToString(byte[] ba)
        {
            // Each byte becomes the char with the same code, so values 0 to 255 map to U+0000 to
            // U+00FF.
            return new System.String(Array.ConvertAll(ba, b => (char)b));
        }
        #endregion
    }

    /// <summary>
    /// Concatenation field extractor settings
    /// </summary>
    internal sealed class ConcatenationFieldExtractorInfo
    {
        #region Member Variables

        /// <summary>
        /// Ordered mix of Separator values and Field references, in the order given in the "fields"
        /// setting collection.
        /// </summary>
        private System.Collections.ArrayList m_Fields = new System.Collections.ArrayList();

        #endregion

        public ConcatenationFieldExtractorInfo(ISettingCollection settings)
        {
            if (settings != null)
            {
                foreach (ISetting setting in settings.Get<ISettingCollection>("fields"))
                {
                    // Each setting contributes only its value. The order is kept because
                    // concatenation follows it.
                    m_Fields.Add(setting.Value);
                }
            }
        }

        #region Public Properties

        public System.Collections.ArrayList Fields
        {
            get { return m_Fields; }
        }

        #endregion
    }

    /// <summary>
    /// Class used for formatting dates.
    /// </summary>
    internal sealed class DateFieldFormat
    {
        #region Date Constants

        /// <summary>
        /// Format tokens recognized by the Is…Format helpers below. "MMM/MMM" is one whole token
        /// that counts as a month format.
        /// </summary>
        public const string ICAOMonthFormat = "MMM/MMM";
        public const string AbbrMonthNameFormat = "MMM";
        public const string FullMonthNameFormat = "MMMM";
        public const string LeadingZeroMonthFormat = "MM";
        public const string NonLeadingZeroMonthFormat = "M";

        public const string YearOnlyFormat = "yyyy";
        public const string TwoDigitYearFormat = "yy";

        public const string LeadingZeroDayFormat = "dd";
        public const string NonLeadingZeroDayFormat = "d";

        #endregion

        #region Formats

        /// <summary>
        /// All recognized tokens, days first, then months, then years.
        /// </summary>
        public static string[] Formats = new string[]
        {
            LeadingZeroDayFormat,
            NonLeadingZeroDayFormat,
            ICAOMonthFormat,
            AbbrMonthNameFormat,
            FullMonthNameFormat,
            LeadingZeroMonthFormat,
            NonLeadingZeroMonthFormat,
            YearOnlyFormat,
            TwoDigitYearFormat
        };

        /// <summary>
        /// The five separator characters /, comma, period, space and hyphen, one per separator that
        /// SeparatorString maps to text.
        /// </summary>
        public static string Separators = "/,. -";

        #endregion
        #region Member Variables

        /// <summary>
        /// A date layout is three format tokens joined by two separators, for example day, month
        /// and year.
        /// </summary>
        private Separator m_LeftSeparator;
        private Separator m_RightSeparator;
        private string m_LeftFormat = "";
        private string m_MiddleFormat = "";
        private string m_RightFormat = "";
        #endregion
        /// <summary>
        /// Public field that no member shown here reads or writes.
        /// </summary>
        public string m_OriginalString = "";
        public DateFieldFormat(ISettingCollection settings)
        {
            if (settings != null)
            {
                m_LeftFormat = settings.Get<string>("leftFormat", m_LeftFormat);
                // Separators read from settings keep their current value when the key is absent.
                m_LeftSeparator = settings.Get<Separator>("leftSeparator", m_LeftSeparator);
                m_MiddleFormat = settings.Get<string>("middleFormat", m_MiddleFormat);
                m_RightSeparator = settings.Get<Separator>("rightSeparator", m_RightSeparator);
                m_RightFormat = settings.Get<string>("rightFormat", m_RightFormat);
            }
        }
 
        #region Public Properties

        public string LeftFormat
        {
            get { return m_LeftFormat; }
            set { m_LeftFormat = value; }
        }

        public Separator LeftSeparator
        {
            get { return m_LeftSeparator; }
            set { m_LeftSeparator = value; }
        }

        public string MiddleFormat
        {
            get { return m_MiddleFormat; }
            set { m_MiddleFormat = value; }
        }

        public Separator RightSeparator
        {
            get { return m_RightSeparator; }
            set { m_RightSeparator = value; }
        }

        public string RightFormat
        {
            get { return m_RightFormat; }
            set { m_RightFormat = value; }
        }
        #endregion

        /// <summary>
        /// Returns an empty string for None, for Line and for any other unlisted value. The
        /// concatenation extractor maps Line to U+2028 instead.
        /// </summary>
        public static string SeparatorString(Separator sep)
        {
            switch (sep)
            {
                case Separator.None :
                    return "";
                case Separator.Period :
                    return ".";
                case Separator.Slash :
                    return "/";
                case Separator.Hyphen :
                    return "-";
                case Separator.Comma :
                    return ",";
                case Separator.Space :
                    return " ";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reverse of SeparatorString. Any string that is not one of the five characters, including
        /// a longer string, gives None, and Line is never returned.
        /// </summary>
        public static Separator FindSeparator(string sep)
        {
            if (sep == SeparatorString(Separator.Period))
                return Separator.Period;

            else if (sep == SeparatorString(Separator.Slash))
                return Separator.Slash;
            else if (sep == SeparatorString(Separator.Hyphen))
                return Separator.Hyphen;
            else if (sep == SeparatorString(Separator.Comma))
                return Separator.Comma;
            else if (sep == SeparatorString(Separator.Space))
                return Separator.Space;
            else
                return Separator.None;
        }
        
        /// <summary>
        /// Dates back the layout: "dd", Slash, "MM", Slash, "yyyy" gives "dd/MM/yyyy". None
        /// separators vanish, so the same tokens without separators give "ddMMyyyy".
        /// </summary>
        public override string ToString()
        {
            return m_LeftFormat + SeparatorString(m_LeftSeparator) + m_MiddleFormat + SeparatorString(m_RightSeparator) + m_RightFormat;
        }
    

        /// <summary>
        /// Whole-string, case-sensitive comparisons, so "mm" or "MM/yy" are not month formats.
        /// </summary>
        public static bool IsMonthFormat(string format)
        {
            return ((format == DateFieldFormat.ICAOMonthFormat) ||
                (format == DateFieldFormat.AbbrMonthNameFormat) ||
                (format == DateFieldFormat.FullMonthNameFormat) ||
                (format == DateFieldFormat.LeadingZeroMonthFormat) ||
                (format == DateFieldFormat.NonLeadingZeroMonthFormat));
        }

        /// <summary>
        /// True only for "dd" or "d".
        /// </summary>
        public static bool IsDayFormat(string format)
        {
            return ((format == DateFieldFormat.LeadingZeroDayFormat) ||
                (format == DateFieldFormat.NonLeadingZeroDayFormat));
        }

        /// <summary>
        /// True only for "yyyy" or "yy".
        /// </summary>
        public static bool IsYearFormat(string format)
        {
            return ((format == DateFieldFormat.YearOnlyFormat)
                || (format == DateFieldFormat.TwoDigitYearFormat));
        }
        

   }
}

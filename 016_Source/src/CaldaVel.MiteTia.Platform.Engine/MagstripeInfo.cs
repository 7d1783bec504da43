/*
 * Works out, once per document and library document type, what is known about a magstripe: device
 * support, insertion direction, the type's magstripe properties, and whether data was found, read
 * and parsed. GetMagstripeInfo caches the instance on the document under a static lock, so the
 * private constructor runs once per cache key. The constructor reads the magstripe field value and
 * splits it into tracks. It judges the read from each track's status character and, for AAMVA
 * types, reformats the data and parses it with BlueNinjaParser. Callers only read the flags it
 * exposes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Calculates and stores the information needed to determine if the magstripe data is valid and to parse the data if it is an AAMVA magstripe.
    /// </summary>
    internal class MagstripeInfo
    {
        #region Nested Structs

        /// <summary>
        /// One newline-separated piece of raw magstripe data, shaped as "[hex length]status data".
        /// </summary>
        private struct MagstripeTrack
        {
            #region Properties

            public char Status
            {
                get
                {
                    return _status;
                }
                set
                {
                    _status = value;
                }
            }

            #endregion

            #region Fields

            private char _status;
            private int _length;
            public string Data;

            public int Length
            {
                get
                {
                    return _length;
                }
                set
                {
                    _length = value;
                }
            }

            #endregion

        }

        #endregion

        #region Static

        /// <summary>
        /// The static lock covers both the lookup and the insert, so concurrent callers for the
        /// same key get one shared instance. The lock is shared across all documents.
        /// </summary>
        public static MagstripeInfo GetMagstripeInfo(IDocument document, Document libraryDocument)
        {
            MagstripeInfo magstripeInfo = null;
            lock (_SyncRoot)
            {
                // The key is the class name plus the library document id, e.g. "MagstripeInfo_42",
                // so each document type gets its own instance per document.
                string magstripeDataKey = string.Format("{0}_{1}", typeof(MagstripeInfo).Name, libraryDocument.DocumentId);
                magstripeInfo = document.GetInternalValue(magstripeDataKey) as MagstripeInfo;
                if (magstripeInfo == null)
                {
                    magstripeInfo = new MagstripeInfo(document, libraryDocument);
                    document.SetInternalValue(magstripeDataKey, magstripeInfo);
                }
            }
            return magstripeInfo;
        }

        #endregion

        #region Properties

        public bool DeviceSupportsMagstripe { get { return _DeviceSupportsMagstripe; } }
        public bool DocumentInsertedUpsideDown { get { return _DocumentInsertedUpsideDown; } }
        public bool DocumentTypeMagstripePresent { get { return _DocumentTypeMagstripePresent; } }
        public bool DocumentTypeMagstripeInverted { get { return _DocumentTypeMagstripeInverted; } }
        public bool DocumentTypeMagstripeAamvaStandard { get { return _DocumentTypeMagstripeAamvaStandard; } }
        public bool MagstripeFound { get { return _MagstripeFound; } }
        public bool MagstripeRead { get { return _MagstripeRead; } }
        public bool MagstripeParsed { get { return _MagstripeParsed; } }
        public DocumentField MagstripeField { get { return _MagstripeField; } }
        public BlueNinjaParser Parser { get { return _Parser; } }

        #endregion

        #region Private

        private MagstripeInfo(IDocument document, Document libraryDocument)
        {
            _DeviceSupportsMagstripe = document.DeviceInfo.HasMagstripeReader;
            // Any non-zero rotation correction counts as upside down, whatever the angle.
            _DocumentInsertedUpsideDown = (document.DocumentInfo.EngineRotationCorrection != 0);
            Property magstripePresentProperty = libraryDocument.Properties.FirstOrDefault(it => it.Name == magstripePresentPropertyName);
            // The flag is true only if the property exists, is typed bool and holds true.
            _DocumentTypeMagstripePresent = (magstripePresentProperty != null) && (magstripePresentProperty.Type == typeof(bool)) && (bool)magstripePresentProperty.Value;
            Property magstripePositionProperty = libraryDocument.Properties.FirstOrDefault(it => it.Name == magstripePositionPropertyName);
            _DocumentTypeMagstripeInverted = (magstripePositionProperty != null) && (magstripePositionProperty.Type == typeof(bool)) && (bool)magstripePositionProperty.Value;
            Property magstripeStandardProperty = libraryDocument.Properties.FirstOrDefault(it => it.Name == magstripeAamvaStandardPropertyName);
            // The && binds before ?:, so a missing or non-bool property gives true, and only an
            // explicit bool false turns AAMVA parsing off.
            _DocumentTypeMagstripeAamvaStandard = (magstripeStandardProperty != null) && (magstripeStandardProperty.Type == typeof(bool)) ? (bool)magstripeStandardProperty.Value : true;

            // For backwards compatibility, if a document doesn't explicitly say it's not an AAMVA magstripe, it should be.
            object magstripeValue = null;
            // The field name is matched case-insensitively, and the first match wins.
            Field libraryMagstripeField = libraryDocument.Fields.FirstOrDefault(it => 0 == string.Compare(it.Name, magstripeFieldName, true));
            if (libraryMagstripeField != null)
            {
                _MagstripeField = document.GetField(libraryMagstripeField);
                if (MagstripeField != null)
                {
                    magstripeValue = MagstripeField.Value;
                }
            }
            string magstripe = null;
            // Bytes are decoded with Encoding.Default and strings are used as-is. Any other value
            // type leaves magstripe null, so found, read and parsed all stay false.
            if (magstripeValue is byte[])
            {
                magstripe = Encoding.Default.GetString(magstripeValue as byte[]);
            }
            else if (magstripeValue is string)
            {
                magstripe = magstripeValue as string;
            }
            if (!string.IsNullOrEmpty(magstripe))
            {
                // Found is false only when the data starts with the all-empty pattern: three
                // tracks, each of length 1 with the not-found status.
                _MagstripeFound = !magstripe.StartsWith(emptyMagstripe);
                MagstripeTrack[] tracks = SeparateTracks(magstripe);
                // Read needs exactly three tracks, with the middle one successful and the outer
                // ones successful or not found. For example "[10]0…\n[20]0…\n[01]6" counts as
                // read.
                if (tracks.Length == 3 && tracks[1].Status == magstripeSuccessStatusCode)
                {
                    if (tracks[0].Status == magstripeSuccessStatusCode || tracks[0].Status == magstripeNotFoundStatusCode)
                    {
                        if (tracks[2].Status == magstripeSuccessStatusCode || tracks[2].Status == magstripeNotFoundStatusCode)
                        {
                            _MagstripeRead = true;
                        }
                    }
                }
                // Parsing depends only on Found and the AAMVA flag, not on MagstripeRead, so data
                // with failed tracks can still be parsed.
                if (_MagstripeFound && DocumentTypeMagstripeAamvaStandard)
                {
                    // If reformatting returns null, Parser stays null and MagstripeParsed stays
                    // false.
                    string reformattedMagstripe = BlueNinjaParser.ReformatMS(magstripe);
                    if (reformattedMagstripe != null)
                    {
                        _Parser = new BlueNinjaParser(reformattedMagstripe);
                        _MagstripeParsed = Parser.IsParsed;
                    }
                }
            }
            Log.Debug("MagstripeInfo: deviceSupportsMagstripe={0}, documentInsertedUpsideDown={1}, documentTypeMagstripePresent={2}, documentTypeMagstripeAamvaStandard={3}, documentTypeMagstripeInverted={4}, magstripeFound={5}, magstripeRead={6}, magstripeParsed={7}",
                DeviceSupportsMagstripe,
                DocumentInsertedUpsideDown,
                DocumentTypeMagstripePresent,
                DocumentTypeMagstripeAamvaStandard,
                DocumentTypeMagstripeInverted,
                MagstripeFound,
                MagstripeRead,
                MagstripeParsed);
            Log.Internal("MagstripeInfo: magstripeData=[{0}]", (magstripe != null) ? magstripe : "<null>");
        }

        /// <summary>
        /// Splits on '\n' and drops empty pieces. For each piece it takes the first '[' and the
        /// next ']', reads the text between them as a hex length (0 if unparsable), the next char
        /// as the status ('\0' if none), and the rest as data. Pieces without both brackets are
        /// dropped, so the track count can be lower than the line count.
        /// </summary>
        private static MagstripeTrack[] SeparateTracks(string magstripe)
        {
            List<MagstripeTrack> tracks = new List<MagstripeTrack>();
            foreach (string trackString in magstripe.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int si = trackString.IndexOf('[');
                if ((0 <= si) && (si < trackString.Length))
                {
                    int ei = trackString.IndexOf(']', si);
                    if ((si < ei) && (ei < trackString.Length))
                    {
                        MagstripeTrack track = new MagstripeTrack();
                        int length = 0;
                        // Hex parse: "[1A]0ABC" gives length 26, status '0' and data "ABC".
                        int.TryParse(((ei - si - 1) < trackString.Length) ? trackString.Substring(si + 1, ei - si - 1) : string.Empty, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out length);
                        track.Length = length;
                        track.Status = ((ei + 1) < trackString.Length) ? trackString[ei + 1] : '\0';
                        track.Data = ((ei + 2) < trackString.Length) ? trackString.Substring(ei + 2) : string.Empty;
                        tracks.Add(track);
                    }
                }
            }
            return tracks.ToArray();
        }

        #region Fields

        private const string magstripePresentPropertyName = "MagstripePresent";
        private const string magstripePositionPropertyName = "MagstripePositionInverted";
        private const string magstripeAamvaStandardPropertyName = "MagstripeAamvaStandard";
        private const string magstripeFieldName = "Data_Magstripe";
        /// <summary>
        /// Three tracks, each with length 01 and not-found status '6', is the data taken to mean no
        /// stripe was present.
        /// </summary>
        private const string emptyMagstripe = "[01]6\n[01]6\n[01]6\n";
        private const char magstripeSuccessStatusCode = '0';
        private const char magstripeNotFoundStatusCode = '6';

        private bool _DeviceSupportsMagstripe;
        private bool _DocumentInsertedUpsideDown;
        private bool _DocumentTypeMagstripePresent;
        private bool _DocumentTypeMagstripeInverted;
        private bool _DocumentTypeMagstripeAamvaStandard;
        private bool _MagstripeFound;
        private bool _MagstripeRead;
        private bool _MagstripeParsed;
        private DocumentField _MagstripeField;
        private BlueNinjaParser _Parser;

        /// <summary>
        /// A single static lock serializes cache creation for every document.
        /// </summary>
        private static object _SyncRoot = new object();

        #endregion

        #endregion
    }
}

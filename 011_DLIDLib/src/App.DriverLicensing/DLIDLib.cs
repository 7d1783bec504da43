using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.Devices;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace App.DriverLicensing
{
    [GeneratedCode("MyTemplate", "8.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
    internal class MyApplication : ApplicationBase
    {
    }

    [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "8.0.0.0")]
    internal class MyComputer : Computer
    {
        [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
        public MyComputer()
        {
        }
    }

    [GeneratedCode("MyTemplate", "8.0.0.0"), StandardModule, HideModuleName]
    internal sealed class MyGlobals
    {
        private static readonly MyGlobals.ContextHolder<MyComputer> computerHolder = new MyGlobals.ContextHolder<MyComputer>();
        private static readonly MyGlobals.ContextHolder<MyApplication> applicationHolder = new MyGlobals.ContextHolder<MyApplication>();
        private static readonly MyGlobals.ContextHolder<Microsoft.VisualBasic.ApplicationServices.User> userHolder = new MyGlobals.ContextHolder<Microsoft.VisualBasic.ApplicationServices.User>();
        private static readonly MyGlobals.ContextHolder<MyGlobals.WebServicesContainer> webServicesHolder = new MyGlobals.ContextHolder<MyGlobals.WebServicesContainer>();

        [HelpKeyword("My.Computer")]
        internal static MyComputer Computer
        {
            [DebuggerHidden]
            get
            {
                return MyGlobals.computerHolder.Instance;
            }
        }

        [HelpKeyword("My.Application")]
        internal static MyApplication Application
        {
            [DebuggerHidden]
            get
            {
                return MyGlobals.applicationHolder.Instance;
            }
        }

        [HelpKeyword("My.User")]
        internal static Microsoft.VisualBasic.ApplicationServices.User User
        {
            [DebuggerHidden]
            get
            {
                return MyGlobals.userHolder.Instance;
            }
        }

        [HelpKeyword("My.WebServices")]
        internal static MyGlobals.WebServicesContainer WebServices
        {
            [DebuggerHidden]
            get
            {
                return MyGlobals.webServicesHolder.Instance;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), ComVisible(false)]
        internal sealed class ContextHolder<T0> where T0 : new()
        {
            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public ContextHolder()
            {
                this.value = new Microsoft.VisualBasic.MyServices.Internal.ContextValue<T0>();
            }

            internal T0 Instance
            {
                [DebuggerHidden]
                get
                {
                    T0 t0 = this.value.Value;
                    object obj = t0;
                    if (obj == null)
                    {
                        t0 = Activator.CreateInstance<T0>();
                        this.value.Value = t0;
                    }
                    return t0;
                }
            }

            private readonly Microsoft.VisualBasic.MyServices.Internal.ContextValue<T0> value;
        }

        [EditorBrowsable(EditorBrowsableState.Never), MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        internal sealed class WebServicesContainer
        {
            [EditorBrowsable(EditorBrowsableState.Never), DebuggerHidden]
            public WebServicesContainer()
            {
            }

            [EditorBrowsable(EditorBrowsableState.Never), DebuggerHidden]
            public override bool Equals(object o)
            {
                return base.Equals(RuntimeHelpers.GetObjectValue(o));
            }

            [EditorBrowsable(EditorBrowsableState.Never), DebuggerHidden]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString()
            {
                return base.ToString();
            }
        }
    }

    internal class KeyDeriver
    {
        public KeyDeriver(int Iterations)
        {
            this.hasher = new Md5Hasher();
            this.iterations = Iterations;
        }

        public byte[] GetBytes(string Source, int Count)
        {
            return this.GetBytes(Encoding.Default.GetBytes(Source), Count);
        }

        public byte[] GetBytes(byte[] Source, int Count)
        {
            checked
            {
                byte[] hash = Source;
                for (int i = 1; i <= this.iterations - 1; i++)
                {
                    hash = this.hasher.ComputeHash(Source);
                }
                byte[] result = new byte[Count - 1 + 1];
                int offset = 0;
                while (offset < Count - 1)
                {
                    hash = this.hasher.ComputeHash(Source);
                    int length = Math.Min(hash.Length, Count - offset);
                    Array.Copy(hash, 0, result, offset, length);
                    offset += length;
                }
                return result;
            }
        }

        private Md5Hasher hasher;
        private int iterations;
    }

    internal partial class Md5Hasher : HashAlgorithm
    {
        public Md5Hasher()
        {
            this.context = new Md5Context();
            this.digest = new byte[16];
            this.Update(this.context);
        }

        static Md5Hasher()
        {
            Md5Hasher.Padding = new byte[64];
            Md5Hasher.Padding[0] = 128;
        }

        public override void Initialize()
        {
            this.Update(this.context);
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            checked
            {
                this.Update(this.context, array, (uint)ibStart, (uint)cbSize);
            }
        }

        protected override byte[] HashFinal()
        {
            this.Finish(this.digest, this.context);
            byte[] o = this.Hash;
            return o;
        }

        public override byte[] Hash
        {
            get
            {
                byte[] o = this.digest;
                return o;
            }
        }

        public override int HashSize
        {
            get
            {
                int o = checked(this.digest.Length * 8);
                return o;
            }
        }

        private class Md5Context
        {
            public readonly uint[] state;
            public readonly uint[] count;
            public readonly byte[] buffer;
            public Md5Context()
            {
                this.state = new uint[4];
                this.count = new uint[2];
                this.buffer = new byte[64];
            }

            public void Clear()
            {
                Array.Clear(this.state, 0, this.state.Length);
                Array.Clear(this.count, 0, this.count.Length);
                Array.Clear(this.buffer, 0, this.buffer.Length);
            }
        }

        private readonly Md5Context context;
        private readonly byte[] digest;
        private const int S11 = 7;
        private const int S12 = 12;
        private const int S13 = 17;
        private const int S14 = 22;
        private const int S21 = 5;
        private const int S22 = 9;
        private const int S23 = 14;
        private const int S24 = 20;
        private const int S31 = 4;
        private const int S32 = 11;
        private const int S33 = 16;
        private const int S34 = 23;
        private const int S41 = 6;
        private const int S42 = 10;
        private const int S43 = 15;
        private const int S44 = 21;
        private static byte[] Padding;
    }

    internal sealed class DataRecord : ChecksumRecord
    {
        internal DataRecord(string data, AamvaSubfileParser subfile)
            : base(3, data)
        {
            if (!this.IsEmpty)
            {
                this.startCode = this.EatChar();
                this.endCode = this.EatChar();
                this.identifier = this.EatNextValue(5, TrackDataParser.TrimStyles.TrimBoth);
                if (subfile.Version == 636026 && base.ParseData.Length == 41)
                {
                    this.identifier += this.EatNextValue(4, TrackDataParser.TrimStyles.TrimBoth);
                    this.sequence = this.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
                    this.region = this.EatNextValue(9, TrackDataParser.TrimStyles.TrimBoth);
                    this.batch = this.EatNextValue(4, TrackDataParser.TrimStyles.TrimBoth);
                    this.flag = this.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
                    this.category = this.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                    this.series = this.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                    this.suffix = this.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                    this.code = this.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                    this.description = this.EatNextValue(10, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimEnd);
                }
                else
                {
                    if (subfile.Version == 636010 && base.ParseData.Length == 68 && base.ParseData.StartsWith(StringTable.GetString(3890)))
                    {
                        this.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
                    }
                    else if (subfile.Version == 636023 && base.ParseData.Length == 72 && base.ParseData.StartsWith(StringTable.GetString(3890)))
                    {
                        this.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
                    }
                    else
                    {
                        this.identifier += this.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
                    }
                    this.sequence = this.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
                    this.region = this.EatNextValue(10, TrackDataParser.TrimStyles.TrimBoth);
                    this.batch = this.EatNextValue(4, TrackDataParser.TrimStyles.TrimBoth);
                    this.flag = this.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
                    this.category = this.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                    if (subfile.Version != 636012)
                    {
                        if (Conversions.ToDouble(subfile.IssuerIdentificationNumber) == 636023d
                            && !Versioned.IsNumeric(Microsoft.VisualBasic.Strings.Left(base.ParseData, 3))
                            && Versioned.IsNumeric(Microsoft.VisualBasic.Strings.Left(base.ParseData, 2)))
                        {
                            this.series = this.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
                        }
                        else
                        {
                            this.series = this.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                        }
                        if (subfile.Version == 636009 && base.ParseData.Substring(3).StartsWith(Microsoft.VisualBasic.Strings.Left(subfile.SubfileType, 3)))
                        {
                            this.suffix = "";
                        }
                        else
                        {
                            this.suffix = this.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                        }
                        this.code = this.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
                        this.description = this.EatNextValue(10, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimEnd);
                        this.reference = this.EatNextValue(16, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimEnd);
                        this.extension = this.EatNextValue(6, TrackDataParser.TrimStyles.TrimEnd);
                        this.remark = this.EatNextValue(5, TrackDataParser.TrimStyles.TrimEnd);
                    }
                    else
                    {
                        this.note = this.EatNextValue(8, TrackDataParser.TrimStyles.TrimBoth);
                        this.description = this.EatNextValue(11, TrackDataParser.TrimStyles.TrimEnd);
                        this.reference = this.EatNextValue(17, StringTable.GetString(2549), TrackDataParser.TrimStyles.TrimEnd);
                        this.extension = this.EatNextValue(6, TrackDataParser.TrimStyles.TrimEnd);
                    }
                }
                if (base.ParseData.TrimStart(new char[0]).Length > 0)
                {
                    throw new ArgumentException("מידע זה לא אושר לשימוש " + base.ParseData.ToString());
                }
            }
        }

        public char StartCode
        {
            get
            {
                return this.startCode;
            }
        }

        public char EndCode
        {
            get
            {
                return this.endCode;
            }
        }

        public string Identifier
        {
            get
            {
                return this.identifier;
            }
        }

        public string Sequence
        {
            get
            {
                return this.sequence;
            }
        }

        public string Region
        {
            get
            {
                return this.region;
            }
        }

        public string Batch
        {
            get
            {
                return this.batch;
            }
        }

        public string Flag
        {
            get
            {
                return this.flag;
            }
        }

        public string Category
        {
            get
            {
                return this.category;
            }
        }

        public string Series
        {
            get
            {
                return this.series;
            }
        }

        public string Suffix
        {
            get
            {
                return this.suffix;
            }
        }

        public string Code
        {
            get
            {
                return this.code;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        public string Reference
        {
            get
            {
                return this.reference;
            }
        }

        public string Extension
        {
            get
            {
                return this.extension;
            }
        }

        public string Remark
        {
            get
            {
                return this.remark;
            }
        }

        public string Note
        {
            get
            {
                return this.note;
            }
        }

        public const char FieldSeparator = '^';
        private char startCode;
        private char endCode;
        private string identifier;
        private string sequence;
        private string region;
        private string batch;
        private string flag;
        private string category;
        private string series;
        private string suffix;
        private string code;
        private string description;
        private string reference;
        private string extension;
        private string remark;
        private string note;
    }

    internal sealed class StringHelpers
    {
    }

    internal sealed class MathHelpers
    {
    }

    internal sealed class IoHelpers
    {
    }

    internal class RecordCodes
    {
        internal const char EntryCode = 'E';
        internal const char StatusCode = 'S';
        internal const char CancelCode = 'C';
        internal const char ModifyCode = 'M';
        internal const char DeleteCode = 'D';
        internal const char VerifyCode = 'V';
        internal const char HoldCode = 'H';
    }

    internal class ChecksumRecord : TrackDataParser
    {
        internal ChecksumRecord(byte version, string data)
        {
            this.Variant = version;
            if (!string.IsNullOrEmpty(data))
            {
                this.Separator = data[0];
                object[] formatArgs;
                if (version < 1 || version > 3)
                {
                    CultureInfo culture = Defaults.Culture;
                    string format = "Internal Error: Invalid Version : {0}";
                    formatArgs = new object[1];
                    formatArgs[0] = version;
                    throw new ArgumentException(string.Format(culture, format, formatArgs), "version");
                }
                if (Array.IndexOf<char>(ChecksumRecord.ValidSeparators[checked(version - 1)], this.Separator) < 0)
                {
                    CultureInfo culture = Defaults.Culture;
                    string format = "Internal Error: AI {0} not supported for Version {1} Barcodes";
                    formatArgs = new object[2];
                    formatArgs[0] = version;
                    formatArgs[1] = Strings.Asc(this.Separator);
                    throw new ArgumentException(string.Format(culture, format, formatArgs), "data");
                }
                if (data[checked(data.Length - 2)] == '?')
                {
                    this.Payload = data.Substring(1, checked(data.Length - 3));
                    this.CheckCharacter = data[checked(data.Length - 2)];
                    this.Terminator = data[checked(data.Length - 1)];
                }
                else if (data[checked(data.Length - 1)] == '?')
                {
                    this.Payload = data.Substring(1, checked(data.Length - 2));
                    this.CheckCharacter = data[checked(data.Length - 1)];
                    this.Terminator = '\0';
                }
                else
                {
                    CultureInfo culture = Defaults.Culture;
                    string format = "Internal Error: {0} is an Invalid char.";
                    formatArgs = new object[1];
                    formatArgs[0] = version;
                    throw new ArgumentException(string.Format(culture, format, formatArgs), "data");
                }
                base.ParseData = this.Payload;
            }
            if (Operators.CompareString(base.ParseData, "0", false) == 0)
            {
                this.IsEmpty = true;
                return;
            }
            if (string.IsNullOrEmpty(base.ParseData))
            {
                this.IsEmpty = true;
                return;
            }
            if (checked(data.Length < ChecksumRecord.MinLengths[version - 1] || data.Length > ChecksumRecord.MaxLengths[version - 1]))
            {
                CultureInfo culture = Defaults.Culture;
                string format = "Internal Error: {0} Length {1}-{2}:{3}";
                object[] args = new object[4];
                args[0] = version;
                args[1] = ChecksumRecord.MinLengths[checked(version - 1)];
                args[2] = ChecksumRecord.MaxLengths[checked(version - 1)];
                args[3] = data.Length;
                throw new ArgumentException(string.Format(culture, format, args), "data");
            }
        }

        public bool IsValid
        {
            get
            {
                if (this.Terminator == '\0')
                {
                    return false;
                }
                return this.Terminator != this.CalcLRC();
            }
        }

        static ChecksumRecord()
        {
            int[] maxLengths = new int[3];
            maxLengths[0] = 82;
            maxLengths[1] = 40;
            maxLengths[2] = 82;
            ChecksumRecord.MaxLengths = maxLengths;
            int[] minLengths = new int[3];
            minLengths[0] = 10;
            minLengths[1] = 20;
            minLengths[2] = 30;
            ChecksumRecord.MinLengths = minLengths;
            char[][] separators = new char[3][];
            char[] version1Separators = new char[1];
            version1Separators[0] = '%';
            separators[0] = version1Separators;
            char[] version2Separators = new char[2];
            version2Separators[0] = ';';
            version2Separators[1] = '@';
            separators[1] = version2Separators;
            char[] version3Separators = new char[4];
            version3Separators[0] = '%';
            version3Separators[1] = '+';
            version3Separators[2] = '#';
            version3Separators[3] = '&';
            separators[2] = version3Separators;
            ChecksumRecord.ValidSeparators = separators;
        }

        protected virtual char CalcLRC()
        {
            checked
            {
                char chr;
                if (!string.IsNullOrEmpty(this.Payload))
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(this.Payload);
                    byte lrc = (byte)Strings.Asc(this.Separator);
                    int last = bytes.Length - 1;
                    for (int i = 0; i <= last; i++)
                    {
                        lrc = (byte)((int)lrc ^ (int)bytes[i]);
                    }
                    lrc = (byte)((int)lrc ^ (int)((byte)Strings.Asc(this.CheckCharacter)));
                    byte charBits;
                    switch (this.Separator)
                    {
                        case '#':
                        case '%':
                        case '&':
                        case '+':
                        case '@':
                            charBits = 7;
                            break;
                        case ';':
                            charBits = 5;
                            break;
                        default:
                            throw new ArgumentException("Invalid AI Specified for calculating LRC");
                    }
                    if ((int)lrc < 32)
                    {
                        if (charBits == 7)
                        {
                            lrc = (byte)((int)lrc ^ 96);
                        }
                        else if (charBits == 5)
                        {
                            lrc = (byte)((int)lrc ^ 48);
                        }
                    }
                    chr = Strings.Chr((int)lrc);
                    return chr;
                }
                chr = '\0';
                return chr;
            }
        }

        public readonly byte Variant;
        public readonly char Separator;
        public readonly string Payload;
        public readonly char CheckCharacter;
        public readonly char Terminator;
        public readonly bool IsEmpty;
        public static readonly int[] MaxLengths;
        public static readonly int[] MinLengths;
        public static readonly char[][] ValidSeparators;
        public const char WildcardChar = '?';
    }
}

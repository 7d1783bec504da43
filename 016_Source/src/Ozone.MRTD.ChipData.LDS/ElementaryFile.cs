using Ozone.MRTD.ChipData.LDS.TLV;
using Ozone.MRTD.ChipData.LDS.Utils;
using System;
using System.Linq;
using System.Text;
using CaldaVel.MiteTia.Common;

namespace Ozone.MRTD.ChipData.LDS
{
    /// <summary>
    /// A generic EF: reads and checks the outer tag and length. Subclasses parse the value by
    /// overriding ReadDataGroupContent.
    /// </summary>
    public class ElementaryFile : LDSFile
    {
        public int ElementaryFileTag { get; protected set; }
        public int ElementaryFileLength { get; protected set; }

        /// <summary>
        /// Leaves ElementaryFileTag at 0, so ReadFile will accept any tag that IsValidTag allows.
        /// </summary>
        protected ElementaryFile() : base() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementaryFile"/> class.
        /// Constructs an EF but does not read it. 
        /// </summary>
        protected ElementaryFile(int dataGroupTag)
        {
            this.ElementaryFileTag = dataGroupTag;
        }

        /// <summary>
        /// The tag is not known beforehand. ReadFile adopts the first tag it reads, after checking
        /// it with IsValidTag.
        /// </summary>
        public ElementaryFile(byte[] dataGroup)
        {
            this.FileData = dataGroup;
            ReadFile(new TLVMemoryStream(dataGroup));
        }

        public ElementaryFile(int dataGroupTag, byte[] dataGroup)
        {
            this.ElementaryFileTag = dataGroupTag;
            this.FileData = dataGroup;
            ReadFile(new TLVMemoryStream(dataGroup));
        }

        /// <summary>
        /// Reads the EF file.
        /// </summary>
        /// <param name="dataGroupStream"></param>
        /// <exception cref="System.ArgumentException">
        /// When the data group tag is not what is expected
        /// or when stream fails to deliver expected # of bytes
        /// </exception>
        protected void ReadFile(TLVMemoryStream dataGroupStream)
        {
            int tag = dataGroupStream.ReadTag();

            // Zero means no tag is expected yet. The first tag read becomes the expected one, and
            // it must be in one of the two tag sets.
            if (ElementaryFileTag == 0) 
            {
                ElementaryFileTag = tag;
                if (!LDSFile.IsValidTag(tag)) throw new ArgumentException("Invalid EF tag");                
            }

            // When the tag was just adopted this always matches; otherwise it compares against the
            // tag passed to the constructor.
            if (tag != ElementaryFileTag)
            {
                string expected = ElementaryFileTag.ToHexString();
                string actual = tag.ToHexString();
                throw new ArgumentException("Was expecting tag " + expected + ", found " + actual);
            }

            // read the file's length field and store it
            ElementaryFileLength = dataGroupStream.ReadLength();

            // The hook runs after the tag and length are consumed, so the stream is positioned at
            // the value.
            ReadDataGroupContent(dataGroupStream);
        }

        /// <summary>
        /// The base type parses no value, but the whole of FileData is still what gets hashed
        /// during verification.
        /// </summary>
        protected virtual void ReadDataGroupContent(TLVMemoryStream dataGroup)
        {
            return;
        }


        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The cast keeps only the low eight bits, and every tag in LDSFile fits in one byte.
            // FileData.Length counts the header bytes too.
            String tagStr = ((byte)ElementaryFileTag).ToHexString();
            stringBuilder.Append("DataGroup: ");
            stringBuilder.Append("[Tag: " + tagStr + "] ");
            stringBuilder.Append("[Length: " + FileData.Length + " bytes] ");
            return stringBuilder.ToString();
        }
    }
}

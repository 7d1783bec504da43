/*
 * Parses the EF.COM file. The constructor stores the raw bytes and calls the inherited ReadFile,
 * which checks the outer 0x60 tag, reads its length and then calls the override here. The override
 * reads three TLV objects in a fixed order: LDS version, Unicode version and tag list. The tag
 * list fills TagList with raw tag bytes and DataGroupsPresent with data group numbers, and
 * DataGroupsPresent is what the COM/SOD cross check compares against the security object.
 */
using Ozone.MRTD.ChipData.LDS;
using Ozone.MRTD.ChipData.LDS.TLV;
using Ozone.MRTD.ChipData.LDS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CaldaVel.MiteTia.Common;

namespace Ozone.MRTD.ChipData.LDS
{
    public class COMFile : ElementaryFile
    {
        private static readonly int _tagListTag = 0x5c;
        // Unicode Tag 24374
        private static readonly int _versionUnicodeTag = 0x5F36;
        // Version LDS Tag 24321
        private static readonly int _versionLDSTag = 0x5F01;
        
        private String _versionLDS;
        private String _updateLevelLDS;
        private String _majorVersionUnicode;
        private String _minorVersionUnicode;
        private String _releaseLevelUnicode;

        /// <summary>
        /// Holds the raw tag bytes from the 0x5C object, in file order.
        /// </summary>
        public List<int> TagList { get; private set; } = new List<int>();

        /// <summary>
        /// Holds data group numbers mapped with the ICAO table, so 0x61 becomes 1 and 0x75 becomes
        /// 2. A tag outside that table is kept as its own value.
        /// </summary>
        public List<int> DataGroupsPresent { get; private set; } = new List<int>();

        //Initializer for COMFile class
        public COMFile(byte[] input) : base(EF_COM_TAG)
        {
            FileData = input;
            ReadFile(new TLVMemoryStream(input));

        }


        protected override void ReadDataGroupContent(TLVMemoryStream tlvIn)
        {
            int readTag = tlvIn.ReadTag();
            if (readTag != _versionLDSTag)
            {
                throw new ArgumentException("Excepected VERSION_LDS_TAG (" + _versionLDSTag.ToHexString() + "), found " + readTag.ToHexString());
            }
            // The version object must hold exactly four bytes: two characters of LDS version, then
            // two of update level. For example, "0107" reads as version 01, update 07.
            if (tlvIn.ReadLength() != 4) { 
                throw new ArgumentException("Wrong length of LDS version object"); 
            }
            
            byte[] segment = tlvIn.ReadValue();
            _versionLDS = Encoding.UTF8.GetString(segment, 0, 2);
            _updateLevelLDS = Encoding.UTF8.GetString(segment, 2, 2);

            //unicode
            int tag = tlvIn.ReadTag();
            if (tag != _versionUnicodeTag) {
                throw new ArgumentException("Expected VERSION_UNICODE_TAG (" + _versionUnicodeTag.ToHexString() + "), found " + tag.ToHexString());
            }
            // The Unicode object needs six bytes split into three two-character fields, so
            // "040000" gives 04, 00 and 00.
            if (tlvIn.ReadLength() != 6)
            {
                throw new ArgumentException("Wrong length of LDS version object");
            }
            
            byte[] unicodeSegment = tlvIn.ReadValue();
            _majorVersionUnicode = Encoding.UTF8.GetString(unicodeSegment, 0, 2);
            _minorVersionUnicode = Encoding.UTF8.GetString(unicodeSegment, 2, 2);
            _releaseLevelUnicode = Encoding.UTF8.GetString(unicodeSegment, 4, 2);
            
            //tag Lists
            tag = tlvIn.ReadTag();
            if (tag != _tagListTag) {
                throw new ArgumentException("Expected TAG_LIST_TAG (" + _tagListTag.ToHexString() + "), found " + tag.ToHexString());
            }
            // The length read here is not checked. The value bytes are taken as read, and each
            // byte is treated as one tag.
            tlvIn.ReadLength();
            byte[] tagListSegment = tlvIn.ReadValue();
            TagList = new List<int>();
            for (int i = 0; i < tagListSegment.Length; i++) {
                int tagId = tagListSegment[i] & 0xFF;
                TagList.Add(tagId);
                DataGroupsPresent.Add(LDSFile.LookupDataGroupNumberByTag(tagId));
            }
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("COMFile ");
            stringBuilder.Append("LDS " + _versionLDS + "." + _updateLevelLDS);
            stringBuilder.Append(", ");
            stringBuilder.Append("Unicode " + _majorVersionUnicode + "." + _minorVersionUnicode + "." + _releaseLevelUnicode);
            stringBuilder.Append(", ");

            int i = 0;
            stringBuilder.Append("[");
            int size = TagList.Count;
            foreach (int tag in TagList)
            {
                stringBuilder.Append("DG" + LDSFile.LookupDataGroupNumberByTag(tag));
                // A separator goes after every entry except the last, so tags 0x61 and 0x75 print
                // as [DG1, DG2].
                if (i < size - 1) stringBuilder.Append(", ");
                i += 1;
            }
            stringBuilder.Append("]");
            return stringBuilder.ToString();
        }
    }
}

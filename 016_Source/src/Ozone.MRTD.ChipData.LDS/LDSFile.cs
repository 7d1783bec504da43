/*
 * Base type for files read from the chip. It keeps the raw bytes in FileData and supplies the tag
 * constants and static lookups that the rest of the code uses. There are two tag tables, one for
 * the ICAO layout and one with the EUDL prefix, and some values mean different data groups in
 * each; for example, 0x6B is DG11 in the first table and DG2 in the second. IsValidTag accepts a
 * tag from either table, while each of the two lookups turns a tag into a data group number for
 * its own table.
 */
using Ozone.MRTD.ChipData.LDS.TLV;

namespace Ozone.MRTD.ChipData.LDS
{
    public abstract class LDSFile
    {
        #region data groups
        /// <summary>
        /// Tag values for the outer TLV of each elementary file in the ICAO layout.
        /// </summary>
        public const int EF_COM_TAG     = 0x60;
        public const int EF_DG1_TAG     = 0x61;
        public const int EF_DG2_TAG     = 0x75;
        public const int EF_DG3_TAG     = 0x63;
        public const int EF_DG4_TAG     = 0x76;
        public const int EF_DG5_TAG     = 0x65;
        public const int EF_DG6_TAG     = 0x66;
        public const int EF_DG7_TAG     = 0x67;
        public const int EF_DG8_TAG     = 0x68;
        public const int EF_DG9_TAG     = 0x69;
        public const int EF_DG10_TAG    = 0x6a;
        public const int EF_DG11_TAG    = 0x6b;
        public const int EF_DG12_TAG    = 0x6c;
        public const int EF_DG13_TAG    = 0x6d;
        public const int EF_DG14_TAG    = 0x6e;
        public const int EF_DG15_TAG    = 0x6f;
        public const int EF_DG16_TAG    = 0x70;
        /// <summary>
        /// EF_SOD_TAG and EF_CARD_ACCESS_TAG share the value 0x77. Only EF_SOD_TAG appears in the
        /// switch statements, because C# rejects duplicate case labels.
        /// </summary>
        public const int EF_SOD_TAG     = 0x77;
        public const int EF_CARD_ACCESS_TAG = 0x77;
        public const int EF_CVCA_TAG    = 0x42;

        /// <summary>
        /// EUDL layout tags. Several reuse ICAO values for other data groups; for example, 0x75 is
        /// DG2 above and DG6 here.
        /// </summary>
        public const int EF_EUDL_COM_TAG = 0x60;
        public const int EF_EUDL_DG1_TAG = 0x61;
        public const int EF_EUDL_DG2_TAG = 0x6B;
        public const int EF_EUDL_DG3_TAG = 0x6C;
        public const int EF_EUDL_DG4_TAG = 0x65;
        public const int EF_EUDL_DG5_TAG = 0x67;
        public const int EF_EUDL_DG6_TAG = 0x75;
        public const int EF_EUDL_DG7_TAG = 0x63;
        public const int EF_EUDL_DG8_TAG = 0x76;
        public const int EF_EUDL_DG9_TAG = 0x69;
        public const int EF_EUDL_DG10_TAG = 0x6A;
        public const int EF_EUDL_DG11_TAG = 0x6D;
        public const int EF_EUDL_DG12_TAG = 0x71;
        public const int EF_EUDL_DG13_TAG = 0x6F;
        public const int EF_EUDL_DG14_TAG = 0x6E;
        public const int EF_EUDL_SOD_TAG = 0x77;
        /// <summary>
        /// In the EUDL table the card access file has its own value, 0x31, which none of the
        /// switches here tests.
        /// </summary>
        public const int EF_EUDL_CARD_ACCESS_TAG = 0x31;
        public const int EF_EUDL_CVCA_TAG = 0x42;

        #endregion

        /// <summary>
        /// Raw bytes of the whole file, including its outer tag and length. The data group
        /// integrity check hashes exactly these bytes.
        /// </summary>
        public byte[] FileData { get; protected set; }

        protected LDSFile() {}

        ///<summary>
        ///Initializes a new instance of the LDSFile class with the specified File.
        /// <param name="file"> The file data </param>
        /// </summary>
        public LDSFile(byte[] file)
        {
            FileData = file;
        }

        /// <summary>
        /// Verifies if the data group tag is valid
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool IsValidTag(int tag)
        {
            bool isValid = false;
            bool isEUDL = false;
            switch (tag)
            {
                case EF_COM_TAG:
                case EF_DG1_TAG:
                case EF_DG2_TAG:
                case EF_DG3_TAG:
                case EF_DG4_TAG:
                case EF_DG5_TAG:
                case EF_DG6_TAG:
                case EF_DG7_TAG:
                case EF_DG8_TAG:
                case EF_DG9_TAG:
                case EF_DG10_TAG:
                case EF_DG11_TAG:
                case EF_DG12_TAG:
                case EF_DG13_TAG:
                case EF_DG14_TAG:
                case EF_DG15_TAG:
                case EF_DG16_TAG:
                case EF_SOD_TAG:
                    isValid = true;
                    break;
                default:
                    isValid = false;
                    break;
            }

            // This second switch lists EUDL tags. 0x71 (EUDL DG12) is accepted only through this
            // branch, while 0x42, the CVCA tag, is in neither switch and fails.
            switch (tag)
            {
                case EF_EUDL_COM_TAG:
                case EF_EUDL_DG1_TAG:
                case EF_EUDL_DG4_TAG:
                case EF_EUDL_DG5_TAG:
                case EF_EUDL_DG6_TAG:
                case EF_EUDL_DG7_TAG:
                case EF_EUDL_DG9_TAG:
                case EF_EUDL_DG10_TAG:
                case EF_EUDL_DG11_TAG:
                case EF_EUDL_DG12_TAG:
                case EF_EUDL_DG13_TAG:
                case EF_EUDL_DG14_TAG:
                case EF_EUDL_SOD_TAG:
                    isEUDL = true;
                    break;
                default:
                    isEUDL = false;
                    break;
            }

                // Either flag is enough, so a tag that is valid in one layout is accepted whatever
                // layout the chip uses.
                if (!isValid && !isEUDL) { return false; }
            
               

            return true;
        }

        /// <summary>
        ///Returns the dataGroup number given the tag
        /// <param name="tag"> data group tag to look up </param>
        /// </summary>
        /// <returns></returns>
        public static int LookupDataGroupNumberByTag(int tag)
        {
            // Unmapped tags are returned unchanged, so EF.COM (0x60) gives 96 and EF.SOD (0x77)
            // gives 119. Callers that compare numbers have to filter those values out.
            switch (tag)
            {
                case EF_DG1_TAG: return 1;
                case EF_DG2_TAG: return 2;
                case EF_DG3_TAG: return 3;
                case EF_DG4_TAG: return 4;
                case EF_DG5_TAG: return 5;
                case EF_DG6_TAG: return 6;
                case EF_DG7_TAG: return 7;
                case EF_DG8_TAG: return 8;
                case EF_DG9_TAG: return 9;
                case EF_DG10_TAG: return 10;
                case EF_DG11_TAG: return 11;
                case EF_DG12_TAG: return 12;
                case EF_DG13_TAG: return 13;
                case EF_DG14_TAG: return 14;
                case EF_DG15_TAG: return 15;
                case EF_DG16_TAG: return 16;
                default: return tag;
            }            
        }

        public static int LookupEUDLDataGroupNumberByTag(int tag)
        {
            // Maps EUDL tags to the numbers 1–14. As with the ICAO lookup, anything else,
            // including the COM and SOD tags, comes back as its own value.
            switch (tag)
            {
                case EF_EUDL_DG1_TAG: return 1;
                case EF_EUDL_DG2_TAG: return 2;
                case EF_EUDL_DG3_TAG: return 3;
                case EF_EUDL_DG4_TAG: return 4;
                case EF_EUDL_DG5_TAG: return 5;
                case EF_EUDL_DG6_TAG: return 6;
                case EF_EUDL_DG7_TAG: return 7;
                case EF_EUDL_DG8_TAG: return 8;
                case EF_EUDL_DG9_TAG: return 9;
                case EF_EUDL_DG10_TAG: return 10;
                case EF_EUDL_DG11_TAG: return 11;
                case EF_EUDL_DG12_TAG: return 12;
                case EF_EUDL_DG13_TAG: return 13;
                case EF_EUDL_DG14_TAG: return 14;
                default: return tag;
            }
        }

    }
}

/*
 * Contract for decoding chip data: one method per data group, plus COM and SOD, each reading from
 * a ChipDataReader and adding decoded ChipFieldInfo entries to a caller's list. Helpers map an
 * identifier byte to a ChipDataGroup and build length-mismatch errors.
 */
using System;
using System.Collections.Generic;

namespace CaldaVel.MiteTia.Common
{
    internal interface IChipDataDecoder
    {
        /// <summary>
        /// The list is passed by ref, so an implementation may replace it and the caller must reuse
        /// its variable after the call.
        /// </summary>
        void DecodeCOM(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        /// <summary>
        /// Maps a single identifier byte to the ChipDataGroup it names.
        /// </summary>
        ChipDataGroup GetDataGroupFromIdentifier(byte identifier);

        /// <summary>
        /// Returns the exception rather than throwing it, so a caller writes throw with the result.
        /// </summary>
        Exception GetDataLengthMismatchException(int expectedLength, int actualLength);

        /// <summary>
        /// DG1 through DG15 share one signature, one method per data group number.
        /// </summary>
        void DecodeDG1(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG2(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG3(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG4(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG5(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG6(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG7(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG8(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG9(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG10(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG11(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG12(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG13(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG14(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeDG15(ChipDataReader reader, ref List<ChipFieldInfo> fields);

        void DecodeSOD(ChipDataReader reader, ref List<ChipFieldInfo> fields);
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CaldaVel.Common;


namespace CaldaVel.MiteTia.Common
{
	/// <summary>
	/// The content of one data group read from a document chip: its raw bytes, the fields decoded
	/// from them (ICAO 9303 or EU driving licence encoding) and the results of the chip
	/// authentications the reader attaches to it.
	/// </summary>
	[DebuggerDisplay("DataGroup = {DataGroup}, Result = {Result}")]
	public sealed class ChipData
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly ChipAuthenticationInfo[] _authentications;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly ChipFieldInfo[] _fields;

		/// <summary>
		/// Creates chip data for a data group that holds no bytes (not present or not read).
		/// </summary>
		public ChipData(ChipDataGroup dataGroup, ChipResult result)
			: this(dataGroup, result, null, ChipEncodingStandard.UnDefined)
		{ }

		/// <summary>
		/// Creates chip data for a data group and decodes its bytes.
		/// </summary>
		/// <param name="dataGroup">The data group read.</param>
		/// <param name="result">The result of reading the data group.</param>
		/// <param name="rawData">The bytes of the data group (tag, length and value), or null.</param>
		/// <param name="encodingStandard">The encoding standard of the chip, if known. When it is
		/// not known, the standard is determined from the common data (COM) group.</param>
		public ChipData(ChipDataGroup dataGroup, ChipResult result, byte[] rawData, ChipEncodingStandard encodingStandard)
		{
			DataGroup = dataGroup;
			Result = result;
			RawData = rawData;
			// These must be set before Decode runs below, since Decode reads this value and
			// DataGroup to choose the decoder.
			chipEncodingStandard = encodingStandard;

			// Alias members share a value, and GetValues lists each alias. Distinct leaves one
			// entry per value, six in all.
			_authentications = Enum.GetValues(typeof(ChipAuthentication))
				.Cast<ChipAuthentication>()
				.Distinct()
				.Select(it => new ChipAuthenticationInfo(it))
				.ToArray();

			// Null or empty bytes give no fields, and no decoding is attempted.
			_fields = (rawData == null || rawData.Length == 0) ? new ChipFieldInfo[0] : Decode(rawData);
		}

		/// <summary>
		/// Gets the data group.
		/// </summary>
		public ChipDataGroup DataGroup { get; private set; }

		/// <summary>
		/// Gets the result of reading the data group.
		/// </summary>
		public ChipResult Result { get; private set; }

		/// <summary>
		/// Gets the raw bytes of the data group.
		/// </summary>
		public byte[] RawData { get; private set; }

		/// <summary>
		/// Gets the encoding standard of the chip.
		/// </summary>
		public ChipEncodingStandard chipEncodingStandard { get; private set; }

		/// <summary>
		/// Gets the fields decoded from the data group.
		/// </summary>
		public ChipFieldInfo[] Fields
		{
			get { return _fields; }
		}

		/// <summary>
		/// Gets the chip authentications (one of each kind) and their results.
		/// </summary>
		public ChipAuthenticationInfo[] Authentications
		{
			get { return _authentications; }
		}

		private ChipFieldInfo[] Decode(byte[] rawData)
		{
			var fields = new List<ChipFieldInfo>();
			try
			{
				byte[] content;
				using (var reader = new ChipDataReader(rawData))
				{
					// The outer tag and length are consumed here, so the decoders only see the
					// value bytes.
					reader.ReadTag();
					content = reader.ReadBytes(reader.ReadTagLength());
				}

				// The standard is detected only from the COM group. Other groups with an undefined
				// standard are decoded as ICAO below.
				if (chipEncodingStandard == ChipEncodingStandard.UnDefined && DataGroup == ChipDataGroup.COM)
				{
					// The common data of a driving licence carries tags that an ICAO chip does not.
					if (TryDecode(new ChipDataDecoder_ICAO(), content, ref fields))
					{
						chipEncodingStandard = ChipEncodingStandard.ICAO;
					}
					else
					{
						// A fresh list is needed because the failed ICAO attempt may have added
						// fields before throwing. If EUDL also fails, the standard stays
						// UnDefined.
						fields = new List<ChipFieldInfo>();
						if (TryDecode(new ChipDataDecoder_EUDL(), content, ref fields))
						{
							chipEncodingStandard = ChipEncodingStandard.EUDL;
						}
					}
				}
				else
				{
					IChipDataDecoder decoder = (chipEncodingStandard == ChipEncodingStandard.EUDL) ?
						(IChipDataDecoder)new ChipDataDecoder_EUDL() : new ChipDataDecoder_ICAO();
					TryDecode(decoder, content, ref fields);
				}
			}
			catch (Exception ex)
			{
				// A failure in the outer tag or length is logged, and the fields collected so far
				// are returned. The constructor does not throw for bad data.
				Log.Warning(ex, "ChipData: invalid data group {0}", DataGroup);
			}
			return fields.ToArray();
		}

		private bool TryDecode(IChipDataDecoder decoder, byte[] content, ref List<ChipFieldInfo> fields)
		{
			try
			{
				using (var reader = new ChipDataReader(content))
				{
					// Groups not listed here decode nothing, yet still count as a success.
					switch (DataGroup)
					{
						case ChipDataGroup.COM: decoder.DecodeCOM(reader, ref fields); break;
						case ChipDataGroup.DG1: decoder.DecodeDG1(reader, ref fields); break;
						case ChipDataGroup.DG2: decoder.DecodeDG2(reader, ref fields); break;
						case ChipDataGroup.DG3: decoder.DecodeDG3(reader, ref fields); break;
						case ChipDataGroup.DG4: decoder.DecodeDG4(reader, ref fields); break;
						case ChipDataGroup.DG5: decoder.DecodeDG5(reader, ref fields); break;
						case ChipDataGroup.DG6: decoder.DecodeDG6(reader, ref fields); break;
						case ChipDataGroup.DG7: decoder.DecodeDG7(reader, ref fields); break;
						case ChipDataGroup.DG8: decoder.DecodeDG8(reader, ref fields); break;
						case ChipDataGroup.DG9: decoder.DecodeDG9(reader, ref fields); break;
						case ChipDataGroup.DG10: decoder.DecodeDG10(reader, ref fields); break;
						case ChipDataGroup.DG11: decoder.DecodeDG11(reader, ref fields); break;
						case ChipDataGroup.DG12: decoder.DecodeDG12(reader, ref fields); break;
						case ChipDataGroup.DG13: decoder.DecodeDG13(reader, ref fields); break;
						case ChipDataGroup.DG14: decoder.DecodeDG14(reader, ref fields); break;
						case ChipDataGroup.DG15: decoder.DecodeDG15(reader, ref fields); break;
						case ChipDataGroup.SOD: decoder.DecodeSOD(reader, ref fields); break;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Log.Debug("ChipData: {0} decoder failed on data group {1} ({2})", decoder.GetType().Name, DataGroup, ex.Message);
				return false;
			}
		}
	}
}

/*
 * Holds one barcode read from a document: the side it came from, its type, its size and the raw
 * bytes, all fixed at construction because the setters are private.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;


namespace CaldaVel.MiteTia.Common
{
	[DebuggerDisplay("{DebuggerDisplay}")]
	public sealed class BarcodeData
	{
		public BarcodeData(DocumentSide side, DocumentBarcodeType type, SizeF size, byte[] rawData)
		{
			// Null raw data is refused, but an empty array is accepted.
			if (rawData == null) {
				throw new ArgumentNullException("rawData");
			}
			Side = side;
			Type = type;
			Size = size;
			RawData = rawData;
		}
		public byte[] RawData { get; private set; }
		public DocumentSide Side { get; private set; }
		public SizeF Size { get; private set; }
		public DocumentBarcodeType Type { get; private set; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never), Obfuscation(Exclude = true)]
		private string DebuggerDisplay
		{
			get { return string.Format("Side = {0}, Type = {1}", Side, Type); }
		}
	}
}

using System;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using System.Reflection;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// The FieldDecoder is a field formatter that is used to decode the value in the field 
	/// with one of the custom decoding methods
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude = true)]
	internal sealed class FieldDecoder : IFieldFormatter
	{
		#region private methods

		private static byte[] decodeCostaRicaBarcode(object fieldValue)
		{
			Log.Debug("FieldDecrypter: Decoding Costa Rica identification card barcode");

			byte[] resultArray = null;

			try
			{
				// cast value as an array of bytes
				if (fieldValue.GetType() != typeof(byte[]))
				{
					Log.Error("FieldDecoder: Costa Rica barcode must be of byte array type");
					return null;
				}
				// The cast makes no copy, so the XOR below rewrites the same array that the field
				// value holds.
				resultArray = fieldValue as byte[];

				// do the costa rica bit shifting
				byte[] key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; // KEY_PLACEHOLDER
				// The key repeats by index modulo its 17-byte length, so byte 20 uses key[3].
				for (int i = 0; i < resultArray.Length; i++)
				{
					var index = i % key.Length;
					resultArray[i] = (byte)(resultArray[i] ^ key[index]);
				}
			}
			catch (Exception ex)
			{
				// resultArray is still returned after a failure. It is null only if the failure
				// came before the cast.
				Log.Error(ex, "FieldDecoder: Failed to decode Costa Rica barcode");
			}

			return resultArray;
		}

		#endregion


		#region IFieldFormatter Members

		public FieldDecoder(ISettingCollection settings)
		{ }

		/// <summary>
		/// Format the field specified
		/// </summary>
		public void FormatField(IDocument document, DocumentField field, ISettingCollection settings, IAuditEntry audit)
		{
			Log.Debug("Formatting field {0}", field.LibraryField.Name);

			// store null value in audit
			audit.SetPropertyValue(Audit.IsNull, (field.Value == null));


			// did we get a value
			if (field.Value == null)
			{
				// The audit records the null flag before this early return, so skipped fields
				// still leave an entry.
				Log.Debug("FieldDecrypter: Skipping format of null field");
				return;
			}

			FieldDecoderInfo decodeInfo = new FieldDecoderInfo(settings);

			switch (decodeInfo.DecodingMethod)
			{
				// decrypt the barcode with the Costa Rica special sauce
				case "CostaRicaIdentificationCard":

					// The decoder returns null when the value is not a byte array.
					field.Value = decodeCostaRicaBarcode(field.Value);
					break;

				default:

					// An unknown or empty method name clears the value instead of leaving it
					// undecoded.
					Log.Warning("Undefined decoding method {0}", decodeInfo.DecodingMethod);
					field.Value = null;
					break;
			}
		}
		#endregion
	}
}

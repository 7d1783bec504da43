/*
 * Decodes the binary content of chip data groups into flat lists of ChipFieldInfo entries, where
 * nested structures become entries whose value is an array of further entries. Each group method
 * reads from a ChipDataReader placed over one group and appends to the caller's list. Biometric
 * groups descend from an outer tag wrapper to a template count, then to each template's header and
 * data block, then to facial or finger image records and feature points. Each level opens its own
 * ChipDataReader over the byte array read for it. Structural errors surface as
 * InvalidDataException.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using CaldaVel.Common.Data;


namespace CaldaVel.MiteTia.Common
{
	/// <summary>
	/// Most group methods here are empty and add nothing, so a decoder built on this base reports
	/// only the groups it overrides; the fields list is passed by ref but is only appended to.
	/// </summary>
	internal class ChipDataDecoderBase : IChipDataDecoder
	{
		public virtual void DecodeCOM(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG1(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		/// <summary>
		/// The base knows no identifiers, so every byte leads to InvalidDataException quoting it in
		/// two hex digits, e.g. 0x61 gives [61].
		/// </summary>
		public virtual ChipDataGroup GetDataGroupFromIdentifier(byte identifier)
		{
			throw new InvalidDataException(string.Format("Unsupported data group identifier [{0:X2}]", identifier));
		}
		/// <summary>
		/// The key is not parsed into parts: all remaining bytes are decoded as ASN.1 and the
		/// formatted tree text becomes the field value.
		/// </summary>
		public virtual void DecodeDG14(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			string value = Asn1Decoder.Decode(reader.ReadBytes(reader.RemainingLength)).Format();
			fields.Add(new ChipFieldInfo(ChipField.ChipAuthenticationPublicKeyInformation, value));
		}
		/// <summary>
		/// Same steps as DecodeDG14, stored under the active authentication field instead.
		/// </summary>
		public virtual void DecodeDG15(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{			
			string value = Asn1Decoder.Decode(reader.ReadBytes(reader.RemainingLength)).Format();
			fields.Add(new ChipFieldInfo(ChipField.ActiveAuthenticationPublicKeyInformation, value));			
		}
		/// <summary>
		/// Walks a tag stream: tag 2 carries a one-byte template count followed by that many 0x7F60
		/// templates, and 0x7F61 is an outer wrapper whose contents are parsed in place. The
		/// Templates field it adds holds one Template entry per template, each carrying the fields
		/// from the private DecodeBiometricTemplate.
		/// </summary>
		public virtual void DecodeBiometricTemplate(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			while (reader.RemainingLength > 0) {
				short tag = reader.ReadTag();
				switch (tag) {
					case 2: {
							short length = reader.ReadTagLength();
							// The count must take exactly one byte, so at most 255 templates; a
							// count of zero still adds an empty Templates field.
							if (length != 1) {
								throw GetUnexpectedTagLengthException(1, length);
							}
							var templates = new List<ChipFieldInfo>();
							byte count = reader.ReadByte();
							for (int n = 0; n < count; n++) {
								tag = reader.ReadTag();
								switch (tag) {
									case 0x7F60: {
											short templateTagLength = reader.ReadTagLength();
											// ReadDataBytes clamps to the bytes left, so an
											// overlong length yields only the remaining bytes
											// instead of reading past the end.
											byte[] templateTagValue = ReadDataBytes(reader, templateTagLength);
											templates.Add(new ChipFieldInfo(ChipField.Template, DecodeBiometricTemplate(templateTagValue)));
										}
										break;
									default:
										throw GetUnexpectedDataTagException(tag);
								}
							}
							fields.Add(new ChipFieldInfo(ChipField.Templates, templates.ToArray()));
						}
						break;
					// Only the wrapper's header is consumed, and continue resumes the while loop
					// so its inner tags are read next. The wrapper must span exactly the rest of
					// the data: length 120 with 120 bytes left passes, while 119 throws.
					case 0x7F61: {
							short length = reader.ReadTagLength();
							if (length == reader.RemainingLength) continue;
							throw GetDataLengthMismatchException(length, reader.RemainingLength);
						}
					default:
						throw GetUnexpectedDataTagException(tag);
				}
			}
		}
		/// <summary>
		/// Parses the same tag layout as DecodeBiometricTemplate line for line, so a change to one
		/// is not picked up by the other.
		/// </summary>
		public virtual void DecodeDG3(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			while (reader.RemainingLength > 0) {
				short tag = reader.ReadTag();
				switch (tag) {
					case 2: {
							short length = reader.ReadTagLength();
							if (length != 1) {
								throw GetUnexpectedTagLengthException(1, length);
							}
							var templates = new List<ChipFieldInfo>();
							byte count = reader.ReadByte();
							for (int n = 0; n < count; n++) {
								tag = reader.ReadTag();
								switch (tag) {
									case 0x7F60: {
											short templateTagLength = reader.ReadTagLength();
											byte[] templateTagValue = ReadDataBytes(reader, templateTagLength);
											templates.Add(new ChipFieldInfo(ChipField.Template, DecodeBiometricTemplate(templateTagValue)));
										}
										break;
									default:
										throw GetUnexpectedDataTagException(tag);
								}
							}
							fields.Add(new ChipFieldInfo(ChipField.Templates, templates.ToArray()));
						}
						break;
					case 0x7F61: {
							short length = reader.ReadTagLength();
							if (length == reader.RemainingLength) continue;
							throw GetDataLengthMismatchException(length, reader.RemainingLength);
						}
					default:
						throw GetUnexpectedDataTagException(tag);
				}
			}
		}
		/// <summary>
		/// Reads the whole object as ASN.1 and reports only a signer common name. From the node
		/// found for mRTDSignatureData it goes to the parent and takes the first child subtree,
		/// which may be that node itself, that contains a commonName OID.
		/// </summary>
		public virtual void DecodeSOD(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			byte[] bytes = reader.ReadBytes(reader.RemainingLength);
			var asn1root = Asn1Decoder.Decode(bytes);
			Asn1Node signatureNode = asn1root.FindOidNodeByName("mRTDSignatureData");
			// When either lookup returns null, no field is added and nothing throws.
			if (signatureNode != null) {
				Asn1Node commonNameNode = signatureNode.Parent.Nodes.FirstOrDefault(it => it.FindOidNodeByName("commonName") != null);
				if (commonNameNode != null) {
					// The content of that subtree's first child becomes the field value.
					fields.Add(new ChipFieldInfo(ChipField.DocumentSignerCertificate, commonNameNode.Nodes[0].Content));
				}
			}
		}
		public virtual void DecodeDG2(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG4(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG5(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG6(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG7(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG8(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG9(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG10(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG11(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG12(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		public virtual void DecodeDG13(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
		}
		/// <summary>
		/// Weighted check digit: weights cycle 7, 3, 1 by character position. After upper-casing,
		/// digits count as their value, letters as A=10, B=11 and so on, and any other character
		/// counts as 0. Example "AB2": 10*7 + 11*3 + 2*1 = 105, so it is valid only for checkDigit
		/// 5. The digit is compared as a number from 0 to 9, not as an ASCII character.
		/// </summary>
		protected static bool GetIsCheckDigitValid(string data, byte checkDigit)
		{
			int value = 0;
			int position = 0;
			string upperCaseData = data.ToUpper(CultureInfo.InvariantCulture);
			foreach (char character in upperCaseData) {
				int weight;
				switch (position % 3) {
					case 0:
						weight = 7;
						break;
					case 1:
						weight = 3;
						break;
					default:
						weight = 1;
						break;
				}
				if (char.IsLetter(character)) {
					value += ((int)character - 'A' + 10) * weight;
				}
				else if (char.IsNumber(character)) {
					value += ((int)character - '0') * weight;
				}
				// Position advances for every character, including those that add nothing, so
				// filler characters still shift the weights of the characters after them.
				position++;
			}
			return (value % 10 == checkDigit);
		}
		/// <summary>
		/// Returns the exception instead of throwing it, so callers use it in a throw statement;
		/// the same holds for the two helpers below.
		/// </summary>
		public Exception GetDataLengthMismatchException(int expectedLength, int actualLength)
		{
			string message = string.Format("Data length mismatch (expected={0} bytes, actual={1} bytes)", expectedLength, actualLength);
			return new InvalidDataException(message);
		}
		public Exception GetUnexpectedDataTagException(short tag)
		{
			// Tags above 255 print as four hex digits and the rest as two: 0x7F60 becomes 7F60,
			// 0x80 becomes 80.
			string identifierString = string.Format((tag > 255) ? "{0:X4}" : "{0:X2}", tag);
			return new InvalidDataException(string.Format("Unexpected data tag (value={0})", identifierString));
		}
		public Exception GetUnexpectedTagLengthException(short expectedLength, short actualLength)
		{
			string message = string.Format("Unexpected tag length (expected={0} bytes, actual={1} bytes)", expectedLength, actualLength);
			return new InvalidDataException(message);
		}
		/// <summary>
		/// Decodes one template's content. Tags 0x7F2E or 0x5F2E hold the biometric data block, and
		/// 0xA1 or 0xA2 hold a header of small tagged values. Fields from both are appended to one
		/// flat array in the order they are met.
		/// </summary>
		private ChipFieldInfo[] DecodeBiometricTemplate(byte[] data)
		{
			var fields = new List<ChipFieldInfo>();
			using (var reader = new ChipDataReader(data)) {
				while (reader.RemainingLength > 0) {
					short tag = reader.ReadTag();
					switch (tag) {
						case 0x7F2E:
						case 0x5F2E: {
							short length = reader.ReadTagLength();
							// The data block must run exactly to the end of the template, so it
							// has to be the template's last element.
							if (length != reader.RemainingLength) {
								throw GetDataLengthMismatchException(length, reader.RemainingLength);
							}
							// A four-byte format identifier and a four-byte version; the
							// identifier chooses the layout below, and any value other than the
							// two handled ones throws.
							string magicNumber = reader.ReadString(4);
							string dataVersion = reader.ReadString(4);							
							fields.Add(new ChipFieldInfo(ChipField.DataVersion, dataVersion));
							var images = new List<ChipFieldInfo>();
							switch (magicNumber) {
								case "FAC":
									// Skips four bytes, then reads a 16-bit image count.
									reader.ReadBytes(4);
									short imageCount = reader.ReadInt16();											
									for (int i = 0; i < imageCount; i++) {
										// Each record length counts its own 4-byte length field,
										// so 4 is subtracted: a stored 1004 reads the next 1000
										// bytes as one facial image record.
										int length2 = reader.ReadInt32() - 4;
										byte[] data2 = ReadDataBytes(reader, length2);
										images.Add(new ChipFieldInfo(ChipField.Image, DecodeFacialImage(data2)));
									}
									break;
								case "FIR": {
									// Skips six bytes, then reads the general header in a fixed
									// order; the image count read here is used only after the rest
									// of the header has been read.
									reader.ReadBytes(6);
									byte[] vendorId = reader.ReadBytes(2);
									fields.Add(new ChipFieldInfo(ChipField.VendorId, vendorId));
									byte[] scannerId = reader.ReadBytes(2);
									fields.Add(new ChipFieldInfo(ChipField.ScannerId, scannerId));
									byte imageCount2 = reader.ReadByte();
									byte scaleUnits = reader.ReadByte();
									fields.Add(new ChipFieldInfo(ChipField.ScaleUnits, scaleUnits));
									short scanHorizontalResolution = reader.ReadInt16();
									fields.Add(new ChipFieldInfo(ChipField.HorizontalScanResolution, scanHorizontalResolution));
									short scanVerticalResolution = reader.ReadInt16();
									fields.Add(new ChipFieldInfo(ChipField.VerticalScanResolution, scanVerticalResolution));
									short imageHorizontalResolution = reader.ReadInt16();
									fields.Add(new ChipFieldInfo(ChipField.HorizontalImageResolution, imageHorizontalResolution));
									short imageVerticalResolution = reader.ReadInt16();
									fields.Add(new ChipFieldInfo(ChipField.VerticalImageResolution, imageVerticalResolution));
									byte pixelDepth = reader.ReadByte();
									fields.Add(new ChipFieldInfo(ChipField.PixelDepth, pixelDepth));
									byte compressionAlgorithm = reader.ReadByte();
									// Compression codes 1 to 5 map to an encoding; 0 or any code
									// above 5 throws, which stops the whole template.
									switch (compressionAlgorithm) {
										case 0x01: fields.Add(new ChipFieldInfo(ChipField.ImageEncoding, ChipImageEncoding.Bmp)); break;
										case 0x02: fields.Add(new ChipFieldInfo(ChipField.ImageEncoding, ChipImageEncoding.Wsq)); break;
										case 0x03: fields.Add(new ChipFieldInfo(ChipField.ImageEncoding, ChipImageEncoding.Jpeg)); break;
										case 0x04: fields.Add(new ChipFieldInfo(ChipField.ImageEncoding, ChipImageEncoding.Jpeg2000)); break;
										case 0x05: fields.Add(new ChipFieldInfo(ChipField.ImageEncoding, ChipImageEncoding.Png)); break;
										default: throw new InvalidDataException("Unsupported finger image compression algorithm (" + compressionAlgorithm + ")");
									}
									byte[] reserved = reader.ReadBytes(2);
									fields.Add(new ChipFieldInfo(ChipField.Reserved, reserved));
									for (int i = 0; i < imageCount2; i++) {									
										int length2 = reader.ReadInt32() - 4;
										byte[] data2 = ReadDataBytes(reader, length2);
										images.Add(new ChipFieldInfo(ChipField.Image, DecodeFingerImage(data2)));
									}
									break; }
								default:
									throw new InvalidDataException(string.Format("Unsupported biometric format (identifier={0})", magicNumber));
							}
							// Images is added even when the count was zero, as an empty array.
							fields.Add(new ChipFieldInfo(ChipField.Images, images.ToArray()));
						}
						break;
						case 0xA1:
						case 0xA2: {
							// End of the header block: the stream position is taken before
							// ReadTagLength consumes the length bytes, because operands are
							// evaluated left to right, and the length is added to it.
							long offset = reader.BaseStream.Position + reader.ReadTagLength();
							// Stops at the block end or at the end of the data, whichever comes
							// first.
							while (reader.BaseStream.Position < offset && reader.RemainingLength > 0) {
								// InvalidDataException, raised for an unknown tag, is rethrown.
								// Any other failure, such as a date that does not match its
								// pattern or a version string shorter than two characters, is
								// swallowed. That string has already been read, so only that field
								// is left out and the loop moves to the next element.
								try {
									tag = reader.ReadTag();
									switch (tag) {
										case 0x80: {
												string headerVersion = reader.ReadStringFromBytes(false);
												// A string such as "0102" becomes Version 1.2, built
												// from its first two characters and the rest.
												fields.Add(new ChipFieldInfo(ChipField.HeaderVersion, new Version(string.Format("{0}.{1}", headerVersion.Substring(0, 2), headerVersion.Substring(2)))));
											}
											break;
										case 0x81: {
												string biometricType = reader.ReadStringFromBytes(false);
												fields.Add(new ChipFieldInfo(ChipField.BiometricType, biometricType));
											}
											break;
										case 0x82: {
											    string biometricSubType = reader.ReadStringFromBytes(false);
												fields.Add(new ChipFieldInfo(ChipField.BiometricSubType, biometricSubType));
											}
											break;
										case 0x83: {
											    string creationDateAndTime = reader.ReadStringFromBytes(true);
												// The text must match yyyyMMddHHmmss exactly under
												// the invariant culture; otherwise ParseExact throws
												// and the catch below skips the field.
												fields.Add(new ChipFieldInfo(ChipField.CreationDateAndTime, DateTime.ParseExact(creationDateAndTime, "yyyyMMddHHmmss", CultureInfo.InvariantCulture)));
											}
											break;
										case 0x84: {
											    string creatorIdentifier = reader.ReadStringFromBytes(false);
												fields.Add(new ChipFieldInfo(ChipField.BiometricReferenceCreator, creatorIdentifier));
											}
											break;
										case 0x85: {
											    string validityPeriod = reader.ReadStringFromBytes(true);
												// The first eight characters give the start and the
												// remainder gives the end, each as yyyyMMdd. If the
												// end fails to parse, only the start field has been
												// added.
												fields.Add(new ChipFieldInfo(ChipField.ValidityPeriodFrom, DateTime.ParseExact(validityPeriod.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture)));
												fields.Add(new ChipFieldInfo(ChipField.ValidityPeriodThrough, DateTime.ParseExact(validityPeriod.Substring(8), "yyyyMMdd", CultureInfo.InvariantCulture)));
											}
											break;
										case 0x86: {
											    string productIdentifier = reader.ReadStringFromBytes(false);
												fields.Add(new ChipFieldInfo(ChipField.ProductIdentifier, productIdentifier));
											}
											break;
										case 0x87: {
											    string formatOwner = reader.ReadStringFromBytes(false);
												fields.Add(new ChipFieldInfo(ChipField.FormatOwner, formatOwner));
											}
											break;
										case 0x88: {
											    string formatType = reader.ReadStringFromBytes(false);
												fields.Add(new ChipFieldInfo(ChipField.FormatType, formatType));
											}
											break;
										case 0x90: {
											    string biometricReferenceIdentifier = reader.ReadStringFromBytes(false);
												fields.Add(new ChipFieldInfo(ChipField.BiometricReferenceIdentifier, biometricReferenceIdentifier));
											}
											break;
										case 0x91: {
										 	string matchingParametersPrimitive = reader.ReadStringFromBytes(false);
												fields.Add(new ChipFieldInfo(ChipField.MatchingParametersPrimitive, matchingParametersPrimitive));
											}
											break;
										case 0xB1: {
												string matchingParametersConstructed = reader.ReadStringFromBytes(false);
												fields.Add(new ChipFieldInfo(ChipField.MatchingParametersConstructed, matchingParametersConstructed));
											}
											break;
										default:
											throw GetUnexpectedDataTagException(tag);
									}
								}
								catch (InvalidDataException) {
									throw;
								}
								catch {
								}
							}
						} 
						break;
					default:
						throw GetUnexpectedDataTagException(tag);
				}
			}
			}
			return fields.ToArray();
		}
		/// <summary>
		/// Reads a fixed-order facial record: a 16-bit feature point count, then one byte each for
		/// gender, eye colour and hair colour, a three-byte feature mask, a 16-bit expression and
		/// six one-byte pose values. Then come 8 bytes per feature point, image type, encoding,
		/// size, colour space, source, device type and quality, and all bytes left are the image.
		/// The enum casts accept any value without checking that it is defined.
		/// </summary>
		private static ChipFieldInfo[] DecodeFacialImage(byte[] data)
		{
			var fields = new List<ChipFieldInfo>();
			using (var reader = new ChipDataReader(data)) {
				short featurePointCount = reader.ReadInt16();
				var gender = (Gender)reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.Gender, gender));
				var color = (EyeColor)reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.EyeColor, color));
				var color2 = (HairColor)reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.HairColor, color2));
				var mask = (FeatureMask)reader.ReadByteMask(3);
				fields.Add(new ChipFieldInfo(ChipField.FeatureMask, mask));
				var expression = (Expression)reader.ReadInt16();
				fields.Add(new ChipFieldInfo(ChipField.Expression, expression));
				byte poseAngleYaw = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.PoseAngleYaw, poseAngleYaw));
				byte poseAnglePitch = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.PoseAnglePitch, poseAnglePitch));
				byte poseAngleRoll = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.PoseAngleRoll, poseAngleRoll));
				byte poseAngleUncertaintyYaw = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.PoseAngleUncertaintyYaw, poseAngleUncertaintyYaw));
				byte poseAngleUncertaintyPitch = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.PoseAngleUncertaintyPitch, poseAngleUncertaintyPitch));
				byte poseAngleUncertaintyRoll = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.PoseAngleUncertaintyRoll, poseAngleUncertaintyRoll));
				var featurePoints = new List<ChipFieldInfo>();
				// The count was read at the start, but the points sit after the pose bytes; a
				// negative count skips the loop.
				for (int i = 0; i < featurePointCount; i++) {
					byte[] data2 = reader.ReadBytes(8);
					featurePoints.Add(new ChipFieldInfo(ChipField.FeaturePoint, DecodeFeaturePoint(data2)));
				}
				fields.Add(new ChipFieldInfo(ChipField.FeaturePoints, featurePoints.ToArray()));
				var type = (FaceImageType)reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.FaceImageType, type));
				byte imageEncoding = reader.ReadByte();
				// Only codes 0 and 1 are accepted; this mapping differs from the finger header,
				// where code 3 means JPEG.
				switch (imageEncoding) {
					case 0x00: fields.Add(new ChipFieldInfo(ChipField.ImageEncoding, ChipImageEncoding.Jpeg)); break;
					case 0x01: fields.Add(new ChipFieldInfo(ChipField.ImageEncoding, ChipImageEncoding.Jpeg2000)); break;
					default: throw (new InvalidDataException("Unsupported facial image encoding (" + imageEncoding + ")"));
				}
				short width = reader.ReadInt16();
				fields.Add(new ChipFieldInfo(ChipField.ImageWidth, width));
				short height = reader.ReadInt16();
				fields.Add(new ChipFieldInfo(ChipField.ImageHeight, height));
				var colorSpace = (ChipImageColorSpace)reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.ImageColorSpace, colorSpace));
				var source = (ChipImageSource)reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.ImageSource, source));
				short deviceType = reader.ReadInt16();
				fields.Add(new ChipFieldInfo(ChipField.DeviceType, deviceType));
				short quality = reader.ReadInt16();
				fields.Add(new ChipFieldInfo(ChipField.Quality, quality));			
				// Everything after the fixed header is taken as image data, so trailing bytes
				// cannot be told apart from the image.
				int length = reader.RemainingLength;
				byte[] imageData = reader.ReadBytes(length);
				fields.Add(new ChipFieldInfo(ChipField.Image, imageData));
			}
			return fields.ToArray();
		}
		/// <summary>
		/// Reads one finger image record: a position code, view count and number, quality,
		/// impression type, two 16-bit line lengths and a reserved byte, then the image bytes up to
		/// the end.
		/// </summary>
		private static ChipFieldInfo[] DecodeFingerImage(byte[] data)
		{
			var fields = new List<ChipFieldInfo>();
			using(var reader = new ChipDataReader(data)) {
				byte fingerPosition = reader.ReadByte();
				// Codes 0 to 15 each map to one ChipFingerPosition; any other code throws
				// InvalidDataException, which aborts the whole template.
				switch (fingerPosition) {
					case 0: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.Unknown)); break;
					case 1: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.RightThumb)); break;
					case 2: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.RightIndexFinger)); break;
					case 3: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.RightMiddleFinger)); break;
					case 4: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.RightRingFinger)); break;
					case 5: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.RightLittleFinger)); break;
					case 6: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.LeftThumb)); break;
					case 7: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.LeftIndexFinger)); break;
					case 8: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.LeftMiddleFinger)); break;
					case 9: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.LeftRingFinger)); break;
					case 10: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.LeftLittleFinger)); break;
					case 11: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.PlainRightThumb)); break;
					case 12: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.PlainLeftThumb)); break;
					case 13: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.PlainRightFourFingers)); break;
					case 14: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.PlainLeftFourFingers)); break;
					case 15: fields.Add(new ChipFieldInfo(ChipField.FingerPosition, ChipFingerPosition.PlainThumbs)); break;
					default: throw (new InvalidDataException("Unsupported finger position (" + fingerPosition + ")"));
				}
				byte viewCount = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.ViewCount, viewCount));
				byte viewNumber = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.ViewNumber, viewNumber));
				byte imageQuality = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.ImageQuality, imageQuality));
				byte impressionType = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.ImpressionType, impressionType));
				short horizontalLineLength = reader.ReadInt16();
				fields.Add(new ChipFieldInfo(ChipField.HorizontalLineLength, horizontalLineLength));
				short verticalLineLength = reader.ReadInt16();
				fields.Add(new ChipFieldInfo(ChipField.VerticalLineLength, verticalLineLength));
				byte reserved = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.Reserved, reserved));
				int length = reader.RemainingLength;
				byte[] imageData = reader.ReadBytes(length);
				fields.Add(new ChipFieldInfo(ChipField.Image, imageData));
			}
			return fields.ToArray();
		}
		/// <summary>
		/// Does no parsing: the whole array is reported as a JPEG image exactly as given.
		/// </summary>
		protected static ChipFieldInfo[] DecodeDisplayedImage(byte[] data)
		{
			var fields = new List<ChipFieldInfo>();
			using (var reader = new ChipDataReader(data)) {
				fields.Add(new ChipFieldInfo(ChipField.ImageEncoding, ChipImageEncoding.Jpeg));
				fields.Add(new ChipFieldInfo(ChipField.Image, data));
			}
			return fields.ToArray();
		}
		/// <summary>
		/// Decodes one 8-byte feature point: type and code bytes, two 16-bit coordinates and two
		/// reserved bytes, matching the 8-byte slices DecodeFacialImage passes in.
		/// </summary>
		private static ChipFieldInfo[] DecodeFeaturePoint(byte[] data)
		{
			var fields = new List<ChipFieldInfo>();
			using(var reader = new ChipDataReader(data)) {
				byte type = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.Type, type));
				byte code = reader.ReadByte();
				fields.Add(new ChipFieldInfo(ChipField.Code, code));
				short horizontalPosition = reader.ReadInt16();
				fields.Add(new ChipFieldInfo(ChipField.HorizontalPosition, horizontalPosition));
				short verticalPosition = reader.ReadInt16();
				fields.Add(new ChipFieldInfo(ChipField.VerticalPosition, verticalPosition));
				byte[] reserved = reader.ReadBytes(2);
				fields.Add(new ChipFieldInfo(ChipField.Reserved, reserved));
			}
			return fields.ToArray();
		}
		/// <summary>
		/// Rejects a negative length and clamps a longer one to what is left: length 100 with 60
		/// bytes remaining returns 60 bytes. A negative length can arise from a record length below
		/// 4 once 4 is subtracted.
		/// </summary>
		private static byte[] ReadDataBytes(ChipDataReader reader, int length)
		{
			if (length < 0) {
				throw new InvalidDataException(string.Format("Invalid data length ({0} bytes)", length));
			}
			int remaining = reader.RemainingLength;
			return reader.ReadBytes(Math.Min(length, remaining));
		}
	}
}

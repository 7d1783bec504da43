using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Modules.RF;
using TORRADOR.Readers.Modules.Swipe;
using TORRADOR.Readers.Interop;

namespace TORRADOR.Readers.Interop
{
    /// <summary>
    /// Static helpers that move data between the native reader DLL and managed types. Pointer
    /// readers return a default value for a zero pointer instead of throwing, except where a method
    /// notes otherwise.
    /// </summary>
    sealed class Marshaller
    {

        #region Public
        #region Methods
        #region Static
        /// <summary>
        /// Checks to ensure that the DLL wrapper properly implements a high level enum.
        /// </summary>
        /// <param name="DLLCount">Number of elements in DLL enum</param>
        /// <param name="assemblyCount">Numer of elements in Assembly enum</param>
        /// <param name="enumName">Name of enum checked (for logging purpose only)</param>
        internal static bool CheckEnumCount(int DLLCount, int assemblyCount, string enumName)
        {
            // A mismatch is only logged and reported through the return value. The caller decides
            // whether to stop.
            bool result = true;
            if (DLLCount != assemblyCount)
            {
                Reader.LogMessage(1, -1, "Initialise",
                    enumName + " count mismatch. HighLevel DLL Count: " + DLLCount.ToString() + " Assembly DLL Count: " + assemblyCount.ToString());
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Creates a pinned ANSI string
        /// </summary>
        /// <param name="value">ANSI string</param>
        /// <returns>GCHandle of pinned ANSI string</returns>
        internal static GCHandle CreatePinnedAnsiString(string aValue)
        {
            // The byte array stays pinned, and its address stays valid, until the handle is freed.
            // The caller owns the handle and must free it, for example through FreeGCHandles.
            return GCHandle.Alloc(StringToAnsi(aValue), GCHandleType.Pinned);
        }

        /// <summary>
        /// A null string yields an unallocated handle and IntPtr.Zero, so native code receives a
        /// null pointer. FreeGCHandles skips unallocated handles, so both outcomes can be passed to
        /// it.
        /// </summary>
        internal static void CreatePinnedAnsiString(string StrValue, out GCHandle GCHandle, out IntPtr PinnedAddress)
        {
            if (StrValue != null)
            {
                GCHandle = CreatePinnedAnsiString(StrValue);
                PinnedAddress = GCHandle.AddrOfPinnedObject();
            }
            else
            {
                // AddrOfPinnedObject would throw on this unallocated handle, which is why the
                // address is set directly.
                GCHandle = new GCHandle();
                PinnedAddress = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Converts a Unicode string to ANSI
        /// </summary>
        /// <param name="value">Unicode string</param>
        /// <returns>ANSI string</returns>
        internal static byte[] StringToAnsi(string original)
        {
            // Each UTF-16 code unit is cast to a byte, keeping only its low 8 bits. No code page
            // mapping is applied. "AB" becomes { 0x41, 0x42, 0x00 }, one byte longer than the
            // string for the terminator. A null string throws.
            byte[] bytes = new byte[original.Length + 1];
            for (int i = 0; i < original.Length; i++)
                bytes[i] = (byte)original[i];

            //Ensure null terminated
            bytes[original.Length] = 0x00;

            return bytes;
        }

        /// <summary>
        /// Converts a byte array to C# stirng using .Net Unicode encoding. 
        /// </summary>
        /// <param name="value">byte[] array</param>
        /// <returns>Unicode C# string</returns>
        internal static string ByteArrayToUnicode(byte[] aData)
        {
            // convert Byte[] to Data String
            string itemToString = System.Text.Encoding.Unicode.GetString(aData, 0, aData.Length);

            RemoveTrailingNullTerminaters(ref itemToString);
            return itemToString;
        }

        /// <summary>
        /// Strip trailing null terminators ('\0' in C#) from the end of a string, so that
        /// we can shape that string later (.Trim will not work as trailing nulls will
        /// prevent trimming of actual white spaces).
        /// </summary>
        /// <param name="aString">string passed in by reference which will be truncated from the first null terminator it encounters</param>
        internal static void RemoveTrailingNullTerminaters(ref string aString)
        {
            // remove \0 - we don't want these in our strings and they will count toward the length of teh string
            // which would mean that Trim() will not remove spaces from the end of a string with \0 at the end
            // EX "John  \0\0" will not be trimmed - but "John\0\0" needs to be trimmed, compare length
            int nullTerminatorPosition = aString.IndexOf('\0');
            // The cut is made at the first '\0', not only at trailing ones, so "AB\0CD" becomes
            // "AB". A string with no '\0' is left unchanged. A null string throws.
            if (nullTerminatorPosition == 0)
            {
                aString = "";
            }
            else if (nullTerminatorPosition > 0)
            {
                aString = aString.Substring(0, nullTerminatorPosition);
            }
        }

        /// <summary>
        /// Free all GC handles
        /// </summary>
        /// <param name="handles">Array of GC handles</param>
        internal static void FreeGCHandles(params GCHandle[] aHandles)
        {
            // A null or empty argument list does nothing. Unallocated handles, such as those from
            // a null string, are skipped.
            if (aHandles != null && aHandles.Length > 0)
            {
                foreach (GCHandle arg in aHandles)
                {
                    // GCHandle is a struct, so Free acts on a copy. The caller's array still
                    // reports IsAllocated afterwards, so each handle must be passed here only
                    // once.
                    if (arg.IsAllocated)
                        arg.Free();
                }
            }
        }
        #endregion

        #region PtrToManaged object
        /// <summary>
        /// Converts the given integer pointer to an ANSI string
        /// </summary>
        /// <param name="dataPtr">ANSI string memory pointer</param>
        /// <param name="dataLength">Length of string in bytes</param>
        /// <returns>Managed ANSI string</returns>
        internal static string PtrToAsciiString(IntPtr aDataPtr, int dataLength)
        {
            string result = string.Empty;
            // A zero pointer or a non-positive length gives an empty string, not null.
            if (aDataPtr != IntPtr.Zero && dataLength > 0)
            {
                byte[] bytesArray = PtrToByteArray(aDataPtr, dataLength);
                // Code page 1252 maps each byte to exactly one character, so the text is never
                // longer than dataLength.
                result = System.Text.Encoding.GetEncoding(1252).GetString(bytesArray);
                RemoveTrailingNullTerminaters(ref result);
            }
            return result;
        }

        /// <summary>
        /// Converts the given integer pointer to an Unicode string
        /// </summary>
        /// <param name="dataPtr">Unicode string memory pointer</param>
        /// <param name="dataLength">Length of string in bytes</param>
        /// <returns>Managed Unicode string</returns>
        internal static string PtrToUnicodeString(IntPtr aDataPtr, int dataLength)
        {
            string result = string.Empty;
            if (aDataPtr != IntPtr.Zero && dataLength > 0)
            {
                byte[] bytesArray = PtrToByteArray(aDataPtr, dataLength);
                // UnicodeEncoding here is UTF-16 little-endian, and dataLength counts bytes, so 10
                // bytes give at most 5 characters.
                result = new UnicodeEncoding().GetString(bytesArray);
                RemoveTrailingNullTerminaters(ref result);
            }
            return result;
        }

        /// <summary>
        /// Converts the given integer pointer to an Int32
        /// </summary>
        /// <param name="dataPtr">4 byte memory pointer</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <returns>Managed Int32</returns>
        internal static Int32 PtrToInt32(IntPtr aDataPtr, int dataLength)
        {
            int result = 0;
            if (aDataPtr != IntPtr.Zero && dataLength > 0)
            {
                // dataLength only gates the zero case. Four bytes are always read, so a non-zero
                // length implies at least 4 readable bytes. The same holds for the float reader
                // below, and one byte for PtrToByte.
                result = Marshal.ReadInt32(aDataPtr);
            }
            return result;
        }

        /// <summary>
        /// Converts the given integer pointer to a Float
        /// </summary>
        /// <param name="dataPtr">4 byte memory pointer</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <returns>Managed Float</returns>
        internal static float PtrToFloat(IntPtr aDataPtr, int dataLength)
        {
            float result = 0;
            if (aDataPtr != IntPtr.Zero && dataLength > 0)
            {
                float[] bytesArray = new float[1];
                // Copying through a one-element float array reinterprets the four bytes as a
                // single-precision value without any numeric conversion.
                Marshal.Copy(aDataPtr, bytesArray, 0, 1);
                result = bytesArray[0];
            }
            return result;
        }

        /// <summary>
        /// Converts the given integer pointer to a Bitmap
        /// </summary>
        /// <param name="dataPtr">Bitmap image memory pointer</param>
        /// <param name="dataLength">Length of string in bytes</param>
        /// <returns>Managed Bitmap</returns>
        internal static Bitmap PtrToBitmap(IntPtr aDataPtr, int dataLength)
        {
            // Returns null when there is no data or the bitmap cannot be decoded. Failures are
            // logged, not thrown.
            Bitmap image = null;
            Bitmap localBitmap = null;
            Stream imageStream = null;

            try
            {
                if (aDataPtr != IntPtr.Zero && dataLength > 0)
                {
                    byte[] imageData = PtrToByteArray(aDataPtr, dataLength);

                    // Decoding goes through a MemoryStream because Bitmap takes encoded file bytes
                    // only from a stream or a file.
                    imageStream = new MemoryStream();
                    imageStream.Write(imageData, 0, dataLength);
                    imageStream.Seek(0, SeekOrigin.Begin);

                    localBitmap = new Bitmap(imageStream);
                    // The decoded bitmap is copied into a fresh bitmap of the same size and
                    // format. A Bitmap built from a stream needs that stream to stay open for its
                    // whole lifetime, so the copy is what lets the stream and localBitmap be
                    // released before returning.
                    image = new Bitmap(localBitmap.Width, localBitmap.Height, localBitmap.PixelFormat);

                    // Set dpi to 400 if image is 0 (dynamsoft doens't give resoultions for bmp which factory uses)
                    image.SetResolution(localBitmap.HorizontalResolution == 0 ? 400 : localBitmap.HorizontalResolution,
                                        localBitmap.VerticalResolution == 0 ? 400 : localBitmap.VerticalResolution);

                    // Graphics.FromImage cannot draw onto an indexed pixel format, so 8bpp indexed
                    // images take their palette and raw rows instead of a draw. Only 8bpp indexed
                    // and 24bpp RGB are handled; any other format raises an exception that the
                    // catch below logs.
                    if (localBitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                    {
                        // The palette is assigned as a whole object, since changing entries on the
                        // getter's copy would not reach the image.
                        image.Palette = localBitmap.Palette;

                        BitmapData sourceData = localBitmap.LockBits(
                            new Rectangle(0, 0, localBitmap.Width, localBitmap.Height),
                            ImageLockMode.ReadOnly,
                            localBitmap.PixelFormat);

                        BitmapData targetData = image.LockBits(
                            new Rectangle(0, 0, image.Width, image.Height),
                            ImageLockMode.ReadWrite,
                            image.PixelFormat);

                        // Stride includes row padding to a 4-byte boundary. For example, an 8bpp
                        // image 101 pixels wide and 50 high has a stride of 104, so 5200 bytes.
                        // Source and target share width and format, so the same count fits both
                        // buffers.
                        int byteCount = sourceData.Stride * sourceData.Height;
                        byte[] pixels = new byte[byteCount];


                        // Rows go through a managed array because Marshal.Copy has no direct
                        // unmanaged-to-unmanaged overload.
                        System.Runtime.InteropServices.Marshal.Copy(sourceData.Scan0, pixels, 0, byteCount);
                        System.Runtime.InteropServices.Marshal.Copy(pixels, 0, targetData.Scan0, byteCount);

                        localBitmap.UnlockBits(sourceData);
                        image.UnlockBits(targetData);

                    }
                    else if (localBitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                    {
                        // DrawImage at a point sizes the image by its physical dimensions. The
                        // target was given the source resolution above, so the draw maps pixel for
                        // pixel.
                        Graphics newGraphics = Graphics.FromImage(image);
                        newGraphics.DrawImage(localBitmap, 0, 0);
                        newGraphics.Dispose();
                    }
                    else
                        throw new Exception("Unhandled image format " + localBitmap.PixelFormat.ToString());
                }
            }
            catch (Exception ex)
            {
                // Exceptions stop here and are only logged. Callers see the outcome only through
                // the returned value.
                Reader.LogMessage(
                    1, -1,
                    "Marshaller.cs PtrToBitmap() - ", ex.Message);
            }

            // Released only after the pixels have been copied. The stream is closed after the
            // bitmap that reads from it has been disposed.
            if (localBitmap != null)
                localBitmap.Dispose();

            if (imageStream != null)
                imageStream.Close();

            return image;
        }

        /// <summary>
        /// Converts a memory pointer to byte
        /// </summary>
        /// <param name="dataPtr">1 byte memory pointer</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <returns>Byte</returns>
        internal static byte PtrToByte(IntPtr aDataPtr, int dataLength)
        {
            byte result = 0;
            if (aDataPtr != IntPtr.Zero && dataLength > 0)
            {
                result = Marshal.ReadByte(aDataPtr);
            }
            return result;
        }

        internal static Date PtrToDate(IntPtr aDataPtr, int dataLength)
        {
            Date result = new Date();
            if (aDataPtr != IntPtr.Zero && dataLength > 0)
            {
                // The bytes are first copied into a managed array limited to dataLength, then
                // pinned so PtrToStructure can read them at a fixed address.
                GCHandle gh = GCHandle.Alloc(PtrToByteArray(aDataPtr, dataLength), GCHandleType.Pinned);
                result = (Date)Marshal.PtrToStructure(gh.AddrOfPinnedObject(), typeof(Date));
                // Freed at once, since PtrToStructure has already produced an independent value.
                gh.Free();
            }

            return result;
        }

        /// <summary>
        /// Copies the memory at the given integer pointer into a managed byte array
        /// </summary>
        /// <param name="dataPtr">Point to copy of data</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <returns>Managed byte array</returns>
        internal static byte[] PtrToByteArray(IntPtr aDataPtr, int dataLength)
        {
            // Returns null, not an empty array, for a zero pointer or non-positive length.
            // PtrToManagedObject passes this null through unchanged.
            byte[] result = null;
            if (aDataPtr != IntPtr.Zero && dataLength > 0)
            {
                result = new byte[dataLength];
                Marshal.Copy(aDataPtr, result, 0, dataLength);
            }
            return result;
        }

        /// <summary>
        /// Converts the given pointer to a managed DG3FingerprintData structure.
        /// </summary>
        /// <param name="dataPtr">Pointer to struct</param>
        /// <param name="dataLen">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static Readers.FullPage.DG3FingerprintData PtrToFingerprintData(IntPtr aDataPtr, int aDataLen)
        {
            Readers.FullPage.DG3FingerprintData result = new Readers.FullPage.DG3FingerprintData();
            // There is no zero-pointer check here, so aDataPtr must point to a valid structure.
            // aDataLen is not used.
            DG3FingerprintData unManagedStruct = (DG3FingerprintData)Marshal.PtrToStructure(aDataPtr,
                typeof(DG3FingerprintData));

            // Copy headers            
            result.puFIRCBEFFProductID = unManagedStruct.puFIRCBEFFProductID;
            result.puFIRFormatID = unManagedStruct.puFIRFormatID;
            result.puFIRImageResHoriz = unManagedStruct.puFIRImageResHoriz;
            result.puFIRImageResVert = unManagedStruct.puFIRImageResVert;
            result.puFIRImgAcquisitionLevel = unManagedStruct.puFIRImgAcquisitionLevel;
            result.puFIRImgCompresion = unManagedStruct.puFIRImgCompresion;
            result.puFIRNumFingers = unManagedStruct.puFIRNumFingers;
            result.puFIRRecordLength = unManagedStruct.puFIRRecordLength;
            result.puFIRScaleUnits = unManagedStruct.puFIRScaleUnits;
            result.puFIRScannerID = unManagedStruct.puFIRScannerID;
            result.puFIRScanResHoriz = unManagedStruct.puFIRScanResHoriz;
            result.puFIRScanResVert = unManagedStruct.puFIRScanResVert;
            result.puFIRVersion = unManagedStruct.puFIRVersion;
            result.puPixelDepth = unManagedStruct.puPixelDepth;

            // Per image data
            Int32 DG3FingerprintDataSize = Marshal.SizeOf(unManagedStruct);

            // Initialise the managed array to store images
            result.puFingerImages = new Readers.FullPage.DG3FingerImage[unManagedStruct.puFIRNumFingers];

            // For each image, copy the metadata and the byte array
            for (int i = 0; i < unManagedStruct.puFIRNumFingers; ++i)
            {
                // The per-finger image pointers sit in memory right after the fixed header, one
                // pointer per finger. With a 56-byte header in a 64-bit process, finger 2's
                // pointer is read at 56 + 2 * 8 = 72. IntPtr.Size makes the step 4 or 8 depending
                // on process bitness.
                Int32 offset = DG3FingerprintDataSize + (i * System.IntPtr.Size);
                DG3FingerImage imageMetadata =
                    (DG3FingerImage)Marshal.PtrToStructure(
                        Marshal.ReadIntPtr(aDataPtr, offset), typeof(DG3FingerImage));

                // Fields are set through the array element itself. Copying the element to a local
                // first would change only the copy.
                result.puFingerImages[i].puDataAndHeaderLength = imageMetadata.puDataAndHeaderLength;
                result.puFingerImages[i].puFingerPosition = imageMetadata.puFingerPosition;
                result.puFingerImages[i].puHorizNumPixels = imageMetadata.puHorizNumPixels;
                result.puFingerImages[i].puImageQuality = imageMetadata.puImageQuality;
                result.puFingerImages[i].puImpressionType = imageMetadata.puImpressionType;
                result.puFingerImages[i].puNumberOfViews = imageMetadata.puNumberOfViews;
                result.puFingerImages[i].puVertNumPixels = imageMetadata.puVertNumPixels;
                result.puFingerImages[i].puViewNumber = imageMetadata.puViewNumber;
                result.puFingerImages[i].puDataBufferSize = imageMetadata.puDataBufferSize;
                result.puFingerImages[i].puDataBuffer = new byte[imageMetadata.puDataBufferSize];

                Marshal.Copy(imageMetadata.puDataBuffer, result.puFingerImages[i].puDataBuffer,
                    0, imageMetadata.puDataBufferSize);
            }

            return result;
        }

        /// <summary>
        /// Converts the given pointer to a managed PluginData structure.
        /// </summary>
        /// <param name="dataPtr">Pointer to struct</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static Readers.FullPage.PluginData PtrToPluginData(IntPtr aDataPtr, int aDataLength)
        {
            Readers.FullPage.PluginData result = new Readers.FullPage.PluginData();
            // A zero pointer returns the default structure with null data and names. aDataLength
            // is not used.
            if (aDataPtr != IntPtr.Zero)
            {
                // This structure requires special handling: it contains an optional union of different
                // data types which requires special conversion handling.
                Readers.Interop.PluginData unManagedStruct = (Readers.Interop.PluginData)Marshal.PtrToStructure(aDataPtr,
                    typeof(Readers.Interop.PluginData));

                // Top level compiler requires if/else-if rather than switch here for some reason
                // Must check for ECI / string ascii first so its given priority, we have some cases where we believe we have string
                // unicode but ECI is ASCII.
                if ((unManagedStruct.puDataFormat == DataFormat.DF_ECI_DATA && unManagedStruct.puECINumber == 3) ||
                    (unManagedStruct.puDataFormat == DataFormat.DF_STRING_ASCII || unManagedStruct.puDataFormat == DataFormat.DF_UNKNOWN))
                {
                    // DF_UNKNOWN is also decoded as code page 1252 text.
                    result.puData = PtrToAsciiString(unManagedStruct.puData, unManagedStruct.puDataLen);
                }
                else if (unManagedStruct.puDataFormat == DataFormat.DF_STRING_UNICODE)
                {
                    result.puData = PtrToUnicodeString(unManagedStruct.puData, unManagedStruct.puDataLen);
                }
                else
                {
                    // Any other format keeps the raw bytes, and a zero length gives null.
                    result.puData = PtrToByteArray(unManagedStruct.puData, unManagedStruct.puDataLen);
                }

                // Fill in remaining values
                result.puDataFormat = unManagedStruct.puDataFormat;
                result.puFeatureTypeID = unManagedStruct.puFeatureTypeID;
                result.puTotalFeatures = unManagedStruct.puTotalFeatures;
                result.puFeatureNum = unManagedStruct.puFeatureNum;
                result.puFeatureRegion.puTopLeft.X = unManagedStruct.puFeatureRegion.puTopLeft_X;
                result.puFeatureRegion.puTopLeft.Y = unManagedStruct.puFeatureRegion.puTopLeft_Y;
                result.puFeatureRegion.puTopRight.X = unManagedStruct.puFeatureRegion.puTopRight_X;
                result.puFeatureRegion.puTopRight.Y = unManagedStruct.puFeatureRegion.puTopRight_Y;
                result.puFeatureRegion.puBottomLeft.X = unManagedStruct.puFeatureRegion.puBottomLeft_X;
                result.puFeatureRegion.puBottomLeft.Y = unManagedStruct.puFeatureRegion.puBottomLeft_Y;
                result.puFeatureRegion.puBottomRight.X = unManagedStruct.puFeatureRegion.puBottomRight_X;
                result.puFeatureRegion.puBottomRight.Y = unManagedStruct.puFeatureRegion.puBottomRight_Y;
                result.puPartNum = unManagedStruct.puPartNum;
                result.puTotalParts = unManagedStruct.puTotalParts;
                result.puECINumber = unManagedStruct.puECINumber;
                // PtrToStringAnsi returns null for a zero pointer, so missing names stay null
                // rather than empty.
                result.puFeatureName = Marshal.PtrToStringAnsi(unManagedStruct.puFeatureName);
                result.puFieldName = Marshal.PtrToStringAnsi(unManagedStruct.puFieldName);
            }
            return result;
        }

        /// <summary>
        /// Converts the given pointer to a managed ValidationCode structure.
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static TORRADOR.Readers.Modules.RF.ValidationCode PtrToValidationCode(IntPtr aDataPtr, int dataLength)
        {
            // The int is cast without a range check, so values outside the enum pass through
            // unchanged. No data gives the value 0. The same applies to PtrToTriState.
            return (ValidationCode)PtrToInt32(aDataPtr, dataLength);
        }

        /// <summary>
        /// Converts the given pointer to a managed TriState structure.
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static TORRADOR.Readers.Modules.RF.TriState PtrToTriState(IntPtr aDataPtr, int dataLength)
        {
            return (TriState)PtrToInt32(aDataPtr, dataLength);
        }


        /// <summary>
        /// Returns an StringBuilder from an ANSI pointer value
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static StringBuilder PtrToAsciiStringBuilder(IntPtr aDataPtr, int dataLength)
        {
            StringBuilder result = null;
            if (aDataPtr != IntPtr.Zero && dataLength > 0)
            {
                string srcString = PtrToAsciiString(aDataPtr, dataLength);

                // Trim can remove trailing spaces only because PtrToAsciiString has already cut
                // the string at the first '\0'.
                srcString = srcString.Trim();
                // Capacity is set to dataLength so the builder can hold a full buffer's worth. The
                // text always fits, since code page 1252 yields at most one character per byte.
                result = new StringBuilder(srcString, 0, srcString.Length, dataLength);
            }
            return result;
        }

        /// <summary>
        /// Converts the given integer pointer to a structure
        /// </summary>
        /// <param name="dataPtr">Pointer to struct</param>
        /// <param name="structType">Structure type to convert to</param>
        /// <returns>Managed structure</returns>
        internal static object PtrToGenericStruct(IntPtr aDataPtr, Type aStructType)
        {
            // Returns null for a zero pointer. The caller casts the result to aStructType.
            object result = null;
            if (aDataPtr != IntPtr.Zero)
            {
                result = Marshal.PtrToStructure(aDataPtr, aStructType);
            }
            return result;
        }

        /// <summary>
        /// Converts the given ReaderSettings structure to an unmanaged structure
        /// </summary>
        /// <param name="aManagedSettings">ReaderSettings to convert</param>
        /// <param name="aPinnedHandles">Array of pinned handles created. Caller must free this memory
        /// after return.</param>
        /// <returns>Converted settings structure</returns>
        internal static ReaderSettings ConvertReaderSettingsStruct(Readers.FullPage.ReaderSettings aManagedSettings,
            out GCHandle[] aPinnedHandles)
        {
            // Create pinned handles for the existing strings
            int PINNED_INDEX_COUNT = 7;
            // Seven handles, one per directory string, at fixed indexes 0 to 6 in the order below.
            // This overload of CreatePinnedAnsiString does not accept null, so every directory
            // string must be non-null. The native side may use these addresses only until the
            // caller frees the handles.
            aPinnedHandles = new GCHandle[PINNED_INDEX_COUNT];
            ReaderSettings unManagedSettings = new ReaderSettings();

            // create pinned handles for string memebers
            aPinnedHandles[0] = Marshaller.CreatePinnedAnsiString(aManagedSettings.puBinDir);
            unManagedSettings.puBinDir = aPinnedHandles[0].AddrOfPinnedObject();
            aPinnedHandles[1] = Marshaller.CreatePinnedAnsiString(aManagedSettings.puCfgDir);
            unManagedSettings.puCfgDir = aPinnedHandles[1].AddrOfPinnedObject();
            aPinnedHandles[2] = Marshaller.CreatePinnedAnsiString(aManagedSettings.puDataDir);
            unManagedSettings.puDataDir = aPinnedHandles[2].AddrOfPinnedObject();
            aPinnedHandles[3] = Marshaller.CreatePinnedAnsiString(aManagedSettings.puExeDir);
            unManagedSettings.puExeDir = aPinnedHandles[3].AddrOfPinnedObject();
            aPinnedHandles[4] = Marshaller.CreatePinnedAnsiString(aManagedSettings.puPluginDir);
            unManagedSettings.puPluginDir = aPinnedHandles[4].AddrOfPinnedObject();
            aPinnedHandles[5] = Marshaller.CreatePinnedAnsiString(aManagedSettings.puReaderDir);
            unManagedSettings.puReaderDir = aPinnedHandles[5].AddrOfPinnedObject();
            aPinnedHandles[6] = Marshaller.CreatePinnedAnsiString(aManagedSettings.puLogDir);
            unManagedSettings.puLogDir = aPinnedHandles[6].AddrOfPinnedObject();

            // Copy typed structures and handle setting nested structures
            unManagedSettings.puCameraSettings = aManagedSettings.puCameraSettings;
            // Only the directory strings need pinning. The remaining members are assigned as they
            // are.
            unManagedSettings.puDataToSend = aManagedSettings.puDataToSend;
            unManagedSettings.puDocDetectSettings = aManagedSettings.puDocDetectSettings;
            unManagedSettings.puDocumentPositionSettings = aManagedSettings.puDocumentPositionSettings;
            unManagedSettings.puDocumentPositionSettingsSide2 = aManagedSettings.puDocumentPositionSettingsSide2;
            unManagedSettings.puDocProcessingSettings = aManagedSettings.puDocProcessingSettings;
            unManagedSettings.puImageSettings = aManagedSettings.puImageSettings;
            unManagedSettings.puImgDebug = aManagedSettings.puImgDebug;
            unManagedSettings.puLedSettings = aManagedSettings.puLedSettings;
            unManagedSettings.puOcrSettings = aManagedSettings.puOcrSettings;
            unManagedSettings.puOcrUserSettings = aManagedSettings.puOcrUserSettings;
            unManagedSettings.puPhotoSettings = aManagedSettings.puPhotoSettings;
            unManagedSettings.puRFIDSettings = aManagedSettings.puRFIDSettings;
            unManagedSettings.puSoundSettings = aManagedSettings.puSoundSettings;
            unManagedSettings.puLoggingSettings = aManagedSettings.puLoggingSettings;
            unManagedSettings.puSwipeSettings = aManagedSettings.puSwipeSettings;
            unManagedSettings.puParserSettings = aManagedSettings.puParserSettings;
            return unManagedSettings;
        }

        /// <summary>
        /// Converts the given ReaderSettings structure to a managed structure
        /// </summary>
        /// <param name="aUnmanagedSettings">ReaderSettings to convert</param>
        /// <returns>Converted settings structure</returns>
        internal static Readers.FullPage.ReaderSettings ConvertReaderSettingsStruct(ReaderSettings aUnmanagedSettings)
        {
            return new Readers.FullPage.ReaderSettings(aUnmanagedSettings);
        }

        /// <summary>
        /// Converts the given CodelineData structure to a managed CodelineData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static CodelineData PtrToCodelineData(IntPtr aDataPtr, int aDataLength)
        {
            CodelineData result;
            // A zero pointer gives a default structure. Otherwise SizeOf(CodelineData) bytes are
            // read whatever aDataLength says. The per-type readers that follow use the same
            // pattern.
            if (aDataPtr != IntPtr.Zero)
            {
                result = (CodelineData)Marshal.PtrToStructure(aDataPtr, typeof(CodelineData));
            }
            else
            {
                result = new CodelineData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given PhotoData structure to a managed PhotoData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static PhotoData PtrToPhotoData(IntPtr aDataPtr, int aDataLength)
        {
            PhotoData result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (PhotoData)Marshal.PtrToStructure(aDataPtr, typeof(PhotoData));
            }
            else
            {
                result = new PhotoData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given MsrData structure to a managed MsrData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static MsrData PtrToMsrData(IntPtr aDataPtr, int aDataLength)
        {
            MsrData result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (MsrData)Marshal.PtrToStructure(aDataPtr, typeof(MsrData));
            }
            else
            {
                result = new MsrData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given SwipeBarcodePDF417Data structure to a managed SwipeBarcodePDF417Data structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static SwipeBarcodePDF417Data PtrToSwipeBarcodePDF417Data(IntPtr aDataPtr, int aDataLength)
        {
            SwipeBarcodePDF417Data result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (SwipeBarcodePDF417Data)Marshal.PtrToStructure(aDataPtr, typeof(SwipeBarcodePDF417Data));
            }
            else
            {
                result = new SwipeBarcodePDF417Data();
            }
            return result;
        }

        /// <summary>
        /// Converts the given SwipeBarcodeCode128Data structure to a managed SwipeBarcodeCode128Data structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static SwipeBarcodeCode128Data PtrToSwipeBarcodeCode128Data(IntPtr aDataPtr, int aDataLength)
        {
            SwipeBarcodeCode128Data result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (SwipeBarcodeCode128Data)Marshal.PtrToStructure(aDataPtr, typeof(SwipeBarcodeCode128Data));
            }
            else
            {
                result = new SwipeBarcodeCode128Data();
            }
            return result;
        }

        /// <summary>
        /// Converts the given SwipeBarcodeCode39Data structure to a managed SwipeBarcodeCode39Data structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static SwipeBarcodeCode39Data PtrToSwipeBarcodeCode39Data(IntPtr aDataPtr, int aDataLength)
        {
            SwipeBarcodeCode39Data result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (SwipeBarcodeCode39Data)Marshal.PtrToStructure(aDataPtr, typeof(SwipeBarcodeCode39Data));
            }
            else
            {
                result = new SwipeBarcodeCode39Data();
            }
            return result;
        }

        /// <summary>
        /// Converts the given AtbData structure to a managed AtbData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static AtbData PtrToAtbData(IntPtr aDataPtr, int aDataLength)
        {
            AtbData result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (AtbData)Marshal.PtrToStructure(aDataPtr, typeof(AtbData));
            }
            else
            {
                result = new AtbData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given RTEQAData structure to a managed RTEQAData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static RTEQAData PtrToRTEQAData(IntPtr aDataPtr, int aDataLength)
        {
            RTEQAData result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (RTEQAData)Marshal.PtrToStructure(aDataPtr, typeof(RTEQAData));
            }
            else
            {
                result = new RTEQAData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given RTESwipeData structure to a managed RTESwipeData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static RTESwipeData PtrToRTESwipeData(IntPtr aDataPtr, int aDataLength)
        {
            RTESwipeData result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (RTESwipeData)Marshal.PtrToStructure(aDataPtr, typeof(RTESwipeData));
            }
            else
            {
                result = new RTESwipeData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given MuseSwipeData structure to a managed MuseSwipeData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static MuseSwipeData PtrToMuseSwipeData(IntPtr aDataPtr, int aDataLength)
        {
            MuseSwipeData result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (MuseSwipeData)Marshal.PtrToStructure(aDataPtr, typeof(MuseSwipeData));
            }
            else
            {
                result = new MuseSwipeData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given CuteSwipeData structure to a managed CuteSwipeData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static CuteSwipeData PtrToCuteSwipeData(IntPtr aDataPtr, int aDataLength)
        {
            CuteSwipeData result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (CuteSwipeData)Marshal.PtrToStructure(aDataPtr, typeof(CuteSwipeData));
            }
            else
            {
                result = new CuteSwipeData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given MagtekMsrSwipeData structure to a managed MagtekMsrSwipeData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static MagtekMsrSwipeData PtrToMagtekMsrSwipeData(IntPtr aDataPtr, int aDataLength)
        {
            MagtekMsrSwipeData result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (MagtekMsrSwipeData)Marshal.PtrToStructure(aDataPtr, typeof(MagtekMsrSwipeData));
            }
            else
            {
                result = new MagtekMsrSwipeData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given TecsSwipeData structure to a managed TecsSwipeData structure
        /// </summary>
        /// <param name="aDataPtr">Pointer to structure</param>
        /// <param name="aDataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static TecsSwipeData PtrToTecsSwipeData(IntPtr aDataPtr, int aDataLength)
        {
            TecsSwipeData result;
            if (aDataPtr != IntPtr.Zero)
            {
                result = (TecsSwipeData)Marshal.PtrToStructure(aDataPtr, typeof(TecsSwipeData));
            }
            else
            {
                result = new TecsSwipeData();
            }
            return result;
        }

        /// <summary>
        /// Converts the given IntPtr to managed type struct AAMVAData
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static Readers.AAMVAData PtrToAAMVAData(IntPtr aDataPtr, int aDataLen)
        {
            Readers.AAMVAData result = new Readers.AAMVAData();
            // No zero-pointer check: aDataPtr must be valid, and aDataLen is not used.
            AAMVAData unManagedStruct = (AAMVAData)Marshal.PtrToStructure(aDataPtr, typeof(AAMVAData));

            // Copy headers            
            result.Parsed = unManagedStruct.Parsed;
            result.Header = unManagedStruct.Header;
            result.DataItemCount = unManagedStruct.DataItemCount;

            // Initialise the managed array to store data items
            result.DataItems = new AAMVADataItem[unManagedStruct.DataItemCount];

            // For each item, copy the metadata 
            for (int i=0; i < unManagedStruct.DataItemCount; ++i)
            {
                // Unlike the fingerprint images, data items form one contiguous block of
                // structures rather than an array of pointers. Item i starts at DataItems + i *
                // SizeOf(AAMVADataItem), so with a 24-byte item, item 3 is at offset 72.
                AAMVADataItem unmanagedItem = (AAMVADataItem)Marshal.PtrToStructure(IntPtr.Add(unManagedStruct.DataItems, 
                        Marshal.SizeOf(typeof(AAMVADataItem)) * i), typeof(AAMVADataItem));

                result.DataItems[i].ID = unmanagedItem.ID;
                result.DataItems[i].Name = unmanagedItem.Name;
                result.DataItems[i].Value = unmanagedItem.Value;
            }

            return result;
        }


        /// <summary>
        /// Converts the given IntPtr to managed type struct UHFTagIDData
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLen">Length of memory in bytes</param>
        /// <returns>Managed structure, or an empty structure if input handle is invalid</returns>
        internal static Readers.FullPage.UHFTagIDData PtrToUHFTagIDData(IntPtr aDataPtr, int aDataLen)
        {
            Readers.FullPage.UHFTagIDData result = new Readers.FullPage.UHFTagIDData();
            // A zero pointer or non-positive length returns the empty structure.
            if (aDataPtr != IntPtr.Zero && aDataLen > 0)
            {
                Readers.Interop.UHFTagIDData unmanagedStruct =
                    (Readers.Interop.UHFTagIDData)Marshal.PtrToStructure(aDataPtr,
                        typeof(Readers.Interop.UHFTagIDData));

                // Copy meta data
                result.puManufacturerID = unmanagedStruct.puManufacturerID;
                result.puMaskDesignerID = unmanagedStruct.puMaskDesignerID;
                result.puModelNumber = unmanagedStruct.puModelNumber;

                // clone C++ array into C# managed byte[] array
                result.puRawDataBuffer = new byte[unmanagedStruct.puRawDataBufferSize];
                // The count field drives the copy, so it must not exceed the length of the
                // marshalled puRawDataBuffer array, or indexing throws.
                for (ulong i = 0; i < unmanagedStruct.puRawDataBufferSize; ++i)
                {
                    result.puRawDataBuffer[i] = unmanagedStruct.puRawDataBuffer[i];
                }


                result.puSerialNumber = unmanagedStruct.puSerialNumber;
            }
            return result;
        }

        /// <summary>
        /// Converts the given IntPtr to managed type struct UHFTagMemoryData
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLen">Length of memory in bytes</param>
        /// <returns>Managed structure, or an empty structure if input handle is invalid</returns>
        internal static Readers.FullPage.UHFTagMemoryData PtrToUHFTagMemoryData(IntPtr aDataPtr, int aDataLen)
        {
            Readers.FullPage.UHFTagMemoryData result = new Readers.FullPage.UHFTagMemoryData();
            if (aDataPtr != IntPtr.Zero && aDataLen > 0)
            {
                Readers.Interop.UHFTagMemoryData unmanagedStruct =
                    (Readers.Interop.UHFTagMemoryData)Marshal.PtrToStructure(aDataPtr,
                        typeof(Readers.Interop.UHFTagMemoryData));

                // clone C++ array into C# managed byte[] array
                result.puUID = new byte[unmanagedStruct.puUIDLen];
                // Array.Copy throws if puUIDLen exceeds the marshalled puUID length. The same rule
                // applies to puDataBufferLen below.
                System.Array.Copy(unmanagedStruct.puUID, result.puUID, unmanagedStruct.puUIDLen);

                result.puDataBuffer = new byte[unmanagedStruct.puDataBufferLen];
                System.Array.Copy(unmanagedStruct.puDataBuffer, result.puDataBuffer, unmanagedStruct.puDataBufferLen);

                result.puMemoryBank = unmanagedStruct.puMemoryBank;
                result.puBankOffset = unmanagedStruct.puBankOffset;
            }
            return result;
        }

        /// <summary>
        /// Converts the given IntPtr to managed type struct QaCodelineMeasurements
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLen">Length of memory in bytes</param>
        /// <returns>Managed structure, or an empty structure if input handle is invalid</returns>
        internal static Readers.FullPage.QaCodelineMeasurements PtrToQaCodelineMeasurements(IntPtr aDataPtr, int aDataLen)
        {
            // This is correct - we don't copy raw bytes 
            // - multiple callbsacks can occur and we don't want to destroy, so we pass this to the user who can make their own copy if they want
            Readers.FullPage.QaCodelineMeasurements result;

            if (aDataPtr != IntPtr.Zero)
            {
                result = (Readers.FullPage.QaCodelineMeasurements)Marshal.PtrToStructure(aDataPtr,
                    typeof(Readers.FullPage.QaCodelineMeasurements));
            }
            else
            {
                result = new Readers.FullPage.QaCodelineMeasurements();
            }

            return result;
        }

        /// <summary>
        /// Converts the given IntPtr to managed type struct ReaderDocumentDetection
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLen">Length of memory in bytes</param>
        /// <returns>Managed structure, or an empty structure if input handle is invalid</returns>
        internal static Readers.FullPage.ReaderDocumentDetection PtrToReaderDocumentDetection(IntPtr aDataPtr, int aDataLength)
        {
            // This is correct - we don't copy raw bytes 
            // - multiple callbsacks can occur and we don't want to destroy, so we pass this to the user who can make their own copy if they want
            Readers.FullPage.ReaderDocumentDetection result = new Readers.FullPage.ReaderDocumentDetection();
            if (aDataPtr != IntPtr.Zero && aDataLength > 0)
            {
                Readers.Interop.ReaderDocumentDetection unmanagedStruct
                    = (Readers.Interop.ReaderDocumentDetection)Marshal.PtrToStructure(aDataPtr,
                        typeof(Readers.Interop.ReaderDocumentDetection));

                result.state = unmanagedStruct.state;
                result.image = Marshaller.PtrToBitmap(unmanagedStruct.image, unmanagedStruct.imageLength);
            }
            return result;
        }

        /// <summary>
        /// Converts the given IntPtr (unmanaged type struct LiteDataCapture) to managed type struct LiteDataCapture
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLen">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static Readers.LiteDataCapture PtrToLiteDataCapture(IntPtr aDataPtr, int aDataLength)
        {
            // No zero-pointer check: aDataPtr must be valid, and aDataLength is not used. The same
            // holds for the two readers that follow.
            Readers.LiteDataCapture result = new Readers.LiteDataCapture();

            // Iteratively copy the data over
            Readers.Interop.LiteDataCapture unmanagedStruct
                = (Readers.Interop.LiteDataCapture)Marshal.PtrToStructure(aDataPtr,
                    typeof(Readers.Interop.LiteDataCapture));

            result.IdentificationConfidence = unmanagedStruct.IdentificationConfidence;
            result.DocumentName = unmanagedStruct.DocumentName;
            result.DocumentType = unmanagedStruct.DocumentType;
            result.FoundToBeRotated180 = unmanagedStruct.FoundToBeRotated180;
            result.FoundtoBePortrait = unmanagedStruct.FoundtoBePortrait;
            result.FoundtoBeBackSide = unmanagedStruct.FoundtoBeBackSide;
            result.DataFieldCount = unmanagedStruct.DataFieldCount;
            result.PhotoAvailable = unmanagedStruct.PhotoAvailable;
            result.PhotoLocationLeft = unmanagedStruct.PhotoLocationLeft;
            result.PhotoLocationRight = unmanagedStruct.PhotoLocationRight;
            result.PhotoLocationTop = unmanagedStruct.PhotoLocationTop;
            result.PhotoLocationBottom = unmanagedStruct.PhotoLocationBottom;

            // Import the array of LiteDataFields (field names + field values). We can't just brute force
            // copy that as it requires some conversion due to the unicode string.
            result.DataFields = new Readers.LiteDataField[unmanagedStruct.DataFieldCount];
            // DataFieldCount must not exceed the length of the marshalled DataFields array.
            for (int i = 0; i < unmanagedStruct.DataFieldCount; ++i)
            {
                result.DataFields[i].FieldName = unmanagedStruct.DataFields[i].FieldName;
                // Field values arrive as UTF-16 little-endian bytes. For example, 41 00 42 00 00
                // 00 decodes to "AB" once the cut at the first '\0' is made.
                result.DataFields[i].FieldValue =
                    ByteArrayToUnicode(unmanagedStruct.DataFields[i].FieldValue);
            }

            return result;
        }

        /// <summary>
        /// Converts the given IntPtr (unmanaged type struct TextDataExtracted) to managed type struct TextDataExtracted
        /// </summary>
        /// <param name="dataPtr">Pointer to structure</param>
        /// <param name="dataLen">Length of memory in bytes</param>
        /// <returns>Managed structure</returns>
        internal static Readers.TextDataExtracted PtrToTextDataExtracted(IntPtr aDataPtr, int aDataLength)
        {
            // Same rules as PtrToLiteDataCapture: a valid pointer is required, and fieldListCount
            // must not exceed the fieldList length.
            Readers.TextDataExtracted result = new Readers.TextDataExtracted();

            // Iteratively copy the data over
            Readers.Interop.TextDataExtracted unmanagedStruct
                = (Readers.Interop.TextDataExtracted)Marshal.PtrToStructure(aDataPtr,
                    typeof(Readers.Interop.TextDataExtracted));

            result.fieldListCount = unmanagedStruct.fieldListCount;


            // Need to convert our string values lets do that here
            // Import the array of extracted fields (field types + letters). We can't just brute force
            // copy that as it requires some conversion due to the unicode string.
            result.fieldList = new Readers.ExtractedFieldEntry[unmanagedStruct.fieldListCount];
            for (int i = 0; i < unmanagedStruct.fieldListCount; ++i)
            {
                result.fieldList[i].fieldType =
                   unmanagedStruct.fieldList[i].fieldType;
                result.fieldList[i].letters =
                    ByteArrayToUnicode(unmanagedStruct.fieldList[i].letters);
            }
            return result;
        }

        /// <summary>
        /// No zero-pointer check: aDataPtr must be valid, and aDataLen is not used.
        /// </summary>
        internal static Readers.eDV_DigitalGreenCertificateData PtrToeDV_DigitalGreenCertificateData(IntPtr aDataPtr, int aDataLen)
        {
            Readers.eDV_DigitalGreenCertificateData result = new Readers.eDV_DigitalGreenCertificateData();

            // Iteratively copy the data over
            Readers.Interop.eDV_DigitalGreenCertificateData unmanagedStruct
                = (Readers.Interop.eDV_DigitalGreenCertificateData)Marshal.PtrToStructure(aDataPtr,
                    typeof(Readers.Interop.eDV_DigitalGreenCertificateData));

            result.CertificateClaim =unmanagedStruct.CertificateClaim;
            result.VaccinationGroup = unmanagedStruct.VaccinationGroup;
            result.TestGroup = unmanagedStruct.TestGroup;
            result.RecoveryGroup = unmanagedStruct.RecoveryGroup;
            result.Version = unmanagedStruct.Version;
            result.Surnames = unmanagedStruct.Surnames;
            result.StandardizedSurnames = unmanagedStruct.StandardizedSurnames;
            result.Fornames = unmanagedStruct.Fornames;
            result.StandardizedFornames = unmanagedStruct.StandardizedFornames;
            result.DateOfBirth = unmanagedStruct.DateOfBirth;

            return result;
        }

        internal static void CopyStringToPtrAsAscii(string aString, IntPtr aPtr, int aPtrLen)
        {
            // ASCIIEncoding replaces any character above U+007F with '?', so each character
            // becomes exactly one byte. A null string throws.
            byte[] stringBytes = new ASCIIEncoding().GetBytes(aString);
            // aPtrLen 0 means no limit. Otherwise at most aPtrLen bytes are written, so "HELLO"
            // with aPtrLen 3 writes "HEL". No terminating zero byte is written.
            int bytesToCopy = stringBytes.Length;

            // We have a maxium size to observe
            if (aPtrLen != 0 && aPtrLen < stringBytes.Length)
            {
                bytesToCopy = aPtrLen;
            }

            Marshal.Copy(stringBytes, 0, aPtr, bytesToCopy);
        }

        /// <summary>
        /// Converts the given integer pointer to a managed object
        /// </summary>
        /// <param name="dataType">Underlying type to convert to</param>
        /// <param name="dataLength">Length of memory in bytes</param>
        /// <param name="dataPtr">Memory pointer to object</param>
        /// <returns>Managed object</returns>
        internal static object PtrToManagedObject(DataFormat aDataType, int aDataLen, IntPtr aDataPtr)
        {
            object result = null;
            // Value results are boxed. With a zero pointer they come back as 0, false, 0f, an
            // empty string, null for the image, 0 for the byte, or null for the byte array.
            switch (aDataType)
            {
                case DataFormat.DF_INT:
                    result = PtrToInt32(aDataPtr, aDataLen);
                    break;
                case DataFormat.DF_BOOLEAN:
                    // Any non-zero byte becomes true.
                    result = Convert.ToBoolean(PtrToByte(aDataPtr, aDataLen));
                    break;
                case DataFormat.DF_FLOAT:
                    result = PtrToFloat(aDataPtr, aDataLen);
                    break;
                case DataFormat.DF_STRING_ASCII:
                    result = PtrToAsciiString(aDataPtr, aDataLen);
                    break;
                case DataFormat.DF_STRING_UNICODE:
                    result = PtrToUnicodeString(aDataPtr, aDataLen);
                    break;
                case DataFormat.DF_IMAGE:
                    result = PtrToBitmap(aDataPtr, aDataLen);
                    break;
                case DataFormat.DF_BYTE:
                    result = PtrToByte(aDataPtr, aDataLen);
                    break;
                case DataFormat.DF_BYTE_ARRAY:
                    result = PtrToByteArray(aDataPtr, aDataLen);
                    break;
                // Unlisted formats fall back to raw bytes, the same as DF_BYTE_ARRAY.
                default:
                    // Any other type is converted to a byte array
                    result = PtrToByteArray(aDataPtr, aDataLen);
                    break;                                    
            }
            return result;

        }

        #endregion
        #endregion
        #endregion

    }
}

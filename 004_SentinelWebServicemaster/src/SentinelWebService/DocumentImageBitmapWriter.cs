/*
 * Describes a System.Drawing Bitmap as the JSON member "Bitmap": {...}. The image's metadata
 * properties are serialized one by one. The image itself is then encoded into a memory stream and
 * appended as a Base64 string, together with its byte length and a format label. Saving is tried
 * first in the bitmap's RawFormat and falls back to JPEG when that throws ArgumentNullException.
 * There is no outer try/catch, so exceptions from serializing the properties reach
 * DocumentImageWriter, which logs them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.Json;

namespace SentinelWebService
{
    internal class DocumentImageBitmapWriter
    {
        public static string Write(Bitmap image)
        {
            string result = "";
            bool isRaw = true;
            result += "\"Bitmap\": {";
            {

                result += "\"Flags\":";
                result += JsonSerializer.Serialize(image.Flags);

                result += ",\"FrameDimensionsList\":";
                result += JsonSerializer.Serialize(image.FrameDimensionsList);

                result += ",\"Height\":";
                result += JsonSerializer.Serialize(image.Height);

                result += ",\"HorizontalResolution\":";
                result += JsonSerializer.Serialize(image.HorizontalResolution);

                result += ",\"Palette\":";
                result += JsonSerializer.Serialize(image.Palette);

                result += ",\"PhysicalDimension\":";
                result += JsonSerializer.Serialize(image.PhysicalDimension);


                result += ",\"PixelFormat\":";
                result += JsonSerializer.Serialize(image.PixelFormat);

                result += ",\"PropertyIdList\":";
                result += JsonSerializer.Serialize(image.PropertyIdList);

                result += ",\"PropertyItems\":";
                result += JsonSerializer.Serialize(image.PropertyItems);

                result += ",\"RawFormat\":";
                result += JsonSerializer.Serialize(image.RawFormat);

                result += ",\"Size\":";
                result += JsonSerializer.Serialize(image.Size);

                result += ",\"Tag\":";
                result += JsonSerializer.Serialize(image.Tag);


                result += ",\"VerticalResolution\":";
                result += JsonSerializer.Serialize(image.VerticalResolution);

                result += ",\"Width\":";
                result += JsonSerializer.Serialize(image.Width);

                // The stream is disposed when this block ends, so its bytes are copied out with
                // ToArray inside the block.
                using (var ms = new MemoryStream())
                {
                    try
                    {
                        image.Save(ms, image.RawFormat);
                        isRaw = true;
                    }
                    catch (ArgumentNullException)
                    {
                        // The fallback writes JPEG into the same stream, and isRaw becomes false
                        // so the output is labelled image/jpeg.
                        try
                        {
                            image.Save(ms, ImageFormat.Jpeg);
                            isRaw = false;
                        }
                        catch (ArgumentNullException ane)
                        {
                            Log.Error(ane, "Exception - DocumentImageBitmapWriter");
                        }
                    }
                    catch (System.Runtime.InteropServices.ExternalException ee)
                    {
                        // When an ExternalException is thrown, it is logged and isRaw keeps its
                        // value, so the label still reads raw over whatever the stream holds.
                        Log.Error(ee, "Exception - DocumentImageBitmapWriter");
                    }

                    byte[] rawImage = ms.ToArray();

                    // ByteArray-Length counts the encoded image bytes, not the Base64 characters.
                    // For example, 3000 bytes become 4000 Base64 characters.
                    result += ",\"ByteArray-Length\": ";
                    result += JsonSerializer.Serialize(rawImage.Length);
                    if (isRaw)
                    {
                        result += ",\"ByteArray-Format\": \"raw\"";
                    }
                    else
                    {
                        result += ",\"ByteArray-Format\": \"image/jpeg\"";
                    }
                    result += ",\"image byte array\": ";
                    result += JsonSerializer.Serialize(Convert.ToBase64String(rawImage));
                }
            }
            result += "}";
            return result;
        }
    }
}

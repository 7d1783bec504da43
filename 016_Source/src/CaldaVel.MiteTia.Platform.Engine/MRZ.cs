/*
 * Finds a document's machine-readable zone and reads its first five characters, the type and
 * country. ExtractTypeAndCountry tries several sources in a fixed order and returns the first
 * success. It first reads device data, then runs RS OCR on infrared and ultraviolet images, then
 * PCR OCR on the same two images. ReadMRZTypeAndCountry stores a successful read on the document
 * under one shared key, so later calls for that document return it at once. Locate caches zone
 * positions per library document size, side, inversion, spectrum, resolution and bitmap
 * dimensions. MRZLocation holds the located rectangles and orders line rectangles by their Y
 * position.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Platform.Engine
{
    internal sealed class MRZ
    {
        public static DocumentRegionText ExtractTypeAndCountry(IDocument document, Document libraryDocument, DocumentImage documentImage, PcrExtractor pcrExtractor, PCRExtractorInfo pcrinfo, RSOcrExtractor rsExtractor, RSOcrExtractorInfo rsinfo, Processor processor, MRZLocationMethod method)
        {
            DocumentRegionText result = null;
            // The first attempt passes no extractor or OCR info, which selects the device-data
            // branch; the caller's image is used only to locate the zone.
            result = ReadMRZTypeAndCountry(document, libraryDocument, documentImage, null, null, null, true, method);
            if (result != null)
                return result;

            // Images for other spectra may be missing (null), and the attempts that need them are
            // then skipped.
            DocumentImage irDocumentImage = document.GetImage(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.InfraRed));
            if (irDocumentImage != null)
            {
                result = ReadMRZTypeAndCountry(document, libraryDocument, irDocumentImage, rsExtractor, rsinfo, processor, true, method);
                if (result != null)
                    return result;
            }
            DocumentImage uvDocumentImage = document.GetImage(document.CurrentSide, new DocumentLighting(DocumentLighting.LightSpectrum.Ultraviolet));
            if (uvDocumentImage != null)
            {
                result = ReadMRZTypeAndCountry(document, libraryDocument, uvDocumentImage, rsExtractor, rsinfo, processor, true, method);
                if (result != null)
                    return result;

            }
            // PCR OCR runs only after RS OCR has failed on both the infrared and ultraviolet
            // images.
            if (irDocumentImage != null)
            {
                result = ReadMRZTypeAndCountry(document, libraryDocument, irDocumentImage, pcrExtractor, pcrinfo, processor, true, method);
                if (result != null)
                    return result;
            }
            if (uvDocumentImage != null)
            {
                result = ReadMRZTypeAndCountry(document, libraryDocument, uvDocumentImage, pcrExtractor, pcrinfo, processor, true, method);
                if (result != null)
                    return result;
            }
            // Reached only when every source failed; nothing is cached for a failure, so a later
            // call repeats the whole sequence.
            return null;

        }

        private static DocumentRegionText ReadMRZTypeAndCountry(IDocument document, Document libraryDocument, DocumentImage documentImage, IFieldExtractor extractor, object ocrInfo, Processor processor, bool useCache, MRZLocationMethod method)
        {
            DocumentRegionText result = null;
            // One key is shared by every spectrum and extractor, so a result cached from any
            // source ends all later attempts for this document.
            string mrzKey = "MRZ-TAC";
            MRZLocation mrz;
            if (useCache)
            {
                // Check cache
                object cachedValue = document.GetInternalValue(mrzKey);
                if (cachedValue != null)
                {
                    // A cached value of any other type also ends the call, and null is returned.
                    if (cachedValue is DocumentRegionText)
                        result = (DocumentRegionText)cachedValue;
                    return result;
                }
            }
            Log.Debug("MRZ: Reading MRZ type and country ({0})", documentImage.Lighting.Spectrum);

            // Cache not used
            mrz = Locate(document, libraryDocument, documentImage, method);
            // Without a type-and-country rectangle there is nothing to read, so no extraction is
            // tried.
            if (mrz.MRZTypeAndCountry.IsEmpty)
                return null;


            if (documentImage == null)
                return null;
            // Null OCR info selects the device branch. It takes the first five bytes of the "MRZ"
            // electronic data and builds a one-line text result with full confidence. Missing
            // data, or fewer than five bytes, leaves the result null.
            if (ocrInfo == null)
            {
                try
                {
                    // Extract 
                    DocumentEData documentEData = document.GetEData("MRZ");
                    if ((documentEData != null) && (documentEData.Data != null))
                    {
                        byte[] data = (byte[])documentEData.Data;
                        if (data.Length >= 5)
                        {                        
                            StringBuilder stringBuilder = new StringBuilder();
                            TextLine line = new TextLine();

                            foreach (byte b in data.Take(5))
                            {
                                // Each byte maps to one char by its numeric value, with no text
                                // encoding applied.
                                stringBuilder.Append(Convert.ToChar(b));
                                TextCharacter character = new TextCharacter();
                                character.Char = Convert.ToChar(b);
                                character.Confidence = 1.0;
                                line.Characters.Add(character);
                            }

                            line.Confidence = 1.0;
                            line.Text = stringBuilder.ToString();

                            TextParagraph paragraph = new TextParagraph();
                            paragraph.Lines.Add(line);

                            paragraph.Confidence = 1.0;
                            paragraph.Text = line.Text;
                            result = new DocumentRegionText();
                            result.Paragraphs.Add(paragraph);

                            result.Confidence = 1.0;
                            result.Text = paragraph.Text;
                            // The reported rectangle is the type-and-country rectangle shrunk by
                            // 0.05 in left and right and 0.0417 in top and bottom, converted at
                            // the horizontal resolution. At 300 dpi that is 15 px and 12.5 px
                            // before rounding.
                            RectangleM tmpR = new RectangleM(mrz.MRZTypeAndCountry.Location + new PointM(new PointF(0.05f, 0.041666668f), Measure.MeasureUnit.Inches, documentImage.Bitmap.HorizontalResolution, Measure.ResolutionUnit.DotsPerInch), mrz.MRZTypeAndCountry.Size - new SizeM(new SizeF(0.1f, 0.083333336f), Measure.MeasureUnit.Inches, documentImage.Bitmap.HorizontalResolution, Measure.ResolutionUnit.DotsPerInch));
                            Rectangle r0 = tmpR.Pixels;
                            // The rectangle is then made relative to the type-and-country origin.
                            // At 300 dpi, an origin of (1000, 2000) gives a location of about (15,
                            // 12).
                            r0.Location = r0.Location - new Size((mrz.MRZTypeAndCountry.Location).Pixels);
                            result.Rectangle = r0;
                        }
                    }
                }
                catch (Exception exDevice)
                {
                    // Any failure while reading device data yields null, and ExtractTypeAndCountry
                    // moves on to the next source.
                    Log.Warning("MRZ: Error reading MRZ type and country DEVICE ({0})", documentImage.Lighting.Spectrum);
                    Log.Warning(exDevice);
                    return null;
                }
            }
            else
            {
                // The OCR branch clips the type-and-country rectangle from the image and runs it
                // through the processor's image processing, so processor must be non-null here.
                Bitmap b = ImageExtractor.ExtractClipRaw(documentImage, mrz.MRZTypeAndCountry.Pixels);
                using (Bitmap clipImage = ImageExtractor.ProcessImageClip(document, b, (IImageProcessor)processor.Instance, processor.Settings))
                {
                    // The type of the OCR info picks the extractor cast. The extractor passed in
                    // must match it, because the cast sits outside the try block.
                    if (ocrInfo is RSOcrExtractorInfo)
                    {
                        RSOcrExtractor extractor0 = (RSOcrExtractor)extractor;
                        RSOcrExtractorInfo _ocrInfo0 = (RSOcrExtractorInfo)ocrInfo;
                        try
                        {
                            result = extractor0.Extract(clipImage, _ocrInfo0, Rectangle.Empty);
                        }
                        catch (Exception exRS)
                        {
                            Log.Warning("MRZ: Error reading MRZ type and country RS ({0})", documentImage.Lighting.Spectrum);
                            Log.Warning(exRS);
                            return null;
                        }
                    }
                    else if (ocrInfo is PCRExtractorInfo)
                    {
                        PcrExtractor extractor0 = (PcrExtractor)extractor;
                        PCRExtractorInfo _ocrInfo0 = (PCRExtractorInfo)ocrInfo;
                        try
                        {
                            result = extractor0.Extract(clipImage, _ocrInfo0, Rectangle.Empty);
                        }
                        catch (Exception exPcr)
                        {
                            Log.Warning("MRZ: Error reading MRZ type and country PCR ({0})", documentImage.Lighting.Spectrum);
                            Log.Warning(exPcr);
                            return null;
                        }
                    }
                }
            }

            // Success needs at least five characters. Longer text is kept whole and is cached only
            // when caching was requested.
            if ((result != null) && (result.Text != null) && (result.Text.Length >= 5))
            {
                if (useCache)
                {
                    document.SetInternalValue(mrzKey, result);
                }
                Log.Info("MRZ: Read MRZ type and country ({0})", result.Text);
                return result;
            }
            Log.Debug("MRZ: Failed to read text for MRZ type and country");
            return null;
        }

        /// <summary>
        /// Locates the MRZ in an image.
        /// </summary>
        /// <param name="documentImage">The image to locate the MRZ in.</param>
        /// <param name="method">The MRZLocationMethod, determines how we will search for the MRZ region</param>
        public static MRZLocation Locate(IDocument document, Document libraryDocument, DocumentImage documentImage, MRZLocationMethod method)
        {
            MRZLocation result = new MRZLocation();
            // The key combines the library document size, side, inversion, spectrum, resolution,
            // width and height; a difference in any of them means a separate locator run.
            string cacheKey = string.Format("MRZ-{0}-{1}-{2}-{3}-{4}-{5}-{6}", libraryDocument.Size, document.CurrentSide, documentImage.Inverted, documentImage.Lighting.Spectrum, documentImage.Bitmap?.HorizontalResolution, documentImage.Bitmap?.Width, documentImage.Bitmap?.Height);

            // Check cache
            object cachedValue = document.GetInternalValue(cacheKey);
            // A cached value of another type yields a default-constructed MRZLocation.
            if (cachedValue != null)
            {
                if (cachedValue is MRZLocation)
                    result = (MRZLocation)cachedValue;
                return result;
            }

            // Cache not used
            Log.Debug("MRZ: Running locate on {0}", cacheKey);
            // A null image returns the default location, and it is not cached.
            if (documentImage == null)
                return result;

            // Locator runs on the same DocumentImage are serialized by locking on that image.
            lock (documentImage)
            {
                result = MRZLocator.Execute(libraryDocument.Size, documentImage.Bitmap);
            }

            // Empty locations are cached too, so a failed search is not repeated for the same key.
            document.SetInternalValue(cacheKey, result);
            // The location method is recorded only once per document size; the first caller's
            // value stays, and later calls with a different method don't replace it.
            string methodKey = string.Format("MRZ-LocationMethod-{0}", libraryDocument.Size);
            if (document.GetInternalValue(methodKey) == null)
                document.SetInternalValue(methodKey, method);

            return result;
        }
    }

    /// <summary>
    /// Value type holding the located rectangles and skew. As an IComparer it orders RectangleM
    /// values by top Y in pixels, ascending, and throws CaldaVelException for any other argument
    /// types.
    /// </summary>
    internal struct MRZLocation : System.Collections.IComparer
    {
        // For comparing the y order of MRZ line rectangles
        public int Compare(object r1, object r2)
        {
            if ((r1 is RectangleM) && (r2 is RectangleM)) {
                int y1 = ((RectangleM)r1).Y.Pixels;
                int y2 = ((RectangleM)r2).Y.Pixels;
                return y1.CompareTo(y2);
            }
            throw new CaldaVelException("Invalid object types passed");
        }
        public RectangleM EntireMRZ;
        public RectangleM MRZTypeAndCountry;
        /// <summary>
        /// One rectangle per MRZ row, null for Empty. Copies of the struct share this array, so
        /// changing the array of a cached location changes the cached entry.
        /// </summary>
        public RectangleM[] MRZLine;
        public double Skew;
        /// <summary>
        /// Both rectangles are RectangleM.Empty and there are no line rectangles.
        /// </summary>
        public static readonly MRZLocation Empty = new MRZLocation(RectangleM.Empty);

        /// <summary>
        /// Creates zero-size rectangles tagged with the given dots-per-inch resolution, one per row
        /// for mrzRowCount rows.
        /// </summary>
        internal MRZLocation(int mrzRowCount, float resolution)
        {
            EntireMRZ = new RectangleM(Rectangle.Empty, resolution, Measure.ResolutionUnit.DotsPerInch);
            MRZTypeAndCountry = new RectangleM(Rectangle.Empty, resolution, Measure.ResolutionUnit.DotsPerInch);
            MRZLine = new RectangleM[mrzRowCount];
            for (int i = 0; i < mrzRowCount; i++ )
                MRZLine[i] = new RectangleM(Rectangle.Empty, resolution, Measure.ResolutionUnit.DotsPerInch);
            Skew = 0.0;
        }

        internal MRZLocation(RectangleM empty)
        {
            EntireMRZ = empty;
            MRZTypeAndCountry = empty;
            MRZLine = null;
            Skew = 0.0;
        }
    }
}

/*
 * Turns the regions referenced by a document object into cropped WPF images. Regions are grouped
 * by the image, side, lighting and data source they point to. One lighting is chosen as preferred,
 * and the regions of each side are merged into one bounding rectangle that is cut out of the
 * matching page bitmap. MergeImageRegionsAndBuildSingleImageIffExisted drives this: it builds the
 * groups with the Extract helpers, calls ProcessRegionsToImage per side, and uses ExtractImage for
 * each crop, which clamps the rectangle with the boundary helpers. CalculateAge and
 * GetStackPanelOrientationFromCalculedImages stand apart as display helpers.
 */
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;


namespace RevealID.Utility
{
    class Utility
    {
        /// <summary>
        /// Private constructor, so other types cannot create instances; every method here is
        /// static.
        /// </summary>
        Utility() { }

        /// <summary>
        /// Calulcate and Return Age With Proper Date
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static int CalculateAge(DateTime datetime)
        {
            // Uses local time, so the age changes at local midnight on the birthday.
            DateTime today = DateTime.Now;
            // Get age.
            int age = today.Year - datetime.Year;

            // Is birthday for next year.
            if (today.Month < datetime.Month ||
               ((today.Month == datetime.Month) && (today.Day < datetime.Day)))
                age -= 1;
            // A birth date in the future gives a negative year difference, which is clamped to 0
            // rather than returned.
            return age >= 0 ? age : 0;
        }

        /// <summary>
        /// Key used to group regions: two regions land in the same group only when all four
        /// properties match, as defined by Equals and GetHashCode below.
        /// </summary>
        public class DocumentSearchProperties
        {
            public Guid ImageId { get; set; }
            public DocumentSide? Side { get; set; }
            public string Lighting { get; set; }
            public DocumentDataSource? DataSource { get; set; }

            /// <summary>
            /// returns instance of DocumentSearchProperties
            /// </summary>
            /// <param name="region"></param>
            /// <returns>returns instance of DocumentSearchProperties </returns>
            public static DocumentSearchProperties CreateSearchProperties(DocumentRegion region, DocumentDataSource? src = null)
            {
                // Only the first referenced DocumentImage is used for the key. Guid.Parse throws
                // if its Id is not a valid GUID text.
                DocumentImage[] docImages = region.GetReferences(typeof(DocumentImage)).OfType<DocumentImage>().ToArray();
                // With no image reference the key is Guid.Empty, a null side and an empty
                // lighting, which the caller treats as an incomplete key.
                DocumentSearchProperties dsp = new DocumentSearchProperties
                {
                    ImageId = docImages.Any() ? Guid.Parse(docImages.FirstOrDefault().Id) : Guid.Empty,
                    Side = docImages.Any() ? docImages.FirstOrDefault().Side : (DocumentSide?)null,
                    Lighting = docImages.Any() ? docImages.FirstOrDefault().Lighting : string.Empty,
                    DataSource = src
                };
                return dsp;
            }

            public override bool Equals(object obj)
            {
                var other = obj as DocumentSearchProperties;
                // Value equality over all four properties; Lighting is compared with the ordinal
                // string operator, so "White" and "white" differ.
                return other != null && ImageId == other.ImageId && Side == other.Side && Lighting == other.Lighting && DataSource == other.DataSource;
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    int hash = ImageId.GetHashCode();
                    // A nullable Side or DataSource with no value hashes as 0, so null keys still
                    // hash consistently with Equals.
                    hash = hash * 31 + Side.GetHashCode();
                    hash = hash * 31 + (Lighting != null ? Lighting.GetHashCode() : 0);
                    hash = hash * 31 + DataSource.GetHashCode();
                    return hash;
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when there are no regions; callers check for null
        /// before using the result.
        /// </summary>
        static IGrouping<Utility.DocumentSearchProperties, DocumentRegion>[] ExtractRegionsByGroups(DocumentRegion[] regions, DocumentDataSource? src = null)
        {
            if (!regions.Any())
                return null;
            // GroupBy relies on DocumentSearchProperties equality, so regions on the same image,
            // side and lighting with the same source fall into one group.
            var docRegionsByGroups = regions.GroupBy(r => Utility.DocumentSearchProperties.CreateSearchProperties(r, src))
                                            .ToArray();
            return docRegionsByGroups;
        }
        /// <summary>
        /// Same as the overload above, but each region carries its own data source, taken from the
        /// field it came from.
        /// </summary>
        static IGrouping<Utility.DocumentSearchProperties, DocumentRegion>[] ExtractRegionsByGroups(Tuple<DocumentRegion, DocumentDataSource?>[] regions)
        {
            if (!regions.Any())
                return null;
            // The element selector keeps only the region, so the groups hold regions while the
            // source lives in the key.
            var docRegionsByGroups = regions.GroupBy(r => Utility.DocumentSearchProperties.CreateSearchProperties(r.Item1, r.Item2), k => k.Item1)
                                            .ToArray();
            return docRegionsByGroups;
        }

        /// <summary>
        /// The result is both returned and written to the out parameter; the caller reads the out
        /// value.
        /// </summary>
        static IEnumerable<IGrouping<Utility.DocumentSearchProperties, DocumentRegion>> ExtractDocumentRegionsFromExistingDocumentObject(DocumentObject inputGenericDocument, out IEnumerable<IGrouping<Utility.DocumentSearchProperties, DocumentRegion>> docRegionsByGroups)
        {
            docRegionsByGroups = null;
            DocumentDataSource? src = null;

            // When the object is itself a field, its data source becomes part of every key;
            // otherwise the source stays null.
            if (inputGenericDocument is DocumentField)
            {
                var inputField = inputGenericDocument as DocumentField;

                src = inputField.DataSource;
            }
            docRegionsByGroups = ExtractRegionsByGroups(inputGenericDocument.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().ToArray(), src);


            return docRegionsByGroups;
        }
        static IEnumerable<IGrouping<Utility.DocumentSearchProperties, DocumentRegion>> ExtractDocumentRegionsFromDocumentFieldFirst(DocumentObject inputGenericDocument, out IEnumerable<IGrouping<Utility.DocumentSearchProperties, DocumentRegion>> docRegionsByGroups)
        {
            docRegionsByGroups = null;
            // Only fields whose source is PDF417 or MRZ contribute. Each of their regions is
            // paired with that source, so regions from the two sources never share a group.
            if (inputGenericDocument.GetReferences(typeof(DocumentField)).OfType<DocumentField>().Any())
            {
                docRegionsByGroups = ExtractRegionsByGroups(inputGenericDocument.GetReferences(typeof(DocumentField)).OfType<DocumentField>().Where(f => f.DataSource == DocumentDataSource.PDF417 || f.DataSource == DocumentDataSource.MRZ)
                                                                                                                 .SelectMany(f_ => f_.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().Select(r => new Tuple<DocumentRegion, DocumentDataSource?>(r, f_.DataSource)))
                                                                                                                 .ToArray());
            }
            return docRegionsByGroups;
        }

        //shows logic for merging DocumentRegion;
        public static ObservableCollection<BitmapSource> MergeImageRegionsAndBuildSingleImageIffExisted(Document doc, DocumentObject inputGenericDocument)
        {
            // Stays null when the object references neither fields nor regions, which makes the
            // method return an empty collection.
            IEnumerable<IGrouping<Utility.DocumentSearchProperties, DocumentRegion>> docRegionsByGroups = null;
            var images = new ObservableCollection<BitmapSource>();

            if (inputGenericDocument != null)
            {
                // Fields take priority: when any field is referenced, directly referenced regions
                // are ignored.
                if (inputGenericDocument.GetReferences(typeof(DocumentField)).OfType<DocumentField>().Any())
                {
                    ExtractDocumentRegionsFromDocumentFieldFirst(inputGenericDocument, out docRegionsByGroups);
                }
                else if (inputGenericDocument.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().Any())
                {
                    ExtractDocumentRegionsFromExistingDocumentObject(inputGenericDocument, out docRegionsByGroups);
                }

                bool haveOneImage = false;
                bool oneOfhaveImage = false;
                string[] lightings = null;
                string preferredLightSource = string.Empty;

                if (docRegionsByGroups != null && docRegionsByGroups.Any())
                {
                    // Distinct lighting names across all groups, used to choose the one lighting
                    // whose regions will be merged.
                    lightings = docRegionsByGroups.Select(image => image.Key.Lighting).Distinct().ToArray();
                }
                if (docRegionsByGroups != null && lightings.Any())
                {
                    var isUV = lightings.Any(light => light.ToLower().Contains("ultraviolet") || light.ToLower().Contains("ultravioletA") || light.ToLower().Contains("uva"));
                    var isNIR = lightings.Any(light => light.ToLower().Contains("nearinfrared") || light.ToLower().Contains("infrared") || light.ToLower().Contains("nir"));
                    var isWhite = lightings.Any(light => light.ToLower().Contains("white"));

                    // Preference order: an ultraviolet lighting if any exists; otherwise "White"
                    // when both white and infrared are present; otherwise the first lighting
                    // found.
                    if (isUV)
                    {
                        preferredLightSource = lightings.Where(light => light.ToLower().Contains("ultraviolet") || light.ToLower().Contains("ultravioleta") || light.ToLower().Contains("uva")).FirstOrDefault();
                    }
                    else if (isWhite && isNIR)
                    {
                        preferredLightSource = "White";
                    }
                    else
                    {
                        preferredLightSource = lightings.FirstOrDefault();
                    }
                }

                if (docRegionsByGroups != null)
                {
                    // Nothing is produced unless at least one group has a full key, meaning an
                    // image id, a side and a lighting.
                    if (docRegionsByGroups.Any(item => item.Key.ImageId != Guid.Empty && item.Key.Side.HasValue && !string.IsNullOrEmpty(item.Key.Lighting)))
                    {
                        // Shared scratch list passed to each ProcessRegionsToImage call; that
                        // method clears it at the end, so each side starts empty.
                        IList<DocumentRegion> regionCollection = new List<DocumentRegion>();
                        if (!docRegionsByGroups.Any(item => item.Key.DataSource.HasValue))
                        {
                            // With a single group and no data source, each region becomes its own
                            // image instead of being merged.
                            if (docRegionsByGroups.Count() == 1)
                            {
                                foreach (var grp in docRegionsByGroups)
                                {
                                    foreach (var g in grp)
                                    {
                                        images.Add(ExtractImage(doc, new[] { g }, grp.Key.Side.Value, grp.Key.ImageId));
                                    }
                                }
                            }
                            else
                            {
                                // With several groups, one merged image is built per side, using
                                // only groups lit with the preferred lighting.
                                foreach (DocumentSide side in Enum.GetValues(typeof(DocumentSide)))
                                {
                                    ProcessRegionsToImage(() => docRegionsByGroups.Where(grpregion => grpregion.Key.Side == side &&
                                                                                                     grpregion.Key.Lighting == preferredLightSource), doc, side, images, regionCollection);
                                }
                            }

                        }
                        else
                        {
                            // Flags for which sources are present: MRZ in haveOneImage and PDF417
                            // in oneOfhaveImage.
                            haveOneImage = docRegionsByGroups.Any(item => item.Key.DataSource.HasValue && item.Key.DataSource.Value == DocumentDataSource.MRZ);
                            oneOfhaveImage = docRegionsByGroups.Any(item => item.Key.DataSource.HasValue && item.Key.DataSource.Value == DocumentDataSource.PDF417);

                            // Select does not remove duplicates, so this counts groups. Having
                            // both flags already means at least two groups. Both sources, or
                            // PDF417 alone, merge all preferred-lighting groups per side.
                            if ((docRegionsByGroups.Select(grpRegion => grpRegion.Key.ImageId).Count() > 1 && haveOneImage && oneOfhaveImage) ||
                                (!haveOneImage && oneOfhaveImage))
                            {
                                foreach (DocumentSide side in Enum.GetValues(typeof(DocumentSide)))
                                {
                                    ProcessRegionsToImage(() => docRegionsByGroups.Where(grpregion => grpregion.Key.Side == side && grpregion.Key.Lighting == preferredLightSource), doc, side, images, regionCollection);
                                }
                            }
                            else if (haveOneImage && !oneOfhaveImage)
                            {
                                // MRZ alone merges only the MRZ groups per side. A source other
                                // than MRZ or PDF417 matches no branch and adds no image.
                                foreach (DocumentSide side in Enum.GetValues(typeof(DocumentSide)))
                                {
                                    ProcessRegionsToImage(() => docRegionsByGroups.Where(grpregion => grpregion.Key.Side == side
                                                                                              && grpregion.Key.Lighting == preferredLightSource
                                                                                              && grpregion.Key.DataSource.HasValue
                                                                                              && grpregion.Key.DataSource.Value == DocumentDataSource.MRZ), doc, side, images, regionCollection);
                                }
                            }
                        }
                    }
                }

                return images;
            }

            return new ObservableCollection<BitmapSource>();
        }

        /// <summary>
        /// Runs the query, gathers every region from the matching groups into regionCollection, and
        /// crops their combined bounds as one image for the side.
        /// </summary>
        static void ProcessRegionsToImage(Func<IEnumerable<IGrouping<Utility.DocumentSearchProperties, DocumentRegion>>> func, Document doc, DocumentSide side, ObservableCollection<BitmapSource> images, IList<DocumentRegion> regionCollection)
        {
            var docRegionsGroupedByDocumentSide = func();
            Guid? imagessId = null;
            foreach (var grp in docRegionsGroupedByDocumentSide)
            {
                foreach (var g in grp)
                {
                    regionCollection.Add(g);
                    if (!imagessId.HasValue)
                    {
                        // The image id is taken from the first group that has a region; regions
                        // from later groups are merged into the same rectangle even if their key
                        // names another image.
                        imagessId = grp.Key.ImageId;
                    }
                }
            }
            // A side with no matching regions adds nothing, so images may hold fewer entries than
            // there are sides.
            if (regionCollection.Any() && imagessId.HasValue)
            {
                images.Add(ExtractImage(doc, regionCollection, side, imagessId.Value));
            }
            regionCollection.Clear();
        }

        /// <summary>
        /// Returns null when there are no regions, when no image is found, or when any step throws,
        /// because the catch below swallows the exception.
        /// </summary>
        public static BitmapSource ExtractImage(Document doc, IEnumerable<DocumentRegion> regions, DocumentSide side, Guid imageId)
        {
            BitmapSource returnsrc = null;
            if (!regions.Any())
                return returnsrc;
            try
            {
                var images = doc.Images.OfType<DocumentImage>().ToArray();
                // The crop is the bounding box of all regions. For example, regions (10,20,30,40)
                // and (50,5,10,10) give start (10,5), right edge max(40,60)=60 and bottom
                // max(60,15)=60, so the size is 50x55.
                var startX = regions.Min(r => r.Rectangle.X);
                var startY = regions.Min(r => r.Rectangle.Y);
                var distWidth = regions.Max(r => r.Rectangle.X + r.Rectangle.Width) - startX;
                var distHeight = regions.Max(r => r.Rectangle.Y + r.Rectangle.Height) - startY;

                var rect = new System.Drawing.Rectangle(new System.Drawing.Point(startX, startY), new System.Drawing.Size(distWidth, distHeight));

                // Rectangle.IsEmpty is true only when X, Y, width and height are all zero.
                if (!rect.IsEmpty)
                {
                    DocumentImage docImage = null;
                    if (doc != null && doc.DocumentInfo != null)
                    {

                        // For each region, the referenced image whose Id matches imageId, or null
                        // if it has none. Distinct then collapses repeats, and the first entry is
                        // taken.
                        var docImages = regions.Select(region => region.GetReferences(typeof(DocumentImage)).OfType<DocumentImage>()
                                                                   .Where(innerdi => imageId.CompareTo(Guid.Parse(innerdi.Id)) == 0)
                                                                   .FirstOrDefault()).Distinct().ToArray();
                        if (docImages.Any())
                        {
                            if (docImages.Count() > 1)
                            {
                                docImage = docImages.FirstOrDefault();
                            }
                            else
                            {
                                docImage = docImages.FirstOrDefault();
                            }
                        }
                    }
                    else
                    {
                        if (docImage == null)
                        {
                            // Without DocumentInfo, the image is looked up by side instead: white
                            // lighting first, then near infrared.
                            docImage = images.Where(img => img.Side == side && img.Lighting == "White").FirstOrDefault();
                        }
                        if (docImage == null)
                        {
                            docImage = images.Where(img => img.Side == side && img.Lighting == "NearInfrared").FirstOrDefault();
                        }
                    }
                    if (docImage == null) { return returnsrc; }


                    // A rectangle that reaches past the bitmap is clipped first, since
                    // Bitmap.Clone fails on areas outside the bitmap.
                    if (!IsImageBoundaryValidated(docImage, rect))
                    {
                        rect = PaddingImageBoundary(docImage, rect);
                    }

                    // The cropped bitmap is only needed during conversion, so it is disposed right
                    // after.
                    using (var rectImage = docImage.Bitmap.Clone(rect, docImage.Bitmap.PixelFormat))
                    {
                        returnsrc = BitmapToBitmapSource.Convert(rectImage);
                    }
                }
            }
            catch
            {
                returnsrc = null;
            }
            return returnsrc;
        }

        /// <summary>
        /// Clips the rectangle to the bitmap. For example, on a 100x80 bitmap, (90,10,20,30) has
        /// right edge 110 &gt; 100, so the width becomes 100-90=10 and the result is (90,10,10,30).
        /// </summary>
        static System.Drawing.Rectangle PaddingImageBoundary(DocumentImage image, System.Drawing.Rectangle targetImageRegion)
        {
            var startX = 0;
            var startY = 0;
            var width = 0;
            var height = 0;
            // An X outside 0..Width moves the start to 0; the width is then computed from that new
            // start only when the right edge overflows.
            if (targetImageRegion.X < 0 || targetImageRegion.X > image.Bitmap.Width)
            {
                startX = 0;
            }
            else
            {
                startX = targetImageRegion.X;
            }
            if (targetImageRegion.Y < 0 || targetImageRegion.Y > image.Bitmap.Height)
            {
                startY = 0;
            }
            else
            {
                startY = targetImageRegion.Y;
            }

            if (image.Bitmap.Width < targetImageRegion.X + targetImageRegion.Width)
            {
                width = image.Bitmap.Width - startX;
            }
            else
            {
                width = targetImageRegion.Width;
            }

            if (image.Bitmap.Height < targetImageRegion.Y + targetImageRegion.Height)
            {
                height = image.Bitmap.Height - startY;
            }
            else
            {
                height = targetImageRegion.Height;
            }
            var resultReturned = new System.Drawing.Rectangle(startX, startY, width, height);
            // The exception is thrown only for an all-zero result; inside ExtractImage it is
            // caught and turns into a null image.
            if (resultReturned.IsEmpty)
            {
                throw new NotSupportedException();
            }
            return resultReturned;
        }

        static bool IsImageBoundaryValidated(DocumentImage image, System.Drawing.Rectangle targetImageRegion)
        {
            // The right and bottom edges must be strictly inside the bitmap. An edge that touches
            // the border fails this check, but PaddingImageBoundary then leaves that size
            // unchanged.
            return targetImageRegion.X >= 0 && targetImageRegion.Y >= 0 &&
                    targetImageRegion.X <= image.Bitmap.Width && targetImageRegion.Y <= image.Bitmap.Height &&
                    image.Bitmap.Width > (targetImageRegion.X + targetImageRegion.Width) && image.Bitmap.Height > (targetImageRegion.Y + targetImageRegion.Height);
        }

        /// <summary>
        /// description= based on images orientation and height calculate it for different window sizes
        /// </summary>
        /// <param name="src">BitmapSource []</param>
        /// <returns>based on images orientation and height calculate it for different window sizes</returns>
        public static System.Windows.Controls.Orientation GetStackPanelOrientationFromCalculedImages(BitmapSource[] src)
        {
            System.Windows.Controls.Orientation orientation = System.Windows.Controls.Orientation.Horizontal;
            // Null, empty or single-image input keeps the horizontal default.
            if (src == null || !src.Any())
                return orientation;
            if (src.Count() == 1)
                return orientation;
            // Compares the average width with the average height, rounded to whole numbers. For
            // example, widths 300 and 500 with heights of 100 give 400/100=4, which is above 1, so
            // the images are stacked vertically. An average width of 140 gives 1.4, which rounds
            // to 1 and stays horizontal.
            var totalHeight = Convert.ToInt32(src.Average(img => img.Height));
            var totalWidth = Convert.ToInt32(Convert.ToInt32(src.Average(img => img.Width) / totalHeight));
            if (totalWidth > 1)
            {
                orientation = System.Windows.Controls.Orientation.Vertical;
            }
            return orientation;
        }
    }
}

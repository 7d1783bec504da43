/*
 * Authenticate marks every image-tampering authentication as skipped without examining the
 * document. The private helpers gather a bitmap's per-channel histogram and derive two cut-off
 * levels from it. They also collect the clip rectangles that lie behind a field by following its
 * references.
 */
using CaldaVel.MiteTia.DocumentAudit;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    [Obfuscation(Exclude = true)]
    internal sealed class ImageTamperingAuthenticator: Authenticator
    {
        public ImageTamperingAuthenticator(Common.ISettingCollection settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Returns the Histogram operation's Data, indexed first by channel and then by level. The
        /// level search below reads channel 0 as red and channel 2 as blue.
        /// </summary>
        private static int[][] GetBitmapHistogram(System.Drawing.Bitmap bitmap)
        {
            var histogram = new CaldaVel.Common.Imaging.ImageOperations.Histogram();
            histogram.Execute(bitmap);
            return histogram.Data;
        }

        /// <summary>
        /// Sums every bin of every channel and takes 90 percent of that total. Then, separately for
        /// channel 0 and channel 2, it counts how many bins from level 0 upward are added before
        /// the running sum reaches that figure. These counts are returned as redLevel and
        /// blueLevel.
        /// </summary>
        private static void DetermineHistogramNormalizationLevels(System.Drawing.Bitmap bitmap, out int redLevel, out int blueLevel)
        {
            const double maxSamplePercent = 0.90;

            int[][] histogramData = GetBitmapHistogram(bitmap);

            int totalWhite = (int)(histogramData.Sum(i => i.Sum()) * maxSamplePercent);

            redLevel = 0;
            int redSum = 0;

            while (redSum < totalWhite)
            {
                redSum = redSum + histogramData[0][redLevel];
                redLevel++;
            }

            blueLevel = 0;
            int blueSum = 0;

            while (blueSum < totalWhite)
            {
                blueSum = blueSum + histogramData[2][blueLevel];
                blueLevel++;
            }
        }

        /// <summary>
        /// Walks the field's References recursively. A region adds its ClipRectangle, a nested
        /// field adds every rectangle found beneath it, and any other kind of reference is ignored.
        /// The document argument is only passed along.
        /// </summary>
        private static List<System.Drawing.Rectangle> FindFieldRegionsOfInterest(DocumentField field, IDocument document)
        {
            List<System.Drawing.Rectangle> regionsOfInterest = new List<System.Drawing.Rectangle>();

            foreach (object child in field.References)
            {
                if (child is DocumentRegion)
                {
                    DocumentRegion region = child as DocumentRegion;
                    regionsOfInterest.Add(region.ClipRectangle);
                }
                else if (child is DocumentField)
                {
                    regionsOfInterest.AddRange(FindFieldRegionsOfInterest(child as DocumentField, document));
                }
            }

            return regionsOfInterest;
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            docAuth.Skipped = true;
        }
    }
}

/*
 * Describes an image as a grid of rows x cols cells per colour plane, one plane for Gray and three
 * for RGB, each cell an 8-bin histogram of gradient orientation weighted by gradient magnitude.
 * Load resizes the bitmap, splits it into planes and hands each to CalcFeature. CalcFeature gets
 * gradients from GetGradientMagnitudeAndOrientation and one histogram per cell from
 * GetRegionDescriptor. Descriptors can also come from text rows or packed channel bytes, and ToXml
 * writes them with grid positions. Compare turns the distance between two grids into a score where
 * 1 means identical.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Xml.Linq;
using CaldaVel.Common.Imaging.ImageOperations;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging
{
    public sealed class GradientFeature
    {
        /// <summary>
        /// Target width for Load when the resolution-based path is not chosen.
        /// </summary>
        private static readonly Int32 BaseWidthInPixels = 1000;
        private static readonly Int32 BaseDpi = 250;
        private static readonly Int32 BinCountRegionDescriptor = 8;
        /// <summary>
        /// Cap on each bin after the first normalization, so no orientation keeps more than 0.2 of
        /// the first-pass total.
        /// </summary>
        private static readonly Single MaxGradMagThresh = 0.2F;
        /// <summary>
        /// Two non-negative histograms that each sum to 1 are at most √2 apart in Euclidean
        /// distance, so multiplying by √0.5 maps each cell distance into 0..1.
        /// </summary>
        private static readonly Double SqrtOneHalf = Math.Sqrt(0.5);

        private Int32 m_Cols;
        private GradientRegion[,] m_Descriptor;
        private Int32 m_Rows;
        private FeatureType m_Type;
        /// <summary>
        /// √0.5 divided by the cell count, so Compare turns a plane's summed distances into their
        /// mean on a 0..1 scale; for 8x8 it is √0.5/64.
        /// </summary>
        private Double m_InverseDivisor;

        public GradientFeature(Int32 rows, Int32 cols, FeatureType type)
        {
            m_Rows = rows;
            m_Cols = cols;
            m_InverseDivisor = SqrtOneHalf / (rows * cols);
            m_Type = type;
            // The plane count is fixed here: index 0 only for Gray, 0 to 2 for RGB. Cells within a
            // plane follow the column-major order that CalcFeature writes.
            switch (type)
            {
                case FeatureType.Gray:
                    m_Descriptor = new GradientRegion[1, m_Rows * m_Cols];
                    break;
                case FeatureType.RGB:
                    m_Descriptor = new GradientRegion[3, m_Rows * m_Cols];
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        public GradientFeature(Int32 rows, Int32 cols, FeatureType type, List<string> values)
            : this(rows, cols, type)
        {
            // Reads one string per cell, all cells of plane 0 first, each a comma-separated list
            // of invariant-culture floats. At least planes x rows x cols strings are needed, and
            // extra ones are ignored; the MoveNext before the loop lands on the first string.
            var eResult = values.ToArray().GetEnumerator();
            eResult.MoveNext();
            for (var j = 0; j < m_Descriptor.GetLength(0); j++)
            {
                for (var i = 0; i < m_Rows * m_Cols; i++)
                {
                    var e = (eResult.Current as String).Split(new char[] { ',' });
                    var value = new List<Single>();
                    foreach (var item in e)
                    {
                        value.Add(Single.Parse(item, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    m_Descriptor[j, i] = new GradientRegion(value.ToArray());
                    eResult.MoveNext();
                }
            }
        }

        public GradientFeature(Int32 rows, Int32 cols, FeatureType type, IEnumerable<FeatureChannel> channels)
            : this(rows, cols, type)
        {
            foreach (var channel in channels)
            {
                // Every two bytes become one Int16 divided by 10000, so 2000 becomes 0.2; cell i
                // then takes values 8i to 8i+7.
                var regionValues = new List<float>(channel.Data.Length / 2);
                for (var i = 0; i < channel.Data.Length; i += 2)
                {
                    regionValues.Add(BitConverter.ToInt16(channel.Data, i) / 10000f);
                }
                Int32 index;
                switch (channel.Type)
                {
                    // Gray and Red both fill plane 0, the same plane order that Load and ToXml
                    // use.
                    case ChannelType.Gray:
                    case ChannelType.Red: index = 0; break;
                    case ChannelType.Green: index = 1; break;
                    case ChannelType.Blue: index = 2; break;
                    default:
                        throw new NotSupportedException();
                }
                for (var i = 0; i < m_Rows * m_Cols; i++)
                {
                    m_Descriptor[index, i] = new GradientRegion(regionValues.Skip(BinCountRegionDescriptor * i).Take(BinCountRegionDescriptor).ToArray());
                }
            }
        }

        public Double Compare(GradientFeature feature)
        {
            // A null feature or one of another type scores 0 without any descriptor being read.
            if (feature == null || feature.Name != Name)
            {
                return 0;
            }
            var sum = new float[BinCountRegionDescriptor];
            var score = 1.0;
            for (var i = 0; i < m_Descriptor.GetLength(0); i++)
            {
                var channelScore = 0.0;
                for (var j = 0; j < m_Descriptor.GetLength(1); j++)
                {
                    var result = 0f;
                    unsafe
                    {
                        // Pins the three arrays so their addresses can go to IPP; exactly 8 floats
                        // are read from each cell on both sides.
                        fixed (float* descriptorLeft = &m_Descriptor[i, j].RegionDescriptor[0],
                                descriptorRight = &feature.m_Descriptor[i, j].RegionDescriptor[0],
                                dest = &sum[0])
                        {
                            var l = new IntPtr(descriptorLeft);
                            var r = new IntPtr(descriptorRight);
                            var d = new IntPtr(dest);
                            // Difference, in-place square and sum give the squared Euclidean
                            // distance between the two histograms, and its root is added to the
                            // plane total.
                            Ipp.ippsSub_32f(l, r, d, BinCountRegionDescriptor);
                            Ipp.ippsSqr_32f_I(d, BinCountRegionDescriptor);
                            Ipp.ippsSum_32f(d, BinCountRegionDescriptor, ref result, Ipp.IppHintAlgorithm.ippAlgHintFast);
                        }
                    }
                    channelScore += Math.Sqrt(result);
                }
                // Each plane scores 1 minus its mean scaled distance, and the planes multiply.
                // With 64 cells where one pair is fully disjoint (distance √2) and the rest are
                // equal, a plane scores 1 - 1/64, about 0.984.
                var colScore = 1.0 - (channelScore * m_InverseDivisor);
                score *= colScore;
            }
            return score;
        }

        public void Load(Bitmap bitmap, Boolean resolutionVersion)
        {
            var originalWidth = bitmap.Width;
            var originalHeight = bitmap.Height;
            Int32 newWidth; // In pixels
            Int32 newHeight; // In pixels
            // Both paths keep the aspect ratio. On the resolution path, the resolution is
            // truncated to an integer, and a 2000x1000 bitmap at 200 dpi scales by 250/200 = 1.25
            // to 2500x1250. On the fixed path, the same bitmap becomes 1000x500.
            if (resolutionVersion)
            {
                var docResolutionRounded = (Int32)bitmap.HorizontalResolution;
                var docAspectRatio = (Double)originalWidth / (Double)originalHeight;
                var resizeBase = BaseDpi / (Double)docResolutionRounded;
                newWidth = (Int32)Math.Ceiling(originalWidth * resizeBase);
                newHeight = (Int32)Math.Ceiling(newWidth / docAspectRatio);
            }
            else
            {
                var aspectRatio = (Double)originalWidth / (Double)originalHeight;
                newWidth = BaseWidthInPixels;
                newHeight = (Int32)Math.Ceiling(newWidth / aspectRatio);
            }
            var resizeWidth = (Double)newWidth / (Double)originalWidth;
            var resizeHeight = (Double)newHeight / (Double)originalHeight;
            var sourceRect = new Rectangle(0, 0, originalWidth, originalHeight); // region of interest
            var destRect = new FastBitmap(newWidth, newHeight, PixelFormat.Format24bppRgb);
            var newBitmapSize = new Rectangle(Point.Empty, destRect.Size);
            // Locking as Format24bppRgb gives IPP a three-channel 8-bit buffer to resize, with
            // linear interpolation, into destRect.
            var sourceData = bitmap.LockBits(new Rectangle(0, 0, originalWidth, originalHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            Ipp.ippiResizeSqrPixel_8u_C3R(sourceData.Scan0, bitmap.Size, sourceData.Stride, sourceRect, destRect.Bits.Scan0, destRect.Bits.Stride, newBitmapSize, resizeWidth, resizeHeight, 0, 0, Ipp.InterpolationType.Linear);
            bitmap.UnlockBits(sourceData);
            Bitmap resizedInRGB = null;
            var convertPixelsToPlanes = new ConvertPixelsToPlanes();
            switch (m_Type)
            {
                case FeatureType.Gray:
                    using (var tempBrg = destRect.ToBitmap())
                    {
                        CaldaVel.Common.Imaging.ImageOp.BgrToGray.Execute(tempBrg, Rectangle.Empty, ref resizedInRGB, Rectangle.Empty);
                    }
                    CalcFeature(resizedInRGB, 0);
                    break;
                case FeatureType.RGB:
                    // The interleaved pixels are split into planes. Plane3Bmp, Plane2Bmp and
                    // Plane1Bmp fill planes 0, 1 and 2, the order ToXml labels Red, Green and
                    // Blue.
                    convertPixelsToPlanes.Execute(destRect);
                    resizedInRGB = convertPixelsToPlanes.Plane3Bmp;
                    var resizedInGreen = convertPixelsToPlanes.Plane2Bmp;
                    var resizedInBlue = convertPixelsToPlanes.Plane1Bmp;
                    CalcFeature(resizedInRGB, 0);
                    CalcFeature(resizedInGreen, 1);
                    CalcFeature(resizedInBlue, 2);
                    resizedInBlue.Dispose();
                    resizedInGreen.Dispose();
                    break;
                default:
                    throw new NotSupportedException();
            }
            // In the RGB case this releases Plane3Bmp, which the switch stored in resizedInRGB.
            if (resizedInRGB != null)
                resizedInRGB.Dispose();
            destRect.Dispose();
        }

        public XElement ToXml()
        {
            if (m_Descriptor.GetLength(0) == 0)
            {
                throw new InvalidOperationException("Feature descriptor values not available");
            }
            var root = new XElement("feature");
            root.Add(new XAttribute("type", m_Type.ToString()));
            for (var i = 0; i < m_Descriptor.GetLength(0); i++)
            {
                ChannelType channelType;
                // The label follows the plane index, so the single plane of a Gray feature is
                // written as Red.
                switch (i)
                {
                    case 0: channelType = ChannelType.Red; break;
                    case 1: channelType = ChannelType.Green; break;
                    case 2: channelType = ChannelType.Blue; break;
                    default: channelType = ChannelType.None; break;
                }
                var channelElement = new XElement("channel");
                channelElement.Add(new XAttribute("type", channelType.ToString()));
                root.Add(channelElement);
                for (var j = 0; j < m_Descriptor.GetLength(1); j++)
                {
                    // Reverses the column-major order of CalcFeature: with 8 rows, index 10 is
                    // column 1, row 2.
                    var col = (Int32)Math.Floor(j / (Single)m_Rows);
                    var row = j % m_Rows;
                    var index = j;
                    // XML builds a new element on every read, so the attributes added here do not
                    // pile up across calls.
                    var regionElement = m_Descriptor[i, j].XML;
                    regionElement.Add(new XAttribute("col", col));
                    regionElement.Add(new XAttribute("row", row));
                    regionElement.Add(new XAttribute("index", index));
                    channelElement.Add(regionElement);
                }
            }
            return root;
        }

        public Int32 Cols
        {
            get { return m_Cols; }
        }

        public String Name
        {
            // The interpolated this uses the default ToString, the type's full name, so Name
            // differs only by m_Type, and Compare matches two features exactly when their types
            // match.
            get { return $"{this}.Gradient.{m_Type}"; }
        }

        public Int32 Rows
        {
            get { return m_Rows; }
        }

        private void CalcFeature(Bitmap bitmap, Int32 index)
        {
            // The bitmap is read as one 8-bit plane and converted to 32-bit floats; a 32-bpp
            // FastBitmap serves as float storage, four bytes per pixel.
            var sourceData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            var source = new FastBitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppRgb);
            Ipp.ippiConvert_8u32f_C1R(sourceData.Scan0, sourceData.Stride, source.Bits.Scan0, source.Bits.Stride, bitmap.Size);
            bitmap.UnlockBits(sourceData);
            Int32 regionWidth, regionHeight;
            FastBitmap gradMagFB, gradOrientFB;
            GetGradientMagnitudeAndOrientation(source, out regionWidth, out regionHeight, out gradMagFB, out gradOrientFB);
            var gradMagInt = new FastBitmap(regionWidth, regionHeight, PixelFormat.Format8bppIndexed);
            var roiInt = new Size(regionWidth, regionHeight);
            Single min, max;
            // Magnitudes are stretched from their own minimum and maximum to 0..255, which removes
            // overall image contrast from the histograms. On a flat plane (max not above min), the
            // IPP extreme float values are used instead, so the range is not empty.
            Ipp.ippiMinMax_32f_C1R(gradMagFB.Bits.Scan0, gradMagFB.Bits.Stride, roiInt, out min, out max);
            if (max <= min)
            {
                min = Ipp.IPP_MINABS_32F;
                max = Ipp.IPP_MAXABS_32F;
            }
            Ipp.ippiScale_32f8u_C1R(gradMagFB.Bits.Scan0, gradMagFB.Bits.Stride, gradMagInt.Bits.Scan0, gradMagInt.Bits.Stride, roiInt, min, max);
            // Cells are floor(width / cols) wide and floor(height / rows) high; at 1000 pixels and
            // 8 columns each cell is 125 wide.
            var regionColSize = (Int32)Math.Floor(regionWidth / (Single)m_Cols);
            var regionRowSize = (Int32)Math.Floor(regionHeight / (Single)m_Rows);
            // An angle θ lands in bin floor(θ / (π/4)) + 1, matching the 1-based thresholds in
            // GetRegionDescriptor; 1.0 rad gives 1.27, truncated to 1, then bin 2.
            var scale = 2 * (Single)Math.PI / BinCountRegionDescriptor;
            var mat32FB = new FastBitmap(regionWidth, regionHeight, PixelFormat.Format32bppRgb);
            Ipp.ippiDivC_32f_C1R(gradOrientFB.Bits.Scan0, gradOrientFB.Bits.Stride, scale, mat32FB.Bits.Scan0, mat32FB.Bits.Stride, roiInt);
            var histogramPositions = new FastBitmap(regionWidth, regionHeight, PixelFormat.Format8bppIndexed);
            Ipp.ippiConvert_32f8u_C1R(mat32FB.Bits.Scan0, mat32FB.Bits.Stride, histogramPositions.Bits.Scan0, histogramPositions.Bits.Stride, roiInt, Ipp.RoundMode.RndZero);
            Ipp.ippiAddC_8u_C1IRSfs(1, histogramPositions.Bits.Scan0, histogramPositions.Bits.Stride, roiInt, 0);
            mat32FB.Dispose();
            var count = 0;
            // The outer loop runs over columns and the inner over rows, so cell index = column x
            // rows + row; ToXml relies on this order.
            for (var i = 0; i < m_Cols; i++)
            {
                for (var j = 0; j < m_Rows; j++)
                {
                    Int32 startX, startY, regionWidth1, regionHeight1;
                    startX = i * regionColSize;
                    startY = j * regionRowSize;
                    regionWidth1 = regionColSize;
                    regionHeight1 = regionRowSize;
                    if ((i * regionColSize + regionColSize) >= regionWidth)
                    {
                        regionWidth1 = (regionWidth - (i * regionColSize));
                    }
                    if ((j * regionRowSize + regionRowSize) >= regionHeight)
                    {
                        regionHeight1 = (regionHeight - (j * regionRowSize));
                    }
                    m_Descriptor[index, count++] = GetRegionDescriptor(startX, startY, regionWidth1, regionHeight1, gradMagInt, gradOrientFB, histogramPositions);
                }
            }
            gradMagFB.Dispose();
            gradOrientFB.Dispose();
            gradMagInt.Dispose();
            source.Dispose();
            histogramPositions.Dispose();
        }

        /// <summary>
        /// Builds horizontal and vertical derivatives with the kernel -1, 0, 1, then the magnitude
        /// sqrt(dx² + dy²) and an angle per pixel; the caller disposes both output bitmaps.
        /// </summary>
        private void GetGradientMagnitudeAndOrientation(FastBitmap source32f, out Int32 width, out Int32 height, out FastBitmap gradMagFB, out FastBitmap gradOrientFB)
        {
            width = source32f.Width;
            height = source32f.Height;
            var outX = new FastBitmap(width, height, PixelFormat.Format32bppRgb);
            var outY = new FastBitmap(width, height, PixelFormat.Format32bppRgb);
            var kernelDerivative = new[]
            {
                -1.0f,
                 0.0F,
                 1.0F,
            };
            // Each filtered area is two pixels narrower or shorter and starts one pixel in, so the
            // centre-anchored three-tap kernel never reads outside the image. The filter does not
            // write the outermost columns of outX or the outermost rows of outY.
            var sizeWidth = new Size(width - 2, height);
            var sizeHeight = new Size(width, height - 2);
            var srcOffsetWidth = FastBitmap.GetPointer(source32f.Bits, 1, 0);
            var srcOffsetHeight = FastBitmap.GetPointer(source32f.Bits, 0, 1);
            var dstOffsetWidth = FastBitmap.GetPointer(outX.Bits, 1, 0);
            var dstOffsetHeight = FastBitmap.GetPointer(outY.Bits, 0, 1);
            Ipp.ippiFilterRow_32f_C1R(srcOffsetWidth, source32f.Bits.Stride, dstOffsetWidth, outX.Bits.Stride, sizeWidth, ref kernelDerivative[0], kernelDerivative.Length, 1);
            Ipp.ippiFilterColumn_32f_C1R(srcOffsetHeight, source32f.Bits.Stride, dstOffsetHeight, outY.Bits.Stride, sizeHeight, ref kernelDerivative[0], kernelDerivative.Length, 1);
            gradMagFB = new FastBitmap(width, height, PixelFormat.Format32bppRgb);
            var sqrY = new FastBitmap(width, height, PixelFormat.Format32bppRgb);
            var roi = new Size(width, height);
            Ipp.ippiSqr_32f_C1R(outX.Bits.Scan0, outX.Bits.Stride, gradMagFB.Bits.Scan0, gradMagFB.Bits.Stride, roi);
            Ipp.ippiSqr_32f_C1R(outY.Bits.Scan0, outY.Bits.Stride, sqrY.Bits.Scan0, sqrY.Bits.Stride, roi);
            Ipp.ippiAdd_32f_C1IR(sqrY.Bits.Scan0, sqrY.Bits.Stride, gradMagFB.Bits.Scan0, gradMagFB.Bits.Stride, roi);
            sqrY.Dispose();
            try
            {
                Ipp.ippiSqrt_32f_C1IR(gradMagFB.Bits.Scan0, gradMagFB.Bits.Stride, roi);
            }
            catch
            {
            }
            gradOrientFB = new FastBitmap(width, height, PixelFormat.Format32bppRgb);
            // The phase is taken one row per call because each row is contiguous while rows are
            // separated by the stride.
            for (int i = 0; i < height; i++)
            {
                Ipp.ippsPhase_32f(FastBitmap.GetPointer(outY.Bits, 0, i), FastBitmap.GetPointer(outX.Bits, 0, i), FastBitmap.GetPointer(gradOrientFB.Bits, 0, i), width);
            }
            //addition of PI for getting angles between 0-2PI
            Ipp.ippiAddC_32f_C1IR((float)Math.PI, gradOrientFB.Bits.Scan0, gradOrientFB.Bits.Stride, roi);
            outX.Dispose();
            outY.Dispose();
        }

        /// <summary>
        /// Sums the 8-bit magnitudes of the cell's pixels per orientation bin, normalizes the 8
        /// sums to 1, caps each at MaxGradMagThresh and normalizes again.
        /// </summary>
        private GradientRegion GetRegionDescriptor(Int32 startX, Int32 startY, Int32 width, Int32 height, FastBitmap gradMagInt, FastBitmap gradientOrientations, FastBitmap histogramPositions)
        {
            var sumRegion = 0f;
            var regionDescriptor = new Single[BinCountRegionDescriptor];
            var roi = new Size(width, height);
            var pMagnitudes = FastBitmap.GetPointer(gradMagInt.Bits, startX, startY);
            var pPositions = FastBitmap.GetPointer(histogramPositions.Bits, startX, startY);
            var msk = new FastBitmap(width, height, PixelFormat.Format8bppIndexed);
            var pSumAbs = 0.0;
            for (int i = 1; i <= BinCountRegionDescriptor; i++)
            {
                // Setting values below i and above i to 0 keeps only pixels in bin i, and that
                // mask picks which magnitudes are copied and summed.
                Ipp.ippiThreshold_LTValGTVal_8u_C1R(pPositions, histogramPositions.Bits.Stride, msk.Bits.Scan0, msk.Bits.Stride, roi, (Byte)i, (Byte)0, (Byte)i, (Byte)0);
                using (var tmp = new FastBitmap(width, height, PixelFormat.Format8bppIndexed))
                {
                    Ipp.ippiCopy_8u_C1MR(pMagnitudes, gradMagInt.Bits.Stride, tmp.Bits.Scan0, tmp.Bits.Stride, roi, msk.Bits.Scan0, msk.Bits.Stride);
                    Ipp.ippiSum_8u_C1R(tmp.Bits.Scan0, tmp.Bits.Stride, roi, ref pSumAbs);
                }
                regionDescriptor[i - 1] = (Single)pSumAbs;
                sumRegion += regionDescriptor[i - 1];
            }
            msk.Dispose();
            // The sumRegion > 0 guard leaves a cell with no gradient as all zeros. Example: 0.6,
            // 0.1, 0.1, 0.1, 0.1 caps to 0.2, 0.1, 0.1, 0.1, 0.1, which sums to 0.6 and
            // renormalizes to about 0.333 and four values of 0.167.
            for (int i = 0; i < regionDescriptor.Length && sumRegion > 0; i++)
            {
                regionDescriptor[i] /= sumRegion;
                if (regionDescriptor[i] > MaxGradMagThresh)
                {
                    regionDescriptor[i] = MaxGradMagThresh;
                }
            }
            sumRegion = 0f;
            for (int i = 0; i < regionDescriptor.Length; i++)
            {
                sumRegion += regionDescriptor[i];
            }
            for (int i = 0; i < regionDescriptor.Length && sumRegion > 0; i++)
            {
                regionDescriptor[i] /= sumRegion;
            }
            return new GradientRegion(regionDescriptor);
        }

        public GradientRegion[,] Descriptor
        {
            get { return m_Descriptor; }
            // Replaces the whole grid; Compare and ToXml index it by this shape, so it must match
            // the planes and cell count.
            set { m_Descriptor = value; }
        }

        /// <summary>
        /// Array.Clone copies the grid but not the regions, so the copy shares GradientRegion
        /// objects until Load writes new ones into its own grid.
        /// </summary>
        public GradientFeature Clone()
        {
            return new GradientFeature(m_Rows, m_Cols, m_Type)
            {
                Descriptor = (m_Descriptor.Clone() as GradientRegion[,]),
            };
        }
    }
}

/*
 * Wraps Intel IPP image (ippi) and signal (ipps) primitives as static methods covering color
 * conversion, statistics, Hough lines, Canny edges, morphology, segmentation, template matching,
 * pyramids, Sobel filters, integral images and add, and and compare arithmetic. Every method
 * forwards its arguments unchanged to the underscore-prefixed member of the same name and hands
 * the returned status to CheckRC, and none returns a value of its own. Results come back through
 * ref, out or the destination memory. Many operations form a sequence: a GetSize or GetBufSize
 * call reports how many bytes of work memory are needed, the caller allocates that much, then
 * passes it to the worker call. Morphology and probabilistic Hough also need an init step that
 * prepares state first.
 */
using System;
using System.Drawing;
using CaldaVel.Common;


namespace CaldaVel.Common.Imaging.Intel
{
    public partial class Ipp
    {
        /// <summary>
        /// Only raw addresses are passed, so the memory behind src and dst must stay valid and
        /// unmoved for the whole call. Steps are row strides in bytes while roiSize counts pixels.
        /// For example, a 640-pixel-wide three-channel 8-bit row needs a step of at least 1920.
        /// </summary>
        public static void ippiBGRToLab_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiBGRToLab_8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// The input matches the 8u variant, but each output channel is 16-bit, so dstStep must
        /// cover six bytes per pixel. A 100-pixel row needs at least 600 bytes.
        /// </summary>
        public static void ippiBGRToLab_8u16u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiBGRToLab_8u16u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Reduces three channels to one. coeffs supplies the weight for each input channel, and
        /// each output pixel is the weighted sum of its three inputs.
        /// </summary>
        public static void ippiColorToGray_8u_C3C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, float[] coeffs)
        {
            CheckRC(_ippiColorToGray_8u_C3C1R(src, srcStep, dst, dstStep, roiSize, coeffs));
        }

        /// <summary>
        /// Inverse of ippiRGBToHLS_8u_C3R below. Both sides keep three 8-bit channels, so src and
        /// dst can share one step value when their widths match.
        /// </summary>
        public static void ippiHLSToRGB_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiHLSToRGB_8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Converts signed 16-bit samples to 8-bit output reduced to the given number of levels.
        /// type picks the dithering pattern and noise its amount, both forwarded as given.
        /// </summary>
        public static void ippiReduceBits_16s8u_C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, int noise, DitherType type, int levels)
        {
            CheckRC(_ippiReduceBits_16s8u_C1R(src, srcStep, dst, dstStep, roiSize, noise, type, levels));
        }

        /// <summary>
        /// Unlike ippiColorToGray_8u_C3C1R, the library fixes the channel weights, so no
        /// coefficient array is passed.
        /// </summary>
        public static void ippiRGBToGray_8u_C3C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiRGBToGray_8u_C3C1R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Produces the HLS triplets that ippiHLSToRGB_8u_C3R above turns back into RGB.
        /// </summary>
        public static void ippiRGBToHLS_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiRGBToHLS_8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// The output keeps three 8-bit channels per pixel, the same size as the input.
        /// </summary>
        public static void ippiRGBToHSV_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiRGBToHSV_8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Pairs with ippiYCbCrToRGB_8u_C3R below for the reverse direction.
        /// </summary>
        public static void ippiRGBToYCbCr_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiRGBToYCbCr_8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        public static void ippiYCbCrToRGB_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiYCbCrToRGB_8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Signal (ipps) calls take an element count instead of a ROI: length is the number of
        /// floats at src. mean and stdDev are written through the ref arguments, and hint lets the
        /// library trade speed for accuracy.
        /// </summary>
        public static void ippsMeanStdDev_32f(nint src, int length, ref float mean, ref float stdDev, IppHintAlgorithm hint)
        {
            CheckRC(_ippsMeanStdDev_32f(src, length, ref mean, ref stdDev, hint));
        }

        /// <summary>
        /// For each of length elements, computes the phase angle of the complex value formed by
        /// srcRe and srcIm and writes it as a float to dst.
        /// </summary>
        public static void ippsPhase_32f(nint srcRe, nint srcIm, nint dst, int length)
        {
            CheckRC(_ippsPhase_32f(srcRe, srcIm, dst, length));
        }

        /// <summary>
        /// Element-wise over length floats, following the library's operand order: dest receives
        /// src2 minus src1, so swapping the arguments flips the sign of every result.
        /// </summary>
        public static void ippsSub_32f(nint src1, nint src2, nint dest, int length)
        {
            CheckRC(_ippsSub_32f(src1, src2, dest, length));
        }

        /// <summary>
        /// In-place form that overwrites each of the length floats at src with its square. Chained
        /// after ippsSub_32f and before ippsSum_32f, it gives the sum of squared differences of two
        /// float arrays.
        /// </summary>
        public static void ippsSqr_32f_I(nint src, int length)
        {
            CheckRC(_ippsSqr_32f_I(src, length));
        }

        /// <summary>
        /// sum receives the total of the length floats; hint works as in ippsMeanStdDev_32f.
        /// </summary>
        public static void ippsSum_32f(nint src, int length, ref float sum, IppHintAlgorithm hint)
        {
            CheckRC(_ippsSum_32f(src, length, ref sum, hint));
        }

        /// <summary>
        /// Call this first with the same roiSize, delta and maxLineCount later given to
        /// ippiHoughLine_8u32f_C1R. bufSize reports how many bytes that call's buffer must hold.
        /// </summary>
        public static void ippiHoughLineGetSize_8u_C1R(Size roiSize, IppPointPolar delta, int maxLineCount, ref int bufSize)
        {
            CheckRC(_ippiHoughLineGetSize_8u_C1R(roiSize, delta, maxLineCount, ref bufSize));
        }

        /// <summary>
        /// line must have room for maxLineCount results, and lineCount reports how many were found,
        /// so only that many entries in line are meaningful. delta sets the distance and angle
        /// resolution, and threshold sets the minimum vote count.
        /// </summary>
        public static void ippiHoughLine_8u32f_C1R(nint src, int srcStep, Size roiSize, IppPointPolar delta, int threshold, nint line, int maxLineCount, ref int lineCount, nint buffer)
        {
            CheckRC(_ippiHoughLine_8u32f_C1R(src, srcStep, roiSize, delta, threshold, line, maxLineCount, ref lineCount, buffer));
        }

        /// <summary>
        /// The probabilistic variant needs two allocations: specSize bytes for the spec filled by
        /// ippiHoughProbLineInit_8u32f_C1R, and bufSize bytes of work buffer for
        /// ippiHoughProbLine_8u32f_C1R.
        /// </summary>
        public static void ippiHoughProbLineGetSize_8u_C1R(Size roiSize, IppPointPolar delta, ref int specSize, ref int bufSize)
        {
            CheckRC(_ippiHoughProbLineGetSize_8u_C1R(roiSize, delta, ref specSize, ref bufSize));
        }

        /// <summary>
        /// Fills spec, which must already hold specSize bytes. This call has to run before
        /// ippiHoughProbLine_8u32f_C1R reads that spec with the same roiSize.
        /// </summary>
        public static void ippiHoughProbLineInit_8u32f_C1R(Size roiSize, IppPointPolar delta, IppHintAlgorithm hint, nint spec)
        {
            CheckRC(_ippiHoughProbLineInit_8u32f_C1R(roiSize, delta, hint, spec));
        }

        /// <summary>
        /// lineLength is the minimum segment length and lineGap the largest gap bridged within one
        /// segment. As in the standard Hough call, lineCount bounds the valid entries in line.
        /// </summary>
        public static void ippiHoughProbLine_8u32f_C1R(nint src, int srcStep, Size roiSize, int threshold, int lineLength, int lineGap, nint line, int maxLineCount, ref int lineCount, nint buffer, nint spec)
        {
            CheckRC(_ippiHoughProbLine_8u32f_C1R(src, srcStep, roiSize, threshold, lineLength, lineGap, line, maxLineCount, ref lineCount, buffer, spec));
        }

        /// <summary>
        /// Accumulates in place: each float in srcDst1 becomes src1·fValue + srcDst1·(1−fValue).
        /// With 100 stored, 200 arriving and fValue 0.1, the result is 110, a running average of
        /// 8-bit frames.
        /// </summary>
        public static void ippiAddWeighted_8u32f_C1IR(nint src1, int src1Step, nint srcDst1, int srcDst1Step, Size roiSize, float fValue)
        {
            CheckRC(_ippiAddWeighted_8u32f_C1IR(src1, src1Step, srcDst1, srcDst1Step, roiSize, fValue));
        }

        /// <summary>
        /// Writes |src1 − src2| per pixel to dst1, which avoids the wraparound a plain unsigned
        /// subtraction would give. Inputs 10 and 30 yield 20 in either order.
        /// </summary>
        public static void ippiAbsDiff_8u_C1R(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAbsDiff_8u_C1R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize));
        }

        /// <summary>
        /// Constant form: each pixel is compared with iValue instead of a second image.
        /// </summary>
        public static void ippiAbsDiffC_8u_C1R(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize, int iValue)
        {
            CheckRC(_ippiAbsDiffC_8u_C1R(src1, src1Step, dst1, dst1Step, roiSize, iValue));
        }

        /// <summary>
        /// 16-bit version. Steps are still counted in bytes, so a row of w pixels needs at least
        /// 2·w.
        /// </summary>
        public static void ippiAbsDiff_16u_C1R(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAbsDiff_16u_C1R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize));
        }

        public static void ippiAbsDiffC_16u_C1R(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize, int iValue)
        {
            CheckRC(_ippiAbsDiffC_16u_C1R(src1, src1Step, dst1, dst1Step, roiSize, iValue));
        }

        /// <summary>
        /// Float constant form; a row of w pixels needs a step of at least 4·w bytes.
        /// </summary>
        public static void ippiAbsDiffC_32f_C1R(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize, float fValue)
        {
            CheckRC(_ippiAbsDiffC_32f_C1R(src1, src1Step, dst1, dst1Step, roiSize, fValue));
        }

        /// <summary>
        /// Three interleaved channels, each differenced independently.
        /// </summary>
        public static void ippiAbsDiff_8u_C3R(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAbsDiff_8u_C3R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize));
        }

        /// <summary>
        /// Reports the work-buffer size for ippiCanny_16s8u_C1R at this roiSize. Allocate bufSize
        /// bytes and pass them as buffer.
        /// </summary>
        public static void ippiCannyGetSize(Size roiSize, out int bufSize)
        {
            CheckRC(_ippiCannyGetSize(roiSize, out bufSize));
        }

        /// <summary>
        /// Works on gradients rather than the image: srcDx and srcDy are signed 16-bit derivative
        /// images, such as the outputs of the Sobel Border calls below. Gradients below lowThresh
        /// are dropped and those above highThresh start edges. Those in between are kept only when
        /// they connect to strong edges.
        /// </summary>
        public static void ippiCanny_16s8u_C1R(nint srcDx, int srcDxStep, nint srcDy, int srcDyStep, nint dstEdges, int dstEdgeStep, Size roiSize, float lowThresh, float highThresh, nint buffer)
        {
            CheckRC(_ippiCanny_16s8u_C1R(srcDx, srcDxStep, srcDy, srcDyStep, dstEdges, dstEdgeStep, roiSize, lowThresh, highThresh, buffer));
        }

        /// <summary>
        /// morphState comes from ippiMorphologyInitAlloc_8u_C1R and carries the mask and anchor. It
        /// must cover roiSize's width and stay alive until ippiMorphologyFree is called.
        /// </summary>
        public static void ippiDilateBorderReplicate_8u_C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, BorderType borderType, nint morphState)
        {
            CheckRC(_ippiDilateBorderReplicate_8u_C1R(src, srcStep, dst, dstStep, roiSize, borderType, morphState));
        }

        /// <summary>
        /// Takes the state created by ippiMorphologyInitAlloc_8u_C3R for three-channel images.
        /// </summary>
        public static void ippiDilateBorderReplicate_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, BorderType borderType, nint morphState)
        {
            CheckRC(_ippiDilateBorderReplicate_8u_C3R(src, srcStep, dst, dstStep, roiSize, borderType, morphState));
        }

        /// <summary>
        /// Uses the same state as dilation. Eroding and then dilating with one state gives a
        /// morphological opening.
        /// </summary>
        public static void ippiErodeBorderReplicate_8u_C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, BorderType borderType, nint morphState)
        {
            CheckRC(_ippiErodeBorderReplicate_8u_C1R(src, srcStep, dst, dstStep, roiSize, borderType, morphState));
        }

        public static void ippiErodeBorderReplicate_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, BorderType borderType, nint morphState)
        {
            CheckRC(_ippiErodeBorderReplicate_8u_C3R(src, srcStep, dst, dstStep, roiSize, borderType, morphState));
        }

        /// <summary>
        /// Sizes the work buffer for ippiLabelMarkers_8u_C1IR at this roiSize.
        /// </summary>
        public static void ippiLabelMarkersGetBufferSize_8u_C1R(Size roiSize, out int bufSize)
        {
            CheckRC(_ippiLabelMarkersGetBufferSize_8u_C1R(roiSize, out bufSize));
        }

        /// <summary>
        /// Labels connected regions of marker in place, using labels from minLabel up to maxLabel.
        /// norm chooses the neighbourhood connectivity, and number receives how many labels were
        /// used.
        /// </summary>
        public static void ippiLabelMarkers_8u_C1IR(nint marker, int markerStep, Size roiSize, int minLabel, int maxLabel, IppiNorm norm, out int number, nint buffer)
        {
            CheckRC(_ippiLabelMarkers_8u_C1IR(marker, markerStep, roiSize, minLabel, maxLabel, norm, out number, buffer));
        }

        /// <summary>
        /// Writes val onto pixels lying on boundaries between differently labeled segments of
        /// marker, in place.
        /// </summary>
        public static void ippiBoundSegments_8u_C1IR(nint marker, int markerStep, Size size, byte val, IppiNorm norm)
        {
            CheckRC(_ippiBoundSegments_8u_C1IR(marker, markerStep, size, val, norm));
        }

        /// <summary>
        /// Sizes the buffer passed to ippiSegmentWatershed_8u_C1IR for the same roiSize.
        /// </summary>
        public static void ippiSegmentWatershedGetBufferSize_8u_C1R(Size roiSize, out int bufSize)
        {
            CheckRC(_ippiSegmentWatershedGetBufferSize_8u_C1R(roiSize, out bufSize));
        }

        /// <summary>
        /// markerBuf holds seed labels on entry and is overwritten with the segmentation. src is
        /// the image driving the flooding, and flags is forwarded as an integer option set.
        /// </summary>
        public static void ippiSegmentWatershed_8u_C1IR(nint src, int srcStep, nint markerBuf, int markerStep, Size roiSize, IppiNorm norm, int flags, nint buffer)
        {
            CheckRC(_ippiSegmentWatershed_8u_C1IR(src, srcStep, markerBuf, markerStep, roiSize, norm, flags, buffer));
        }

        public static void ippiSegmentGradientGetBufferSize_8u_C1R(Size roiSize, out int bufSize)
        {
            CheckRC(_ippiSegmentGradientGetBufferSize_8u_C1R(roiSize, out bufSize));
        }

        /// <summary>
        /// Same marker-in, labels-out contract as the watershed call, with its own buffer size from
        /// ippiSegmentGradientGetBufferSize_8u_C1R.
        /// </summary>
        public static void ippiSegmentGradient_8u_C1IR(nint src, int srcStep, nint markerBuf, int markerStep, Size roiSize, IppiNorm norm, int flags, nint buffer)
        {
            CheckRC(_ippiSegmentGradient_8u_C1IR(src, srcStep, markerBuf, markerStep, roiSize, norm, flags, buffer));
        }

        /// <summary>
        /// buffer is a managed byte array here rather than an address; size it with
        /// ippiMatchTemplateGetBufSize_SqDiff. src1 is the searched image and src2 the template,
        /// and dst receives float scores where lower means a closer match.
        /// </summary>
        public static void ippiMatchTemplate_SqDiff_8u32f_C1R(nint src1, int src1Step, Size roi1Size, nint src2, int src2Step, Size roi2Size, nint dst, int dstStep, byte[] buffer)
        {
            CheckRC(_ippiMatchTemplate_SqDiff_8u32f_C1R(src1, src1Step, roi1Size, src2, src2Step, roi2Size, dst, dstStep, buffer));
        }

        /// <summary>
        /// The normed variant divides by the energies of the image window and the template, so
        /// scores stay comparable across brightness. The best match is still the lowest value.
        /// </summary>
        public static void ippiMatchTemplate_SqDiffNormed_8u32f_C1R(nint src1, int src1Step, Size roi1Size, nint src2, int src2Step, Size roi2Size, nint dst, int dstStep, byte[] buffer)
        {
            CheckRC(_ippiMatchTemplate_SqDiffNormed_8u32f_C1R(src1, src1Step, roi1Size, src2, src2Step, roi2Size, dst, dstStep, buffer));
        }

        /// <summary>
        /// Plain correlation: the best match has the highest score, the opposite of the SqDiff
        /// variants.
        /// </summary>
        public static void ippiMatchTemplate_Corr_8u32f_C1R(nint src1, int src1Step, Size roi1Size, nint src2, int src2Step, Size roi2Size, nint dst, int dstStep, byte[] buffer)
        {
            CheckRC(_ippiMatchTemplate_Corr_8u32f_C1R(src1, src1Step, roi1Size, src2, src2Step, roi2Size, dst, dstStep, buffer));
        }

        public static void ippiMatchTemplate_CorrNormed_8u32f_C1R(nint src1, int src1Step, Size roi1Size, nint src2, int src2Step, Size roi2Size, nint dst, int dstStep, byte[] buffer)
        {
            CheckRC(_ippiMatchTemplate_CorrNormed_8u32f_C1R(src1, src1Step, roi1Size, src2, src2Step, roi2Size, dst, dstStep, buffer));
        }

        /// <summary>
        /// Subtracts the means first, so a uniform brightness offset between template and image
        /// does not change the score.
        /// </summary>
        public static void ippiMatchTemplate_Coeff_8u32f_C1R(nint src1, int src1Step, Size roi1Size, nint src2, int src2Step, Size roi2Size, nint dst, int dstStep, byte[] buffer)
        {
            CheckRC(_ippiMatchTemplate_Coeff_8u32f_C1R(src1, src1Step, roi1Size, src2, src2Step, roi2Size, dst, dstStep, buffer));
        }

        public static void ippiMatchTemplate_CoeffNormed_8u32f_C1R(nint src1, int src1Step, Size roi1Size, nint src2, int src2Step, Size roi2Size, nint dst, int dstStep, byte[] buffer)
        {
            CheckRC(_ippiMatchTemplate_CoeffNormed_8u32f_C1R(src1, src1Step, roi1Size, src2, src2Step, roi2Size, dst, dstStep, buffer));
        }

        /// <summary>
        /// Each GetBufSize pairs with the match call of the same name. Pass the same two sizes to
        /// both calls, with dataType describing the source pixels.
        /// </summary>
        public static void ippiMatchTemplateGetBufSize_SqDiff(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize)
        {
            CheckRC(_ippiMatchTemplateGetBufSize_SqDiff(roi1Size, roi2Size, dataType, out bufSize));
        }

        public static void ippiMatchTemplateGetBufSize_SqDiffNorm(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize)
        {
            CheckRC(_ippiMatchTemplateGetBufSize_SqDiffNorm(roi1Size, roi2Size, dataType, out bufSize));
        }

        public static void ippiMatchTemplateGetBufSize_Corr(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize)
        {
            CheckRC(_ippiMatchTemplateGetBufSize_Corr(roi1Size, roi2Size, dataType, out bufSize));
        }

        public static void ippiMatchTemplateGetBufSize_CorrNormed(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize)
        {
            CheckRC(_ippiMatchTemplateGetBufSize_CorrNormed(roi1Size, roi2Size, dataType, out bufSize));
        }

        public static void ippiMatchTemplateGetBufSize_Coeff(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize)
        {
            CheckRC(_ippiMatchTemplateGetBufSize_Coeff(roi1Size, roi2Size, dataType, out bufSize));
        }

        public static void ippiMatchTemplateGetBufSize_CoeffNormed(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize)
        {
            CheckRC(_ippiMatchTemplateGetBufSize_CoeffNormed(roi1Size, roi2Size, dataType, out bufSize));
        }

        /// <summary>
        /// mean and stdDev come back as doubles computed over every pixel in the ROI.
        /// </summary>
        public static void ippiMean_StdDev_8u_C1R(nint src, int srcStep, Size roiSize, out double mean, out double stdDev)
        {
            CheckRC(_ippiMean_StdDev_8u_C1R(src, srcStep, roiSize, out mean, out stdDev));
        }

        /// <summary>
        /// Only pixels whose mask byte is nonzero contribute.
        /// </summary>
        public static void ippiMean_StdDev_8u_C1MR(nint src, int srcStep, nint mask, int maskStep, Size roiSize, out double mean, out double stdDev)
        {
            CheckRC(_ippiMean_StdDev_8u_C1MR(src, srcStep, mask, maskStep, roiSize, out mean, out stdDev));
        }

        /// <summary>
        /// coi selects which of the three interleaved channels is measured.
        /// </summary>
        public static void ippiMean_StdDev_8u_C3CR(nint src, int srcStep, Size roiSize, int coi, out double mean, out double stdDev)
        {
            CheckRC(_ippiMean_StdDev_8u_C3CR(src, srcStep, roiSize, coi, out mean, out stdDev));
        }

        public static void ippiMean_StdDev_8u_C3CMR(nint src, int srcStep, nint mask, int maskStep, Size roiSize, int coi, out double mean, out double stdDev)
        {
            CheckRC(_ippiMean_StdDev_8u_C3CMR(src, srcStep, mask, maskStep, roiSize, coi, out mean, out stdDev));
        }

        /// <summary>
        /// Allocates state for rows up to roiWidth. mask is the structuring element of maskSize,
        /// and anchor marks its reference pixel. Release the state with ippiMorphologyFree once the
        /// dilate and erode calls are done.
        /// </summary>
        public static void ippiMorphologyInitAlloc_8u_C1R(int roiWidth, byte[,] mask, Size maskSize, Point anchor, out nint morphState)
        {
            CheckRC(_ippiMorphologyInitAlloc_8u_C1R(roiWidth, mask, maskSize, anchor, out morphState));
        }

        public static void ippiMorphologyInitAlloc_8u_C3R(int roiWidth, byte[,] mask, Size maskSize, Point anchor, out nint morphState)
        {
            CheckRC(_ippiMorphologyInitAlloc_8u_C3R(roiWidth, mask, maskSize, anchor, out morphState));
        }

        /// <summary>
        /// Releases state from either InitAlloc call. Afterwards the handle must not be passed to
        /// dilate or erode again.
        /// </summary>
        public static void ippiMorphologyFree(nint morphState)
        {
            CheckRC(_ippiMorphologyFree(morphState));
        }

        /// <summary>
        /// width is the source ROI width. Pass the buffer sized here to PyrUp calls with the same
        /// data type and channel count.
        /// </summary>
        public static void ippiPyrUpGetBufSize_Gauss5x5(int width, DataType dataType, int channels, out int bufSize)
        {
            CheckRC(_ippiPyrUpGetBufSize_Gauss5x5(width, dataType, channels, out bufSize));
        }

        public static void ippiPyrDownGetBufSize_Gauss5x5(int width, DataType dataType, int channels, out int bufSize)
        {
            CheckRC(_ippiPyrDownGetBufSize_Gauss5x5(width, dataType, channels, out bufSize));
        }

        /// <summary>
        /// PyrUp doubles each dimension: a 320×240 source fills a 640×480 destination, so dstStep
        /// must cover twice the source row.
        /// </summary>
        public static void ippiPyrUp_Gauss5x5_8u_C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, nint buffer)
        {
            CheckRC(_ippiPyrUp_Gauss5x5_8u_C1R(src, srcStep, dst, dstStep, roiSize, buffer));
        }

        public static void ippiPyrUp_Gauss5x5_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, nint buffer)
        {
            CheckRC(_ippiPyrUp_Gauss5x5_8u_C3R(src, srcStep, dst, dstStep, roiSize, buffer));
        }

        /// <summary>
        /// roiSize describes the source, and the destination is about half of it in each dimension:
        /// 640×480 becomes 320×240.
        /// </summary>
        public static void ippiPyrDown_Gauss5x5_8u_C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, nint buffer)
        {
            CheckRC(_ippiPyrDown_Gauss5x5_8u_C1R(src, srcStep, dst, dstStep, roiSize, buffer));
        }

        public static void ippiPyrDown_Gauss5x5_8u_C3R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, nint buffer)
        {
            CheckRC(_ippiPyrDown_Gauss5x5_8u_C3R(src, srcStep, dst, dstStep, roiSize, buffer));
        }

        /// <summary>
        /// Reads the pixels on the line from pt1 to pt2 into dst, which needs one byte per point.
        /// From (0,0) to (9,4) the longer axis gives 10 points.
        /// </summary>
        public static void ippiSampleLine_8u_C1R(nint src, int srcStep, Size roiSize, nint dst, Point pt1, Point pt2)
        {
            CheckRC(_ippiSampleLine_8u_C1R(src, srcStep, roiSize, dst, pt1, pt2));
        }

        /// <summary>
        /// Size this for the same roiSize and filterSize later passed to
        /// ippiFilterSobelHorizBorder_8u16s_C1R.
        /// </summary>
        public static void ippiFilterSobelHorizGetBufferSize_8u16s_C1R(Size roiSize, FilterSize filterSize, out int bufSize)
        {
            CheckRC(_ippiFilterSobelHorizGetBufferSize_8u16s_C1R(roiSize, filterSize, out bufSize));
        }

        /// <summary>
        /// The output is signed 16-bit because derivatives go negative and exceed 255: a 3×3 kernel
        /// can reach ±1020, which is 255·4. borderType decides how pixels outside the image are
        /// produced, and borderValue applies to constant borders.
        /// </summary>
        public static void ippiFilterSobelHorizBorder_8u16s_C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, FilterSize filterSize, BorderType borderType, byte borderValue, nint buffer)
        {
            CheckRC(_ippiFilterSobelHorizBorder_8u16s_C1R(src, srcStep, dst, dstStep, roiSize, filterSize, borderType, borderValue, buffer));
        }


        public static void ippiFilterSobelVertGetBufferSize_8u16s_C1R(Size roiSize, FilterSize filterSize, out int bufSize)
        {
            CheckRC(_ippiFilterSobelVertGetBufferSize_8u16s_C1R(roiSize, filterSize, out bufSize));
        }

        /// <summary>
        /// The vertical counterpart. Together with the horizontal output it provides the derivative
        /// pair ippiCanny_16s8u_C1R expects.
        /// </summary>
        public static void ippiFilterSobelVertBorder_8u16s_C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, FilterSize filterSize, BorderType borderType, byte borderValue, nint buffer)
        {
            CheckRC(_ippiFilterSobelVertBorder_8u16s_C1R(src, srcStep, dst, dstStep, roiSize, filterSize, borderType, borderValue, buffer));
        }

        /// <summary>
        /// Each output value is the sum of every source pixel above and to the left of it, plus
        /// value. The destination needs one more row and column than roiSize, so a 640×480 input
        /// gives 641×481 sums. 32-bit values suffice, since 255·640·480 is about 78 million.
        /// </summary>
        public static void ippiIntegral_8u32s_C1R(nint src, int srcStep, nint dst, int dstStep, Size roiSize, int value)
        {
            CheckRC(_ippiIntegral_8u32s_C1R(src, srcStep, dst, dstStep, roiSize, value));
        }

        //add
        public static void ippiAdd_8u_C1IRSfs(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            // Sfs means the sum is divided by 2 to the power scaleFactor before saturating:
            // 200+100 saturates to 255 with scaleFactor 0 but becomes 150 with 1. In this in-place
            // form src1 is added into dst1.
            CheckRC(_ippiAdd_8u_C1IRSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiAdd_8u_C3IRSfs(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAdd_8u_C3IRSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        /// <summary>
        /// Three-operand form: src1 and src2 stay unchanged and the scaled sum goes to dst1.
        /// </summary>
        public static void ippiAdd_8u_C1RSfs(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAdd_8u_C1RSfs(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiAdd_8u_C3RSfs(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAdd_8u_C3RSfs(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        //addc
        public static void ippiAddC_8u_C1IRSfs(byte value, nint src1, int src1Step, Size roiSize, int scaleFactor)
        {
            // Adds one constant to every pixel in place, scaled and saturated like ippiAdd.
            CheckRC(_ippiAddC_8u_C1IRSfs(value, src1, src1Step, roiSize, scaleFactor));
        }

        /// <summary>
        /// values must hold one constant per channel, three entries.
        /// </summary>
        public static void ippiAddC_8u_C3IRSfs(byte[] values, nint src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAddC_8u_C3IRSfs(values, src1, src1Step, roiSize, scaleFactor));
        }

        public static void ippiAddC_8u_C1RSfs(nint src1, int src1Step, byte value, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAddC_8u_C1RSfs(src1, src1Step, value, dst1, dst1Step, roiSize, scaleFactor));
        }

        public static void ippiAddC_8u_C3RSfs(nint src1, int src1Step, byte[] values, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAddC_8u_C3RSfs(src1, src1Step, values, dst1, dst1Step, roiSize, scaleFactor));
        }

        public static void ippiAddC_16s_C1IRSfs(ushort value, nint src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAddC_16s_C1IRSfs(value, src1, src1Step, roiSize, scaleFactor));
        }

        /// <summary>
        /// 16-bit unsigned adds saturate at 65535 after scaling.
        /// </summary>
        public static void ippiAdd_16u_C1IRSfs(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAdd_16u_C1IRSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiAdd_16u_C3IRSfs(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAdd_16u_C3IRSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiAdd_16u_C1RSfs(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAdd_16u_C1RSfs(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiAdd_16u_C3RSfs(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAdd_16u_C3RSfs(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        /// <summary>
        /// Float adds take no scale factor and do not saturate.
        /// </summary>
        public static void ippiAdd_32f_C1IR(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAdd_32f_C1IR(src1, src1Step, dst1, dst1Step, roiSize));
        }
        public static void ippiAddC_32f_C1IR(float value, nint dest, int destStep, Size roiSize)
        {
            CheckRC(_ippiAddC_32f_C1IR(value, dest, destStep, roiSize));
        }

        public static void ippiAddC_16u_C1IRSfs(byte value, nint src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAddC_16u_C1IRSfs(value, src1, src1Step, roiSize, scaleFactor));
        }

        /// <summary>
        /// values needs three entries, one per channel.
        /// </summary>
        public static void ippiAddC_16u_C3IRSfs(ushort[] values, nint src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAddC_16u_C3IRSfs(values, src1, src1Step, roiSize, scaleFactor));
        }

        public static void ippiAddC_16u_C1RSfs(nint src1, int src1Step, byte value, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAddC_16u_C1RSfs(src1, src1Step, value, dst1, dst1Step, roiSize, scaleFactor));
        }

        public static void ippiAddC_16u_C3RSfs(nint src1, int src1Step, ushort[] values, nint dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiAddC_16u_C3RSfs(src1, src1Step, values, dst1, dst1Step, roiSize, scaleFactor));
        }

        /// <summary>
        /// seed is passed by reference so its updated value comes back. Reusing the same variable
        /// across calls continues one random sequence instead of repeating the noise.
        /// </summary>
        public static void ippiAddRandGauss_Direct_8u_C1IR(nint src1, int src1Step, Size roiSize, byte lowvalue, byte highvalue, ref int seed)
        {
            CheckRC(_ippiAddRandGauss_Direct_8u_C1IR(src1, src1Step, roiSize, lowvalue, highvalue, ref seed));
        }

        public static void ippiAddRandGauss_Direct_8u_C3IR(nint src1, int src1Step, Size roiSize, byte mean, byte stddev, ref int seed)
        {
            CheckRC(_ippiAddRandGauss_Direct_8u_C3IR(src1, src1Step, roiSize, mean, stddev, ref seed));
        }

        public static void ippiAddRandUniform_Direct_8u_C1IR(nint src1, int src1Step, Size roiSize, byte mean, byte stddev, ref int seed)
        {
            CheckRC(_ippiAddRandUniform_Direct_8u_C1IR(src1, src1Step, roiSize, mean, stddev, ref seed));
        }

        public static void ippiAddRandUniform_Direct_8u_C3IR(nint src1, int src1Step, Size roiSize, byte lowvalue, byte highvalue, ref int seed)
        {
            CheckRC(_ippiAddRandUniform_Direct_8u_C3IR(src1, src1Step, roiSize, lowvalue, highvalue, ref seed));
        }

        /// <summary>
        /// In-place bitwise AND. With a 0/255 mask image, pixels under 255 are kept and the rest
        /// cleared.
        /// </summary>
        public static void ippiAnd_8u_C1IR(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAnd_8u_C1IR(src1, src1Step, dst1, dst1Step, roiSize));
        }

        public static void ippiAnd_8u_C3IR(nint src1, int src1Step, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAnd_8u_C3IR(src1, src1Step, dst1, dst1Step, roiSize));
        }

        public static void ippiAnd_8u_C1R(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAnd_8u_C1R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize));
        }

        public static void ippiAnd_8u_C3R(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAnd_8u_C3R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize));
        }

        /// <summary>
        /// AND with a constant: 0xF0 keeps the high four bits, so 0x3C becomes 0x30.
        /// </summary>
        public static void ippiAndC_8u_C1IR(byte value, nint src1, int src1Step, Size roiSize)
        {
            CheckRC(_ippiAndC_8u_C1IR(value, src1, src1Step, roiSize));
        }

        /// <summary>
        /// values needs three entries, one per channel.
        /// </summary>
        public static void ippiAndC_8u_C3IR(byte[] values, nint src1, int src1Step, Size roiSize)
        {
            CheckRC(_ippiAndC_8u_C3IR(values, src1, src1Step, roiSize));
        }

        public static void ippiAndC_8u_C1R(nint src1, int src1Step, byte value, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAndC_8u_C1R(src1, src1Step, value, dst1, dst1Step, roiSize));
        }

        public static void ippiAndC_8u_C3R(nint src1, int src1Step, byte[] values, nint dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiAndC_8u_C3R(src1, src1Step, values, dst1, dst1Step, roiSize));
        }

        /// <summary>
        /// Writes an 8-bit mask to dst1, 255 where comparing src1 with src2 holds and 0 elsewhere.
        /// CmpOp is the library's comparison code, passed as an int.
        /// </summary>
        public static void ippiCompare_8u_C1R(nint src1, int src1Step, nint src2, int src2Step, nint dst1, int dst1Step, Size roiSize, int CmpOp)
        {
            CheckRC(_ippiCompare_8u_C1R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize, CmpOp));
        }
    }
}

/*
 * Declares P/Invoke bindings into the IPP native libraries for color conversion, signal
 * statistics, computer vision and general image processing, grouped by the DLL that exports each
 * entry point. Most bindings are private static extern methods named after the native function
 * with a leading underscore, so only code inside the Ipp class can reach them, while the last
 * group is public and returns raw int status codes. Image functions follow one calling pattern: a
 * pointer to the first pixel of the region, a row step in bytes, and a Size in pixels. The caller
 * owns every buffer and keeps it alive for the call. Operations needing scratch memory run in the
 * order get-size, allocate, execute, and state objects from InitAlloc calls must go back through
 * their matching Free function.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;


namespace CaldaVel.Common.Imaging.Intel
{
    /// <summary>
    /// https://software.intel.com/en-us/node/503695
    /// </summary>
    public unsafe partial class Ipp
    {
        /// <summary>
        /// Library file names that each DllImport resolves lazily on the first call of a binding,
        /// so a missing or misnamed DLL surfaces as a DllNotFoundException at that call, not when
        /// the class loads. These files must be on the DLL search path, for example beside the
        /// executable. Renaming one of these constants breaks every binding that names it.
        /// </summary>
        private const string cvDll = "ippcv-8.2.dll";
        /// <summary>
        /// Image-processing library, the source of every ippi function below that is not in the
        /// vision or color group, including allocation, FFT and the public bindings near the end.
        /// </summary>
        private const string iDll = "ippi-8.2.dll";
        /// <summary>
        /// Color-conversion library. Its functions map one packed pixel layout to another across a
        /// whole region.
        /// </summary>
        private const string ccDll = "ippcc-8.2.dll";
        /// <summary>
        /// Core library holding initialization, generic allocation and status-string lookup. It is
        /// separate from the per-domain libraries.
        /// </summary>
        private const string coreDll = "ippcore-8.2.dll";
        /// <summary>
        /// Signal-processing library, whose functions work on flat one-dimensional float vectors
        /// given by a pointer and an element count instead of a step and a Size.
        /// </summary>
        private const string sDll = "ipps-8.2.dll";

        /// <summary>
        /// Converts packed 3-channel 8-bit BGR to Lab in the same 8-bit layout. roiSize is in
        /// pixels while both steps are in bytes, so a 640-pixel-wide row needs a step of at least
        /// 1920 bytes on each side.
        /// </summary>
        [DllImport(ccDll, EntryPoint = "ippiBGRToLab_8u_C3R")]
        private static extern IppStatus _ippiBGRToLab_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Same conversion with 16-bit output, so the destination step must allow six bytes per
        /// pixel: a 640-pixel row needs at least 3840 bytes, double the source step.
        /// </summary>
        [DllImport(ccDll, EntryPoint = "ippiBGRToLab_8u16u_C3R")]
        private static extern IppStatus _ippiBGRToLab_8u16u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Weighted gray conversion where coeffs supplies one weight per channel. The float array
        /// is marshalled as a pointer to its first element, so it must hold at least three entries.
        /// Weights such as 0.299, 0.587, 0.114 turn pixel (100, 200, 50) into about 153.
        /// </summary>
        [DllImport(ccDll, EntryPoint = "ippiColorToGray_8u_C3C1R")]
        private static extern IppStatus _ippiColorToGray_8u_C3C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, float[] coeffs);
        /// <summary>
        /// Converts HLS back to RGB, the inverse of the conversion bound further down. A round trip
        /// through both can differ by rounding in the 8-bit channels.
        /// </summary>
        [DllImport(ccDll, EntryPoint = "ippiHLSToRGB_8u_C3R")]
        private static extern IppStatus _ippiHLSToRGB_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Reduces 16-bit signed pixels to 8-bit output with a chosen dithering method. The source
        /// step allows two bytes per pixel while the destination allows one, so the two steps
        /// differ for the same roiSize. noise and levels set the dithering strength and the number
        /// of output levels.
        /// </summary>
        [DllImport(ccDll, EntryPoint = "ippiReduceBits_16s8u_C1R")]
        private static extern IppStatus _ippiReduceBits_16s8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, int noise, DitherType type, int levels);
        /// <summary>
        /// Gray conversion using the library's fixed luminance weights, unlike the ColorToGray
        /// binding above, which lets the caller supply the weights.
        /// </summary>
        [DllImport(ccDll, EntryPoint = "ippiRGBToGray_8u_C3C1R")]
        private static extern IppStatus _ippiRGBToGray_8u_C3C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// RGB to HLS and RGB to HSV share one shape: packed 3-channel 8-bit input and output with
        /// hue, lightness or value, and saturation scaled into the byte range.
        /// </summary>
        [DllImport(ccDll, EntryPoint = "ippiRGBToHLS_8u_C3R")]
        private static extern IppStatus _ippiRGBToHLS_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(ccDll, EntryPoint = "ippiRGBToHSV_8u_C3R")]
        private static extern IppStatus _ippiRGBToHSV_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// YCbCr conversions in both directions. The pair lets an image be processed in luma and
        /// chroma and then returned to RGB.
        /// </summary>
        [DllImport(ccDll, EntryPoint = "ippiRGBToYCbCr_8u_C3R")]
        private static extern IppStatus _ippiRGBToYCbCr_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(ccDll, EntryPoint = "ippiYCbCrToRGB_8u_C3R")]
        private static extern IppStatus _ippiYCbCrToRGB_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);

        /// <summary>
        /// Computes the mean and standard deviation of length floats in one pass and writes both
        /// through the ref parameters. The caller initialises the refs before the call because C#
        /// requires it. The hint trades speed against accuracy.
        /// </summary>
        [DllImport(sDll, EntryPoint = "ippsMeanStdDev_32f")]
        private static extern IppStatus _ippsMeanStdDev_32f(IntPtr src, int length, ref float mean, ref float stdDev, IppHintAlgorithm hint);
        /// <summary>
        /// Element-wise phase: for each index it stores the angle whose tangent is srcIm over
        /// srcRe, in radians. All three vectors must hold length floats.
        /// </summary>
        [DllImport(sDll, EntryPoint = "ippsPhase_32f")]
        private static extern IppStatus _ippsPhase_32f(IntPtr srcRe, IntPtr srcIm, IntPtr dst, int length);
        /// <summary>
        /// Follows the library's subtraction order, dest = src2 - src1, not src1 - src2. With src1
        /// = {1, 2} and src2 = {5, 5} the result is {4, 3}, so swapping arguments flips every sign.
        /// </summary>
        [DllImport(sDll, EntryPoint = "ippsSub_32f")]
        private static extern IppStatus _ippsSub_32f(IntPtr src1, IntPtr src2, IntPtr dest, int length);
        /// <summary>
        /// Squares every element in place. Combined with the Sub and Sum bindings around it, it can
        /// build a sum of squared differences without a separate output vector.
        /// </summary>
        [DllImport(sDll, EntryPoint = "ippsSqr_32f_I")]
        private static extern IppStatus _ippsSqr_32f_I(IntPtr src, int length);
        /// <summary>
        /// Adds length floats into sum through the ref. The hint chooses between a faster and a
        /// more exact accumulation.
        /// </summary>
        [DllImport(sDll, EntryPoint = "ippsSum_32f")]
        private static extern IppStatus _ippsSum_32f(IntPtr src, int length, ref float sum, IppHintAlgorithm hint);

        /// <summary>
        /// Reports the scratch size in bytes that HoughLine needs for this region, polar step and
        /// line limit. The caller allocates at least that much and passes it as buffer. The same
        /// roiSize, delta and maxLineCount must be used in both calls.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiHoughLineGetSize_8u_C1R")]
        private static extern IppStatus _ippiHoughLineGetSize_8u_C1R(Size roiSize, IppPointPolar delta, int maxLineCount, ref int bufSize);
        /// <summary>
        /// Standard Hough transform over a binary 8-bit image. line must point to room for
        /// maxLineCount IppPointPolar values. lineCount returns how many were written, and only
        /// accumulator cells with at least threshold votes count. When more lines qualify than fit,
        /// the output stops at maxLineCount.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiHoughLine_8u32f_C1R")]
        private static extern IppStatus _ippiHoughLine_8u32f_C1R(IntPtr src, int srcStep, Size roiSize, IppPointPolar delta, int threshold, IntPtr line, int maxLineCount, ref int lineCount, IntPtr buffer);
        /// <summary>
        /// The probabilistic variant needs two allocations. This call returns both sizes, the spec
        /// buffer is filled by the Init call below, and the spec and buffer then go to every
        /// detection call that uses the same roiSize and delta.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiHoughProbLineGetSize_8u_C1R")]
        private static extern IppStatus _ippiHoughProbLineGetSize_8u_C1R(Size roiSize, IppPointPolar delta, ref int specSize, ref int bufSize);
        /// <summary>
        /// Fills a caller-allocated spec block of specSize bytes. It must run before the detection
        /// call, which reads the spec instead of recomputing its tables.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiHoughProbLineInit_8u32f_C1R")]
        private static extern IppStatus _ippiHoughProbLineInit_8u32f_C1R(Size roiSize, IppPointPolar delta, IppHintAlgorithm hint, IntPtr spec);
        /// <summary>
        /// Detects line segments instead of infinite lines. lineLength is the shortest segment
        /// kept, lineGap the largest gap bridged inside one segment, and lineCount reports how many
        /// entries of line were filled, capped at maxLineCount.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiHoughProbLine_8u32f_C1R")]
        private static extern IppStatus _ippiHoughProbLine_8u32f_C1R(IntPtr src, int srcStep, Size roiSize, int threshold, int lineLength, int lineGap, IntPtr line, int maxLineCount, ref int lineCount, IntPtr buffer, IntPtr spec);
        /// <summary>
        /// Running-average accumulator: srcDst1 becomes srcDst1 * (1 - fValue) + src1 * fValue. The
        /// 8-bit frame src1 is blended into a float image, so srcDst1Step must allow four bytes per
        /// pixel. With fValue 0.25, accumulator 100 and pixel 200 the result is 125.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiAddWeighted_8u32f_C1IR")]
        private static extern IppStatus _ippiAddWeighted_8u32f_C1IR(IntPtr src1, int src1Step, IntPtr srcDst1, int srcDst1Step, Size roiSize, float fValue);
        /// <summary>
        /// Per-pixel absolute difference of two 8-bit images. |a - b| always fits in a byte, so no
        /// scaling or saturation step is involved: 30 and 200 give 170.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiAbsDiff_8u_C1R")]
        private static extern IppStatus _ippiAbsDiff_8u_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// Absolute difference against a single constant instead of a second image. iValue is an
        /// int here even though the pixels are bytes.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiAbsDiffC_8u_C1R")]
        private static extern IppStatus _ippiAbsDiffC_8u_C1R(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int iValue);
        /// <summary>
        /// 16-bit absolute-difference variants. Their steps are in bytes, so each pixel accounts
        /// for two of them.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiAbsDiff_16u_C1R")]
        private static extern IppStatus _ippiAbsDiff_16u_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(cvDll, EntryPoint = "ippiAbsDiffC_16u_C1R")]
        private static extern IppStatus _ippiAbsDiffC_16u_C1R(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int iValue);
        /// <summary>
        /// Float variant of the constant difference, used on images already converted to 32-bit
        /// float.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiAbsDiffC_32f_C1R")]
        private static extern IppStatus _ippiAbsDiffC_32f_C1R(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, float fValue);
        /// <summary>
        /// Three-channel absolute difference. Each of the three interleaved channels is handled
        /// independently.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiAbsDiff_8u_C3R")]
        private static extern IppStatus _ippiAbsDiff_8u_C3R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// Returns the scratch size for Canny on a region of this size. The buffer passed to the
        /// Canny call must be at least this large.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiCannyGetSize")]
        private static extern IppStatus _ippiCannyGetSize(Size roiSize, out int bufSize);
        /// <summary>
        /// Canny runs on horizontal and vertical derivatives, not on pixels. The usual order is to
        /// run the 16-bit Sobel filters into two signed 16-bit images, then pass both here with a
        /// buffer sized above. lowThresh and highThresh are the hysteresis limits, and the edge map
        /// is written as 8-bit values.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiCanny_16s8u_C1R")]
        private static extern IppStatus _ippiCanny_16s8u_C1R(IntPtr srcDx, int srcDxStep, IntPtr srcDy, int srcDyStep, IntPtr dstEdges, int dstEdgeStep, Size roiSize, float lowThresh, float highThresh, IntPtr buffer);
        /// <summary>
        /// Dilation with replicated borders driven by a morphology state, not a raw mask. The state
        /// comes from MorphologyInitAlloc for the matching channel count and must be released with
        /// MorphologyFree once all calls using it are done.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiDilateBorderReplicate_8u_C1R")]
        private static extern IppStatus _ippiDilateBorderReplicate_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, BorderType borderType, IntPtr morphState);
        [DllImport(cvDll, EntryPoint = "ippiDilateBorderReplicate_8u_C3R")]
        private static extern IppStatus _ippiDilateBorderReplicate_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, BorderType borderType, IntPtr morphState);
        /// <summary>
        /// Erosion with replicated borders, mirroring the dilation pair above and taking the same
        /// kind of state object.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiErodeBorderReplicate_8u_C1R")]
        private static extern IppStatus _ippiErodeBorderReplicate_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, BorderType borderType, IntPtr morphState);
        [DllImport(cvDll, EntryPoint = "ippiErodeBorderReplicate_8u_C3R")]
        private static extern IppStatus _ippiErodeBorderReplicate_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, BorderType borderType, IntPtr morphState);
        /// <summary>
        /// Scratch size for connected-component labelling of a region this size, queried before
        /// allocating the buffer for LabelMarkers.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiLabelMarkersGetBufferSize_8u_C1R")]
        private static extern IppStatus _ippiLabelMarkersGetBufferSize_8u_C1R(Size roiSize, out int bufSize);
        /// <summary>
        /// Labels connected non-zero regions in place. Each component is overwritten with a label
        /// between minLabel and maxLabel, and number returns how many labels were used. norm
        /// chooses 4- or 8-connectivity, so two diagonal pixels form one component only under the
        /// 8-connected choice.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiLabelMarkers_8u_C1IR")]
        private static extern IppStatus _ippiLabelMarkers_8u_C1IR(IntPtr marker, int markerStep, Size roiSize, int minLabel, int maxLabel, IppiNorm norm, out int number, IntPtr buffer);
        /// <summary>
        /// Rewrites the marker image so that pixels on boundaries between differently labelled
        /// segments take val. Its input is typically a label image produced by LabelMarkers or a
        /// segmentation call.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiBoundSegments_8u_C1IR")]
        private static extern IppStatus _ippiBoundSegments_8u_C1IR(IntPtr marker, int markerStep, Size size, byte val, IppiNorm norm);
        /// <summary>
        /// Scratch size for watershed segmentation, queried before the segmentation call with the
        /// same roiSize.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiSegmentWatershedGetBufferSize_8u_C1R")]
        private static extern IppStatus _ippiSegmentWatershedGetBufferSize_8u_C1R(Size roiSize, out int bufSize);
        /// <summary>
        /// Watershed segmentation where src supplies the relief and markerBuf holds the seed
        /// labels. Seeds grow in place until every pixel in markerBuf carries a label. flags
        /// selects the variant, including whether boundary pixels are marked.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiSegmentWatershed_8u_C1IR")]
        private static extern IppStatus _ippiSegmentWatershed_8u_C1IR(IntPtr src, int srcStep, IntPtr markerBuf, int markerStep, Size roiSize, IppiNorm norm, int flags, IntPtr buffer);
        /// <summary>
        /// Buffer size and segmentation call for gradient-based region growing. The pattern matches
        /// the watershed pair: query the size, allocate, then segment markerBuf in place.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiSegmentGradientGetBufferSize_8u_C1R")]
        private static extern IppStatus _ippiSegmentGradientGetBufferSize_8u_C1R(Size roiSize, out int bufSize);
        [DllImport(cvDll, EntryPoint = "ippiSegmentGradient_8u_C1IR")]
        private static extern IppStatus _ippiSegmentGradient_8u_C1IR(IntPtr src, int srcStep, IntPtr markerBuf, int markerStep, Size roiSize, IppiNorm norm, int flags, IntPtr buffer);
        /// <summary>
        /// Template matching scored by squared difference, with lower meaning a better match. src1
        /// and roi1Size describe the image, src2 and roi2Size the template, and each score is a
        /// float, so dstStep needs four bytes per output pixel. buffer is a managed byte array
        /// pinned only for the call and sized by the matching GetBufSize binding below.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplate_SqDiff_8u32f_C1R")]
        private static extern IppStatus _ippiMatchTemplate_SqDiff_8u32f_C1R(IntPtr src1, int src1Step, Size roi1Size, IntPtr src2, int src2Step, Size roi2Size, IntPtr dst, int dstStep, byte[] buffer);
        /// <summary>
        /// The other five matching metrics share this signature. A buffer sized for one metric
        /// should not be reused for another without checking its own GetBufSize, since the required
        /// sizes can differ.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplate_SqDiffNormed_8u32f_C1R")]
        private static extern IppStatus _ippiMatchTemplate_SqDiffNormed_8u32f_C1R(IntPtr src1, int src1Step, Size roi1Size, IntPtr src2, int src2Step, Size roi2Size, IntPtr dst, int dstStep, byte[] buffer);
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplate_Corr_8u32f_C1R")]
        private static extern IppStatus _ippiMatchTemplate_Corr_8u32f_C1R(IntPtr src1, int src1Step, Size roi1Size, IntPtr src2, int src2Step, Size roi2Size, IntPtr dst, int dstStep, byte[] buffer);
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplate_CorrNormed_8u32f_C1R")]
        private static extern IppStatus _ippiMatchTemplate_CorrNormed_8u32f_C1R(IntPtr src1, int src1Step, Size roi1Size, IntPtr src2, int src2Step, Size roi2Size, IntPtr dst, int dstStep, byte[] buffer);
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplate_Coeff_8u32f_C1R")]
        private static extern IppStatus _ippiMatchTemplate_Coeff_8u32f_C1R(IntPtr src1, int src1Step, Size roi1Size, IntPtr src2, int src2Step, Size roi2Size, IntPtr dst, int dstStep, byte[] buffer);
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplate_CoeffNormed_8u32f_C1R")]
        private static extern IppStatus _ippiMatchTemplate_CoeffNormed_8u32f_C1R(IntPtr src1, int src1Step, Size roi1Size, IntPtr src2, int src2Step, Size roi2Size, IntPtr dst, int dstStep, byte[] buffer);
        /// <summary>
        /// Each GetBufSize binding mirrors one matching metric. It must receive the same image and
        /// template sizes, plus the DataType of the input, as the later matching call.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplateGetBufSize_SqDiff")]
        private static extern IppStatus _ippiMatchTemplateGetBufSize_SqDiff(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize);
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplateGetBufSize_SqDiffNorm")]
        private static extern IppStatus _ippiMatchTemplateGetBufSize_SqDiffNorm(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize);
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplateGetBufSize_Corr")]
        private static extern IppStatus _ippiMatchTemplateGetBufSize_Corr(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize);
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplateGetBufSize_CorrNormed")]
        private static extern IppStatus _ippiMatchTemplateGetBufSize_CorrNormed(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize);
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplateGetBufSize_Coeff")]
        private static extern IppStatus _ippiMatchTemplateGetBufSize_Coeff(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize);
        [DllImport(cvDll, EntryPoint = "ippiMatchTemplateGetBufSize_CoeffNormed")]
        private static extern IppStatus _ippiMatchTemplateGetBufSize_CoeffNormed(Size roi1Size, Size roi2Size, DataType dataType, out int bufSize);
        /// <summary>
        /// Mean and standard deviation of an 8-bit single-channel region, returned as doubles
        /// through out parameters.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiMean_StdDev_8u_C1R")]
        private static extern IppStatus _ippiMean_StdDev_8u_C1R(IntPtr src, int srcStep, Size roiSize, out double mean, out double stdDev);
        /// <summary>
        /// Masked form: only pixels whose mask byte is non-zero take part, so an all-zero mask
        /// leaves no pixels to average. mask has its own step and covers the same roiSize.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiMean_StdDev_8u_C1MR")]
        private static extern IppStatus _ippiMean_StdDev_8u_C1MR(IntPtr src, int srcStep, IntPtr mask, int maskStep, Size roiSize, out double mean, out double stdDev);
        /// <summary>
        /// Three-channel form that measures a single channel chosen by coi, counted from 1, so 1, 2
        /// and 3 select the first, second and third interleaved channel.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiMean_StdDev_8u_C3CR")]
        private static extern IppStatus _ippiMean_StdDev_8u_C3CR(IntPtr src, int srcStep, Size roiSize, int coi, out double mean, out double stdDev);
        /// <summary>
        /// Combines the two options above: one channel picked by coi, restricted to pixels where
        /// the mask is non-zero.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiMean_StdDev_8u_C3CMR")]
        private static extern IppStatus _ippiMean_StdDev_8u_C3CMR(IntPtr src, int srcStep, IntPtr mask, int maskStep, Size roiSize, int coi, out double mean, out double stdDev);
        /// <summary>
        /// Allocates a morphology state for a structuring element. The byte[,] mask is marshalled
        /// as one contiguous row-major block, so maskSize.Width must equal mask.GetLength(1) and
        /// maskSize.Height mask.GetLength(0). anchor is inside the mask, for example (1, 1) for a
        /// 3x3 element. roiWidth must cover the widest region the state will process.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiMorphologyInitAlloc_8u_C1R")]
        private static extern IppStatus _ippiMorphologyInitAlloc_8u_C1R(int roiWidth, byte[,] mask, Size maskSize, Point anchor, out IntPtr morphState);
        [DllImport(cvDll, EntryPoint = "ippiMorphologyInitAlloc_8u_C3R")]
        private static extern IppStatus _ippiMorphologyInitAlloc_8u_C3R(int roiWidth, byte[,] mask, Size maskSize, Point anchor, out IntPtr morphState);
        /// <summary>
        /// Releases a state from either InitAlloc call. After this the pointer is invalid, so every
        /// border dilation or erosion using it must already have finished.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiMorphologyFree")]
        private static extern IppStatus _ippiMorphologyFree(IntPtr morphState);
        /// <summary>
        /// Scratch size for Gaussian pyramid up-sampling, which depends only on row width, data
        /// type and channel count, so one buffer serves any image height.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiPyrUpGetBufSize_Gauss5x5")]
        private static extern IppStatus _ippiPyrUpGetBufSize_Gauss5x5(int width, DataType dataType, int channels, out int bufSize);
        /// <summary>
        /// Scratch size for Gaussian pyramid down-sampling, queried the same way as the up-sampling
        /// size.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiPyrDownGetBufSize_Gauss5x5")]
        private static extern IppStatus _ippiPyrDownGetBufSize_Gauss5x5(int width, DataType dataType, int channels, out int bufSize);
        /// <summary>
        /// Doubles a single-channel image with a 5x5 Gaussian. roiSize describes the source, and
        /// the destination must be twice as large: a 100x50 source needs a 200x100 destination with
        /// a step of at least 200 bytes.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiPyrUp_Gauss5x5_8u_C1R")]
        private static extern IppStatus _ippiPyrUp_Gauss5x5_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, IntPtr buffer);
        [DllImport(cvDll, EntryPoint = "ippiPyrUp_Gauss5x5_8u_C3R")]
        private static extern IppStatus _ippiPyrUp_Gauss5x5_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, IntPtr buffer);
        /// <summary>
        /// Halves an image after 5x5 Gaussian smoothing. roiSize is the source size, and the
        /// destination is about half of it in each direction.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiPyrDown_Gauss5x5_8u_C1R")]
        private static extern IppStatus _ippiPyrDown_Gauss5x5_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, IntPtr buffer);
        [DllImport(cvDll, EntryPoint = "ippiPyrDown_Gauss5x5_8u_C3R")]
        private static extern IppStatus _ippiPyrDown_Gauss5x5_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, IntPtr buffer);
        /// <summary>
        /// Reads the pixels along the straight line from pt1 to pt2 into dst, one byte per point.
        /// dst must hold one more byte than the larger of the horizontal and vertical distances, so
        /// (0,0) to (10,3) fills 11 bytes.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiSampleLine_8u_C1R")]
        private static extern IppStatus _ippiSampleLine_8u_C1R(IntPtr src, int srcStep, Size roiSize, IntPtr dst, Point pt1, Point pt2);
        /// <summary>
        /// Scratch size for the bordered horizontal Sobel filter with the chosen kernel size. The
        /// vertical variant below has its own query.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiFilterSobelHorizGetBufferSize_8u16s_C1R")]
        private static extern IppStatus _ippiFilterSobelHorizGetBufferSize_8u16s_C1R(Size roiSize, FilterSize filterSize, out int bufSize);
        /// <summary>
        /// Horizontal Sobel with border handling, writing signed 16-bit gradients so negative
        /// slopes survive. dstStep allows two bytes per pixel. borderValue matters only when
        /// borderType asks for a constant border.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiFilterSobelHorizBorder_8u16s_C1R")]
        private static extern IppStatus _ippiFilterSobelHorizBorder_8u16s_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize, BorderType borderType, byte borderValue, IntPtr buffer);
        /// <summary>
        /// Scratch size for the bordered vertical Sobel filter. Together with the horizontal filter
        /// it produces the derivative pair that Canny consumes.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiFilterSobelVertGetBufferSize_8u16s_C1R")]
        private static extern IppStatus _ippiFilterSobelVertGetBufferSize_8u16s_C1R(Size roiSize, FilterSize filterSize, out int bufSize);
        /// <summary>
        /// Vertical counterpart with the same output layout. Its result is the second input for
        /// Canny.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiFilterSobelVertBorder_8u16s_C1R")]
        private static extern IppStatus _ippiFilterSobelVertBorder_8u16s_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize, BorderType borderType, byte borderValue, IntPtr buffer);
        /// <summary>
        /// Builds an integral image in 32-bit signed integers. The destination is one row and one
        /// column larger than roiSize, with the first row and column set to value. A 4x3 source
        /// yields a 5x4 table with a step of at least 20 bytes, and any rectangle sum then takes
        /// four lookups.
        /// </summary>
        [DllImport(cvDll, EntryPoint = "ippiIntegral_8u32s_C1R")]
        private static extern IppStatus _ippiIntegral_8u32s_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, int value);

        /// <summary>
        /// In-place 8-bit addition: dst1 becomes dst1 + src1, scaled by 2 to the power of
        /// -scaleFactor and saturated to 0..255. With scaleFactor 1, 200 + 100 gives 150. With
        /// scaleFactor 0 the sum is clamped to 255.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAdd_8u_C1IRSfs")]
        private static extern IppStatus _ippiAdd_8u_C1IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAdd_8u_C3IRSfs")]
        private static extern IppStatus _ippiAdd_8u_C3IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Out-of-place form writing src1 + src2 to a third image with the same scaling and
        /// saturation. In the in-place forms above, the second pointer is both input and output.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAdd_8u_C1RSfs")]
        private static extern IppStatus _ippiAdd_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAdd_8u_C3RSfs")]
        private static extern IppStatus _ippiAdd_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Adds a constant in place. The value comes before the image here, while in the
        /// out-of-place AddC forms it sits between source and destination, so the argument order
        /// differs between these two forms.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAddC_8u_C1IRSfs")]
        private static extern IppStatus _ippiAddC_8u_C1IRSfs(byte value, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Three-channel constant addition reads one value per channel from the array. values must
        /// hold at least three bytes.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAddC_8u_C3IRSfs")]
        private static extern IppStatus _ippiAddC_8u_C3IRSfs(byte[] values, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAddC_8u_C1RSfs")]
        private static extern IppStatus _ippiAddC_8u_C1RSfs(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAddC_8u_C3RSfs")]
        private static extern IppStatus _ippiAddC_8u_C3RSfs(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Constant addition to 16-bit images with the same scaling rule as the 8-bit forms.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAddC_16s_C1IRSfs")]
        private static extern IppStatus _ippiAddC_16s_C1IRSfs(ushort value, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// 16-bit image addition in place and out of place. Saturation happens at 65535 instead of
        /// 255.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAdd_16u_C1IRSfs")]
        private static extern IppStatus _ippiAdd_16u_C1IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAdd_16u_C3IRSfs")]
        private static extern IppStatus _ippiAdd_16u_C3IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAdd_16u_C1RSfs")]
        private static extern IppStatus _ippiAdd_16u_C1RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAdd_16u_C3RSfs")]
        private static extern IppStatus _ippiAdd_16u_C3RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Float addition has no scale factor or saturation, because float results do not need
        /// clamping into a narrow integer range.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAdd_32f_C1IR")]
        private static extern IppStatus _ippiAdd_32f_C1IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// Adds a float constant to every pixel of a float image in place.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAddC_32f_C1IR")]
        private static extern IppStatus _ippiAddC_32f_C1IR(float value, IntPtr dest, int destStep, Size roiSize);
        /// <summary>
        /// Remaining 16-bit constant additions. Each three-channel variant takes one ushort per
        /// channel.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAddC_16u_C1IRSfs")]
        private static extern IppStatus _ippiAddC_16u_C1IRSfs(byte value, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAddC_16u_C3IRSfs")]
        private static extern IppStatus _ippiAddC_16u_C3IRSfs(ushort[] values, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAddC_16u_C1RSfs")]
        private static extern IppStatus _ippiAddC_16u_C1RSfs(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiAddC_16u_C3RSfs")]
        private static extern IppStatus _ippiAddC_16u_C3RSfs(IntPtr src1, int src1Step, ushort[] values, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Adds Gaussian noise in place. seed is passed by reference and updated, so reusing the
        /// same int across calls continues one random sequence instead of repeating the same noise.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAddRandGauss_Direct_8u_C1IR")]
        private static extern IppStatus _ippiAddRandGauss_Direct_8u_C1IR(IntPtr src1, int src1Step, Size roiSize, byte lowvalue, byte highvalue, ref int seed);
        [DllImport(iDll, EntryPoint = "ippiAddRandGauss_Direct_8u_C3IR")]
        private static extern IppStatus _ippiAddRandGauss_Direct_8u_C3IR(IntPtr src1, int src1Step, Size roiSize, byte mean, byte stddev, ref int seed);
        /// <summary>
        /// Uniform-noise variants with the same seed handling as the Gaussian ones. Each added
        /// sample is clipped by the 8-bit saturation of the image.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAddRandUniform_Direct_8u_C1IR")]
        private static extern IppStatus _ippiAddRandUniform_Direct_8u_C1IR(IntPtr src1, int src1Step, Size roiSize, byte mean, byte stddev, ref int seed);
        [DllImport(iDll, EntryPoint = "ippiAddRandUniform_Direct_8u_C3IR")]
        private static extern IppStatus _ippiAddRandUniform_Direct_8u_C3IR(IntPtr src1, int src1Step, Size roiSize, byte lowvalue, byte highvalue, ref int seed);
        /// <summary>
        /// Bitwise AND in place and out of place. It is the usual way to apply a 0/255 mask: pixels
        /// under 0 become 0 and pixels under 255 keep their value.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAnd_8u_C1IR")]
        private static extern IppStatus _ippiAnd_8u_C1IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiAnd_8u_C3IR")]
        private static extern IppStatus _ippiAnd_8u_C3IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiAnd_8u_C1R")]
        private static extern IppStatus _ippiAnd_8u_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiAnd_8u_C3R")]
        private static extern IppStatus _ippiAnd_8u_C3R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// AND with a constant. 0xF0 keeps the upper four bits of every pixel, so 0x37 becomes
        /// 0x30.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiAndC_8u_C1IR")]
        private static extern IppStatus _ippiAndC_8u_C1IR(byte value, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiAndC_8u_C3IR")]
        private static extern IppStatus _ippiAndC_8u_C3IR(byte[] values, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiAndC_8u_C1R")]
        private static extern IppStatus _ippiAndC_8u_C1R(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiAndC_8u_C3R")]
        private static extern IppStatus _ippiAndC_8u_C3R(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// Compares two images pixel by pixel and writes an 8-bit mask, with 255 where the relation
        /// holds and 0 elsewhere. Here the operator is a plain int, while CompareC_8u takes the
        /// IppCmpOp enum.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCompare_8u_C1R")]
        private static extern IppStatus _ippiCompare_8u_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int CmpOp);
        [DllImport(iDll, EntryPoint = "ippiCompare_8u_C3R")]
        private static extern IppStatus _ippiCompare_8u_C3R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int CmpOp);
        [DllImport(iDll, EntryPoint = "ippiCompare_32f_C1R")]
        private static extern IppStatus _ippiCompare_32f_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int CmpOp);
        /// <summary>
        /// Float equality with tolerance: a pixel counts as equal when the absolute difference is
        /// no larger than eps, which avoids exact float comparison.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCompareEqualEps_32f_C1R")]
        private static extern IppStatus _ippiCompareEqualEps_32f_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, float eps);
        /// <summary>
        /// Compares every pixel against one constant, producing the same 0/255 mask as the
        /// two-image form.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCompareC_8u_C1R")]
        private static extern IppStatus _ippiCompareC_8u_C1R(IntPtr src1, int src1Step, byte Value, IntPtr dst1, int dst1Step, Size roiSize, IppCmpOp CmpOp);
        [DllImport(iDll, EntryPoint = "ippiCompareC_32f_C1R")]
        private static extern IppStatus _ippiCompareC_32f_C1R(IntPtr src1, int src1Step, float Value, IntPtr dst1, int dst1Step, Size roiSize, int CmpOp);
        /// <summary>
        /// Widens 8-bit to 16-bit unsigned without scaling. The destination step needs two bytes
        /// per pixel, so 200 stays 200.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiConvert_8u16u_C1R")]
        private static extern IppStatus _ippiConvert_8u16u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Narrows 16-bit to 8-bit by saturation, not scaling: 300 becomes 255 and 100 stays 100.
        /// Use the Scale binding further down for proportional mapping.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiConvert_16u8u_C1R")]
        private static extern IppStatus _ippiConvert_16u8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiConvert_8u16u_C3R")]
        private static extern IppStatus _ippiConvert_8u16u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiConvert_16u8u_C3R")]
        private static extern IppStatus _ippiConvert_16u8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Float to 8-bit conversion that rounds by the given RoundMode and saturates into 0..255,
        /// so -3.2 becomes 0 and 270.6 becomes 255.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiConvert_32f8u_C1R")]
        private static extern IppStatus _ippiConvert_32f8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, RoundMode mode);
        /// <summary>
        /// 8-bit to float conversion. The destination step needs four bytes per pixel and values
        /// are kept as-is, 0..255.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiConvert_8u32f_C1R")]
        private static extern IppStatus _ippiConvert_8u32f_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiConvert_32f8u_C3R")]
        private static extern IppStatus _ippiConvert_32f8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, RoundMode mode);
        [DllImport(iDll, EntryPoint = "ippiConvert_8u32f_C3R")]
        private static extern IppStatus _ippiConvert_8u32f_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Plain region copies for each depth and channel count. Only roiSize pixels per row move,
        /// so padding bytes between a row's end and its step are left untouched in the destination.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCopy_32s_C1R")]
        private static extern IppStatus _ippiCopy_32s_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_8u_C1R")]
        private static extern IppStatus _ippiCopy_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_8u_C3R")]
        private static extern IppStatus _ippiCopy_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_8u_C4R")]
        private static extern IppStatus _ippiCopy_8u_C4R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Masked copy: only pixels whose mask byte is non-zero are copied, and the rest of the
        /// destination keeps its old content. The mask is single-channel for the 1-, 3- and
        /// 4-channel forms alike.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCopy_8u_C1MR")]
        private static extern IppStatus _ippiCopy_8u_C1MR(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, IntPtr mask, int maskStep);
        [DllImport(iDll, EntryPoint = "ippiCopy_8u_C3MR")]
        private static extern IppStatus _ippiCopy_8u_C3MR(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, IntPtr mask, int maskStep);
        [DllImport(iDll, EntryPoint = "ippiCopy_8u_C4MR")]
        private static extern IppStatus _ippiCopy_8u_C4MR(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, IntPtr mask, int maskStep);
        /// <summary>
        /// Copies a single-channel image into one channel of a 3-channel image. The destination
        /// pointer chooses the channel by byte offset, so dst + 1 targets the middle channel, and
        /// the other two channels are left as they were.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCopy_8u_C1C3R")]
        private static extern IppStatus _ippiCopy_8u_C1C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Interleaves three separate planes into one packed image. src must hold three plane
        /// pointers that share srcStep, so the planes need equal row steps.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCopy_8u_P3C3R")]
        private static extern IppStatus _ippiCopy_8u_P3C3R(IntPtr[] src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Splits a packed 3-channel image into three planes, the reverse of the call above. dst
        /// likewise holds three plane pointers with one common step.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCopy_8u_C3P3R")]
        private static extern IppStatus _ippiCopy_8u_C3P3R(IntPtr src, int srcStep, IntPtr[] dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_16s_C1R")]
        private static extern IppStatus _ippiCopy_16s_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_16s_C3R")]
        private static extern IppStatus _ippiCopy_16s_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_16s_C4R")]
        private static extern IppStatus _ippiCopy_16s_C4R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_16u_C1R")]
        private static extern IppStatus _ippiCopy_16u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_16u_C3R")]
        private static extern IppStatus _ippiCopy_16u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_16u_C4R")]
        private static extern IppStatus _ippiCopy_16u_C4R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// 16-bit counterparts of the channel and plane copies. Each step counts bytes, so a 16-bit
        /// row needs twice the step of an 8-bit row of the same width.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCopy_16u_C1C3R")]
        private static extern IppStatus _ippiCopy_16u_C1C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_16u_P3C3R")]
        private static extern IppStatus _ippiCopy_16u_P3C3R(IntPtr[] src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiCopy_16u_C3P3R")]
        private static extern IppStatus _ippiCopy_16u_C3P3R(IntPtr src, int srcStep, IntPtr[] dst, int dstStep, Size roiSize);
        /// <summary>
        /// Copies the source into a larger destination and fills the surrounding border with a
        /// constant. The bottom and right widths come from the sizes: a 100x80 source in a 110x90
        /// destination with top 5 and left 5 leaves 5 on the right and 5 at the bottom.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCopyConstBorder_8u_C1R")]
        private static extern IppStatus _ippiCopyConstBorder_8u_C1R(IntPtr src, int srcStep, Size srcRoiSize, IntPtr dst, int dstStep, Size dstRoiSize, int topBorderWidth, int leftBorderWidth, int value);
        [DllImport(iDll, EntryPoint = "ippiCopyConstBorder_8u_C3R")]
        private static extern IppStatus _ippiCopyConstBorder_8u_C3R(IntPtr src, int srcStep, Size srcRoiSize, IntPtr dst, int dstStep, Size dstRoiSize, int topBorderWidth, int leftBorderWidth, int value);
        /// <summary>
        /// Same placement as the constant border, but border pixels repeat the nearest edge pixel.
        /// It is useful before filters that read outside the region.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCopyReplicateBorder_8u_C1R")]
        private static extern IppStatus _ippiCopyReplicateBorder_8u_C1R(IntPtr src, int srcStep, Size srcRoiSize, IntPtr dst, int dstStep, Size dstRoiSize, int topBorderWidth, int leftBorderWidth);
        [DllImport(iDll, EntryPoint = "ippiCopyReplicateBorder_8u_C3R")]
        private static extern IppStatus _ippiCopyReplicateBorder_8u_C3R(IntPtr src, int srcStep, Size srcRoiSize, IntPtr dst, int dstStep, Size dstRoiSize, int topBorderWidth, int leftBorderWidth);
        /// <summary>
        /// Same placement, with border pixels taken from the opposite side of the image as if it
        /// tiled, matching a periodic assumption.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCopyWrapBorder_8u_C1R")]
        private static extern IppStatus _ippiCopyWrapBorder_8u_C1R(IntPtr src, int srcStep, Size srcRoiSize, IntPtr dst, int dstStep, Size dstRoiSize, int topBorderWidth, int leftBorderWidth);
        [DllImport(iDll, EntryPoint = "ippiCopyWrapBorder_8u_C3R")]
        private static extern IppStatus _ippiCopyWrapBorder_8u_C3R(IntPtr src, int srcStep, Size srcRoiSize, IntPtr dst, int dstStep, Size dstRoiSize, int topBorderWidth, int leftBorderWidth);
        /// <summary>
        /// Counts pixels whose values lie between lowerBound and upperBound inclusive. counts is
        /// marked Out so the native result is copied back. The single-channel form needs a
        /// one-element array, and the three-channel form needs three-element arrays for counts and
        /// both bounds.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCountInRange_8u_C1R")]
        private static extern IppStatus _ippiCountInRange_8u_C1R(IntPtr src, int srcStep, Size roiSize, [Out]int[] counts, byte lowerBound, byte upperBound);
        [DllImport(iDll, EntryPoint = "ippiCountInRange_8u_C3R")]
        private static extern IppStatus _ippiCountInRange_8u_C3R(IntPtr src, int srcStep, Size roiSize, [Out]int[] counts, byte[] lowerBound, byte[] upperBound);
        /// <summary>
        /// Normalized cross-correlation in three size modes. Full gives (w1 + w2 - 1) by (h1 + h2 -
        /// 1), Same matches src1, and Valid gives (w1 - w2 + 1) by (h1 - h2 + 1). A 100x100 image
        /// and 10x10 template yield 109x109, 100x100 and 91x91. Sfs forms store scaled bytes and
        /// 8u32f forms store floats.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCrossCorrFull_Norm_8u_C1RSfs")]
        private static extern IppStatus _ippiCrossCorrFull_Norm_8u_C1RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrFull_Norm_8u_C3RSfs")]
        private static extern IppStatus _ippiCrossCorrFull_Norm_8u_C3RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrFull_Norm_8u32f_C1R")]
        private static extern IppStatus _ippiCrossCorrFull_Norm_8u32f_C1R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrFull_Norm_8u32f_C3R")]
        private static extern IppStatus _ippiCrossCorrFull_Norm_8u32f_C3R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrSame_Norm_8u_C1RSfs")]
        private static extern IppStatus _ippiCrossCorrSame_Norm_8u_C1RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrSame_Norm_8u_C3RSfs")]
        private static extern IppStatus _ippiCrossCorrSame_Norm_8u_C3RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrSame_Norm_8u32f_C1R")]
        private static extern IppStatus _ippiCrossCorrSame_Norm_8u32f_C1R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrSame_Norm_8u32f_C3R")]
        private static extern IppStatus _ippiCrossCorrSame_Norm_8u32f_C3R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrValid_Norm_8u_C1RSfs")]
        private static extern IppStatus _ippiCrossCorrValid_Norm_8u_C1RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrValid_Norm_8u_C3RSfs")]
        private static extern IppStatus _ippiCrossCorrValid_Norm_8u_C3RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrValid_Norm_8u32f_C1R")]
        private static extern IppStatus _ippiCrossCorrValid_Norm_8u32f_C1R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrValid_Norm_8u32f_C3R")]
        private static extern IppStatus _ippiCrossCorrValid_Norm_8u32f_C3R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        /// <summary>
        /// The NormLevel variants subtract the image and template means before correlating, so
        /// uniform brightness offsets do not change the score. The size modes and output types
        /// match the plain Norm group above.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiCrossCorrFull_NormLevel_8u_C1RSfs")]
        private static extern IppStatus _ippiCrossCorrFull_NormLevel_8u_C1RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrFull_NormLevel_8u_C3RSfs")]
        private static extern IppStatus _ippiCrossCorrFull_NormLevel_8u_C3RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrFull_NormLevel_8u32f_C1R")]
        private static extern IppStatus _ippiCrossCorrFull_NormLevel_8u32f_C1R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrFull_NormLevel_8u32f_C3R")]
        private static extern IppStatus _ippiCrossCorrFull_NormLevel_8u32f_C3R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrSame_NormLevel_8u_C1RSfs")]
        private static extern IppStatus _ippiCrossCorrSame_NormLevel_8u_C1RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrSame_NormLevel_8u_C3RSfs")]
        private static extern IppStatus _ippiCrossCorrSame_NormLevel_8u_C3RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrSame_NormLevel_8u32f_C1R")]
        private static extern IppStatus _ippiCrossCorrSame_NormLevel_8u32f_C1R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrSame_NormLevel_8u32f_C3R")]
        private static extern IppStatus _ippiCrossCorrSame_NormLevel_8u32f_C3R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrValid_NormLevel_8u_C1RSfs")]
        private static extern IppStatus _ippiCrossCorrValid_NormLevel_8u_C1RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrValid_NormLevel_8u_C3RSfs")]
        private static extern IppStatus _ippiCrossCorrValid_NormLevel_8u_C3RSfs(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrValid_NormLevel_8u32f_C1R")]
        private static extern IppStatus _ippiCrossCorrValid_NormLevel_8u32f_C1R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        [DllImport(iDll, EntryPoint = "ippiCrossCorrValid_NormLevel_8u32f_C3R")]
        private static extern IppStatus _ippiCrossCorrValid_NormLevel_8u32f_C3R(IntPtr src1, int src1Step, Size src1RoiSize, IntPtr src2, int src2Step, Size src2RoiSize, IntPtr dst, int dstStep);
        /// <summary>
        /// Fixed 3x3 dilation. It reads one pixel beyond each side of the region, so src must point
        /// inside a larger image or one padded with the border copies above.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiDilate3x3_8u_C1R")]
        private static extern IppStatus _ippiDilate3x3_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiDilate3x3_8u_C3R")]
        private static extern IppStatus _ippiDilate3x3_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Dilation with an arbitrary byte[,] structuring element, laid out row-major like the
        /// morphology state. The anchor and mask size decide how far outside the region the source
        /// is read.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiDilate_8u_C1R")]
        private static extern IppStatus _ippiDilate_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte[,] mask, Size maskSize, Point anchor);
        [DllImport(iDll, EntryPoint = "ippiDilate_8u_C3R")]
        private static extern IppStatus _ippiDilate_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte[,] mask, Size maskSize, Point anchor);
        /// <summary>
        /// Division follows the library order dst = src2 / src1, and in place srcDst / src1, scaled
        /// by 2 to the power of -scaleFactor. With scaleFactor -2, 10 / 4 gives about 10.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiDiv_8u_C1IRSfs")]
        private static extern IppStatus _ippiDiv_8u_C1IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiDiv_8u_C3IRSfs")]
        private static extern IppStatus _ippiDiv_8u_C3IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiDiv_8u_C1RSfs")]
        private static extern IppStatus _ippiDiv_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiDiv_8u_C3RSfs")]
        private static extern IppStatus _ippiDiv_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Divides by a constant. Its in-place and out-of-place forms use the same argument orders
        /// as the AddC pair.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiDivC_8u_C1IRSfs")]
        private static extern IppStatus _ippiDivC_8u_C1IRSfs(byte value, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiDivC_8u_C3IRSfs")]
        private static extern IppStatus _ippiDivC_8u_C3IRSfs(byte[] values, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiDivC_8u_C1RSfs")]
        private static extern IppStatus _ippiDivC_8u_C1RSfs(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiDivC_8u_C3RSfs")]
        private static extern IppStatus _ippiDivC_8u_C3RSfs(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Divides a float image by a float constant into a separate destination.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiDivC_32f_C1R")]
        private static extern IppStatus _ippiDivC_32f_C1R(IntPtr src, int srcStep, float value, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Duplicates a gray image into all three channels of a packed destination, a quick way to
        /// display a single-channel result as color.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiDup_8u_C1C3R")]
        private static extern IppStatus _ippiDup_8u_C1C3R(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// 3x3 erosion and masked erosion, mirroring the dilation bindings. They have the same
        /// requirement for readable pixels around the region.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiErode3x3_8u_C1R")]
        private static extern IppStatus _ippiErode3x3_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiErode3x3_8u_C3R")]
        private static extern IppStatus _ippiErode3x3_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiErode_8u_C1R")]
        private static extern IppStatus _ippiErode_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte[,] mask, Size maskSize, Point anchor);
        [DllImport(iDll, EntryPoint = "ippiErode_8u_C3R")]
        private static extern IppStatus _ippiErode_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte[,] mask, Size maskSize, Point anchor);
        /// <summary>
        /// Exponent of each pixel with integer scaling. Unscaled results overflow quickly and
        /// saturate at 255, so a positive scaleFactor shrinks them back into range.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiExp_8u_C1IRSfs")]
        private static extern IppStatus _ippiExp_8u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiExp_8u_C3IRSfs")]
        private static extern IppStatus _ippiExp_8u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiExp_8u_C1RSfs")]
        private static extern IppStatus _ippiExp_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiExp_8u_C3RSfs")]
        private static extern IppStatus _ippiExp_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Box (mean) filter over maskSize with the given anchor. A 5x5 mask anchored at (2, 2)
        /// reads two pixels beyond every side of the region.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiFilterBox_8u_C1R")]
        private static extern IppStatus _ippiFilterBox_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Size maskSize, Point anchor);
        [DllImport(iDll, EntryPoint = "ippiFilterBox_8u_C3R")]
        private static extern IppStatus _ippiFilterBox_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Size maskSize, Point anchor);
        /// <summary>
        /// Vertical 1-D float convolution. pvtkernel is passed by ref, so the caller passes the
        /// first element of an array with kernelSize floats, and the marshaller pins that array for
        /// the call. yAnchor places the kernel relative to the output row.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiFilterColumn_32f_C1R")]
        private static extern IppStatus _ippiFilterColumn_32f_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, ref float pvtkernel, int kernelSize, int yAnchor);
        /// <summary>
        /// Predefined Gaussian, high-pass, Laplace and low-pass kernels for 8-bit images.
        /// filterSize chooses the kernel size, which also sets how many border pixels are read.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiFilterGauss_8u_C1R")]
        private static extern IppStatus _ippiFilterGauss_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        [DllImport(iDll, EntryPoint = "ippiFilterGauss_8u_C3R")]
        private static extern IppStatus _ippiFilterGauss_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        [DllImport(iDll, EntryPoint = "ippiFilterHipass_8u_C1R")]
        private static extern IppStatus _ippiFilterHipass_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        [DllImport(iDll, EntryPoint = "ippiFilterHipass_8u_C3R")]
        private static extern IppStatus _ippiFilterHipass_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        [DllImport(iDll, EntryPoint = "ippiFilterLaplace_8u_C1R")]
        private static extern IppStatus _ippiFilterLaplace_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        [DllImport(iDll, EntryPoint = "ippiFilterLaplace_8u_C3R")]
        private static extern IppStatus _ippiFilterLaplace_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        [DllImport(iDll, EntryPoint = "ippiFilterLowpass_8u_C1R")]
        private static extern IppStatus _ippiFilterLowpass_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        [DllImport(iDll, EntryPoint = "ippiFilterLowpass_8u_C3R")]
        private static extern IppStatus _ippiFilterLowpass_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        /// <summary>
        /// Rank filters over a rectangular neighbourhood: maximum, median and minimum. Each needs
        /// the same surrounding pixels as the box filter for its mask and anchor.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiFilterMax_8u_C1R")]
        private static extern IppStatus _ippiFilterMax_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Size maskSize, Point anchor);
        [DllImport(iDll, EntryPoint = "ippiFilterMax_8u_C3R")]
        private static extern IppStatus _ippiFilterMax_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Size maskSize, Point anchor);
        [DllImport(iDll, EntryPoint = "ippiFilterMedian_8u_C1R")]
        private static extern IppStatus _ippiFilterMedian_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Size size, Point anchor);
        [DllImport(iDll, EntryPoint = "ippiFilterMedian_8u_C3R")]
        private static extern IppStatus _ippiFilterMedian_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Size size, Point anchor);
        [DllImport(iDll, EntryPoint = "ippiFilterMin_8u_C1R")]
        private static extern IppStatus _ippiFilterMin_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Size maskSize, Point anchor);
        [DllImport(iDll, EntryPoint = "ippiFilterMin_8u_C3R")]
        private static extern IppStatus _ippiFilterMin_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Size maskSize, Point anchor);
        /// <summary>
        /// Fixed 3x3 gradient filters: Prewitt, Roberts, Scharr, Sharpen and 8-bit Sobel. With
        /// 8-bit output, negative responses saturate at 0, which is why the 16-bit Sobel forms
        /// exist.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiFilterPrewittHoriz_8u_C1R")]
        private static extern IppStatus _ippiFilterPrewittHoriz_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterPrewittHoriz_8u_C3R")]
        private static extern IppStatus _ippiFilterPrewittHoriz_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterPrewittVert_8u_C1R")]
        private static extern IppStatus _ippiFilterPrewittVert_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterPrewittVert_8u_C3R")]
        private static extern IppStatus _ippiFilterPrewittVert_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterRobertsDown_8u_C1R")]
        private static extern IppStatus _ippiFilterRobertsDown_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterRobertsDown_8u_C3R")]
        private static extern IppStatus _ippiFilterRobertsDown_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterRobertsUp_8u_C1R")]
        private static extern IppStatus _ippiFilterRobertsUp_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterRobertsUp_8u_C3R")]
        private static extern IppStatus _ippiFilterRobertsUp_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Horizontal 1-D float convolution, the partner of FilterColumn. Running both with the
        /// same kernel gives a separable 2-D filter.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiFilterRow_32f_C1R")]
        private static extern IppStatus _ippiFilterRow_32f_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, ref float pvtkernel, int kernelSize, int xAnchor);
        [DllImport(iDll, EntryPoint = "ippiFilterScharrHoriz_8u_C1R")]
        private static extern IppStatus _ippiFilterScharrHoriz_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterScharrHoriz_8u_C3R")]
        private static extern IppStatus _ippiFilterScharrHoriz_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterScharrVert_8u_C1R")]
        private static extern IppStatus _ippiFilterScharrVert_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterScharrVert_8u_C3R")]
        private static extern IppStatus _ippiFilterScharrVert_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterSharpen_8u_C1R")]
        private static extern IppStatus _ippiFilterSharpen_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterSharpen_8u_C3R")]
        private static extern IppStatus _ippiFilterSharpen_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterSobelHoriz_8u_C1R")]
        private static extern IppStatus _ippiFilterSobelHoriz_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterSobelHoriz_8u_C3R")]
        private static extern IppStatus _ippiFilterSobelHoriz_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Sobel filters with signed 16-bit output and a selectable kernel size. They keep negative
        /// gradients without the scratch buffer used by the bordered forms.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiFilterSobelHoriz_8u16s_C1R")]
        private static extern IppStatus _ippiFilterSobelHoriz_8u16s_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        [DllImport(iDll, EntryPoint = "ippiFilterSobelVert_8u_C1R")]
        private static extern IppStatus _ippiFilterSobelVert_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterSobelVert_8u_C3R")]
        private static extern IppStatus _ippiFilterSobelVert_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiFilterSobelVert_8u16s_C1R")]
        private static extern IppStatus _ippiFilterSobelVert_8u16s_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, FilterSize filterSize);
        /// <summary>
        /// Forward and inverse gamma correction for packed 3-channel images. Applying one after the
        /// other returns roughly the original values.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiGammaFwd_8u_C3R")]
        private static extern IppStatus _ippiGammaFwd_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiGammaInv_8u_C3R")]
        private static extern IppStatus _ippiGammaInv_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Returns a pointer to a version structure owned by the library. It must be read, not
        /// freed, and stays valid while the DLL is loaded.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiGetLibVersion")]
        private static extern IntPtr _ippiGetLibVersion();
        /// <summary>
        /// Histogram over evenly spaced levels. levels receives numLevels boundaries and hist
        /// receives numLevels - 1 counts, so the caller allocates both at those sizes. With 257
        /// levels from 0 to 256, each byte value gets its own bin.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiHistogramEven_8u_C1R")]
        private static extern IppStatus _ippiHistogramEven_8u_C1R(IntPtr src, int srcStep, Size roiSize, [Out]int[] hist, [Out]int[] levels, int numLevels, int lowerLevel, int upperLevel);
        /// <summary>
        /// Three-channel histogram. hist and levels are arrays of three native pointers, so the
        /// caller pins or allocates one array per channel and passes their addresses, and the three
        /// per-channel sizes come from numLevels.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiHistogramEven_8u_C3R")]
        private static extern IppStatus _ippiHistogramEven_8u_C3R(IntPtr src, int srcStep, Size roiSize, [Out]IntPtr[] hist, [Out]IntPtr[] levels, int[] numLevels, int[] lowerLevel, int[] upperLevel);
        /// <summary>
        /// Natural logarithm with integer scaling. An input of 0 has no finite logarithm and is
        /// handled by the library's saturation rules.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiLn_8u_C1IRSfs")]
        private static extern IppStatus _ippiLn_8u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiLn_8u_C3IRSfs")]
        private static extern IppStatus _ippiLn_8u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiLn_8u_C1RSfs")]
        private static extern IppStatus _ippiLn_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiLn_8u_C3RSfs")]
        private static extern IppStatus _ippiLn_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Shifts bits left or right by a constant count per channel. Left shifts on 8-bit data
        /// drop the high bits: 0x81 shifted by 1 becomes 0x02.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiLShiftC_8u_C1IR")]
        private static extern IppStatus _ippiLShiftC_8u_C1IR(int value, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiLShiftC_8u_C3IR")]
        private static extern IppStatus _ippiLShiftC_8u_C3IR(int[] values, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiLShiftC_8u_C1R")]
        private static extern IppStatus _ippiLShiftC_8u_C1R(IntPtr src1, int src1Step, int value, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiLShiftC_8u_C3R")]
        private static extern IppStatus _ippiLShiftC_8u_C3R(IntPtr src1, int src1Step, int[] values, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// Piecewise-linear lookup: levels are the input breakpoints and values the outputs at
        /// them, both numLevels long, with interpolation in between. Levels {0, 255} and values
        /// {255, 0} invert the image.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiLUT_Linear_8u_C1R")]
        private static extern IppStatus _ippiLUT_Linear_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, int[] values, int[] levels, int numLevels);
        /// <summary>
        /// Three-channel lookup tables use arrays of three native pointers, one table per channel,
        /// each with its own count in numLevels.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiLUT_Linear_8u_C3R")]
        private static extern IppStatus _ippiLUT_Linear_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, IntPtr[] values, IntPtr[] levels, int[] numLevels);
        [DllImport(iDll, EntryPoint = "ippiLUT_Linear_8u_C1IR")]
        private static extern IppStatus _ippiLUT_Linear_8u_C1IR(IntPtr srcDst, int srcDstStep, Size roiSize, int[] values, int[] levels, int numLevels);
        [DllImport(iDll, EntryPoint = "ippiLUT_Linear_8u_C3IR")]
        private static extern IppStatus _ippiLUT_Linear_8u_C3IR(IntPtr srcDst, int srcDstStep, Size roiSize, IntPtr[] values, IntPtr[] levels, int[] numLevels);
        /// <summary>
        /// Maximum pixel value over the region. For three channels the result array needs one slot
        /// per channel.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMax_32f_C1R")]
        private static extern IppStatus _ippiMax_32f_C1R(IntPtr src, int srcStep, Size roiSize, out float Max);
        [DllImport(iDll, EntryPoint = "ippiMax_32f_C3R")]
        private static extern IppStatus _ippiMax_32f_C3R(IntPtr src, int srcStep, Size roiSize, [Out]float[] Max);
        [DllImport(iDll, EntryPoint = "ippiMax_8u_C1R")]
        private static extern IppStatus _ippiMax_8u_C1R(IntPtr src, int srcStep, Size roiSize, out byte Max);
        [DllImport(iDll, EntryPoint = "ippiMax_8u_C3R")]
        private static extern IppStatus _ippiMax_8u_C3R(IntPtr src, int srcStep, Size roiSize, [Out]byte[] Maxs);
        /// <summary>
        /// Maximum value together with the coordinates of a pixel that holds it, measured from the
        /// region origin. When several pixels tie, only one position is reported.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMaxIndx_8u_C1R")]
        private static extern IppStatus _ippiMaxIndx_8u_C1R(IntPtr src, int srcStep, Size roiSize, out byte Max, out int XVal, out int YVal);
        [DllImport(iDll, EntryPoint = "ippiMaxIndx_8u_C3R")]
        private static extern IppStatus _ippiMaxIndx_8u_C3R(IntPtr src, int srcStep, Size roiSize, [Out]byte[] Maxs, [Out]int[] XVals, [Out]int[] YVals);
        [DllImport(iDll, EntryPoint = "ippiMaxIndx_32f_C1R")]
        private static extern IppStatus _ippiMaxIndx_32f_C1R(IntPtr src, int srcStep, Size roiSize, out float Max, out int XVal, out int YVal);
        [DllImport(iDll, EntryPoint = "ippiMaxIndx_32f_C3R")]
        private static extern IppStatus _ippiMaxIndx_32f_C3R(IntPtr src, int srcStep, Size roiSize, [Out]float[] Maxs, [Out]int[] XVals, [Out]int[] YVals);
        /// <summary>
        /// Mean over the region as a double. The three-channel form writes one mean per channel
        /// into a three-element array.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMean_8u_C1R")]
        private static extern IppStatus _ippiMean_8u_C1R(IntPtr src, int srcStep, Size roiSize, out double mean);
        [DllImport(iDll, EntryPoint = "ippiMean_8u_C3R")]
        private static extern IppStatus _ippiMean_8u_C3R(IntPtr src, int srcStep, Size roiSize, [Out]double[] mean);
        /// <summary>
        /// Minimum value, and minimum with position, mirroring the maximum bindings.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMin_32f_C1R")]
        private static extern IppStatus _ippiMin_32f_C1R(IntPtr src, int srcStep, Size roiSize, out float Min);
        [DllImport(iDll, EntryPoint = "ippiMin_8u_C1R")]
        private static extern IppStatus _ippiMin_8u_C1R(IntPtr src, int srcStep, Size roiSize, out byte Min);
        [DllImport(iDll, EntryPoint = "ippiMin_8u_C3R")]
        private static extern IppStatus _ippiMin_8u_C3R(IntPtr src, int srcStep, Size roiSize, [Out]byte[] Mins);
        [DllImport(iDll, EntryPoint = "ippiMinIndx_8u_C1R")]
        private static extern IppStatus _ippiMinIndx_8u_C1R(IntPtr src, int srcStep, Size roiSize, out byte Min, out int XVal, out int YVal);
        [DllImport(iDll, EntryPoint = "ippiMinIndx_32f_C1R")]
        private static extern IppStatus _ippiMinIndx_32f_C1R(IntPtr src, int srcStep, Size roiSize, out float Min, out int XVal, out int YVal);
        /// <summary>
        /// Minimum and maximum together in one pass, cheaper than two separate scans. It is often
        /// used before Scale to map the real value range onto 0..255.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMinMax_32f_C1R")]
        private static extern IppStatus _ippiMinMax_32f_C1R(IntPtr src, int srcStep, Size roiSize, out float Min, out float Max);
        [DllImport(iDll, EntryPoint = "ippiMinMax_8u_C1R")]
        private static extern IppStatus _ippiMinMax_8u_C1R(IntPtr src, int srcStep, Size roiSize, out byte Min, out byte Max);
        [DllImport(iDll, EntryPoint = "ippiMinMax_8u_C3R")]
        private static extern IppStatus _ippiMinMax_8u_C3R(IntPtr src, int srcStep, Size roiSize, [Out]byte[] Mins, [Out]byte[] Maxs);
        /// <summary>
        /// Flips a region about the axis chosen by flip. The in-place forms overwrite the source,
        /// and the others write to a separate destination of the same size.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMirror_8u_C1IR")]
        private static extern IppStatus _ippiMirror_8u_C1IR(IntPtr srcDst, int srcDstStep, Size roiSize, Axis flip);
        [DllImport(iDll, EntryPoint = "ippiMirror_8u_C3IR")]
        private static extern IppStatus _ippiMirror_8u_C3IR(IntPtr srcDst, int srcDstStep, Size roiSize, Axis flip);
        [DllImport(iDll, EntryPoint = "ippiMirror_8u_C4IR")]
        private static extern IppStatus _ippiMirror_8u_C4IR(IntPtr srcDst, int srcDstStep, Size roiSize, Axis flip);
        [DllImport(iDll, EntryPoint = "ippiMirror_8u_C1R")]
        private static extern IppStatus _ippiMirror_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Axis flip);
        [DllImport(iDll, EntryPoint = "ippiMirror_8u_C3R")]
        private static extern IppStatus _ippiMirror_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Axis flip);
        [DllImport(iDll, EntryPoint = "ippiMirror_8u_C4R")]
        private static extern IppStatus _ippiMirror_8u_C4R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, Axis flip);
        /// <summary>
        /// Multiplication with scaling: the product is multiplied by 2 to the power of
        /// -scaleFactor, then saturated. 20 * 30 = 600 with scaleFactor 2 gives 150, while
        /// scaleFactor 0 would clamp to 255.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMul_8u_C1IRSfs")]
        private static extern IppStatus _ippiMul_8u_C1IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMul_8u_C3IRSfs")]
        private static extern IppStatus _ippiMul_8u_C3IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMul_8u_C1RSfs")]
        private static extern IppStatus _ippiMul_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMul_8u_C3RSfs")]
        private static extern IppStatus _ippiMul_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Multiply by a constant with scaling. It follows the in-place and out-of-place argument
        /// orders used by AddC.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMulC_8u_C1IRSfs")]
        private static extern IppStatus _ippiMulC_8u_C1IRSfs(byte value, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMulC_8u_C3IRSfs")]
        private static extern IppStatus _ippiMulC_8u_C3IRSfs(byte[] values, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMulC_8u_C1RSfs")]
        private static extern IppStatus _ippiMulC_8u_C1RSfs(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMulC_8u_C3RSfs")]
        private static extern IppStatus _ippiMulC_8u_C3RSfs(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// 16-bit multiplication forms, with saturation at 65535 after scaling.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMul_16u_C1IRSfs")]
        private static extern IppStatus _ippiMul_16u_C1IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMul_16u_C3IRSfs")]
        private static extern IppStatus _ippiMul_16u_C3IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMul_16u_C1RSfs")]
        private static extern IppStatus _ippiMul_16u_C1RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMul_16u_C3RSfs")]
        private static extern IppStatus _ippiMul_16u_C3RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMulC_16u_C1IRSfs")]
        private static extern IppStatus _ippiMulC_16u_C1IRSfs(ushort value, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMulC_16u_C3IRSfs")]
        private static extern IppStatus _ippiMulC_16u_C3IRSfs(ushort[] values, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMulC_16u_C1RSfs")]
        private static extern IppStatus _ippiMulC_16u_C1RSfs(IntPtr src1, int src1Step, ushort value, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiMulC_16u_C3RSfs")]
        private static extern IppStatus _ippiMulC_16u_C3RSfs(IntPtr src1, int src1Step, ushort[] values, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Multiplies a float image by a float constant in place, with no scaling or saturation.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMulC_32f_C1IR")]
        private static extern IppStatus _ippiMulC_32f_C1IR(float value, IntPtr src1, int src1Step, Size roiSize);
        /// <summary>
        /// Scaled multiplication treats 255 as 1.0: the product is divided by 255, so 255 * x keeps
        /// x and 128 * 128 gives about 64. This blends with an alpha mask without choosing a scale
        /// factor.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMulCScale_8u_C1IR")]
        private static extern IppStatus _ippiMulCScale_8u_C1IR(byte value, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiMulCScale_8u_C3IR")]
        private static extern IppStatus _ippiMulCScale_8u_C3IR(byte[] values, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiMulCScale_8u_C1R")]
        private static extern IppStatus _ippiMulCScale_8u_C1R(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiMulCScale_8u_C3R")]
        private static extern IppStatus _ippiMulCScale_8u_C3R(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiMulScale_8u_C1IR")]
        private static extern IppStatus _ippiMulScale_8u_C1IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiMulScale_8u_C3IR")]
        private static extern IppStatus _ippiMulScale_8u_C3IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiMulScale_8u_C1R")]
        private static extern IppStatus _ippiMulScale_8u_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiMulScale_8u_C3R")]
        private static extern IppStatus _ippiMulScale_8u_C3R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// Bitwise NOT, inverting 8-bit pixels: 0 becomes 255 and 100 becomes 155.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiNot_8u_C1IR")]
        private static extern IppStatus _ippiNot_8u_C1IR(IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiNot_8u_C3IR")]
        private static extern IppStatus _ippiNot_8u_C3IR(IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiNot_8u_C1R")]
        private static extern IppStatus _ippiNot_8u_C1R(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiNot_8u_C3R")]
        private static extern IppStatus _ippiNot_8u_C3R(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// Bitwise OR in place, out of place and with constants. These follow the argument layout
        /// of the AND group.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiOr_8u_C1IR")]
        private static extern IppStatus _ippiOr_8u_C1IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiOr_8u_C3IR")]
        private static extern IppStatus _ippiOr_8u_C3IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiOr_8u_C1R")]
        private static extern IppStatus _ippiOr_8u_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiOr_8u_C3R")]
        private static extern IppStatus _ippiOr_8u_C3R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiOrC_8u_C1IR")]
        private static extern IppStatus _ippiOrC_8u_C1IR(byte value, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiOrC_8u_C3IR")]
        private static extern IppStatus _ippiOrC_8u_C3IR(byte[] values, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiOrC_8u_C1R")]
        private static extern IppStatus _ippiOrC_8u_C1R(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiOrC_8u_C3R")]
        private static extern IppStatus _ippiOrC_8u_C3R(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// Scratch size for the square-pixel resize. It must receive the same source and
        /// destination rectangles, channel count and interpolation as the resize call that uses the
        /// buffer.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiResizeGetBufSize")]
        private static extern IppStatus _ippiResizeGetBufSize(System.Drawing.Rectangle srcRoi, Rectangle dstRoi, int nChannel, InterpolationType interpolation, out int pBufferSize);

        /// <summary>
        /// Resizes with separate factors and shifts: a source x maps to x * xFactor + xShift in the
        /// destination. Unlike most bindings, the full source size comes before srcStep, and srcRoi
        /// selects part of it. An xFactor of 0.5 halves the width.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiResizeSqrPixel_8u_C1R")]
        private static extern IppStatus _ippiResizeSqrPixel_8u_C1R(IntPtr pSrc, Size srcSize, int srcStep, Rectangle srcRoi, 
            IntPtr pDst, int dstStep, Rectangle dstRoi, double xFactor, double yFactor, double xShift, double yShift, 
            InterpolationType interpolation, IntPtr pBuffer);

        /// <summary>
        /// Three-channel resize with the same mapping. Its buffer must be sized with nChannel 3.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiResizeSqrPixel_8u_C3R")]
        private static extern IppStatus _ippiResizeSqrPixel_8u_C3R(IntPtr pSrc, Size srcSize, int srcStep, Rectangle srcRoi, 
            IntPtr pDst, int dstStep, Rectangle dstRoi, double xFactor, double yFactor, double xShift, double yShift, 
            InterpolationType interpolation, IntPtr pBuffer);

        /// <summary>
        /// Right shifts divide by powers of two with truncation: shifting 200 by 3 gives 25.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiRShiftC_8u_C1IR")]
        private static extern IppStatus _ippiRShiftC_8u_C1IR(int value, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiRShiftC_8u_C3IR")]
        private static extern IppStatus _ippiRShiftC_8u_C3IR(int[] values, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiRShiftC_8u_C1R")]
        private static extern IppStatus _ippiRShiftC_8u_C1R(IntPtr src1, int src1Step, int value, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiRShiftC_8u_C3R")]
        private static extern IppStatus _ippiRShiftC_8u_C3R(IntPtr src1, int src1Step, int[] values, IntPtr dst1, int dst1Step, Size roiSize);
        /// <summary>
        /// Maps the full 16-bit range linearly onto 0..255, unlike Convert_16u8u, which clamps.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiScale_16u8u_C1R")]
        private static extern IppStatus _ippiScale_16u8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Maps floats linearly so that vMin becomes 0 and vMax becomes 255. With vMin 0 and vMax
        /// 1, a pixel of 0.5 becomes about 128, and values outside the range are clamped.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiScale_32f8u_C1R")]
        private static extern IppStatus _ippiScale_32f8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, float vMin, float vMax);
        /// <summary>
        /// The reverse mapping: 0 becomes vMin and 255 becomes vMax in the float destination.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiScale_8u32f_C1R")]
        private static extern IppStatus _ippiScale_8u32f_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, float vMin, float vMax);
        /// <summary>
        /// Fills a region with a constant. For packed three-channel data, one value per channel
        /// comes from a three-element array.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSet_8u_C1R")]
        private static extern IppStatus _ippiSet_8u_C1R(byte value, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Sets a single channel of a packed 3-channel image. The destination pointer's byte offset
        /// selects the channel, and the other two are untouched.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSet_8u_C3CR")]
        private static extern IppStatus _ippiSet_8u_C3CR(byte value, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiSet_8u_C3R")]
        private static extern IppStatus _ippiSet_8u_C3R(byte[] values, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Fills a float region with a single value, for example zeroing an accumulator before
        /// AddWeighted.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSet_32f_C1R")]
        private static extern IppStatus _ippiSet_32f_C1R(float fvalue, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Squares each pixel with scaling. Without a scale factor, 8-bit values above 15 already
        /// saturate at 255.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSqr_8u_C1IRSfs")]
        private static extern IppStatus _ippiSqr_8u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqr_8u_C3IRSfs")]
        private static extern IppStatus _ippiSqr_8u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqr_8u_C1RSfs")]
        private static extern IppStatus _ippiSqr_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqr_8u_C3RSfs")]
        private static extern IppStatus _ippiSqr_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqr_16u_C1IRSfs")]
        private static extern IppStatus _ippiSqr_16u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqr_16u_C3IRSfs")]
        private static extern IppStatus _ippiSqr_16u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqr_16u_C1RSfs")]
        private static extern IppStatus _ippiSqr_16u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqr_16u_C3RSfs")]
        private static extern IppStatus _ippiSqr_16u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqr_32f_C1R")]
        private static extern IppStatus _ippiSqr_32f_C1R(IntPtr src1, int src1Step, IntPtr dest, int destStep, Size roiSize);
        /// <summary>
        /// Normalized squared distance between an image and a template. Its Full, Same and Valid
        /// modes size the output like the cross-correlation group.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSqrDistanceFull_Norm_8u_C1RSfs")]
        private static extern IppStatus _ippiSqrDistanceFull_Norm_8u_C1RSfs(IntPtr src1, int src1Step, Size src1roiSize, IntPtr src2, int src2Step, Size src2roiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqrDistanceSame_Norm_8u_C1RSfs")]
        private static extern IppStatus _ippiSqrDistanceSame_Norm_8u_C1RSfs(IntPtr src1, int src1Step, Size src1roiSize, IntPtr src2, int src2Step, Size src2roiSize, IntPtr dst, int dstStep, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqrDistanceValid_Norm_8u_C1RSfs")]
        private static extern IppStatus _ippiSqrDistanceValid_Norm_8u_C1RSfs(IntPtr src1, int src1Step, Size src1roiSize, IntPtr src2, int src2Step, Size src2roiSize, IntPtr dst, int dstStep, int scaleFactor);
        /// <summary>
        /// Square root with scaling. A negative scaleFactor keeps fractional precision, so with -2,
        /// sqrt(10) is stored as about 13, not 3.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSqrt_8u_C1IRSfs")]
        private static extern IppStatus _ippiSqrt_8u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqrt_8u_C3IRSfs")]
        private static extern IppStatus _ippiSqrt_8u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqrt_8u_C1RSfs")]
        private static extern IppStatus _ippiSqrt_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqrt_8u_C3RSfs")]
        private static extern IppStatus _ippiSqrt_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqrt_16u_C1IRSfs")]
        private static extern IppStatus _ippiSqrt_16u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqrt_16u_C3IRSfs")]
        private static extern IppStatus _ippiSqrt_16u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqrt_16u_C1RSfs")]
        private static extern IppStatus _ippiSqrt_16u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSqrt_16u_C3RSfs")]
        private static extern IppStatus _ippiSqrt_16u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Float square root in place. Negative inputs have no real root and follow the library's
        /// rules for invalid input.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSqrt_32f_C1IR")]
        private static extern IppStatus _ippiSqrt_32f_C1IR(IntPtr src1, int src1Step, Size roiSize);
        /// <summary>
        /// Subtraction follows dst = src2 - src1, in place srcDst - src1, then scaling and
        /// saturation at 0 for 8-bit: 50 - 80 gives 0, not a wrapped value.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSub_8u_C1IRSfs")]
        private static extern IppStatus _ippiSub_8u_C1IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSub_8u_C3IRSfs")]
        private static extern IppStatus _ippiSub_8u_C3IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSub_8u_C1RSfs")]
        private static extern IppStatus _ippiSub_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactorgnature);
        [DllImport(iDll, EntryPoint = "ippiSub_8u_C3RSfs")]
        private static extern IppStatus _ippiSub_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Subtracts a constant, saturating at 0, with the same argument orders as AddC.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSubC_8u_C1IRSfs")]
        private static extern IppStatus _ippiSubC_8u_C1IRSfs(byte value, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSubC_8u_C3IRSfs")]
        private static extern IppStatus _ippiSubC_8u_C3IRSfs(byte[] values, IntPtr src1, int src1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSubC_8u_C1RSfs")]
        private static extern IppStatus _ippiSubC_8u_C1RSfs(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        [DllImport(iDll, EntryPoint = "ippiSubC_8u_C3RSfs")]
        private static extern IppStatus _ippiSubC_8u_C3RSfs(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor);
        /// <summary>
        /// Sums all pixels into a double through ref. The double avoids overflow: a 4000x4000 image
        /// of 255s sums to 4.08 billion, more than int can hold.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSum_8u_C1R")]
        private static extern IppStatus _ippiSum_8u_C1R(IntPtr src, int srcStep, Size roiSize, ref double sum);
        /// <summary>
        /// Reorders the channels of a packed image in place. dstOrder lists the source channel for
        /// each output channel, so {2, 1, 0} swaps BGR and RGB.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiSwapChannels_8u_C3IR")]
        private static extern IppStatus _ippiSwapChannels_8u_C3IR(IntPtr srcdst, int srcDstStep, Size roiSize, int[] dstOrder);
        /// <summary>
        /// Computes Otsu's threshold for the region and returns it through threshold. The image is
        /// only read, and the value is meant for one of the threshold calls below.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiComputeThreshold_Otsu_8u_C1R")]
        private static extern IppStatus _ippiComputeThreshold_Otsu_8u_C1R(IntPtr srcDst, int srcDstStep, Size roiSize, out byte threshold);
        /// <summary>
        /// Binary-style thresholding whose comparison operator is passed as a raw byte. Pixels on
        /// the chosen side of thresh are limited to thresh.
        /// </summary>
        [DllImport(iDll, EntryPoint =  "ippiThreshold_8u_C1R")]
        private static extern IppStatus _ippiThreshold_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte thresh, byte ippCmpOp);
        /// <summary>
        /// Two-sided replacement: pixels below thresholdLT become valueLT and pixels above
        /// thresholdGT become valueGT. With 50/0 and 200/255, pixel 30 becomes 0, 120 stays and 220
        /// becomes 255.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiThreshold_LTValGTVal_8u_C1R")]
        private static extern IppStatus _ippiThreshold_LTValGTVal_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte thresholdLT, byte valueLT, byte thresholdGT, byte valueGT);
        [DllImport(iDll, EntryPoint = "ippiThreshold_LTValGTVal_8u_C3R")]
        private static extern IppStatus _ippiThreshold_LTValGTVal_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte[] thresholdLT, byte[] valueLT, byte[] thresholdGT, byte[] valueGT);
        /// <summary>
        /// Replaces pixels that satisfy the comparison against threshold with value. The in-place
        /// form overwrites srcDst, and the other writes a separate destination.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiThreshold_Val_8u_C1IR")]
        private static extern IppStatus _ippiThreshold_Val_8u_C1IR(IntPtr srcDst, int srcDstStep, Size roiSize, byte threshold, byte value, IppCmpOp ippCmpOp);
        [DllImport(iDll, EntryPoint = "ippiThreshold_Val_8u_C1R")]
        private static extern IppStatus _ippiThreshold_Val_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte threshold, byte value, IppCmpOp ippCmpOp);
        /// <summary>
        /// One-sided in-place thresholds, below or above. Each three-channel form takes per-channel
        /// threshold and value arrays of three bytes.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiThreshold_LTVal_8u_C1IR")]
        private static extern IppStatus _ippiThreshold_LTVal_8u_C1IR(IntPtr src, int srcStep, Size roiSize, byte thresholdLT, byte valueLT);
        [DllImport(iDll, EntryPoint = "ippiThreshold_LTVal_8u_C3IR")]
        private static extern IppStatus _ippiThreshold_LTVal_8u_C3IR(IntPtr src, int srcStep, Size roiSize, byte[] thresholdLT, byte[] valueLT);
        [DllImport(iDll, EntryPoint = "ippiThreshold_GTVal_8u_C1IR")]
        private static extern IppStatus _ippiThreshold_GTVal_8u_C1IR(IntPtr src, int srcStep, Size roiSize, byte thresholdGT, byte valueGT);
        [DllImport(iDll, EntryPoint = "ippiThreshold_GTVal_8u_C3IR")]
        private static extern IppStatus _ippiThreshold_GTVal_8u_C3IR(IntPtr src, int srcStep, Size roiSize, byte[] thresholdGT, byte[] valueGT);
        [DllImport(iDll, EntryPoint = "ippiThreshold_LTValGTVal_8u_C1IR")]
        private static extern IppStatus _ippiThreshold_LTValGTVal_8u_C1IR(IntPtr src, int srcStep, Size roiSize, byte thresholdLT, byte valueLT, byte thresholdGT, byte valueGT);
        [DllImport(iDll, EntryPoint = "ippiThreshold_LTValGTVal_8u_C3IR")]
        private static extern IppStatus _ippiThreshold_LTValGTVal_8u_C3IR(IntPtr src, int srcStep, Size roiSize, byte[] thresholdLT, byte[] valueLT, byte[] thresholdGT, byte[] valueGT);

        /// <summary>
        /// Warps the source quadrilateral onto the destination quadrilateral. Each quad is a
        /// double[4,2] of x,y corners, marshalled row-major so each row is one point. Only pixels
        /// inside dstRoi are written.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiWarpPerspectiveQuad_8u_C3R")]
        private static extern IppStatus _ippiWarpPerspectiveQuad_8u_C3R(IntPtr pSrc, Size srcSize, int srcStep, Rectangle srcRoi, double[,] srcQuad,
	        IntPtr pDst, int dstStep, Rectangle dstRoi, double[,] dstQuad, InterpolationType interpolation);
        /// <summary>
        /// Bitwise XOR in place, out of place and with constants. XOR with the same value twice
        /// restores the original image.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiXor_8u_C1IR")]
        private static extern IppStatus _ippiXor_8u_C1IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiXor_8u_C3IR")]
        private static extern IppStatus _ippiXor_8u_C3IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiXor_8u_C1R")]
        private static extern IppStatus _ippiXor_8u_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiXor_8u_C3R")]
        private static extern IppStatus _ippiXor_8u_C3R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiXorC_8u_C1IR")]
        private static extern IppStatus _ippiXorC_8u_C1IR(byte value, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiXorC_8u_C3IR")]
        private static extern IppStatus _ippiXorC_8u_C3IR(byte[] values, IntPtr src1, int src1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiXorC_8u_C1R")]
        private static extern IppStatus _ippiXorC_8u_C1R(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiXorC_8u_C3R")]
        private static extern IppStatus _ippiXorC_8u_C3R(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiXorC_16u_C1IR")]
        private static extern IppStatus _ippiXorC_16u_C1IR(ushort value, IntPtr srcDst, int srcDstStep, Size roiSize);

        /// <summary>
        /// Rotates by angle degrees around (xCenter, yCenter) in source coordinates. Like the
        /// resize calls, the full source size comes before srcStep, and only dstRoi pixels are
        /// written.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiRotateCenter_8u_C1R")]
        private static extern IppStatus _ippiRotateCenter_8u_C1R(IntPtr src, Size roiSize, int srcStep, Rectangle srcRoi, IntPtr dst, int dstStep,
            Rectangle dstRoi, double angle, double xCenter, double yCenter, InterpolationType interpolation);

        [DllImport(iDll, EntryPoint = "ippiRotateCenter_8u_C3R")]
        private static extern IppStatus _ippiRotateCenter_8u_C3R(IntPtr src, Size roiSize, int srcStep, Rectangle srcRoi, IntPtr dst, int dstStep,
            Rectangle dstRoi, double angle, double xCenter, double yCenter, InterpolationType interpolation);

        /// <summary>
        /// Rotates about the origin and then shifts by xShift and yShift. The shift can come from
        /// GetRotateShift to turn a rotation about a chosen point into this form.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiRotate_8u_C1R")]
        private static extern IppStatus _ippiRotate_8u_C1R(IntPtr src, Size roiSize, int srcStep, Rectangle srcRoi, IntPtr dst, int dstStep,
            Rectangle dstRoi, double angle, double xShift, double yShift, InterpolationType interpolation);

        [DllImport(iDll, EntryPoint = "ippiRotate_8u_C3R")]
        private static extern IppStatus _ippiRotate_8u_C3R(IntPtr src, Size roiSize, int srcStep, Rectangle srcRoi, IntPtr dst, int dstStep,
            Rectangle dstRoi, double angle, double xShift, double yShift, InterpolationType interpolation);


        /// <summary>
        /// Fills a region with a synthetic test pattern. It needs only a destination, so it can
        /// produce input without loading any file.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiImageJaehne_8u_C1R")]
        private static extern IppStatus _ippiImageJaehne_8u_C1R(IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll, EntryPoint = "ippiImageJaehne_8u_C3R")]
        private static extern IppStatus _ippiImageJaehne_8u_C3R(IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Computes the destination rectangle that a resize with these factors, shifts and
        /// interpolation would cover, for sizing a destination image before resizing.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiGetResizeRect")]
        private static extern IppStatus _ippiGetResizeRect(Rectangle srcRoi, out Rectangle pDstRect, double xFactor, double yFactor,
            double xShift, double yShift, InterpolationType interpolation);

        /// <summary>
        /// Computes shifts for the origin-based Rotate call from two coordinate values and an
        /// angle. Results come back through the ref parameters, which must be initialised first.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiGetRotateShift")]
        private static extern IppStatus _ippiGetRotateShift(double rectwidth, double rectheight, double dbAngle, ref double xShift, ref double yShift);

        /// <summary>
        /// Fills bound, a double[4,2], with the four corner points of rect after rotation by
        /// dbAngle with shifts val1 and val2. This gives the area a rotated image will cover.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiGetRotateBound")]
        private static extern IppStatus _ippiGetRotateBound(Rectangle rect, double[,] bound, double dbAngle, double val1, double val2);

        /// <summary>
        /// 2-D convolution of an 8-bit image with a float kernel, passed like FilterRow by a ref to
        /// its first element. maskSize gives the kernel's width and height, laid out row-major.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiFilter32f_8u_C1R")]
        private static extern IppStatus _ippiFilter32f_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, ref float pvtkernel, Size maskSize, Point anchor);
        /// <summary>
        /// Allocates an aligned image and returns its row stride through the ref. The stride can
        /// exceed width times channels because rows are padded for alignment, so later calls must
        /// use it as the step. Memory from these functions must be released with ippiFree, and a
        /// zero pointer means allocation failed.
        /// </summary>
        [DllImport(iDll, EntryPoint ="ippiMalloc_8u_C1")]
        private static extern IntPtr _ippiMalloc_8u_C1(int size_width, int size_height, ref int stride);
        [DllImport(iDll, EntryPoint = "ippiMalloc_8u_C3")]
        private static extern IntPtr _ippiMalloc_8u_C3(int size_width, int size_height, ref int stride);
        [DllImport(iDll, EntryPoint = "ippiMalloc_8u_C4")]
        private static extern IntPtr _ippiMalloc_8u_C4(int size_width, int size_height, ref int stride);
        /// <summary>
        /// Signed 16-bit allocation, two bytes per element, so a 100-pixel single-channel row needs
        /// at least 200 bytes before padding.
        /// </summary>
        [DllImport(iDll, EntryPoint = "ippiMalloc_16s_C1")]
        private static extern IntPtr _ippiMalloc_16s_C1(int size_width, int size_height, ref int stride);
        [DllImport(iDll, EntryPoint = "ippiMalloc_16s_C3")]
        private static extern IntPtr _ippiMalloc_16s_C3(int size_width, int size_height, ref int stride);
        [DllImport(iDll, EntryPoint = "ippiMalloc_16s_C4")]
        private static extern IntPtr _ippiMalloc_16s_C4(int size_width, int size_height, ref int stride);

        /// <summary>
        /// Releases memory from the ippiMalloc family. Passing memory from any other allocator,
        /// including ippMalloc, mixes allocators.
        /// </summary>
        [DllImport(iDll)]
        public static extern void ippiFree(IntPtr pData);

        /// <summary>
        /// Creates a 2-D real FFT spec for sizes given as powers of two: orderX 8 and orderY 7 mean
        /// 256 by 128. It returns a raw int status, and the spec must be released with
        /// ippiFFTFree_R_32f.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiFFTInitAlloc_R_32f(out IntPtr FFTSpec, int orderX, int orderY, IppFFTNormalization normalization, IppHintAlgorithm hint);
        /// <summary>
        /// Frees an FFT spec from the call above. Each transform using it must finish first.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiFFTFree_R_32f(IntPtr FFTSpec);
        /// <summary>
        /// Forward real FFT into the library's packed format, which keeps a width-by-height float
        /// layout by storing only the non-redundant half of the spectrum. It is the input for the
        /// pack conversion and magnitude calls below.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiFFTFwd_RToPack_32f_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, IntPtr FFTSpec, IntPtr buffer);
        [DllImport(iDll)]
        public static extern int ippiFFTFwd_RToPack_32f_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, IntPtr FFTSpec, IntPtr buffer);
        /// <summary>
        /// Inverse transform from packed format back to real floats. Whether the result needs
        /// rescaling depends on the normalization chosen when the spec was created.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiFFTInv_PackToR_32f_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, IntPtr FFTSpec, IntPtr buffer);
        /// <summary>
        /// Public float copy bindings returning raw int status instead of IppStatus. Callers must
        /// compare the value themselves.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiCopy_32f_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        [DllImport(iDll)]
        public static extern int ippiCopy_32f_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Magnitude of a packed spectrum. sizeDst is the real image size the spectrum came from.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiMagnitudePack_32f_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size sizeDst);
        [DllImport(iDll)]
        public static extern int ippiMagnitudePack_32f_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size sizeDst);
        /// <summary>
        /// Magnitude of complex float data, for spectra already expanded with PackToCplxExtend.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiMagnitude_32fc32f_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size sizeDst);
        /// <summary>
        /// Natural log of each float pixel, for example applied to a magnitude spectrum to compress
        /// its range for display.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiLn_32f_C1R(IntPtr Src, int srcStep, IntPtr Dst, int dstStep, Size roiSize);
        /// <summary>
        /// Replaces float pixels meeting the comparison with value in place. The three-channel form
        /// reads one threshold and one value per channel from its arrays.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiThreshold_Val_32f_C1IR(IntPtr srcDst, int srcDstStep, Size roiSize, float thresholdLT, float value, IppCmpOp ippCmpOp);
        [DllImport(iDll)]
        public static extern int ippiThreshold_Val_32f_C3IR(IntPtr srcDst, int srcDstStep, Size roiSize, float[] threshold, float[] value, IppCmpOp ippCmpOp);
        /// <summary>
        /// Expands a packed spectrum into a full complex image. Each destination element holds two
        /// floats, so dstStep needs eight bytes per pixel.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiPackToCplxExtend_32f32fc_C1R(IntPtr src, Size srcSize, int srcStep, IntPtr dst, int dstStep);
        /// <summary>
        /// Converts a full complex image back into packed format so the inverse FFT can consume it.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiCplxExtendToPack_32fc32f_C1R(IntPtr src, int srcStep, Size srcSize, IntPtr dst, int dstStep);
        /// <summary>
        /// Element-wise complex multiply of two complex images, the frequency-domain step of a
        /// convolution or correlation.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiMul_32fc_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Extracts one channel of a packed 3-channel float image. The source pointer's byte offset
        /// selects the channel, so src + 4 picks the second one.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiCopy_32f_C3C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize);
        /// <summary>
        /// Keeps the element-wise maximum in srcDst. Running it over a series of images leaves the
        /// per-pixel maximum of them all.
        /// </summary>
        [DllImport(iDll)]
        public static extern int ippiMaxEvery_32f_C1IR(IntPtr src, int srcStep, IntPtr srcDst, int srcDstStep, Size roiSize);

        /// <summary>
        /// Selects the code path best suited to the running processor. It should run once before
        /// other calls so that later calls use the optimised path.
        /// </summary>
        [DllImport(coreDll, EntryPoint = "ippInit")]
        private static extern IppStatus _ippInit();
        /// <summary>
        /// General-purpose aligned allocation of length bytes from the core library. It pairs with
        /// ippFree, not ippiFree.
        /// </summary>
        [DllImport(coreDll, EntryPoint = "ippMalloc")]
        private static extern IntPtr _ippMalloc(int length);
        /// <summary>
        /// Releases memory from ippMalloc.
        /// </summary>
        [DllImport(coreDll)]
        public static extern void ippFree(IntPtr pData);
        /// <summary>
        /// Returns a pointer to a static message for a status code, readable with
        /// Marshal.PtrToStringAnsi. The string belongs to the library and must not be freed.
        /// </summary>
        [DllImport(coreDll)]
        public static extern IntPtr ippGetStatusString(IppStatus StsCode);

    }
}

/*
 * Wraps native image-processing routines as static methods of the partial class Ipp: neighbourhood
 * filters, edge kernels, gamma, histograms, lookup tables, logarithm, shifts, statistics,
 * mirroring, multiplication and bitwise NOT and OR. Most methods pass their arguments unchanged to
 * an underscore-prefixed native entry point of the same name and hand the returned status to
 * CheckRC, so status handling lives in one shared place. An image is given as an IntPtr to the
 * first pixel of the region of interest (ROI), a row step in bytes and a Size for the ROI; the
 * caller owns that memory and keeps it valid during the call. The three-channel histogram and
 * lookup-table wrappers build per-channel arrays, pin them with fixed and pass arrays of raw
 * pointers. The statistics wrappers return results through out parameters or arrays.
 */
namespace CaldaVel.Common.Imaging.Intel {
  using System;
  using System.Runtime.InteropServices;
  public partial class Ipp {
    /// <summary>
    /// Applies a Laplacian kernel, chosen by filterSize, to an interleaved 8-bit RGB image. The
    /// step arguments are byte distances between row starts, so a 640-pixel-wide three-channel row
    /// needs a step of at least 1920. Each output pixel reads a neighbourhood around its source
    /// pixel, so the source memory must extend past the ROI on every side by the kernel radius.
    /// </summary>
    public static void ippiFilterLaplace_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           FilterSize filterSize) {
      // Forwards unchanged; the native status goes to CheckRC and nothing is returned, so output
      // exists only in the dst buffer.
      CheckRC(_ippiFilterLaplace_8u_C3R(   src,
                                           srcStep,
                                           dst,
                                           dstStep,
                                           roiSize,
                                           filterSize) );
    }
    /// <summary>
    /// Single-channel 8-bit lowpass (blur) filter whose kernel is chosen by filterSize. As with
    /// every neighbourhood filter here, src must have valid pixels around the ROI for the kernel to
    /// read, and dst must hold roiSize.Width bytes per row over roiSize.Height rows at dstStep
    /// spacing.
    /// </summary>
    public static void ippiFilterLowpass_8u_C1R(
                           IntPtr src,
                           int srcStep,
                           IntPtr dst,
                           int dstStep,
                           System.Drawing.Size roiSize,
                           FilterSize filterSize
                           ) {
      // The Int32 step values are passed as given; a step smaller than the ROI row width in bytes
      // makes rows overlap.
      CheckRC(_ippiFilterLowpass_8u_C1R(   src,
                                             srcStep,
                                             dst,
                                             dstStep,
                                             roiSize,
                                             filterSize) );
    }

    /// <summary>
    /// Three-channel version of the lowpass filter. The channels are interleaved, so one ROI pixel
    /// spans three bytes and both steps must be at least three times roiSize.Width.
    /// </summary>
    public static void ippiFilterLowpass_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           FilterSize filterSize) {
      // Same forwarding pattern as the single-channel lowpass call; only the native entry point
      // differs.
      CheckRC(_ippiFilterLowpass_8u_C3R(   src,
                                           srcStep,
                                           dst,
                                           dstStep,
                                           roiSize,
                                           filterSize) );
    }
    /// <summary>
    /// Replaces each pixel with the largest value in a maskSize window placed by anchor. For
    /// example, maskSize 5x3 with anchor (2,1) reads two columns left and right and one row above
    /// and below each ROI pixel, so src must have that border available.
    /// </summary>
    public static void ippiFilterMax_8u_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           System.Drawing.Size maskSize,
                           System.Drawing.Point anchor) {
      // maskSize and anchor go to the native call unchanged as System.Drawing structs; an anchor
      // outside the mask is not checked here.
      CheckRC(_ippiFilterMax_8u_C1R(   src,
                                       srcStep,
                                       dst,
                                       dstStep,
                                       roiSize,
                                       maskSize,
                                       anchor) );
    }
    /// <summary>
    /// Three-channel maximum filter: each of the interleaved R, G and B channels is filtered
    /// separately with the same mask and anchor.
    /// </summary>
    public static void ippiFilterMax_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           System.Drawing.Size maskSize,
                           System.Drawing.Point anchor) {
      // Forwarded exactly like the single-channel version, so the border rule for src is the same.
      CheckRC(_ippiFilterMax_8u_C3R(   src,
                                       srcStep,
                                       dst,
                                       dstStep,
                                       roiSize,
                                       maskSize,
                                       anchor) );
    }
    /// <summary>
    /// Median filter on one 8-bit channel. size is the window and anchor the window cell that lines
    /// up with the output pixel; a 3x3 window with anchor (1,1) replaces each pixel by the middle
    /// of the nine sorted neighbours.
    /// </summary>
    public static void ippiFilterMedian_8u_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           System.Drawing.Size size,
                           System.Drawing.Point anchor) {
      // The window size goes to native code unchanged; even sizes or sizes larger than the
      // available border are left to the native routine and CheckRC.
      CheckRC(_ippiFilterMedian_8u_C1R(   src,
                                          srcStep,
                                          dst,
                                          dstStep,
                                          roiSize,
                                          size,
                                          anchor) );
    }
    /// <summary>
    /// Three-channel median filter: the median is taken per channel, so an output pixel's R, G and
    /// B values can come from different neighbours.
    /// </summary>
    public static void ippiFilterMedian_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           System.Drawing.Size size,
                           System.Drawing.Point anchor) {
      // Forwards the same seven arguments as the single-channel median.
      CheckRC(_ippiFilterMedian_8u_C3R(   src,
                                          srcStep,
                                          dst,
                                          dstStep,
                                          roiSize,
                                          size,
                                          anchor) );
    }
    /// <summary>
    /// Minimum filter, the counterpart of ippiFilterMax_8u_C1R: each pixel becomes the smallest
    /// value in the maskSize window placed by anchor, so dark spots grow and bright details shrink.
    /// </summary>
    public static void ippiFilterMin_8u_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           System.Drawing.Size maskSize,
                           System.Drawing.Point anchor) {
      // Native call with the same argument order as the maximum filter.
      CheckRC(_ippiFilterMin_8u_C1R(   src,
                                       srcStep,
                                       dst,
                                       dstStep,
                                       roiSize,
                                       maskSize,
                                       anchor) );
    }
    /// <summary>
    /// Three-channel minimum filter, applied to each interleaved channel independently.
    /// </summary>
    public static void ippiFilterMin_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           System.Drawing.Size maskSize,
                           System.Drawing.Point anchor) {
      // Forwarding only; border and step rules match the single-channel minimum filter.
      CheckRC(_ippiFilterMin_8u_C3R(   src,
                                       srcStep,
                                       dst,
                                       dstStep,
                                       roiSize,
                                       maskSize,
                                       anchor) );
    }

    /// <summary>
    /// Horizontal Prewitt edge filter on one 8-bit channel. The kernel is a fixed 3x3, so src needs
    /// one valid pixel on each side of the ROI. With 8-bit output, gradient values below 0 or above
    /// 255 are clamped.
    /// </summary>
    public static void ippiFilterPrewittHoriz_8u_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Takes no kernel argument; the native routine's fixed 3x3 kernel is the only one used.
      CheckRC(_ippiFilterPrewittHoriz_8u_C1R(   src,
                                                srcStep,
                                                dst,
                                                dstStep,
                                                roiSize) );
    }
    /// <summary>
    /// Three-channel horizontal Prewitt filter; edges are measured per channel, not on a combined
    /// intensity.
    /// </summary>
    public static void ippiFilterPrewittHoriz_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarded like the single-channel variant.
      CheckRC(_ippiFilterPrewittHoriz_8u_C3R(   src,
                                                srcStep,
                                                dst,
                                                dstStep,
                                                roiSize) );
    }
    /// <summary>
    /// Vertical Prewitt filter on one channel; it responds to changes across columns where the
    /// horizontal variant responds to changes across rows.
    /// </summary>
    public static void ippiFilterPrewittVert_8u_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Same five-argument forwarding as the other fixed-kernel filters.
      CheckRC(_ippiFilterPrewittVert_8u_C1R(   src,
                                               srcStep,
                                               dst,
                                               dstStep,
                                               roiSize) );
    }
    /// <summary>
    /// Three-channel vertical Prewitt filter.
    /// </summary>
    public static void ippiFilterPrewittVert_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarding only; CheckRC receives the native status.
      CheckRC(_ippiFilterPrewittVert_8u_C3R(   src,
                                               srcStep,
                                               dst,
                                               dstStep,
                                               roiSize) );
    }
    /// <summary>
    /// Roberts cross filter along one diagonal on one 8-bit channel. It uses a 2x2 neighbourhood,
    /// so src must have a valid pixel beyond the ROI in the direction the kernel reaches.
    /// </summary>
    public static void ippiFilterRobertsDown_8u_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarded unchanged to the native entry point.
      CheckRC(_ippiFilterRobertsDown_8u_C1R(   src,
                                               srcStep,
                                               dst,
                                               dstStep,
                                               roiSize) );
    }
    /// <summary>
    /// Three-channel Roberts filter along the same diagonal as ippiFilterRobertsDown_8u_C1R.
    /// </summary>
    public static void ippiFilterRobertsDown_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Same argument order as the single-channel Roberts call.
      CheckRC(_ippiFilterRobertsDown_8u_C3R(   src,
                                               srcStep,
                                               dst,
                                               dstStep,
                                               roiSize) );
    }
    /// <summary>
    /// Roberts cross filter along the other diagonal; used together with the Down variant, the two
    /// cover both diagonal edge directions.
    /// </summary>
    public static void ippiFilterRobertsUp_8u_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiFilterRobertsUp_8u_C1R(   src,
                                             srcStep,
                                             dst,
                                             dstStep,
                                             roiSize) );
    }
    /// <summary>
    /// Three-channel version of the Up diagonal Roberts filter.
    /// </summary>
    public static void ippiFilterRobertsUp_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiFilterRobertsUp_8u_C3R(   src,
                                             srcStep,
                                             dst,
                                             dstStep,
                                             roiSize) );
    }

    /// <summary>
    /// Filters each row of a 32-bit float image with a one-dimensional kernel. pvtkernel is taken
    /// by ref so the marshaller passes its address. Callers pass ref kernel[0] of an array holding
    /// kernelSize floats, and the native code reads the following elements from there. xAnchor
    /// picks the kernel tap that lines up with the output pixel, so src must have that many pixels
    /// to the left and kernelSize - xAnchor - 1 to the right; for a 5-tap kernel with xAnchor 2,
    /// that is two pixels on each side.
    /// </summary>
    public static void ippiFilterRow_32f_C1R(
      IntPtr src,
      Int32 srcStep,
      IntPtr dst,
      Int32 dstStep,
      System.Drawing.Size roiSize,
      ref float pvtkernel,
      Int32 kernelSize,
      Int32 xAnchor) {
      // ref pvtkernel keeps the caller's variable addressed for the whole native call; passing a
      // lone float variable instead of an array element lets the native code read past it when
      // kernelSize is greater than 1.
      CheckRC(_ippiFilterRow_32f_C1R(src,
                                     srcStep,
                                     dst,
                                     dstStep,
                                     roiSize,
                                     ref pvtkernel,
                                     kernelSize,
                                     xAnchor) );
    }

    /// <summary>
    /// Horizontal Scharr gradient on one 8-bit channel. It is a fixed 3x3 kernel like Sobel but
    /// with different weights, and results are limited to the 8-bit range of the destination.
    /// </summary>
    public static void ippiFilterScharrHoriz_8u_C1R(
      IntPtr src,
      Int32 srcStep,
      IntPtr dst,
      Int32 dstStep,
      System.Drawing.Size roiSize) {
      // Forwarded unchanged to the native entry point.
      CheckRC(_ippiFilterScharrHoriz_8u_C1R(   src,
                                         srcStep,
                                         dst,
                                         dstStep,
                                         roiSize) );
    }
    /// <summary>
    /// Three-channel horizontal Scharr filter, computed per interleaved channel.
    /// </summary>
    public static void ippiFilterScharrHoriz_8u_C3R(
      IntPtr src,
      Int32 srcStep,
      IntPtr dst,
      Int32 dstStep,
      System.Drawing.Size roiSize) {
      // Same forwarding as the single-channel Scharr call.
      CheckRC(_ippiFilterScharrHoriz_8u_C3R(src,
                                         srcStep,
                                         dst,
                                         dstStep,
                                         roiSize) );
    }
    /// <summary>
    /// Vertical Scharr gradient on one channel.
    /// </summary>
    public static void ippiFilterScharrVert_8u_C1R(
      IntPtr src,
      Int32 srcStep,
      IntPtr dst,
      Int32 dstStep,
      System.Drawing.Size roiSize) {
      // Forwarding only; the native status goes to CheckRC.
      CheckRC(_ippiFilterScharrVert_8u_C1R(   src,
                                               srcStep,
                                               dst,
                                               dstStep,
                                               roiSize) );
    }
    /// <summary>
    /// Three-channel vertical Scharr gradient.
    /// </summary>
    public static void ippiFilterScharrVert_8u_C3R(
      IntPtr src,
      Int32 srcStep,
      IntPtr dst,
      Int32 dstStep,
      System.Drawing.Size roiSize) {
      // Forwarded like the other three-channel fixed filters.
      CheckRC(_ippiFilterScharrVert_8u_C3R(   src,
                                             srcStep,
                                             dst,
                                             dstStep,
                                             roiSize) );
    }
    /// <summary>
    /// Sharpening filter on one 8-bit channel using a fixed 3x3 kernel, so one border pixel around
    /// the ROI is read. Sharpened values beyond 0 to 255 are clamped in the 8-bit output.
    /// </summary>
    public static void ippiFilterSharpen_8u_C1R(
      IntPtr src,
      Int32 srcStep,
      IntPtr dst,
      Int32 dstStep,
      System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiFilterSharpen_8u_C1R(   src,
                                           srcStep,
                                           dst,
                                           dstStep,
                                           roiSize) );
    }
    /// <summary>
    /// Three-channel sharpening, applied to each channel independently.
    /// </summary>
    public static void ippiFilterSharpen_8u_C3R(
      IntPtr src,
      Int32 srcStep,
      IntPtr dst,
      Int32 dstStep,
      System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiFilterSharpen_8u_C3R(   src,
                                           srcStep,
                                           dst,
                                           dstStep,
                                           roiSize) );
    }
    /// <summary>
    /// Horizontal Sobel gradient with 8-bit output. Negative responses cannot be stored in unsigned
    /// bytes, so one edge polarity is lost; the 8u16s variant below keeps the sign.
    /// </summary>
    public static void ippiFilterSobelHoriz_8u_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiFilterSobelHoriz_8u_C1R(   src,
                                               srcStep,
                                               dst,
                                               dstStep,
                                               roiSize) );
    }
    /// <summary>
    /// Three-channel horizontal Sobel with the same 8-bit clamping per channel.
    /// </summary>
    public static void ippiFilterSobelHoriz_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiFilterSobelHoriz_8u_C3R(   src,
                                               srcStep,
                                               dst,
                                               dstStep,
                                               roiSize) );
    }
    /// <summary>
    /// Horizontal Sobel that reads 8-bit pixels and writes signed 16-bit results, so negative
    /// gradients survive. dst and dstStep describe the 16-bit buffer: a 100-pixel-wide ROI needs a
    /// dstStep of at least 200 bytes, while srcStep may be as small as 100. filterSize selects the
    /// kernel size.
    /// </summary>
    public static void ippiFilterSobelHoriz_8u16s_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           FilterSize filterSize) {
        // The native call gets both steps as byte counts; only dst is assumed to hold Int16
        // elements.
        CheckRC(_ippiFilterSobelHoriz_8u16s_C1R(   src,
                                                   srcStep,
                                                   dst,
                                                   dstStep,
                                                   roiSize,
                                                   filterSize) );
    }

    /// <summary>
    /// Vertical Sobel gradient on one channel with 8-bit clamped output.
    /// </summary>
    public static void ippiFilterSobelVert_8u_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiFilterSobelVert_8u_C1R(   src,
                                             srcStep,
                                             dst,
                                             dstStep,
                                             roiSize) );
    }
    /// <summary>
    /// Three-channel vertical Sobel, computed per channel.
    /// </summary>
    public static void ippiFilterSobelVert_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiFilterSobelVert_8u_C3R(   src,
                                             srcStep,
                                             dst,
                                             dstStep,
                                             roiSize) );
    }
    /// <summary>
    /// Vertical Sobel with signed 16-bit output and a kernel chosen by filterSize; the dst buffer
    /// rules match ippiFilterSobelHoriz_8u16s_C1R.
    /// </summary>
    public static void ippiFilterSobelVert_8u16s_C1R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize,
                           FilterSize filterSize) {
        // Forwards the six arguments in the same order as the horizontal 16-bit Sobel.
        CheckRC(_ippiFilterSobelVert_8u16s_C1R(   src,
                                                 srcStep,
                                                 dst,
                                                 dstStep,
                                                 roiSize,
                                                 filterSize) );
    }

    /// <summary>
    /// Applies the forward gamma transfer curve to each channel of an 8-bit RGB image.
    /// ippiGammaInv_8u_C3R applies the inverse curve, so running both in sequence returns roughly
    /// the original values, with 8-bit rounding.
    /// </summary>
    public static void ippiGammaFwd_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarded unchanged; no gamma value is passed, so the curve is fixed by the native
      // routine.
      CheckRC(_ippiGammaFwd_8u_C3R(   src,
                                      srcStep,
                                      dst,
                                      dstStep,
                                      roiSize) );
    }
    /// <summary>
    /// Inverse gamma correction for interleaved 8-bit RGB data, the reverse of ippiGammaFwd_8u_C3R.
    /// </summary>
    public static void ippiGammaInv_8u_C3R(
                           IntPtr src,
                           Int32 srcStep,
                           IntPtr dst,
                           Int32 dstStep,
                           System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiGammaInv_8u_C3R(   src,
                                      srcStep,
                                      dst,
                                      dstStep,
                                      roiSize) );
    }

    /// <summary>
    /// Reads the native library's version description. The native function returns a pointer to a
    /// structure, and Marshal.PtrToStructure copies its fields into a new IppLibraryVersion. No
    /// status code is involved here, so CheckRC is not called.
    /// </summary>
    public static IppLibraryVersion ippiGetLibVersion() {
      // The pointer is only read and never freed here; the managed copy stays valid regardless of
      // the native memory.
      return (IppLibraryVersion)Marshal.PtrToStructure(_ippiGetLibVersion(), typeof(IppLibraryVersion));
    }

    /// <summary>
    /// Counts the pixels of one 8-bit channel into evenly spaced bins. numLevels boundaries make
    /// numLevels - 1 bins, so hist needs numLevels - 1 entries and levels needs numLevels. For
    /// example, numLevels 5 with lowerLevel 0 and upperLevel 256 gives the boundaries 0, 64, 128,
    /// 192, 256 and four bins of 64 values each.
    /// </summary>
    public static void ippiHistogramEven_8u_C1R( IntPtr src,
                                                 Int32 srcStep,
                                                 System.Drawing.Size roiSize,
                                                 [Out] Int32[] hist,
                                                 [Out] Int32[] levels,
                                                 Int32 numLevels,
                                                 Int32 lowerLevel,
                                                 Int32 upperLevel)
    {
      // hist and levels are caller-allocated arrays that the native call fills; the wrapper
      // neither allocates nor checks their lengths.
      CheckRC(_ippiHistogramEven_8u_C1R(src,
                                        srcStep,
                                        roiSize,
                                        hist,
                                        levels,
                                        numLevels,
                                        lowerLevel,
                                        upperLevel) );
    }

    /// <summary>
    /// Overload for callers holding a jagged histogram array: only hist[0] is filled. The bin
    /// boundaries are computed into a local array and are not returned to the caller.
    /// </summary>
    public static void ippiHistogramEven_8u_C1R( IntPtr src,
                                                 Int32 srcStep,
                                                 System.Drawing.Size roiSize,
                                                 [Out] Int32[][] hist,
                                                 Int32 numLevels,
                                                 Int32 lowerLevel,
                                                 Int32 upperLevel)
    {
      // levels gets numLevels entries, enough for the numLevels boundaries the native routine
      // writes, and is discarded when the method returns.
      Int32[] levels = new Int32[numLevels];
      // Passes hist[0] as a single-channel histogram; hist must have at least one element, each
      // with numLevels - 1 entries.
      CheckRC(_ippiHistogramEven_8u_C1R(src,
                                        srcStep,
                                        roiSize,
                                        hist[0],
                                        levels,
                                        numLevels,
                                        lowerLevel,
                                        upperLevel) );
    }

    /// <summary>
    /// Computes one histogram per channel of an interleaved 8-bit RGB image, all channels using the
    /// same numLevels, lowerLevel and upperLevel. hist must contain three arrays ordered R, G, B,
    /// each with at least numLevels - 1 entries; the per-channel boundaries are computed but not
    /// returned.
    /// </summary>
    public unsafe static void ippiHistogramEven_8u_C3R( IntPtr src,
                                                        Int32 srcStep,
                                                        System.Drawing.Size roiSize,
                                                        [Out] Int32[][] hist,
                                                        Int32 numLevels,
                                                        Int32 lowerLevel,
                                                        Int32 upperLevel)
    {
      // One boundary array per channel, each sized numLevels, because the native routine writes
      // every channel's boundaries into a separate buffer.
      Int32[][] levels = { new int[numLevels],
                           new int[numLevels],
                           new int[numLevels] };

      // fixed pins all six arrays so the garbage collector cannot move them while native code
      // writes through the raw pointers; the pointers are valid only inside this block.
      fixed (Int32* pHistR = hist[0], pLevelsR = levels[0],
                    pHistG = hist[1], pLevelsG = levels[1],
                    pHistB = hist[2], pLevelsB = levels[2])
      {
        // The native signature takes per-channel settings as arrays, so the scalar arguments are
        // repeated three times.
        Int32[] pNumLevels = { numLevels, numLevels, numLevels };
        Int32[] pLowerLevel = { lowerLevel, lowerLevel, lowerLevel };
        Int32[] pUpperLevel = { upperLevel, upperLevel, upperLevel };

        // Arrays of addresses, one per channel, which the marshaller passes as pointer arrays;
        // their order R, G, B must match the pinned arrays above.
        IntPtr[] p = { new IntPtr(pHistR), new IntPtr(pHistG), new IntPtr(pHistB) };
        IntPtr[] l = { new IntPtr(pLevelsR), new IntPtr(pLevelsG), new IntPtr(pLevelsB) };
        
        // The call has to stay inside the fixed block: once the block ends the pins are released
        // and the addresses in p and l may no longer point at the arrays.
        CheckRC(_ippiHistogramEven_8u_C3R(src,
                                          srcStep,
                                          roiSize,
                                          p,
                                          l,
                                          pNumLevels,
                                          pLowerLevel,
                                          pUpperLevel) );
      }
    }

    /// <summary>
    /// Replaces each pixel of one 8-bit channel in place with its natural logarithm, scaled by 2 to
    /// the power of -scaleFactor. For a pixel of 200, ln is about 5.30; scaleFactor 0 stores 5, and
    /// scaleFactor -3 multiplies by 8 and stores 42.
    /// </summary>
    public static void ippiLn_8u_C1IRSfs(
                           IntPtr src1,
                           Int32 src1Step,
                           System.Drawing.Size roiSize,
                           Int32 scaleFactor) {
      CheckRC(_ippiLn_8u_C1IRSfs(   src1,
                                    src1Step,
                                    roiSize,
                                    scaleFactor) );
    }
    /// <summary>
    /// In-place logarithm for interleaved three-channel data, with one scaleFactor shared by all
    /// channels.
    /// </summary>
    public static void ippiLn_8u_C3IRSfs(
                           IntPtr src1,
                           Int32 src1Step,
                           System.Drawing.Size roiSize,
                           Int32 scaleFactor) {
      // Forwarded unchanged.
      CheckRC(_ippiLn_8u_C3IRSfs(   src1,
                                    src1Step,
                                    roiSize,
                                    scaleFactor) );
    }
    /// <summary>
    /// Natural logarithm from src1 into a separate dst1 buffer, using the same scaling as the
    /// in-place form; src1 is left untouched.
    /// </summary>
    public static void ippiLn_8u_C1RSfs(
                           IntPtr src1,
                           Int32 src1Step,
                           IntPtr dst1,
                           Int32 dst1Step,
                           System.Drawing.Size roiSize,
                           Int32 scaleFactor) {
      // Forwarded unchanged.
      CheckRC(_ippiLn_8u_C1RSfs(   src1,
                                   src1Step,
                                   dst1,
                                   dst1Step,
                                   roiSize,
                                   scaleFactor) );
    }
    /// <summary>
    /// Three-channel logarithm from src1 into dst1.
    /// </summary>
    public static void ippiLn_8u_C3RSfs(
                           IntPtr src1,
                           Int32 src1Step,
                           IntPtr dst1,
                           Int32 dst1Step,
                           System.Drawing.Size roiSize,
                           Int32 scaleFactor) {
      // Forwarding only.
      CheckRC(_ippiLn_8u_C3RSfs(   src1,
                                   src1Step,
                                   dst1,
                                   dst1Step,
                                   roiSize,
                                   scaleFactor) );
    }
    /// <summary>
    /// Shifts each pixel of one 8-bit channel left by value bits, in place. Bits shifted past the
    /// eighth are lost: a value of 1 turns 65 into 130 but turns 129 into 2.
    /// </summary>
    public static void ippiLShiftC_8u_C1IR(
                           Int32 value,
                           IntPtr src1,
                           Int32 src1Step,
                           System.Drawing.Size roiSize) {
      // value comes first, ahead of the image pointer, in line with the native argument order.
      CheckRC(_ippiLShiftC_8u_C1IR(   value,
                                      src1,
                                      src1Step,
                                      roiSize) );
    }
    /// <summary>
    /// In-place left shift for three channels with a separate shift count per channel; values must
    /// have at least three entries, ordered R, G, B.
    /// </summary>
    public static void ippiLShiftC_8u_C3IR(
                           Int32[] values,
                           IntPtr src1,
                           Int32 src1Step,
                           System.Drawing.Size roiSize) {
      // The values array is marshalled as-is; its length is not checked.
      CheckRC(_ippiLShiftC_8u_C3IR(   values,
                                      src1,
                                      src1Step,
                                      roiSize) );
    }
    /// <summary>
    /// Left shift from src1 into dst1 by value bits. The constant sits between the source and
    /// destination arguments, unlike the in-place form where it comes first.
    /// </summary>
    public static void ippiLShiftC_8u_C1R(
                           IntPtr src1,
                           Int32 src1Step,
                           Int32 value,
                           IntPtr dst1,
                           Int32 dst1Step,
                           System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiLShiftC_8u_C1R(   src1,
                                     src1Step,
                                     value,
                                     dst1,
                                     dst1Step,
                                     roiSize) );
    }
    /// <summary>
    /// Three-channel left shift into a separate buffer with per-channel shift counts taken from
    /// values.
    /// </summary>
    public static void ippiLShiftC_8u_C3R(
                           IntPtr src1,
                           Int32 src1Step,
                           Int32[] values,
                           IntPtr dst1,
                           Int32 dst1Step,
                           System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiLShiftC_8u_C3R(   src1,
                                     src1Step,
                                     values,
                                     dst1,
                                     dst1Step,
                                     roiSize) );
    }

    /// <summary>
    /// Maps each pixel through a piecewise-linear curve: levels holds the input breakpoints in
    /// increasing order, values the outputs at those breakpoints, and numLevels their count. With
    /// levels {0, 255} and values {255, 0}, a pixel of 100 is interpolated to 155, which inverts
    /// the image.
    /// </summary>
    public static void ippiLUT_Linear_8u_C1R( IntPtr src,
                                              Int32 srcStep,
                                              IntPtr dst,
                                              Int32 dstStep,
                                              System.Drawing.Size roiSize,
                                              Int32[] values,
                                              Int32[] levels,
                                              Int32 numLevels) {
      // Arrays and count go to the native call as given; both arrays need numLevels entries.
      CheckRC(_ippiLUT_Linear_8u_C1R(src,
                                     srcStep,
                                     dst,
                                     dstStep,
                                     roiSize,
                                     values,
                                     levels,
                                     numLevels));
    }

    /// <summary>
    /// Applies the same piecewise-linear curve to all three channels of interleaved 8-bit data. The
    /// native routine expects one value table and one level table per channel, so the single pair
    /// of tables is copied into three. Its status is not passed to CheckRC, so a failure here goes
    /// unreported to the caller.
    /// </summary>
    public unsafe static void ippiLUT_Linear_8u_C3R( IntPtr src,
                                                     Int32 srcStep,
                                                     IntPtr dst,
                                                     Int32 dstStep,
                                                     System.Drawing.Size roiSize,
                                                     Int32[] values,
                                                     Int32[] levels,
                                                     Int32 numLevels)
    {
      // The per-channel count array repeats numLevels, so every channel uses the same number of
      // breakpoints.
      Int32[] pNumLevels = {numLevels, numLevels, numLevels};
      
      // Buffers are sized from the input array lengths rather than numLevels; if numLevels exceeds
      // those lengths, the native code reads past them.
      Int32[][] valuesBuffer = { new int[values.Length], new int[values.Length], new int[values.Length] };
      Int32[][] levelsBuffer = { new int[levels.Length], new int[levels.Length], new int[levels.Length] };

      // Each channel gets its own copy of values, so the three pointers below address separate
      // arrays with identical contents.
      values.CopyTo(valuesBuffer[0],0);
      values.CopyTo(valuesBuffer[1],0);
      values.CopyTo(valuesBuffer[2],0);

      // The breakpoints are copied the same way, one copy per channel.
      levels.CopyTo(levelsBuffer[0],0);
      levels.CopyTo(levelsBuffer[1],0);
      levels.CopyTo(levelsBuffer[2],0);
      
      // Pins the six buffers so their addresses stay fixed while native code reads them.
      fixed (Int32* pValuesR = valuesBuffer[0], pValuesG = valuesBuffer[1], pValuesB = valuesBuffer[2],
                    pLevelsR = levelsBuffer[0], pLevelsG = levelsBuffer[1], pLevelsB = levelsBuffer[2])
      {
        // Pointer arrays ordered R, G, B; pv and pl must line up element by element, so that pv[i]
        // and pl[i] describe the same channel.
        IntPtr[] pv = { new IntPtr(pValuesR), new IntPtr(pValuesG), new IntPtr(pValuesB) };
        IntPtr[] pl = { new IntPtr(pLevelsR), new IntPtr(pLevelsG), new IntPtr(pLevelsB) };
        
        // Runs inside the fixed block so the pinned addresses remain valid; the returned status is
        // dropped.
        _ippiLUT_Linear_8u_C3R(   src,
                                  srcStep,
                                  dst,
                                  dstStep,
                                  roiSize,
                                  pv,
                                  pl,
                                  pNumLevels);
      }
    }

    /// <summary>
    /// In-place piecewise-linear lookup on one 8-bit channel. srcDst is read and then overwritten,
    /// and the interpolation follows the same rules as ippiLUT_Linear_8u_C1R.
    /// </summary>
    public static void ippiLUT_Linear_8u_C1IR( IntPtr srcDst,
                                              Int32 srcDstStep,
                                              System.Drawing.Size roiSize,
                                              Int32[] values,
                                              Int32[] levels,
                                              Int32 numLevels) {
      // Forwarded unchanged, with the status checked by CheckRC.
      CheckRC(_ippiLUT_Linear_8u_C1IR(srcDst,
                                      srcDstStep,
                                      roiSize,
                                      values,
                                      levels,
                                      numLevels));
    }

    /// <summary>
    /// In-place three-channel version of the linear lookup. It builds the per-channel tables the
    /// same way as ippiLUT_Linear_8u_C3R, applies the same curve to every channel, and likewise
    /// does not pass the native status to CheckRC.
    /// </summary>
    public unsafe static void ippiLUT_Linear_8u_C3IR(IntPtr srcDst,
                                                     Int32 srcDstStep,
                                                     System.Drawing.Size roiSize,
                                                     Int32[] values,
                                                     Int32[] levels,
                                                     Int32 numLevels) {
      // numLevels is repeated for each of the three channels.
      Int32[] pNumLevels = { numLevels, numLevels, numLevels };

      // Buffer sizes again come from the input array lengths, so values and levels must each hold
      // at least numLevels entries.
      Int32[][] valuesBuffer = { new int[values.Length], new int[values.Length], new int[values.Length] };
      Int32[][] levelsBuffer = { new int[levels.Length], new int[levels.Length], new int[levels.Length] };

      // Three identical copies of the output table, one per channel.
      values.CopyTo(valuesBuffer[0], 0);
      values.CopyTo(valuesBuffer[1], 0);
      values.CopyTo(valuesBuffer[2], 0);

      // Three identical copies of the breakpoint table.
      levels.CopyTo(levelsBuffer[0], 0);
      levels.CopyTo(levelsBuffer[1], 0);
      levels.CopyTo(levelsBuffer[2], 0);

      // Pins all six buffers for the duration of the native call.
      fixed (Int32* pValuesR = valuesBuffer[0], pValuesG = valuesBuffer[1], pValuesB = valuesBuffer[2],
                    pLevelsR = levelsBuffer[0], pLevelsG = levelsBuffer[1], pLevelsB = levelsBuffer[2]) {
        // Per-channel pointer arrays, both in R, G, B order.
        IntPtr[] pv = { new IntPtr(pValuesR), new IntPtr(pValuesG), new IntPtr(pValuesB) };
        IntPtr[] pl = { new IntPtr(pLevelsR), new IntPtr(pLevelsG), new IntPtr(pLevelsB) };

        // Must stay inside the fixed block; the status value is not used.
        _ippiLUT_Linear_8u_C3IR(srcDst,
                                srcDstStep,
                                roiSize,
                                pv,
                                pl,
                                pNumLevels);
      }
    }


    /// <summary>
    /// Finds the largest value in a single-channel 32-bit float ROI and returns it through Max.
    /// </summary>
    public static void ippiMax_32f_C1R(IntPtr src,
                                       Int32 srcStep,
                                       System.Drawing.Size roiSize,
                                       out Single Max) {
      // out Max is forwarded straight to the native call, which writes the result.
      CheckRC(_ippiMax_32f_C1R(  src,
                                 srcStep,
                                 roiSize,
                                 out Max));
    }

    /// <summary>
    /// Per-channel maximum of a three-channel float image. The caller supplies Max with at least
    /// three elements, which receive the R, G and B maxima in that order.
    /// </summary>
    public static void ippiMax_32f_C3R(IntPtr src,
                                       Int32 srcStep,
                                       System.Drawing.Size roiSize,
                                       [Out] Single[] Max) {
      // The array reference is marshalled as-is; this wrapper allocates nothing.
      CheckRC(_ippiMax_32f_C3R(  src,
                                 srcStep,
                                 roiSize,
                                 Max));
    }
    /// <summary>
    /// Largest 8-bit value in a single-channel ROI; an all-zero image yields 0.
    /// </summary>
    public static void ippiMax_8u_C1R(IntPtr src,
                                      Int32 srcStep,
                                      System.Drawing.Size roiSize,
                                      out Byte Max) {
      // Forwarded through out.
      CheckRC(_ippiMax_8u_C1R(  src,
                                srcStep,
                                roiSize,
                                out Max));
    }
    /// <summary>
    /// Per-channel 8-bit maxima written into the caller's Maxs array, which must hold at least
    /// three bytes.
    /// </summary>
    public static void ippiMax_8u_C3R(IntPtr src,
                                      Int32 srcStep,
                                      System.Drawing.Size roiSize,
                                      [Out] Byte[] Maxs) {
      // Forwarding only.
      CheckRC(_ippiMax_8u_C3R(  src,
                                srcStep,
                                roiSize,
                                Maxs));
    }

    /// <summary>
    /// Largest 8-bit value in the ROI plus its column (XVal) and row (YVal). The coordinates are
    /// measured from the ROI's top-left pixel, not from the start of the whole image.
    /// </summary>
    public static void ippiMaxIndx_8u_C1R(IntPtr src,
                                          Int32 srcStep,
                                          System.Drawing.Size roiSize,
                                          out Byte Max,
                                          out Int32 XVal,
                                          out Int32 YVal) {
      // All three outputs are written by the native call through out parameters.
      CheckRC(_ippiMaxIndx_8u_C1R(  src,
                                    srcStep,
                                    roiSize,
                                    out Max,
                                    out XVal,
                                    out YVal));
    }
    /// <summary>
    /// Per-channel maximum with its location. Each of the caller-supplied arrays Maxs, XVals and
    /// YVals must hold at least three elements, indexed by channel.
    /// </summary>
    public static void ippiMaxIndx_8u_C3R(IntPtr src,
                                          Int32 srcStep,
                                          System.Drawing.Size roiSize,
                                          [Out] Byte[] Maxs,
                                          [Out] Int32[] XVals,
                                          [Out] Int32[] YVals) {
      // Arrays are forwarded without allocation or length checks.
      CheckRC(_ippiMaxIndx_8u_C3R(  src,
                                    srcStep,
                                    roiSize,
                                    Maxs,
                                    XVals,
                                    YVals));
    }
    /// <summary>
    /// Largest float value in a single-channel ROI and its ROI-relative column and row.
    /// </summary>
    public static void ippiMaxIndx_32f_C1R(IntPtr src,
                                           Int32 srcStep,
                                           System.Drawing.Size roiSize,
                                           out Single Max,
                                           out Int32 XVal,
                                           out Int32 YVal) {
      // Forwarded through out parameters.
      CheckRC(_ippiMaxIndx_32f_C1R(  src,
                                     srcStep,
                                     roiSize,
                                     out Max,
                                     out XVal,
                                     out YVal));
    }
    /// <summary>
    /// Three-channel float maximum with locations. Unlike ippiMaxIndx_8u_C3R, this wrapper
    /// allocates the result arrays itself, so callers receive new three-element arrays.
    /// </summary>
    public static void ippiMaxIndx_32f_C3R(IntPtr src,
                                           Int32 srcStep,
                                           System.Drawing.Size roiSize,
                                           out Single[] Maxs,
                                           out Int32[] XVals,
                                           out Int32[] YVals) {
      // Allocated before the call so the native code has buffers to fill; each array holds one
      // entry per channel.
      Maxs = new Single[3];
      XVals = new Int32[3];
      YVals = new Int32[3];
      // If CheckRC reacts to a failed status, the new arrays have already been assigned to the out
      // parameters.
      CheckRC(_ippiMaxIndx_32f_C3R(  src,
                                     srcStep,
                                     roiSize,
                                     Maxs,
                                     XVals,
                                     YVals));
    }
    /// <summary>
    /// Arithmetic mean of one 8-bit channel over the ROI, returned as a Double; for pixels 10, 20
    /// and 40 it is about 23.33.
    /// </summary>
    public static void ippiMean_8u_C1R(IntPtr src,
                                       Int32 srcStep,
                                       System.Drawing.Size roiSize,
                                       out Double mean) {
      // Forwarded through out.
      CheckRC(_ippiMean_8u_C1R(  src,
                                 srcStep,
                                 roiSize,
                                 out mean));
    }
    /// <summary>
    /// Per-channel mean of interleaved 8-bit RGB data; the wrapper allocates the result array,
    /// which holds one mean per channel.
    /// </summary>
    public static void ippiMean_8u_C3R(IntPtr src,
                                       Int32 srcStep,
                                       System.Drawing.Size roiSize,
                                       out Double[] mean) {
      // Three entries, matching the three channels the native routine writes.
      mean = new Double[3];
      // The freshly allocated array is passed for the native code to fill.
      CheckRC(_ippiMean_8u_C3R(  src,
                                 srcStep,
                                 roiSize,
                                 mean));
    }

    /// <summary>
    /// Smallest value in a single-channel float ROI.
    /// </summary>
    public static void ippiMin_32f_C1R(IntPtr src,
                                       Int32 srcStep,
                                       System.Drawing.Size roiSize,
                                       out Single Min) {
      // Forwarded through out.
      CheckRC(_ippiMin_32f_C1R(  src,
                                 srcStep,
                                 roiSize,
                                 out Min));
    }
    /// <summary>
    /// Smallest value in a single-channel 8-bit ROI; an all-255 image yields 255.
    /// </summary>
    public static void ippiMin_8u_C1R(IntPtr src,
                                      Int32 srcStep,
                                      System.Drawing.Size roiSize,
                                      out Byte Min) {
      // Forwarded through out.
      CheckRC(_ippiMin_8u_C1R(  src,
                                srcStep,
                                roiSize,
                                out Min));
    }
    /// <summary>
    /// Per-channel 8-bit minima written into the caller's Mins array, which must hold at least
    /// three bytes.
    /// </summary>
    public static void ippiMin_8u_C3R(IntPtr src,
                                      Int32 srcStep,
                                      System.Drawing.Size roiSize,
                                      [Out] Byte[] Mins) {
      // Forwarding only; the array is not allocated here.
      CheckRC(_ippiMin_8u_C3R(  src,
                                srcStep,
                                roiSize,
                                Mins));
    }

    /// <summary>
    /// Smallest 8-bit value and its column and row, measured from the ROI's top-left pixel.
    /// </summary>
    public static void ippiMinIndx_8u_C1R(IntPtr src,
                                          Int32 srcStep,
                                          System.Drawing.Size roiSize,
                                          out Byte Min,
                                          out Int32 XVal,
                                          out Int32 YVal) {
      // All outputs are written by the native call through out.
      CheckRC(_ippiMinIndx_8u_C1R(  src,
                                    srcStep,
                                    roiSize,
                                    out Min,
                                    out XVal,
                                    out YVal));
    }
    /// <summary>
    /// Smallest float value and its ROI-relative location.
    /// </summary>
    public static void ippiMinIndx_32f_C1R(IntPtr src,
                                           Int32 srcStep,
                                           System.Drawing.Size roiSize,
                                           out Single Min,
                                           out Int32 XVal,
                                           out Int32 YVal) {
      // Forwarded through out parameters.
      CheckRC(_ippiMinIndx_32f_C1R(  src,
                                     srcStep,
                                     roiSize,
                                     out Min,
                                     out XVal,
                                     out YVal));
    }
    /// <summary>
    /// Returns both the smallest and the largest float value of the ROI in one native call instead
    /// of two.
    /// </summary>
    public static void ippiMinMax_32f_C1R(IntPtr src,
                                       Int32 srcStep,
                                       System.Drawing.Size roiSize,
                                       out Single Min,
                                       out Single Max) {
      // Forwarded through out.
      CheckRC(_ippiMinMax_32f_C1R(  src,
                                    srcStep,
                                    roiSize,
                                    out Min,
                                    out Max));
    }
    /// <summary>
    /// Minimum and maximum of one 8-bit channel in one call; for a constant image both equal that
    /// constant.
    /// </summary>
    public static void ippiMinMax_8u_C1R(IntPtr src,
                                      Int32 srcStep,
                                      System.Drawing.Size roiSize,
                                      out Byte Min,
                                      out Byte Max) {
      // Forwarded through out.
      CheckRC(_ippiMinMax_8u_C1R(  src,
                                   srcStep,
                                   roiSize,
                                   out Min,
                                   out Max));
    }
    /// <summary>
    /// Per-channel minima and maxima. Both caller-supplied arrays need at least three elements in
    /// R, G, B order.
    /// </summary>
    public static void ippiMinMax_8u_C3R(IntPtr src,
                                         Int32 srcStep,
                                         System.Drawing.Size roiSize,
                                         [Out] Byte[] Mins,
                                         [Out] Byte[] Maxs) {
      // Arrays are forwarded without allocation.
      CheckRC(_ippiMinMax_8u_C3R(  src,
                                   srcStep,
                                   roiSize,
                                   Mins,
                                   Maxs));
    }
    /// <summary>
    /// Flips one 8-bit channel in place about the axis given by flip. Because source and
    /// destination are the same buffer, pixels are swapped pairwise within the ROI.
    /// </summary>
    public static void ippiMirror_8u_C1IR(IntPtr srcDst,
                                          Int32 srcDstStep,
                                          System.Drawing.Size roiSize,
                                          Axis flip) {
      // Forwarded unchanged; the Axis value is passed as-is.
      CheckRC(_ippiMirror_8u_C1IR( srcDst,
                                 srcDstStep,
                                 roiSize,
                                 flip));
    }
    /// <summary>
    /// In-place flip of interleaved three-channel data; each three-byte pixel moves as a unit, so
    /// channel order within a pixel is kept.
    /// </summary>
    public static void ippiMirror_8u_C3IR(IntPtr srcDst,
                                          Int32 srcDstStep,
                                          System.Drawing.Size roiSize,
                                          Axis flip) {
      // Forwarding only.
      CheckRC(_ippiMirror_8u_C3IR( srcDst,
                                 srcDstStep,
                                 roiSize,
                                 flip));
    }
    /// <summary>
    /// In-place flip of four-channel data, with each four-byte pixel kept intact. The step must be
    /// at least four times roiSize.Width.
    /// </summary>
    public static void ippiMirror_8u_C4IR(IntPtr srcDst,
                                          Int32 srcDstStep,
                                          System.Drawing.Size roiSize,
                                          Axis flip) {
      // Forwarding only.
      CheckRC(_ippiMirror_8u_C4IR( srcDst,
                                 srcDstStep,
                                 roiSize,
                                 flip));
    }
    /// <summary>
    /// Writes a flipped copy of one 8-bit channel into dst; src is unchanged.
    /// </summary>
    public static void ippiMirror_8u_C1R(IntPtr src,
                                         Int32 srcStep,
                                         IntPtr dst,
                                         Int32 dstStep,
                                         System.Drawing.Size roiSize,
                                         Axis flip) {
      // Forwarded unchanged.
      CheckRC(_ippiMirror_8u_C1R(src,
                                 srcStep,
                                 dst,
                                 dstStep,
                                 roiSize,
                                 flip));
    }
    /// <summary>
    /// Flipped copy of three-channel data into dst.
    /// </summary>
    public static void ippiMirror_8u_C3R(IntPtr src,
                                         Int32 srcStep,
                                         IntPtr dst,
                                         Int32 dstStep,
                                         System.Drawing.Size roiSize,
                                         Axis flip) {
      // Forwarding only.
      CheckRC(_ippiMirror_8u_C3R(src,
                                 srcStep,
                                 dst,
                                 dstStep,
                                 roiSize,
                                 flip));
    }
    /// <summary>
    /// Flipped copy of four-channel data into dst.
    /// </summary>
    public static void ippiMirror_8u_C4R(IntPtr src,
                                         Int32 srcStep,
                                         IntPtr dst,
                                         Int32 dstStep,
                                         System.Drawing.Size roiSize,
                                         Axis flip) {
      // Forwarding only.
      CheckRC(_ippiMirror_8u_C4R(src,
                                 srcStep,
                                 dst,
                                 dstStep,
                                 roiSize,
                                 flip));
    }
    /// <summary>
    /// In-place multiply of two 8-bit single-channel images: dst1 is read, multiplied by src1 and
    /// overwritten. The product is scaled by 2 to the power of -scaleFactor and clamped to 255; for
    /// example, 20 times 30 is 600, and scaleFactor 2 stores 150.
    /// </summary>
    public static void ippiMul_8u_C1IRSfs(IntPtr src1,
                                          Int32 src1Step,
                                          IntPtr dst1,
                                          Int32 dst1Step,
                                          System.Drawing.Size roiSize,
                                          Int32 scaleFactor) {
      // src1 stays untouched, while dst1 serves as both the second operand and the result.
      CheckRC(_ippiMul_8u_C1IRSfs(src1,
                                 src1Step,
                                 dst1,
                                 dst1Step,
                                 roiSize,
                                 scaleFactor));
    }
    /// <summary>
    /// Three-channel in-place multiply; each channel of dst1 is multiplied by the matching channel
    /// of src1 with one shared scaleFactor.
    /// </summary>
    public static void ippiMul_8u_C3IRSfs(IntPtr src1,
                                          Int32 src1Step,
                                          IntPtr dst1,
                                          Int32 dst1Step,
                                          System.Drawing.Size roiSize,
                                          Int32 scaleFactor) {
      // Forwarded unchanged.
      CheckRC(_ippiMul_8u_C3IRSfs(src1,
                                 src1Step,
                                 dst1,
                                 dst1Step,
                                 roiSize,
                                 scaleFactor));
    }
    /// <summary>
    /// Multiplies src1 by src2 pixel by pixel into dst1, with the same scaling and clamping as the
    /// in-place form; both sources are left unchanged.
    /// </summary>
    public static void ippiMul_8u_C1RSfs(IntPtr src1,
                                         Int32 src1Step,
                                         IntPtr src2,
                                         Int32 src2Step,
                                         IntPtr dst1,
                                         Int32 dst1Step,
                                         System.Drawing.Size roiSize,
                                         Int32 scaleFactor) {
      // Forwarded unchanged; all three buffers need rows covering the ROI.
      CheckRC(_ippiMul_8u_C1RSfs(src1,
                                 src1Step,
                                 src2,
                                 src2Step,
                                 dst1,
                                 dst1Step,
                                 roiSize,
                                 scaleFactor));
    }
    /// <summary>
    /// Three-channel multiply of two sources into a third buffer.
    /// </summary>
    public static void ippiMul_8u_C3RSfs(IntPtr src1,
                                         Int32 src1Step,
                                         IntPtr src2,
                                         Int32 src2Step,
                                         IntPtr dst1,
                                         Int32 dst1Step,
                                         System.Drawing.Size roiSize,
                                         Int32 scaleFactor) {
      // Forwarding only.
      CheckRC(_ippiMul_8u_C3RSfs(src1,
                                 src1Step,
                                 src2,
                                 src2Step,
                                 dst1,
                                 dst1Step,
                                 roiSize,
                                 scaleFactor));
    }
    /// <summary>
    /// Multiplies every pixel of one 8-bit channel in place by a constant, then scales and clamps.
    /// value 3 with scaleFactor 0 turns 100 into 255, because 300 is clamped.
    /// </summary>
    public static void ippiMulC_8u_C1IRSfs(Byte       value,
                                           IntPtr src1,
                                           Int32 src1Step,
                                           System.Drawing.Size roiSize,
                                           Int32 scaleFactor) {
      // value comes first, ahead of the image pointer, in line with the native argument order.
      CheckRC(_ippiMulC_8u_C1IRSfs(value,
                                   src1,
                                   src1Step,
                                   roiSize,
                                   scaleFactor));
    }
    /// <summary>
    /// In-place constant multiply for three channels, one constant per channel taken from values,
    /// which must have at least three entries.
    /// </summary>
    public static void ippiMulC_8u_C3IRSfs(Byte[]     values,
                                           IntPtr src1,
                                           Int32 src1Step,
                                           System.Drawing.Size roiSize,
                                           Int32 scaleFactor) {
      // Forwarded unchanged.
      CheckRC(_ippiMulC_8u_C3IRSfs(values,
                                   src1,
                                   src1Step,
                                   roiSize,
                                   scaleFactor));
    }
    /// <summary>
    /// Constant multiply from src1 into dst1, with the same scaling and clamping as the in-place
    /// form.
    /// </summary>
    public static void ippiMulC_8u_C1RSfs(IntPtr src1,
                                          Int32 src1Step,
                                          Byte value,
                                          IntPtr dst1,
                                          Int32 dst1Step,
                                          System.Drawing.Size roiSize,
                                          Int32 scaleFactor) {
      // Forwarded unchanged.
      CheckRC(_ippiMulC_8u_C1RSfs(src1,
                                  src1Step,
                                  value,
                                  dst1,
                                  dst1Step,
                                  roiSize,
                                  scaleFactor));
    }
    /// <summary>
    /// Three-channel constant multiply into a separate buffer using per-channel constants.
    /// </summary>
    public static void ippiMulC_8u_C3RSfs(IntPtr src1,
                                          Int32 src1Step,
                                          Byte[] values,
                                          IntPtr dst1,
                                          Int32 dst1Step,
                                          System.Drawing.Size roiSize,
                                          Int32 scaleFactor) {
      // Forwarding only.
      CheckRC(_ippiMulC_8u_C3RSfs(src1,
                                  src1Step,
                                  values,
                                  dst1,
                                  dst1Step,
                                  roiSize,
                                  scaleFactor));
    }
    /// <summary>
    /// In-place multiply of two 16-bit unsigned single-channel images with scaling. Each pixel is
    /// two bytes, so the steps must be at least twice roiSize.Width, and results clamp at 65535.
    /// </summary>
    public static void ippiMul_16u_C1IRSfs(IntPtr src1,
                                           Int32 src1Step,
                                           IntPtr dst1,
                                           Int32 dst1Step,
                                           System.Drawing.Size roiSize,
                                           Int32 scaleFactor) {
      // Forwarded unchanged.
      CheckRC(_ippiMul_16u_C1IRSfs(src1,
                                   src1Step,
                                   dst1,
                                   dst1Step,
                                   roiSize,
                                   scaleFactor));
    }
    /// <summary>
    /// Three-channel 16-bit in-place multiply; each pixel takes six bytes.
    /// </summary>
    public static void ippiMul_16u_C3IRSfs(IntPtr src1,
                                           Int32 src1Step,
                                           IntPtr dst1,
                                           Int32 dst1Step,
                                           System.Drawing.Size roiSize,
                                           Int32 scaleFactor) {
      // Forwarding only.
      CheckRC(_ippiMul_16u_C3IRSfs(src1,
                                   src1Step,
                                   dst1,
                                   dst1Step,
                                   roiSize,
                                   scaleFactor));
    }
    /// <summary>
    /// 16-bit multiply of src1 by src2 into dst1, scaled by 2 to the power of -scaleFactor; 1000
    /// times 1000 with scaleFactor 4 stores 62500.
    /// </summary>
    public static void ippiMul_16u_C1RSfs(IntPtr src1,
                                          Int32 src1Step,
                                          IntPtr src2,
                                          Int32 src2Step,
                                          IntPtr dst1,
                                          Int32 dst1Step,
                                          System.Drawing.Size roiSize,
                                          Int32 scaleFactor) {
      // Forwarded unchanged.
      CheckRC(_ippiMul_16u_C1RSfs(src1,
                                   src1Step,
                                   src2,
                                   src2Step,
                                   dst1,
                                   dst1Step,
                                   roiSize,
                                   scaleFactor));
    }
    /// <summary>
    /// Three-channel 16-bit multiply into a separate buffer.
    /// </summary>
    public static void ippiMul_16u_C3RSfs(IntPtr src1,
                                          Int32 src1Step,
                                          IntPtr src2,
                                          Int32 src2Step,
                                          IntPtr dst1,
                                          Int32 dst1Step,
                                          System.Drawing.Size roiSize,
                                          Int32 scaleFactor) {
      // Forwarding only.
      CheckRC(_ippiMul_16u_C3RSfs(src1,
                                   src1Step,
                                   src2,
                                   src2Step,
                                   dst1,
                                   dst1Step,
                                   roiSize,
                                   scaleFactor));
    }
    /// <summary>
    /// In-place multiply of a 16-bit single-channel image by a UInt16 constant, with scaling and
    /// clamping at 65535.
    /// </summary>
    public static void ippiMulC_16u_C1IRSfs(UInt16     value,
                                            IntPtr src1,
                                            Int32 src1Step,
                                            System.Drawing.Size roiSize,
                                            Int32 scaleFactor) {
      // Forwarded unchanged.
      CheckRC(_ippiMulC_16u_C1IRSfs(value,
                                    src1,
                                    src1Step,
                                    roiSize,
                                    scaleFactor));
    }
    /// <summary>
    /// In-place 16-bit constant multiply with one constant per channel; values must hold at least
    /// three entries.
    /// </summary>
    public static void ippiMulC_16u_C3IRSfs(UInt16[]   values,
                                      IntPtr src1,
                                      Int32 src1Step,
                                      System.Drawing.Size roiSize,
                                      Int32 scaleFactor) {
      // Forwarding only.
      CheckRC(_ippiMulC_16u_C3IRSfs(values,
                                    src1,
                                    src1Step,
                                    roiSize,
                                    scaleFactor));
    }
    /// <summary>
    /// 16-bit constant multiply from src1 into dst1.
    /// </summary>
    public static void ippiMulC_16u_C1RSfs(IntPtr src1,
                                           Int32 src1Step,
                                           UInt16 value,
                                           IntPtr dst1,
                                           Int32 dst1Step,
                                           System.Drawing.Size roiSize,
                                           Int32 scaleFactor) {
      // Forwarded unchanged.
      CheckRC(_ippiMulC_16u_C1RSfs(src1,
                                   src1Step,
                                   value,
                                   dst1,
                                   dst1Step,
                                   roiSize,
                                   scaleFactor));
    }
    /// <summary>
    /// Three-channel 16-bit constant multiply into a separate buffer.
    /// </summary>
    public static void ippiMulC_16u_C3RSfs(IntPtr src1,
                                           Int32 src1Step,
                                           UInt16[] values,
                                           IntPtr dst1,
                                           Int32 dst1Step,
                                           System.Drawing.Size roiSize,
                                           Int32 scaleFactor) {
      // Forwarding only.
      CheckRC(_ippiMulC_16u_C3RSfs(src1,
                                   src1Step,
                                   values,
                                   dst1,
                                   dst1Step,
                                   roiSize,
                                   scaleFactor));
    }
    /// <summary>
    /// Multiplies each pixel of a single-channel float image in place by value. There is no scale
    /// factor, because float results need no integer scaling.
    /// </summary>
    public static void ippiMulC_32f_C1IR(Single value,
                                     IntPtr src1,
                                     Int32 src1Step,
                                     System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiMulC_32f_C1IR(value,
                                 src1,
                                 src1Step,
                                 roiSize));
    }
    /// <summary>
    /// In-place 8-bit multiply by a constant, normalised so that 255 acts as 1.0: the result is
    /// pixel times value divided by 255, so value 128 turns 255 into 128 and value 255 leaves
    /// pixels unchanged.
    /// </summary>
    public static void ippiMulCScale_8u_C1IR(Byte   value,
                                             IntPtr src1,
                                             Int32 src1Step,
                                             System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiMulCScale_8u_C1IR(value,
                                     src1,
                                     src1Step,
                                     roiSize));
    }
    /// <summary>
    /// Three-channel normalised constant multiply with per-channel constants from values.
    /// </summary>
    public static void ippiMulCScale_8u_C3IR(Byte[] values,
                                             IntPtr src1,
                                             Int32 src1Step,
                                             System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiMulCScale_8u_C3IR(values,
                                     src1,
                                     src1Step,
                                     roiSize));
    }
    /// <summary>
    /// Normalised constant multiply from src1 into dst1; src1 is unchanged.
    /// </summary>
    public static void ippiMulCScale_8u_C1R(IntPtr src1,
                                            Int32 src1Step,
                                            Byte value,
                                            IntPtr dst1,
                                            Int32 dst1Step,
                                            System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiMulCScale_8u_C1R(src1,
                                   src1Step,
                                   value,
                                   dst1,
                                   dst1Step,
                                   roiSize));
    }
    /// <summary>
    /// Three-channel normalised constant multiply into a separate buffer.
    /// </summary>
    public static void ippiMulCScale_8u_C3R(IntPtr src1,
                                            Int32 src1Step,
                                            Byte[] values,
                                            IntPtr dst1,
                                            Int32 dst1Step,
                                            System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiMulCScale_8u_C3R(src1,
                                   src1Step,
                                   values,
                                   dst1,
                                   dst1Step,
                                   roiSize));
    }
    /// <summary>
    /// In-place normalised multiply of two 8-bit images: dst1 becomes src1 times dst1 divided by
    /// 255. This blends masks, where 255 keeps a pixel and 0 clears it.
    /// </summary>
    public static void ippiMulScale_8u_C1IR(IntPtr src1,
                                            Int32 src1Step,
                                            IntPtr dst1,
                                            Int32 dst1Step,
                                            System.Drawing.Size roiSize) {
      // dst1 is both an operand and the result; src1 is only read.
      CheckRC(_ippiMulScale_8u_C1IR(src1,
                                  src1Step,
                                  dst1,
                                  dst1Step,
                                  roiSize));
    }
    /// <summary>
    /// Three-channel in-place normalised multiply, per channel.
    /// </summary>
    public static void ippiMulScale_8u_C3IR(IntPtr src1,
                                            Int32 src1Step,
                                            IntPtr dst1,
                                            Int32 dst1Step,
                                            System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiMulScale_8u_C3IR(src1,
                                  src1Step,
                                  dst1,
                                  dst1Step,
                                  roiSize));
    }
    /// <summary>
    /// Normalised multiply of src1 and src2 into dst1; 200 times 128 divided by 255 gives about
    /// 100.
    /// </summary>
    public static void ippiMulScale_8u_C1R(IntPtr src1,
                                           Int32 src1Step,
                                           IntPtr src2,
                                           Int32 src2Step,
                                           IntPtr dst1,
                                           Int32 dst1Step,
                                           System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiMulScale_8u_C1R(src1,
                                  src1Step,
                                  src2,
                                  src2Step,
                                  dst1,
                                  dst1Step,
                                  roiSize));
    }
    /// <summary>
    /// Three-channel normalised multiply of two sources into a third buffer.
    /// </summary>
    public static void ippiMulScale_8u_C3R(IntPtr src1,
                                           Int32 src1Step,
                                           IntPtr src2,
                                           Int32 src2Step,
                                           IntPtr dst1,
                                           Int32 dst1Step,
                                           System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiMulScale_8u_C3R(src1,
                                  src1Step,
                                  src2,
                                  src2Step,
                                  dst1,
                                  dst1Step,
                                  roiSize));
    }
    /// <summary>
    /// Bitwise complement of every byte in one channel, in place: 0x0F becomes 0xF0 and 0 becomes
    /// 255. Applying it twice restores the image.
    /// </summary>
    public static void ippiNot_8u_C1IR(IntPtr src1,
                                       Int32 src1Step,
                                       System.Drawing.Size roiSize) {
      // Takes no destination argument because src1 is overwritten.
      CheckRC(_ippiNot_8u_C1IR(src1,
                               src1Step,
                               roiSize));
    }
    /// <summary>
    /// In-place complement of interleaved three-channel data; every byte is inverted whatever
    /// channel it belongs to.
    /// </summary>
    public static void ippiNot_8u_C3IR(IntPtr src1,
                                       Int32 src1Step,
                                       System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiNot_8u_C3IR(src1,
                               src1Step,
                               roiSize));
    }
    /// <summary>
    /// Writes the bitwise complement of src1 into dst1, leaving src1 unchanged.
    /// </summary>
    public static void ippiNot_8u_C1R(IntPtr src1,
                                      Int32 src1Step,
                                      IntPtr dst1,
                                      Int32 dst1Step,
                                      System.Drawing.Size roiSize) {
      // Forwarded unchanged.
      CheckRC(_ippiNot_8u_C1R(src1,
                              src1Step,
                              dst1,
                              dst1Step,
                              roiSize));
    }
    /// <summary>
    /// Three-channel complement into a separate buffer.
    /// </summary>
    public static void ippiNot_8u_C3R(IntPtr src1,
                                      Int32 src1Step,
                                      IntPtr dst1,
                                      Int32 dst1Step,
                                      System.Drawing.Size roiSize) {
      // Forwarding only.
      CheckRC(_ippiNot_8u_C3R(src1,
                              src1Step,
                              dst1,
                              dst1Step,
                              roiSize));
    }
    /// <summary>
    /// In-place bitwise OR of two single-channel 8-bit images: each dst1 byte is replaced by itself
    /// ORed with the matching src1 byte, so 0x0C with 0x03 gives 0x0F. Pixels already 255 in dst1
    /// stay 255.
    /// </summary>
    public static void ippiOr_8u_C1IR(IntPtr src1,
                                      Int32 src1Step,
                                      IntPtr dst1,
                                      Int32 dst1Step,
                                      System.Drawing.Size roiSize) {
      // dst1 is read and written, while src1 is only read.
      CheckRC(_ippiOr_8u_C1IR(src1,
                              src1Step,
                              dst1,
                              dst1Step,
                              roiSize));
    }
  }
}

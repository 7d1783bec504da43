/*
 * Wraps Intel IPP image primitives (the ippi family) for comparing, converting, copying, padding,
 * counting, cross-correlating, morphology, division, exponent and filtering. Each public static
 * method passes its arguments unchanged to the underscore-prefixed function of the same name and
 * hands the returned value to CheckRC, so callers never get a status back. Every image is given as
 * a pointer to the first pixel of its region, a step (bytes from one row start to the next) and a
 * Size in pixels. The caller owns all buffers and must keep them valid and large enough during the
 * call. No state is kept between calls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CaldaVel.Common.Imaging.Intel
{
    public partial class Ipp
    {
        /// <summary>
        /// Compares two 8-bit three-channel images pixel by pixel under the operation code CmpOp
        /// and writes an 8-bit one-channel mask. Under IPP rules a pixel is 255 only when the
        /// condition holds on all three channels, and 0 otherwise. So dst1 needs one byte per pixel
        /// even though each source pixel has three. CmpOp is taken as a plain int here. For a
        /// 640-pixel-wide region, src rows span 1920 bytes and dst rows span 640 bytes, and each
        /// step must be at least that.
        /// </summary>
        public static void ippiCompare_8u_C3R(
            IntPtr src1,
            int src1Step,
            IntPtr src2,
            int src2Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int CmpOp
        )
        {
            CheckRC(
                _ippiCompare_8u_C3R(
                    src1,
                    src1Step,
                    src2,
                    src2Step,
                    dst1,
                    dst1Step,
                    roiSize,
                    CmpOp
                )
            );
        }

        /// <summary>
        /// Single-precision variant of the two-image compare. Sources hold 4-byte floats, so a
        /// 100-pixel row needs a step of at least 400 bytes. The destination is still an 8-bit mask
        /// of 255 or 0 per pixel, which needs a step of only 100. CmpOp is a plain int, as in the
        /// 8-bit three-channel version.
        /// </summary>
        public static void ippiCompare_32f_C1R(
            IntPtr src1,
            int src1Step,
            IntPtr src2,
            int src2Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int CmpOp
        )
        {
            CheckRC(
                _ippiCompare_32f_C1R(
                    src1,
                    src1Step,
                    src2,
                    src2Step,
                    dst1,
                    dst1Step,
                    roiSize,
                    CmpOp
                )
            );
        }
        /// <summary>
        /// Marks a pixel 255 when the two float values differ by no more than eps, and 0 otherwise,
        /// which sidesteps exact float equality. With eps 0.01, 1.004 against 1.0 gives 255, while
        /// 1.02 against 1.0 gives 0. An eps of 0 reduces this to an exact equality test.
        /// </summary>
        public static void ippiCompareEqualEps_32f_C1R(
            IntPtr src1,
            int src1Step,
            IntPtr src2,
            int src2Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            float eps
        )
        {
            CheckRC(
                _ippiCompareEqualEps_32f_C1R(
                    src1,
                    src1Step,
                    src2,
                    src2Step,
                    dst1,
                    dst1Step,
                    roiSize,
                    eps
                )
            );
        }

        /// <summary>
        /// Compares each 8-bit pixel against the single constant Value and writes a 255/0 mask.
        /// This is the one compare in the group that takes the IppCmpOp enum rather than an int
        /// code. With Value 128 and a greater-than operation, pixels 129..255 become 255 and 0..128
        /// become 0.
        /// </summary>
        public static void ippiCompareC_8u_C1R(
            IntPtr src1,
            int src1Step,
            byte Value,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            IppCmpOp CmpOp
        )
        {
            CheckRC(
                _ippiCompareC_8u_C1R(
                    src1,
                    src1Step,
                    Value,
                    dst1,
                    dst1Step,
                    roiSize,
                    CmpOp
                )
            );
        }

        /// <summary>
        /// Float version of the compare against a constant. Like the two-image float compare, it
        /// writes an 8-bit 255/0 mask and takes CmpOp as an int. With Value 0.5 and a less-than
        /// operation, 0.49 gives 255 and 0.5 gives 0.
        /// </summary>
        public static void ippiCompareC_32f_C1R(
            IntPtr src1,
            int src1Step,
            float Value,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int CmpOp
        )
        {
            CheckRC(
                _ippiCompareC_32f_C1R(
                    src1,
                    src1Step,
                    Value,
                    dst1,
                    dst1Step,
                    roiSize,
                    CmpOp
                )
            );
        }
        #region Converts
        /// <summary>
        /// Widens each 8-bit pixel to 16 bits unsigned. Values are kept exactly (200 stays 200),
        /// but the destination row is twice as wide in bytes, so dstStep must be at least 2 ×
        /// roiSize.Width.
        /// </summary>
        public static void ippiConvert_8u16u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiConvert_8u16u_C1R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Narrows 16-bit unsigned pixels to 8 bits, saturating values above 255. For example, 300
        /// becomes 255 and 42 stays 42. srcStep must be at least 2 × roiSize.Width bytes.
        /// </summary>
        public static void ippiConvert_16u8u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiConvert_16u8u_C1R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Three-channel widening from 8 to 16 bits. A row of W pixels is 3W bytes in the source
        /// and 6W bytes in the destination.
        /// </summary>
        public static void ippiConvert_8u16u_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiConvert_8u16u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Three-channel narrowing from 16 to 8 bits, saturating each channel on its own. The pixel
        /// (1000, 10, 256) becomes (255, 10, 255).
        /// </summary>
        public static void ippiConvert_16u8u_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiConvert_16u8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Converts floats to 8-bit values, saturating to 0..255 and using mode for the fractional
        /// part. -4.0 becomes 0 and 300.7 becomes 255. Whether 12.5 becomes 12 or 13 depends on the
        /// RoundMode passed.
        /// </summary>
        public static void ippiConvert_32f8u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            RoundMode mode
        )
        {
            CheckRC(_ippiConvert_32f8u_C1R(src, srcStep, dst, dstStep, roiSize, mode));
        }

        /// <summary>
        /// Converts 8-bit pixels to floats exactly, so 37 becomes 37.0f. The destination needs 4
        /// bytes per pixel, so a 100-pixel row needs dstStep of at least 400.
        /// </summary>
        public static void ippiConvert_8u32f_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiConvert_8u32f_C1R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Three-channel float-to-8-bit conversion with the same saturation and rounding rules as
        /// the one-channel version. A W-pixel row spans 12W source bytes and 3W destination bytes.
        /// </summary>
        public static void ippiConvert_32f8u_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            RoundMode mode
        )
        {
            CheckRC(_ippiConvert_32f8u_C3R(src, srcStep, dst, dstStep, roiSize, mode));
        }

        /// <summary>
        /// Three-channel 8-bit-to-float conversion. Each W-pixel row grows from 3W to 12W bytes.
        /// </summary>
        public static void ippiConvert_8u32f_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiConvert_8u32f_C3R(src, srcStep, dst, dstStep, roiSize));
        }
        #endregion

        #region managed copy
        /// <summary>
        /// Copies a rectangle of 32-bit signed pixels between two buffers whose row strides may
        /// differ. This lets a region be cut out of or pasted into a larger image just by
        /// offsetting the pointer and keeping the parent image's step.
        /// </summary>
        public static void ippiCopy_32s_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiCopy_32s_C1R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies an 8-bit one-channel rectangle. To copy the sub-rectangle at (x, y) of a parent
        /// image with stride S, pass src + y*S + x together with S.
        /// </summary>
        public static void ippiCopy_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiCopy_8u_C1R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies an 8-bit three-channel rectangle. Offsets into a parent image must be multiplied
        /// by 3 bytes per pixel.
        /// </summary>
        public static void ippiCopy_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiCopy_8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies an 8-bit four-channel rectangle, which is 4 bytes per pixel, all channels
        /// included.
        /// </summary>
        public static void ippiCopy_8u_C4R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiCopy_8u_C4R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies only the pixels whose byte in the one-channel mask is nonzero. Destination pixels
        /// under zero mask bytes keep their previous contents, so dst must already hold meaningful
        /// data. The mask covers the same roiSize with its own step.
        /// </summary>
        public static void ippiCopy_8u_C1MR(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            IntPtr mask,
            int maskStep
        )
        {
            CheckRC(
                _ippiCopy_8u_C1MR(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    mask,
                    maskStep
                )
            );
        }
        /// <summary>
        /// Masked copy for three-channel 8-bit images. The mask still has one byte per pixel, and a
        /// nonzero byte copies all three channels of that pixel.
        /// </summary>
        public static void ippiCopy_8u_C3MR(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            IntPtr mask,
            int maskStep
        )
        {
            CheckRC(
                _ippiCopy_8u_C3MR(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    mask,
                    maskStep
                )
            );
        }
        /// <summary>
        /// Masked copy for four-channel 8-bit images. One mask byte per pixel governs all four
        /// channels.
        /// </summary>
        public static void ippiCopy_8u_C4MR(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            IntPtr mask,
            int maskStep
        )
        {
            CheckRC(
                _ippiCopy_8u_C4MR(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    mask,
                    maskStep
                )
            );
        }

        /// <summary>
        /// Copies a one-channel image into a single channel of a three-channel image. Under IPP
        /// rules, dst points at the chosen channel of the first pixel (offset 0, 1 or 2) and the
        /// other two channels are left as they were.
        /// </summary>
        public static void ippiCopy_8u_C1C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiCopy_8u_C1C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Interleaves three separate 8-bit planes into one three-channel image. src must hold
        /// three plane pointers, and all three planes share the one srcStep. Planes R, G, B holding
        /// 1, 2, 3 at a pixel yield the bytes 1, 2, 3 there.
        /// </summary>
        public static void ippiCopy_8u_P3C3R(
            IntPtr[] src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiCopy_8u_P3C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Splits an interleaved three-channel image into three planes, the reverse of the
        /// planar-to-packed copy. dst must hold three plane pointers sharing dstStep.
        /// </summary>
        public static void ippiCopy_8u_C3P3R(
            IntPtr src,
            int srcStep,
            IntPtr[] dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiCopy_8u_C3P3R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies a 16-bit signed one-channel rectangle. Each pixel is 2 bytes, so steps must be at
        /// least 2 × width.
        /// </summary>
        public static void ippiCopy_16s_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiCopy_16s_C1R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies a 16-bit signed three-channel rectangle, 6 bytes per pixel.
        /// </summary>
        public static void ippiCopy_16s_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiCopy_16s_C3R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies a 16-bit signed four-channel rectangle, 8 bytes per pixel.
        /// </summary>
        public static void ippiCopy_16s_C4R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiCopy_16s_C4R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies a 16-bit unsigned one-channel rectangle, 2 bytes per pixel.
        /// </summary>
        public static void ippiCopy_16u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiCopy_16u_C1R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies a 16-bit unsigned three-channel rectangle, 6 bytes per pixel.
        /// </summary>
        public static void ippiCopy_16u_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiCopy_16u_C3R(src, srcStep, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Copies a 16-bit unsigned four-channel rectangle, 8 bytes per pixel.
        /// </summary>
        public static void ippiCopy_16u_C4R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiCopy_16u_C4R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// 16-bit version of the one-to-three-channel copy. dst points at the target channel of the
        /// first pixel, offset by 0, 2 or 4 bytes, and the other channels stay untouched.
        /// </summary>
        public static void ippiCopy_16u_C1C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiCopy_16u_C1C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Interleaves three 16-bit planes, given as three pointers sharing srcStep, into one
        /// three-channel 16-bit image.
        /// </summary>
        public static void ippiCopy_16u_P3C3R(
            IntPtr[] src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiCopy_16u_P3C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Splits a three-channel 16-bit image into three planes, given as three pointers sharing
        /// dstStep.
        /// </summary>
        public static void ippiCopy_16u_C3P3R(
            IntPtr src,
            int srcStep,
            IntPtr[] dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiCopy_16u_C3P3R(src, srcStep, dst, dstStep, roiSize));
        }

        #endregion
        #region Copy border

        /// <summary>
        /// Copies the source into a larger destination and fills the surrounding border with value.
        /// The source lands at (leftBorderWidth, topBorderWidth), and whatever dstRoiSize leaves
        /// over on the right and bottom is filled too. A 16×16 source in a 20×20 destination with
        /// top and left 2 gets 2-pixel borders on all four sides.
        /// </summary>
        public static void ippiCopyConstBorder_8u_C1R(
            IntPtr src,
            int srcStep,
            Size srcRoiSize,
            IntPtr dst,
            int dstStep,
            Size dstRoiSize,
            int topBorderWidth,
            int leftBorderWidth,
            int value
        )
        {
            CheckRC(
                _ippiCopyConstBorder_8u_C1R(
                    src,
                    srcStep,
                    srcRoiSize,
                    dst,
                    dstStep,
                    dstRoiSize,
                    topBorderWidth,
                    leftBorderWidth,
                    value
                )
            );
        }

        /// <summary>
        /// Three-channel version of the constant-border copy. It uses the same placement rule, with
        /// the source written at the top and left border offsets inside dstRoiSize.
        /// </summary>
        public static void ippiCopyConstBorder_8u_C3R(
            IntPtr src,
            int srcStep,
            Size srcRoiSize,
            IntPtr dst,
            int dstStep,
            Size dstRoiSize,
            int topBorderWidth,
            int leftBorderWidth,
            int value
        )
        {
            CheckRC(
                _ippiCopyConstBorder_8u_C3R(
                    src,
                    srcStep,
                    srcRoiSize,
                    dst,
                    dstStep,
                    dstRoiSize,
                    topBorderWidth,
                    leftBorderWidth,
                    value
                )
            );
        }
        /// <summary>
        /// Pads the source into the larger destination by repeating the nearest edge pixel outward.
        /// A source row 5 6 7 with left and right borders of 2 becomes 5 5 5 6 7 7 7. This is often
        /// used so a filter reading past the edges sees plausible values.
        /// </summary>
        public static void ippiCopyReplicateBorder_8u_C1R(
            IntPtr src,
            int srcStep,
            Size srcRoiSize,
            IntPtr dst,
            int dstStep,
            Size dstRoiSize,
            int topBorderWidth,
            int leftBorderWidth
        )
        {
            CheckRC(
                _ippiCopyReplicateBorder_8u_C1R(
                    src,
                    srcStep,
                    srcRoiSize,
                    dst,
                    dstStep,
                    dstRoiSize,
                    topBorderWidth,
                    leftBorderWidth
                )
            );
        }

        /// <summary>
        /// Three-channel edge-replicating padding. Each channel is repeated from its own edge
        /// pixel.
        /// </summary>
        public static void ippiCopyReplicateBorder_8u_C3R(
            IntPtr src,
            int srcStep,
            Size srcRoiSize,
            IntPtr dst,
            int dstStep,
            Size dstRoiSize,
            int topBorderWidth,
            int leftBorderWidth
        )
        {
            CheckRC(
                _ippiCopyReplicateBorder_8u_C3R(
                    src,
                    srcStep,
                    srcRoiSize,
                    dst,
                    dstStep,
                    dstRoiSize,
                    topBorderWidth,
                    leftBorderWidth
                )
            );
        }

        /// <summary>
        /// Pads by wrapping around, so border pixels come from the opposite side of the source. A
        /// row 5 6 7 with borders of 2 becomes 6 7 5 6 7 5 6, which treats the image as periodic.
        /// </summary>
        public static void ippiCopyWrapBorder_8u_C1R(
            IntPtr src,
            int srcStep,
            Size srcRoiSize,
            IntPtr dst,
            int dstStep,
            Size dstRoiSize,
            int topBorderWidth,
            int leftBorderWidth
        )
        {
            CheckRC(
                _ippiCopyWrapBorder_8u_C1R(
                    src,
                    srcStep,
                    srcRoiSize,
                    dst,
                    dstStep,
                    dstRoiSize,
                    topBorderWidth,
                    leftBorderWidth
                )
            );
        }

        /// <summary>
        /// Three-channel wrap-around padding, with the same placement as the other border copies.
        /// </summary>
        public static void ippiCopyWrapBorder_8u_C3R(
            IntPtr src,
            int srcStep,
            Size srcRoiSize,
            IntPtr dst,
            int dstStep,
            Size dstRoiSize,
            int topBorderWidth,
            int leftBorderWidth
        )
        {
            CheckRC(
                _ippiCopyWrapBorder_8u_C3R(
                    src,
                    srcStep,
                    srcRoiSize,
                    dst,
                    dstStep,
                    dstRoiSize,
                    topBorderWidth,
                    leftBorderWidth
                )
            );
        }

        #endregion

        #region CountInRange

        /// <summary>
        /// Counts the pixels whose value lies between lowerBound and upperBound, both ends
        /// included. The result goes into counts[0]. [Out] makes the marshaller copy the array back
        /// after the call, so counts must be allocated with at least one element. With bounds
        /// 10..20, the pixels 9, 10, 20 and 21 give a count of 2.
        /// </summary>
        public static void ippiCountInRange_8u_C1R(
            IntPtr src,
            int srcStep,
            Size roiSize,
            [Out] int[] counts,
            byte lowerBound,
            byte upperBound
        )
        {
            CheckRC(
                _ippiCountInRange_8u_C1R(
                    src,
                    srcStep,
                    roiSize,
                    counts,
                    lowerBound,
                    upperBound
                )
            );
        }

        /// <summary>
        /// Three-channel range count, kept separately per channel. lowerBound and upperBound each
        /// need three entries, and counts receives three totals, so all three arrays must have at
        /// least three elements.
        /// </summary>
        public static void ippiCountInRange_8u_C3R(
            IntPtr src,
            int srcStep,
            Size roiSize,
            [Out] int[] counts,
            byte[] lowerBound,
            byte[] upperBound
        )
        {
            CheckRC(
                _ippiCountInRange_8u_C3R(
                    src,
                    srcStep,
                    roiSize,
                    counts,
                    lowerBound,
                    upperBound
                )
            );
        }
        #endregion

        #region CrossCorrFull
        /// <summary>
        /// Full normalized cross-correlation of the template src2 over src1, written as scaled
        /// 8-bit integers. Full output covers every overlap, so it is (W1+W2-1)×(H1+H2-1): a 100×80
        /// image with a 10×8 template gives 109×87. The normalized values lie in 0..1, so
        /// scaleFactor must be negative to spread them. At -7, 1.0 becomes 128.
        /// </summary>
        public static void ippiCrossCorrFull_Norm_8u_C1RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrFull_Norm_8u_C1RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel full normalized correlation with integer output. dst holds three
        /// correlation values per pixel and uses the same (W1+W2-1)×(H1+H2-1) size rule.
        /// </summary>
        public static void ippiCrossCorrFull_Norm_8u_C3RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrFull_Norm_8u_C3RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Full normalized correlation written as floats, which keeps the 0..1 values unscaled. dst
        /// needs 4 bytes per element.
        /// </summary>
        public static void ippiCrossCorrFull_Norm_8u32f_C1R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrFull_Norm_8u32f_C1R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }

        /// <summary>
        /// Three-channel full normalized correlation with float output, 12 bytes per destination
        /// pixel.
        /// </summary>
        public static void ippiCrossCorrFull_Norm_8u32f_C3R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrFull_Norm_8u32f_C3R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }
        #endregion

        #region CrossCorrSame
        /// <summary>
        /// Same-size normalized correlation: the output has src1's dimensions, so a 100×80 image
        /// gives a 100×80 map whatever the template size. Integer output is scaled by
        /// 2^-scaleFactor, so a negative factor is needed to lift the 0..1 range.
        /// </summary>
        public static void ippiCrossCorrSame_Norm_8u_C1RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrSame_Norm_8u_C1RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel same-size normalized correlation with scaled integer output, sized like
        /// src1.
        /// </summary>
        public static void ippiCrossCorrSame_Norm_8u_C3RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrSame_Norm_8u_C3RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Same-size normalized correlation with float output. Each destination value is 4 bytes.
        /// </summary>
        public static void ippiCrossCorrSame_Norm_8u32f_C1R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrSame_Norm_8u32f_C1R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }

        /// <summary>
        /// Three-channel same-size normalized correlation with float output.
        /// </summary>
        public static void ippiCrossCorrSame_Norm_8u32f_C3R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrSame_Norm_8u32f_C3R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }
        #endregion

        #region CrossCorrValid
        /// <summary>
        /// Valid normalized correlation keeps only the positions where the template lies fully
        /// inside the image. The output is (W1-W2+1)×(H1-H2+1), so a 100×80 image with a 10×8
        /// template gives 91×73. The template therefore must not be larger than src1 in either
        /// dimension.
        /// </summary>
        public static void ippiCrossCorrValid_Norm_8u_C1RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrValid_Norm_8u_C1RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel valid-mode normalized correlation with scaled integer output, using the
        /// (W1-W2+1)×(H1-H2+1) size.
        /// </summary>
        public static void ippiCrossCorrValid_Norm_8u_C3RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrValid_Norm_8u_C3RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Valid-mode normalized correlation with float output. This is the usual form for template
        /// matching, where the peak of dst marks the best match.
        /// </summary>
        public static void ippiCrossCorrValid_Norm_8u32f_C1R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrValid_Norm_8u32f_C1R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }

        /// <summary>
        /// Three-channel valid-mode normalized correlation with float output.
        /// </summary>
        public static void ippiCrossCorrValid_Norm_8u32f_C3R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrValid_Norm_8u32f_C3R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }
        #endregion
        #region CrossCorrFull_NormLevel
        /// <summary>
        /// Full correlation with each window's mean removed first (NormLevel), giving a correlation
        /// coefficient in -1..1. Scaled to 8-bit integers, negative coefficients saturate to 0, so
        /// only positive matches survive. The output size is (W1+W2-1)×(H1+H2-1).
        /// </summary>
        public static void ippiCrossCorrFull_NormLevel_8u_C1RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrFull_NormLevel_8u_C1RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel full mean-removed correlation with scaled integer output. Negative
        /// coefficients are clipped to 0.
        /// </summary>
        public static void ippiCrossCorrFull_NormLevel_8u_C3RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrFull_NormLevel_8u_C3RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Full mean-removed correlation with float output, keeping negative coefficients down to
        /// -1.
        /// </summary>
        public static void ippiCrossCorrFull_NormLevel_8u32f_C1R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrFull_NormLevel_8u32f_C1R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }

        /// <summary>
        /// Three-channel full mean-removed correlation with float output.
        /// </summary>
        public static void ippiCrossCorrFull_NormLevel_8u32f_C3R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrFull_NormLevel_8u32f_C3R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }
        #endregion
        #region CrossCorrSame_NormLevel
        /// <summary>
        /// Same-size mean-removed correlation; the output matches src1's dimensions. Integer
        /// scaling clips coefficients below 0.
        /// </summary>
        public static void ippiCrossCorrSame_NormLevel_8u_C1RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrSame_NormLevel_8u_C1RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel same-size mean-removed correlation with scaled integer output.
        /// </summary>
        public static void ippiCrossCorrSame_NormLevel_8u_C3RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrSame_NormLevel_8u_C3RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Same-size mean-removed correlation with float output, range -1..1.
        /// </summary>
        public static void ippiCrossCorrSame_NormLevel_8u32f_C1R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrSame_NormLevel_8u32f_C1R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }

        /// <summary>
        /// Three-channel same-size mean-removed correlation with float output.
        /// </summary>
        public static void ippiCrossCorrSame_NormLevel_8u32f_C3R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrSame_NormLevel_8u32f_C3R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }
        #endregion

        #region CrossCorrValid_NormLevel
        /// <summary>
        /// Valid-mode mean-removed correlation with scaled integer output, size
        /// (W1-W2+1)×(H1-H2+1). Mean removal makes the score insensitive to uniform brightness
        /// shifts between template and image.
        /// </summary>
        public static void ippiCrossCorrValid_NormLevel_8u_C1RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrValid_NormLevel_8u_C1RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel valid-mode mean-removed correlation with scaled integer output.
        /// </summary>
        public static void ippiCrossCorrValid_NormLevel_8u_C3RSfs(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiCrossCorrValid_NormLevel_8u_C3RSfs(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Valid-mode mean-removed correlation with float output. A value near 1 marks a close
        /// match, near -1 an inverted one.
        /// </summary>
        public static void ippiCrossCorrValid_NormLevel_8u32f_C1R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrValid_NormLevel_8u32f_C1R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }

        /// <summary>
        /// Three-channel valid-mode mean-removed correlation with float output.
        /// </summary>
        public static void ippiCrossCorrValid_NormLevel_8u32f_C3R(
            IntPtr src1,
            int src1Step,
            Size src1RoiSize,
            IntPtr src2,
            int src2Step,
            Size src2RoiSize,
            IntPtr dst,
            int dstStep
        )
        {
            CheckRC(
                _ippiCrossCorrValid_NormLevel_8u32f_C3R(
                    src1,
                    src1Step,
                    src1RoiSize,
                    src2,
                    src2Step,
                    src2RoiSize,
                    dst,
                    dstStep
                )
            );
        }
        #endregion

        #region Dilate
        /// <summary>
        /// Sets each pixel to the maximum of its 3×3 neighbourhood. The filter reads one pixel
        /// beyond every edge of roiSize, so src must point inside an image with at least a 1-pixel
        /// margin, or be padded first with a border copy.
        /// </summary>
        public static void ippiDilate3x3_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiDilate3x3_8u_C1R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Three-channel 3×3 dilation, taking the maximum per channel independently.
        /// </summary>
        public static void ippiDilate3x3_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiDilate3x3_8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Dilation over a custom structuring element. Only neighbours where mask is nonzero take
        /// part in the maximum, and anchor places the element relative to the output pixel. A
        /// cross-shaped 3×3 mask with anchor (1,1) takes the maximum over the pixel and its four
        /// direct neighbours. The source needs margins as large as the mask reaches past the
        /// anchor.
        /// </summary>
        public static void ippiDilate_8u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            byte[,] mask,
            Size maskSize,
            Point anchor
        )
        {
            CheckRC(
                _ippiDilate_8u_C1R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    mask,
                    maskSize,
                    anchor
                )
            );
        }

        /// <summary>
        /// Three-channel dilation with a custom mask and anchor. The same margin rule applies, and
        /// the maximum is taken per channel.
        /// </summary>
        public static void ippiDilate_8u_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            byte[,] mask,
            Size maskSize,
            Point anchor
        )
        {
            CheckRC(
                _ippiDilate_8u_C3R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    mask,
                    maskSize,
                    anchor
                )
            );
        }
        #endregion
        #region Div
        /// <summary>
        /// In-place division with integer scaling: under IPP rules, the image at dst1 is divided by
        /// the image at src1 and overwritten. Results are multiplied by 2^-scaleFactor, so 100/3
        /// gives about 33 at scaleFactor 0 and about 67 at -1.
        /// </summary>
        public static void ippiDiv_8u_C1IRSfs(
            IntPtr src1,
            int src1Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiDiv_8u_C1IRSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor)
            );
        }

        /// <summary>
        /// Three-channel in-place division with scaling, applied per channel.
        /// </summary>
        public static void ippiDiv_8u_C3IRSfs(
            IntPtr src1,
            int src1Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiDiv_8u_C3IRSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor)
            );
        }

        /// <summary>
        /// Divides two 8-bit images into a separate destination, scaling by 2^-scaleFactor and
        /// saturating to 0..255. Under IPP argument order, src2 is divided by src1, so swapping the
        /// two pointers inverts the ratio.
        /// </summary>
        public static void ippiDiv_8u_C1RSfs(
            IntPtr src1,
            int src1Step,
            IntPtr src2,
            int src2Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiDiv_8u_C1RSfs(
                    src1,
                    src1Step,
                    src2,
                    src2Step,
                    dst1,
                    dst1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel two-image division into a separate destination, with per-channel scaling.
        /// </summary>
        public static void ippiDiv_8u_C3RSfs(
            IntPtr src1,
            int src1Step,
            IntPtr src2,
            int src2Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiDiv_8u_C3RSfs(
                    src1,
                    src1Step,
                    src2,
                    src2Step,
                    dst1,
                    dst1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }
        #endregion
        #region DivC
        /// <summary>
        /// Divides every pixel in place by the byte value, then scales by 2^-scaleFactor. A zero
        /// constant is rejected by the library with a non-success status, which goes to CheckRC.
        /// With value 4 and scaleFactor 0, 10 becomes about 3.
        /// </summary>
        public static void ippiDivC_8u_C1IRSfs(
            byte value,
            IntPtr src1,
            int src1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiDivC_8u_C1IRSfs(
                    value,
                    src1,
                    src1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel in-place division by a per-channel constant. values needs three entries,
        /// one divisor for each channel.
        /// </summary>
        public static void ippiDivC_8u_C3IRSfs(
            byte[] values,
            IntPtr src1,
            int src1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiDivC_8u_C3IRSfs(
                    values,
                    src1,
                    src1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Divides each pixel by value into a separate destination, leaving src1 unchanged. Scaling
        /// and saturation follow the in-place version.
        /// </summary>
        public static void ippiDivC_8u_C1RSfs(
            IntPtr src1,
            int src1Step,
            byte value,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiDivC_8u_C1RSfs(
                    src1,
                    src1Step,
                    value,
                    dst1,
                    dst1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel division by a constant into a separate destination. values supplies three
        /// divisors.
        /// </summary>
        public static void ippiDivC_8u_C3RSfs(
            IntPtr src1,
            int src1Step,
            byte[] values,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiDivC_8u_C3RSfs(
                    src1,
                    src1Step,
                    values,
                    dst1,
                    dst1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Divides each float pixel by value. There is no scale factor because floats keep the
        /// fraction, so 1.0 / 4 gives 0.25.
        /// </summary>
        public static void ippiDivC_32f_C1R(
            IntPtr src,
            int srcStep,
            float value,
            IntPtr dst,
            int dstStep,
            Size roiSize
        )
        {
            CheckRC(_ippiDivC_32f_C1R(src, srcStep, value, dst, dstStep, roiSize));
        }
        #endregion

        /// <summary>
        /// Copies a one-channel image into all three channels of the destination, so gray 7 becomes
        /// (7, 7, 7). dstStep must allow 3 bytes per pixel.
        /// </summary>
        public static void ippiDup_8u_C1C3R(
            IntPtr src1,
            int src1Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize
        )
        {
            CheckRC(_ippiDup_8u_C1C3R(src1, src1Step, dst1, dst1Step, roiSize));
        }

        #region Erode
        /// <summary>
        /// Sets each pixel to the minimum of its 3×3 neighbourhood, the counterpart of 3×3
        /// dilation. It needs the same 1-pixel margin around the region.
        /// </summary>
        public static void ippiErode3x3_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiErode3x3_8u_C1R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Three-channel 3×3 erosion, taking the minimum per channel.
        /// </summary>
        public static void ippiErode3x3_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiErode3x3_8u_C3R(src, srcStep, dst, dstStep, roiSize));
        }

        /// <summary>
        /// Erosion over a custom structuring element. The minimum is taken over the neighbours
        /// where mask is nonzero, positioned by anchor. Running an erosion and then a dilation with
        /// the same mask gives a morphological opening.
        /// </summary>
        public static void ippiErode_8u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            byte[,] mask,
            Size maskSize,
            Point anchor
        )
        {
            CheckRC(
                _ippiErode_8u_C1R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    mask,
                    maskSize,
                    anchor
                )
            );
        }

        /// <summary>
        /// Three-channel erosion with a custom mask and anchor.
        /// </summary>
        public static void ippiErode_8u_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            byte[,] mask,
            Size maskSize,
            Point anchor
        )
        {
            CheckRC(
                _ippiErode_8u_C3R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    mask,
                    maskSize,
                    anchor
                )
            );
        }
        #endregion
        #region Exp
        /// <summary>
        /// Replaces each pixel in place with e raised to its value, scaled by 2^-scaleFactor and
        /// saturated. At scaleFactor 0, 3 becomes about 20 and anything from 6 up saturates to 255,
        /// since e^6 is about 403.
        /// </summary>
        public static void ippiExp_8u_C1IRSfs(
            IntPtr src1,
            int src1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiExp_8u_C1IRSfs(
                    src1,
                    src1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel in-place exponent with the same scaling and saturation per channel.
        /// </summary>
        public static void ippiExp_8u_C3IRSfs(
            IntPtr src1,
            int src1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiExp_8u_C3IRSfs(
                    src1,
                    src1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Exponent into a separate destination, leaving src1 intact. A positive scaleFactor makes
        /// room for larger results: at 1, e^6 gives about 202.
        /// </summary>
        public static void ippiExp_8u_C1RSfs(
            IntPtr src1,
            int src1Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiExp_8u_C1RSfs(
                    src1,
                    src1Step,
                    dst1,
                    dst1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }

        /// <summary>
        /// Three-channel exponent into a separate destination, with per-channel scaling.
        /// </summary>
        public static void ippiExp_8u_C3RSfs(
            IntPtr src1,
            int src1Step,
            IntPtr dst1,
            int dst1Step,
            Size roiSize,
            int scaleFactor
        )
        {
            CheckRC(
                _ippiExp_8u_C3RSfs(
                    src1,
                    src1Step,
                    dst1,
                    dst1Step,
                    roiSize,
                    scaleFactor
                )
            );
        }
        #endregion
        #region FilterBox
        /// <summary>
        /// Replaces each pixel with the mean of a maskSize window placed by anchor. A 3×3 window
        /// with anchor (1,1) centres the mean on the pixel. The source must have valid pixels
        /// wherever the window reaches beyond roiSize.
        /// </summary>
        public static void ippiFilterBox_8u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            Size maskSize,
            Point anchor
        )
        {
            CheckRC(
                _ippiFilterBox_8u_C1R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    maskSize,
                    anchor
                )
            );
        }

        /// <summary>
        /// Three-channel box filter, averaging each channel separately over the same window.
        /// </summary>
        public static void ippiFilterBox_8u_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            Size maskSize,
            Point anchor
        )
        {
            CheckRC(
                _ippiFilterBox_8u_C3R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    maskSize,
                    anchor
                )
            );
        }
        #endregion
        #region FilterColumn_32f_C1R
        /// <summary>
        /// Applies a vertical one-dimensional float kernel of kernelSize taps, with yAnchor giving
        /// the tap row aligned to the output row. pvtkernel is passed by reference, and kernelSize
        /// consecutive floats are read starting there, so the caller should pass the first element
        /// of an array of at least kernelSize entries. The source needs valid rows above and below
        /// the region as far as the kernel reaches.
        /// </summary>
        public static void ippiFilterColumn_32f_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            ref float pvtkernel,
            int kernelSize,
            int yAnchor
        )
        {
            CheckRC(
                _ippiFilterColumn_32f_C1R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    ref pvtkernel,
                    kernelSize,
                    yAnchor
                )
            );
        }
        #endregion
        #region FilterGauss
        /// <summary>
        /// Gaussian smoothing with the kernel size chosen by filterSize. Like the other fixed
        /// filters, it reads past the region by half the kernel, so the source needs that margin.
        /// </summary>
        public static void ippiFilterGauss_8u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            FilterSize filterSize
        )
        {
            CheckRC(
                _ippiFilterGauss_8u_C1R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    filterSize
                )
            );
        }

        /// <summary>
        /// Three-channel Gaussian smoothing, applied per channel.
        /// </summary>
        public static void ippiFilterGauss_8u_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            FilterSize filterSize
        )
        {
            CheckRC(
                _ippiFilterGauss_8u_C3R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    filterSize
                )
            );
        }
        #endregion
        #region FilterHipass
        /// <summary>
        /// High-pass filtering with a fixed kernel selected by filterSize. Flat areas go toward 0
        /// and edges stand out. Results are saturated to the 8-bit range.
        /// </summary>
        public static void ippiFilterHipass_8u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            FilterSize filterSize
        )
        {
            CheckRC(
                _ippiFilterHipass_8u_C1R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    filterSize
                )
            );
        }

        /// <summary>
        /// Three-channel high-pass filtering, applied per channel.
        /// </summary>
        public static void ippiFilterHipass_8u_C3R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            FilterSize filterSize
        )
        {
            CheckRC(
                _ippiFilterHipass_8u_C3R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    filterSize
                )
            );
        }
        #endregion
        #region FilterLaplace_8u_C1R
        /// <summary>
        /// Laplacian filtering, selected by filterSize, which responds to second-derivative changes
        /// such as edges and fine detail. On 8-bit output, negative responses saturate to 0. The
        /// source needs the same border margin as the other fixed-kernel filters.
        /// </summary>
        public static void ippiFilterLaplace_8u_C1R(
            IntPtr src,
            int srcStep,
            IntPtr dst,
            int dstStep,
            Size roiSize,
            FilterSize filterSize
        )
        {
            CheckRC(
                _ippiFilterLaplace_8u_C1R(
                    src,
                    srcStep,
                    dst,
                    dstStep,
                    roiSize,
                    filterSize
                )
            );
        }
        #endregion
    }
}

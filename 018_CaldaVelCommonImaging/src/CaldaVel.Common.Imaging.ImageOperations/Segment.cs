/*
 * Segments an 8-bit indexed image with IPP. The source is copied into the result, marker regions
 * are labelled there and boundaries are drawn between them. A watershed or gradient segmentation
 * then refines the result, using the source as the guide image. A final threshold sets every
 * result pixel above 128 to 0. The instance ExecuteImpl passes the method, norm and flags held in
 * the fields to the static overload, which allocates one IPP work buffer and frees it in a finally
 * block.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations {

  	/// <summary>
	/// For to aggregate parts or components.
	/// </summary>
  public class Segment : ImageOperationBase {

    public enum SegmentMethod {
      WaterShed,
      Gradient,
    }

    private SegmentMethod m_Method;
    private Ipp.IppiNorm  m_Norm;
    /// <summary>
    /// These default flags match the WaterShed constructor's. The parameterless constructor leaves
    /// Method at WaterShed, the first enum value, and Norm at its zero value.
    /// </summary>
    private Ipp.Segment m_Flags = Ipp.Segment.Distance | Ipp.Segment.Border8;

    public Segment() {
    }

    public Segment(SegmentMethod method) {
      m_Method = method;
      if (method == SegmentMethod.WaterShed) {
        m_Norm  = Ipp.IppiNorm.ippiNormInf;
        m_Flags = Ipp.Segment.Distance | Ipp.Segment.Border8;
      }
      else if (method == SegmentMethod.Gradient) {
        m_Norm  = Ipp.IppiNorm.ippiNormInf;
        // Gradient uses only the 8-connected border flag, without Distance.
        m_Flags = Ipp.Segment.Border8;
      }
    }

    public Segment(SegmentMethod method, Ipp.IppiNorm norm, Ipp.Segment flags) {
      m_Method = method;
      m_Norm  = norm;
      m_Flags = flags;
    }

    public SegmentMethod Method {
      get { return m_Method; }
      set { m_Method = value; }
    }

    public Ipp.IppiNorm Norm {
      get { return m_Norm; }
      set { m_Norm = value; }
    }

    public Ipp.Segment Flags {
      get { return m_Flags; }
      set { m_Flags = value; }
    }

    public override ImageOpOperandsType OperandsType {
      get { return ImageOpOperandsType.Unary; }
    }

    public override ImageOpResultType ResultType {
      get { return ImageOpResultType.Image; }
    }

    public override ImageOpOperationType OperationType {
      get { return ImageOpOperationType.PixelData; }
    }

    public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
      ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, m_Method, m_Norm, m_Flags);
    }

    public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, SegmentMethod method, Ipp.IppiNorm norm, 
      Ipp.Segment flags) 
    {
      // Source and result must share a pixel format, and only 8-bit indexed is then accepted.
      if (source1.PixelFormat != result.PixelFormat) 
        throw new CaldaVelException("Pixel formats do not match for operands and result in Segment image operation");

      IntPtr srcPtr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
      IntPtr dstPtr = FastBitmap.GetPointer(result,  resultOffset.X, resultOffset.Y);           
      IntPtr pBuffer  = IntPtr.Zero;

      switch (source1.PixelFormat) {
				case PixelFormat.Format8bppIndexed: {
					int bufSize;
					try {
						// Copy source to destination
						Ipp.ippiCopy_8u_C1R (srcPtr, source1.Stride, dstPtr, result.Stride, sourceSize);
						// Get number of regions in destination image and label them using ippiLabelMarkers 
						Ipp.ippiLabelMarkersGetBufferSize_8u_C1R (sourceSize, out bufSize);
						pBuffer = Ipp.ippMalloc (bufSize);
						int numRegions;
						// Labels the markers in place in the copied result image, using label
						// bounds 1 and 128.
						Ipp.ippiLabelMarkers_8u_C1IR (dstPtr, result.Stride, sourceSize, 1, 128, norm, out numRegions, pBuffer);
						// Set boundaries to subregions to distinguish each labeled marker in a separate subregion
						Ipp. ippiBoundSegments_8u_C1IR (dstPtr, result.Stride,sourceSize, 128+1, norm);
						// Allocate memory for the watercol buffer and run the watershed
						// This function produces an image where all image segments are separated with the
						// boundary pixels of the value 128 and fills each image segment with unique pixel vales (1-128)
						int retBufSize;
						Ipp.ippiSegmentWatershedGetBufferSize_8u_C1R (sourceSize, out retBufSize);
						// The buffer sized for labelling is reused for segmentation and replaced
						// only when segmentation needs more. The old buffer is freed first, so the
						// finally block frees only the current one.
						if (retBufSize > bufSize) { // shouldn't normally happens
							Ipp.ippFree (pBuffer);
							pBuffer = Ipp.ippMalloc (retBufSize);
						}
						// A method other than these two skips segmentation, but the threshold
						// still runs on the labelled copy.
						if (method == SegmentMethod.WaterShed) {
							Ipp.ippiSegmentWatershed_8u_C1IR (srcPtr, source1.Stride, dstPtr, result.Stride, sourceSize, norm, (int)flags, pBuffer);
						}
						else if (method == SegmentMethod.Gradient) {
							Ipp.ippiSegmentGradient_8u_C1IR (srcPtr, source1.Stride, dstPtr, result.Stride, sourceSize, norm, (int)flags, pBuffer);
						}
						// Sets pixels greater than 128 to 0 in place, so only values 0 to 128
						// remain; for example, 129 becomes 0 and 128 stays.
						Ipp.ippiThreshold_Val_8u_C1IR (dstPtr, result.Stride, sourceSize, 128, 0, Ipp.IppCmpOp.ippCmpGreater);
					} finally {
						if (pBuffer != IntPtr.Zero)
							Ipp.ippFree (pBuffer);
					}
					break;
        }
        default:
          throw new CaldaVelException("Unsupported pixel type {0} in Segment image operation", source1.PixelFormat);
      }
    }
  }
}

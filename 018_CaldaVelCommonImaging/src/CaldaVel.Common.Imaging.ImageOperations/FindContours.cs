/*
 * Runs contour detection on an 8-bit indexed image region and keeps the contours it finds for
 * later queries. The instance ExecuteImpl passes its own contour field by reference to the static
 * overload. That overload finds the region's first pixel from source1Offset and hands the pointer,
 * stride and size to OpenCv.FindContours; any other pixel format raises CaldaVelException.
 * LargestContour and SumOfAllContourAreas read the stored array, so they have something to work on
 * only after an execution or after Contours has been set.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;

namespace CaldaVel.Common.Imaging.ImageOperations {

  public class FindContours : ImageOperationBase {

    private ContourInfo[] m_Contours;

    public FindContours() {
    }

    public ContourInfo[] Contours {
      get { return m_Contours; }
      set { m_Contours = value; }
    }

    /// <summary>
    /// Compares contours by the area of their Size, height times width, starting from
    /// ContourInfo.Empty. A later contour replaces the current one only when it is strictly larger,
    /// so on a tie the earlier one is kept.
    /// </summary>
    public ContourInfo LargestContour {
      get {
        ContourInfo largest = ContourInfo.Empty;
        foreach (ContourInfo ci in m_Contours) {
          if ((ci.Size.Height * ci.Size.Width) > (largest.Size.Height * largest.Size.Width))
            largest = ci;
        }

        return largest;
      }
    }

    /// <summary>
    /// Adds up Size height times width for each stored contour; an empty array gives 0.
    /// </summary>
    public float SumOfAllContourAreas {
      get {
        float sum = 0f;
        foreach (ContourInfo ci in m_Contours) {
          sum += ci.Size.Height * ci.Size.Width;
        }

        return sum;
      }
    }

    public override ImageOpOperandsType OperandsType {
      get { return ImageOpOperandsType.Unary; }
    }

    public override ImageOpResultType ResultType {
      get { return ImageOpResultType.Other; }
    }

    public override ImageOpOperationType OperationType {
      get { return ImageOpOperationType.None; }
    }

    public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
      ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, ref m_Contours);
    }

    public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset,
      ref ContourInfo[] contours) 
    {
      IntPtr srcPtr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
      switch (source1.PixelFormat) {
        case PixelFormat.Format8bppIndexed:
          contours = OpenCv.FindContours(srcPtr, source1.Stride, sourceSize);
          break;
        default:
          throw new CaldaVelException("Unsupported pixel type {0} in FindContours image operation", source1.PixelFormat);
      }
    }
  }
}

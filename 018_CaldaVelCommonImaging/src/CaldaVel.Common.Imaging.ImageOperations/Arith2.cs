/*
 * Runs one of six pixel-wise arithmetic operations (add, subtract, multiply, divide,
 * multiply-with-scale, absolute difference) on two 8-bit images through Intel IPP routines. The
 * instance method forwards the stored operation and scale factor to ExecuteImplStatic, which can
 * also be called on its own. The static method checks that the pixel formats agree, then takes one
 * of two paths. If the result BitmapData is the same object as either source, it uses IPP's
 * in-place routines. Otherwise it uses the three-pointer form. Inside each path it picks the
 * 1-channel (8bppIndexed) or 3-channel (24bppRgb) routine.
 */
namespace CaldaVel.Common.Imaging.ImageOperations
{
   using System;
   using System.Drawing;
   using System.Drawing.Imaging;
   using static Intel.Ipp;

   /// <summary>
   /// Image operation to perform two-variable element algebra. Makes use of 
   /// Intel Performance Primitives routines.
   /// </summary>
   /// 
   public class Arith2 : ImageOperationBase
   {
      /// <summary>
      /// Operation applied by ExecuteImpl; the parameterless and scale-only constructors leave it
      /// at the enum's zero value.
      /// </summary>
      private Arith2Oper     m_Oper;
      /// <summary>
      /// Passed to the IPP "Sfs" routines, which divide each result by 2^scaleFactor before
      /// saturating to 0..255; for example, 200 + 100 = 300 becomes 150 with a factor of 1, but
      /// saturates to 255 with a factor of 0.
      /// </summary>
      private int            m_ScaleFactor;

      #region Constructors
      /// <summary>
		/// Initializes a new instance of the Arith2 class.
      /// </summary>
      /// 
		public Arith2() { }

      /// <summary>
      /// Initializes a new instance of the class.
      /// </summary>
      /// 
      /// <param name="Oper">The arithmetic operation.</param>
      public Arith2(Arith2Oper Oper)
      {
         m_Oper = Oper;
      }

      /// <summary>
      /// Initializes a new instance of the class.
      /// </summary>
      /// 
      /// <param name="scaleFactor">The scale factor.</param>
      public Arith2(int scaleFactor)
      {
         m_ScaleFactor = scaleFactor;
      }

      /// <summary>
      /// Initializes a new instance of the class.
      /// </summary>
      /// 
      /// <param name="Oper">The arithmetic operation.</param>
      /// <param name="scaleFactor">The scale factor.</param>
      public Arith2(Arith2Oper Oper, int scaleFactor)
      {
         m_Oper = Oper;
         m_ScaleFactor = scaleFactor;
      }
      #endregion

      #region Properties
      /// <summary>
      /// Only Add, Sub, Mul and Div read this value; MulScale and AbsDiff call IPP routines that
      /// take no scale argument.
      /// </summary>
      public int ScaleFactor
      {
         get { return m_ScaleFactor; }
         set { m_ScaleFactor = value; }
      }

      public Arith2Oper Oper
      {
         get { return m_Oper; }
         set { m_Oper = value; }
      }

      /// <summary>
      /// Number and type of operands for operation
      /// </summary>
      public override ImageOpOperandsType OperandsType
      {
         get {return ImageOpOperandsType.Binary; }
      }
      
      /// <summary>
      /// Returned result type
      /// </summary>
      public override ImageOpResultType ResultType
      {
         get {return ImageOpResultType.Image; }
      }
      
      public override ImageOpOperationType OperationType
      {
         get { return ImageOpOperationType.PixelData; }
      }
      #endregion

      /// <summary>
      /// Execute an image operation with two bitmap sources and one bitmap destination
      /// </summary>
      /// 
      /// <param name="source1">First image source data</param>
      /// <param name="source2">Second image source data</param>
      /// <param name="sourceSize">The size of the region to process</param>
      /// <param name="source1Offset">(x, y) location of the top corner of source1 to read from</param>
      /// <param name="source2Offset">(x, y) location of the top corner of source2 to read from</param>
      /// 
      /// <param name="result"> reference to a result image data</param>
      /// <param name="resultOffset">(X, Y) location of the top corner of result to write into</param>
      public override void ExecuteImpl(BitmapData source1, BitmapData source2, 
                           Size sourceSize, Point source1Offset, Point source2Offset,
                           BitmapData result, Point resultOffset)
      {
         // Adds no checks of its own; all validation and dispatch happen in ExecuteImplStatic
         // using this instance's current Oper and ScaleFactor.
         ExecuteImplStatic(source1, source2, 
                           sourceSize, source1Offset, source2Offset, 
                           result, resultOffset, 
                           m_Oper, ScaleFactor);
      }

      /// <summary>
      /// Processes a sourceSize region whose corners are given by the three offsets. Each stride is
      /// passed separately, so the three images may have different row lengths. Any oper value with
      /// no case below leaves result untouched.
      /// </summary>
      public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, 
                                            Size sourceSize, Point source1Offset, Point source2Offset,
                                            BitmapData result, Point resultOffset,
                                            Arith2Oper oper, int scaleFactor)
      {
         // Both sources and the result must share one pixel format, because the IPP routines read
         // and write every image with the same channel layout.
         if (source1.PixelFormat != source2.PixelFormat || source1.PixelFormat != result.PixelFormat)
         {
            throw new CaldaVelException("Pixel formats do not match for operands and result in Arith2 image operation");
         }

         // The comparison is by reference on the BitmapData objects, so the in-place path is taken
         // only when the very same locked data object is passed as a source and as the result.
         if (source1 == result || source2 == result)
         {  // Using in-place routines
            // The operand that is not the destination becomes the read-only source for the
            // in-place routine, and it keeps its own offset.
            BitmapData src = (source1 == result) ? source2 : source1;
            Point      loc = (source1 == result) ? source2Offset : source1Offset;

            // Both pointers mark the top-left corner of the region; the region's width and height
            // come only from sourceSize.
            IntPtr   srcPtr = FastBitmap.GetPointer(src,    loc.X,         loc.Y);
            IntPtr   dstPtr = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
        
            // Only the shared format is checked here, since the format equality test above already
            // holds for all three images.
            switch(src.PixelFormat)
            {
               case PixelFormat.Format8bppIndexed:
               {
                  switch(oper)
                  {
                     case Arith2Oper.Add:
                           // Addition is commutative, so adding src into the destination gives the
                           // same sum whichever operand the result aliases.
                           ippiAdd_8u_C1IRSfs(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Sub:
                        // IPP's in-place Sub computes destination minus src, so it fits only when
                        // source2 is the destination; when source1 is the destination, the
                        // three-pointer form is given source1 as both first operand and output,
                        // keeping the source2 − source1 order used by the other paths.
                        if (source1 == result)
                           ippiSub_8u_C1RSfs(dstPtr, result.Stride, srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        else
                           ippiSub_8u_C1IRSfs(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Mul:
                           ippiMul_8u_C1IRSfs(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Div:
                        // Division follows the same ordering rule as Sub, giving source2 / source1
                        // whichever image is overwritten.
                        if (source1 == result)
                           ippiDiv_8u_C1RSfs(dstPtr, result.Stride, srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        else
                           ippiDiv_8u_C1IRSfs(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.MulScale:
                        // MulScale divides each product by 255 instead of a power of two, e.g. 255
                        // × 128 / 255 = 128.
                        ippiMulScale_8u_C1IR(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize);
                        break;
                     // IPP has no in-place absolute difference, so aliasing the result with a
                     // source is rejected for AbsDiff.
                     case Arith2Oper.AbsDiff:
                        throw new CaldaVelException("No inplace for AbsDiff in Arith2 image operation");
                  }
                  break;
               }

               // Same dispatch as the 8-bit case, but with C3 routines that process each of the
               // three byte channels of a pixel independently.
               case PixelFormat.Format24bppRgb:
               {
                  switch(oper)
                  {
                     case Arith2Oper.Add:
                           ippiAdd_8u_C3IRSfs(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Sub:
                        if (source1 == result)
                           ippiSub_8u_C3RSfs(dstPtr, result.Stride, srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        else
                           ippiSub_8u_C3IRSfs(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Mul:
                           ippiMul_8u_C3IRSfs(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Div:
                        if (source1 == result)
                           ippiDiv_8u_C3RSfs(dstPtr, result.Stride, srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        else
                           ippiDiv_8u_C3IRSfs(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.MulScale:
                        ippiMulScale_8u_C3IR(srcPtr, src.Stride, dstPtr, result.Stride, sourceSize);
                        break;
                     case Arith2Oper.AbsDiff:
                        throw new CaldaVelException("No inplace/color for AbsDiff in Arith2 image operation");
                  }
                  break;
               }

               // Formats other than 8-bit indexed and 24-bit RGB are rejected before any pixel is
               // written.
               default:
                  throw new CaldaVelException("Unsupported pixel type {0} in Arith2 image operation", src.PixelFormat);
            }
         }
         else
         {  // Not an in-place op
            // Distinct source and result objects let the three-pointer routines read both operands
            // without overwriting either.
            IntPtr   src1Ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
            IntPtr   src2Ptr = FastBitmap.GetPointer(source2, source2Offset.X, source2Offset.Y);
            IntPtr   dstPtr  = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
        
            // Every image has the same format, so source1's format decides the routine for all
            // three.
            switch(source1.PixelFormat)
            {
               case PixelFormat.Format8bppIndexed:
               {
                  switch(oper)
                  {
                     case Arith2Oper.Add:
                           // Sum of each source1/source2 pixel pair, scaled by 2^-scaleFactor and
                           // saturated to 255.
                           ippiAdd_8u_C1RSfs(src1Ptr, source1.Stride,
                                             src2Ptr, source2.Stride, 
                                             dstPtr,  result.Stride, 
                                             sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Sub:
                           // Following IPP's convention the first operand is subtracted from the
                           // second, giving source2 − source1; for example 50 − 80 saturates to 0.
                           ippiSub_8u_C1RSfs(src1Ptr, source1.Stride,
                                             src2Ptr, source2.Stride, 
                                             dstPtr,  result.Stride,
                                             sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Mul:
                           ippiMul_8u_C1RSfs(src1Ptr, source1.Stride,
                                             src2Ptr, source2.Stride, 
                                             dstPtr,  result.Stride,
                                             sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Div:
                           // Following IPP's convention this divides source2 by source1, pixel by
                           // pixel.
                           ippiDiv_8u_C1RSfs(src1Ptr, source1.Stride,
                                             src2Ptr, source2.Stride, 
                                             dstPtr,  result.Stride,
                                             sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.MulScale:
                        ippiMulScale_8u_C1R(src1Ptr, source1.Stride,
                                            src2Ptr, source2.Stride, 
                                            dstPtr,  result.Stride,
                                            sourceSize);
                        break;
                     case Arith2Oper.AbsDiff:
                        // Absolute difference is symmetric and unscaled, e.g. |50 − 80| = 30.
                        ippiAbsDiff_8u_C1R(src1Ptr, source1.Stride,
                                           src2Ptr, source2.Stride, 
                                           dstPtr,  result.Stride,
                                           sourceSize);
                        break;
                  }
                  break;
               }

               case PixelFormat.Format24bppRgb:
               {
                        // 3-channel variants of the same six operations, applied per byte channel.
                        switch(oper)
                  {
                     case Arith2Oper.Add:
                           ippiAdd_8u_C3RSfs(src1Ptr, source1.Stride,
                                             src2Ptr, source2.Stride, 
                                             dstPtr,  result.Stride,
                                             sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Sub:
                           ippiSub_8u_C3RSfs(src1Ptr, source1.Stride,
                                             src2Ptr, source2.Stride, 
                                             dstPtr,  result.Stride,
                                             sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Mul:
                           ippiMul_8u_C3RSfs(src1Ptr, source1.Stride,
                                             src2Ptr, source2.Stride, 
                                             dstPtr,  result.Stride,
                                             sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.Div:
                           ippiDiv_8u_C3RSfs(src1Ptr, source1.Stride,
                                             src2Ptr, source2.Stride, 
                                             dstPtr,  result.Stride,
                                             sourceSize, scaleFactor);
                        break;
                     case Arith2Oper.MulScale:
                        ippiMulScale_8u_C3R(src1Ptr, source1.Stride,
                                            src2Ptr, source2.Stride, 
                                            dstPtr,  result.Stride,
                                            sourceSize);
                        break;
                     case Arith2Oper.AbsDiff:
                        ippiAbsDiff_8u_C3R(src1Ptr, source1.Stride,
                                           src2Ptr, source2.Stride, 
                                           dstPtr,  result.Stride,
                                           sourceSize);
                        break;
                     }
                  break;
               }

               default:
                  // Raised before any pointer is dereferenced, so an unsupported format leaves
                  // result unchanged.
                  throw new CaldaVelException("Unsupported pixel type {0} in Arith2 image operation", source1.PixelFormat);
            }
         }
      }
   }
}

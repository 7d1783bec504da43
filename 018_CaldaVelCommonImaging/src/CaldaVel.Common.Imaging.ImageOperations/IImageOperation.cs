using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.ImageOperations;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    /// <summary>
    /// Tells callers how many sources to pass. The shown measuring operations report Unary but may
    /// still read a second source, as MeanStdDev does with a mask.
    /// </summary>
    public enum ImageOpOperandsType
    {
        Unary,          // image operations of this type has only one source image operand as an input
        Binary,         // image operations of this type has two source image operands as an input and one source may be empty
        Other,
        Any,            // image operations of this type take one source image operand and optionally a second one
    }

    public enum ImageOpResultType
    {
        Image,
        Other,          // for example histogram
    };

    /// <summary>
    /// Flags, so SupportedResultModes can hold InPlace and OutOfPlace together; None (zero) means
    /// no mode is set.
    /// </summary>
    [System.Flags]
    public enum ImageOpResultMode
    {
        None = 0,       // error
        InPlace = 0x0001,
        OutOfPlace = 0x0002,
    };

    /// <summary>
    /// Flags: an operation can touch several aspects at once, and Any is the union of the three.
    /// Operations that only measure, such as MeanStdDev and MinMax, report None.
    /// </summary>
    [System.Flags]
    public enum ImageOpOperationType
    {
        None = 0,
        PixelData = 0x0001,
        Spatial = 0x0002,
        PixelFormat = 0x0004,
        Any = PixelData | Spatial | PixelFormat,
    };

    internal interface IImageOperation
    {
        #region Execution

        // execute operation in place (source == result)
        void Execute();
        /// <summary>
        /// The result is passed by ref, so the implementation may assign a different Bitmap to the
        /// caller's variable. Read the variable after the call rather than a copy taken before it.
        /// </summary>
        void Execute(ref Bitmap result);
        void Execute(ref Bitmap result, Point resultOffset);

        // execute unary operation with unlimited roi
        void Execute(Bitmap source);
        // execute unary operation out of place
        void Execute(Bitmap source, Rectangle sourceRoi);
        void Execute(Bitmap source, ref Bitmap result);            
        // execute unary operation with full options
        void Execute(Bitmap source, Rectangle sourceRoi, ref Bitmap result, Point resultOffset);

        // execute binary operation in place (one source is empty, source2 == result or source1 == result)
        void Execute(Bitmap source1, Bitmap source2);
        void Execute(Bitmap source1, Bitmap source2, Size sourceSize, Point source1Offset, Point source2Offset);
        // execute binary operation out of place
        void Execute(Bitmap source1, Bitmap source2, ref Bitmap result);
        // execute binary operation with full options
        void Execute(Bitmap source1, Bitmap source2, Size sourceSize, Point source1Offset, Point source2Offset, ref Bitmap result, Point resultOffset);

        // fastbitmap versions
        // in place
        void Execute(ref FastBitmap result);
        void Execute(ref FastBitmap result, Point resultOffset);

        // execute unary operation with unlimited roi
        void Execute(FastBitmap source);
        // execute unary operation out offf place
        void Execute(FastBitmap source, Rectangle sourceRoi);
        void Execute(FastBitmap source1, ref FastBitmap result);
        // execute unary operation with full options
        void Execute(FastBitmap source1, Rectangle sourceRoi, ref FastBitmap result, Point resultOffset);

        // execute binary operation in place (one source is empty, source2 == result or source1 == result)
        void Execute(FastBitmap source1, FastBitmap source2);
        void Execute(FastBitmap source1, FastBitmap source2, Size sourceSize, Point source1Offset, Point source2Offset);
        // execute binary operation out of place
        void Execute(FastBitmap source1, FastBitmap source2, ref FastBitmap result);
        // execute binary operation with full options
        void Execute(FastBitmap source1, FastBitmap source2, Size sourceSize, Point source1Offset, Point source2Offset, ref FastBitmap result, Point resultOffset);

        // execute binary operation - base version
        void Execute(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset);
        #endregion

        #region Properties

        ImageOpOperandsType OperandsType {
            get;
        }

        ImageOpResultType ResultType {
            get;
        }

        ImageOpResultMode SupportedResultModes {            // defines what execution modes are available (on/of place)
            get;
        }

        ImageOpOperationType OperationType {
            get;
        }

        ImageOpResultMode ResultMode {                      // defines what execution mode to use (on/of place)
            get; set;
        }
        #endregion
    }
}

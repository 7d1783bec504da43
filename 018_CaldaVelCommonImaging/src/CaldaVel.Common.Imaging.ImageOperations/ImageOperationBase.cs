using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	/// <summary>
	/// Wraps ExecuteImpl with overloads for Bitmap and FastBitmap. They lock or fetch the pixel
	/// data, fill in an empty ROI, create a result when the operation returns an image, and
	/// validate operands and the result offset before the implementation runs.
	/// </summary>
	public abstract class ImageOperationBase : IImageOperation
	{
        #region IImageOperation Members
        public abstract ImageOpOperandsType OperandsType
        {
            get;
        }

        public abstract ImageOpResultType ResultType
        {
            get;
        }

        public abstract ImageOpOperationType OperationType
        {
            get;
        }

        /// <summary>
        /// Executes this image operation on the specified source image or image pair.
        /// If a result image type is supported, the result image will be returned (in place, or
        /// out of place depending on the ResultMode).
        /// </summary>
        /// <param name="source1">The source image 1. For binary operations, this is the 
        /// first operand. For unary operations, this is the only source bitmap operand. For
        /// non image operations, this is ignored.</param>
        /// <param name="source2">The source image 2. For binary operations, this is the
        /// second operand.</param>
        /// <param name="sourceSize">The source roi size. This is the only roi considered.
        /// If Empty, the full image is used (No roi). For non-image operations, this is ignored.</param>
        /// <param name="source1Offset">The offset of the source roi. For non-image operations this is ignored.</param>
        /// <param name="source2Offset">The offset of the source2 roi. For non-image operations this is ignored.</param>
        /// <param name="result">The result bitmap. If this is null, the result is available as the
        /// return value of this method (only if the result type includes 'Image').</param>
        /// <param name="resultOffset">The result offset. For non-image operations this is ignored.</param>
        public abstract void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset);
        #endregion

        #region Execution Wrapper Methods

        /// <summary>
        /// Special case operation execution where no sources have to be specified.
        /// </summary>
        public void Execute()
        {
            // The casts pick the Bitmap overload. A bare null would be ambiguous between the
            // Bitmap and FastBitmap overloads. This path throws for operations whose ResultType is
            // Image, since it has nowhere to return a result.
            this.Execute((Bitmap)null, (Bitmap)null, Size.Empty, Point.Empty, Point.Empty);
        }

        /// <summary>
        /// Special case operation execution where only a result needs to be specified, but no source
        /// images are given.
        /// </summary>
        /// <param name="result"></param>
        public void Execute(ref Bitmap result)
        {
            // The ref Bitmap argument's type is enough to select the Bitmap overload, so no casts
            // are needed here.
            this.Execute(null, null, Size.Empty, Point.Empty, Point.Empty, ref result, Point.Empty);
        }

        /// <summary>
        /// Special case operation execution where only a result needs to be specified, but no source
        /// images are given.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="resultOffset"></param>
        public void Execute(ref Bitmap result, Point resultOffset)
        {
            this.Execute(null, null, Size.Empty, Point.Empty, Point.Empty, ref result, resultOffset);
        }

        #region Wrappers for a single source

        public void Execute(Bitmap source)
        {
            this.Execute(source, null, Size.Empty, Point.Empty, Point.Empty);
        }

        public void Execute(Bitmap source, Rectangle sourceRoi)
        {
            // The ROI location becomes source1's offset, and its size the ROI size; source2 is
            // absent.
            Execute(source, null, sourceRoi.Size, sourceRoi.Location, Point.Empty);
        }

        public void Execute(Bitmap source, ref Bitmap result)
        {
            this.Execute(source, null, Size.Empty, Point.Empty, Point.Empty, ref result, Point.Empty);
        }

        public void Execute(Bitmap source, Rectangle sourceRoi, ref Bitmap result, Point resultOffset)
        {
            // The ROI selects the source area, and resultOffset places it in the result.
            this.Execute(source, null, sourceRoi.Size, sourceRoi.Location, Point.Empty, ref result, resultOffset);
        }

        #endregion
        #region Wrappers for a double source

        public void Execute(Bitmap source1, Bitmap source2)
		{
            this.Execute(source1, source2, Size.Empty, Point.Empty, Point.Empty);	
		}

        public void Execute(Bitmap source1, Bitmap source2, Size sourceSize, Point source1Offset, Point source2Offset)
        {
            // This overload gives the caller no way to receive a result, so operations that must
            // produce an image are rejected up front.
            if (this.ResultType == ImageOpResultType.Image)
            {
                throw new CaldaVelException("Image operation '{0}' expects to return a result image", new object[] { this.GetType().ToString() });
            }

            Bitmap result = null;
            this.Execute(source1, source2, sourceSize, source1Offset, source2Offset, ref result, Point.Empty);

            // Any image produced here has no owner, so it is disposed before throwing to avoid
            // leaking it.
            if (result != null)
            {
                result.Dispose();
                result = null;
                throw new CaldaVelException("Image operation '{0}' with a non-image result type returned an image result", new object[] { this.GetType().ToString() });
            }
        }

        public void Execute(Bitmap source1, Bitmap source2, ref Bitmap result)
        {
            this.Execute(source1, source2, Size.Empty, Point.Empty, Point.Empty, ref result, Point.Empty);
        }

        public void Execute(Bitmap source1, Bitmap source2, Size sourceSize, Point source1Offset, Point source2Offset, ref Bitmap result, Point resultOffset)
        {
            BitmapData source1Bits = null;
            BitmapData source2Bits = null;
            BitmapData resultBits = null;

            try
            {
                if (source1 != null)
                {
                    // The whole image is locked in its own pixel format. The ROI is applied only
                    // through the offsets and size passed to ExecuteImpl, not through the lock
                    // rectangle.
                    source1Bits = source1.LockBits(new Rectangle(Point.Empty, source1.Size), ImageLockMode.ReadWrite,
                        source1.PixelFormat);
                }

                if (source2 != null)
                {
                    // Passing the same bitmap as both operands reuses the first lock, because a
                    // second LockBits on a bitmap that is already locked fails.
                    if (source2 == source1)
                    {
                        source2Bits = source1Bits;
                    }
                    else
                    {
                        source2Bits = source2.LockBits(new Rectangle(Point.Empty, source2.Size), ImageLockMode.ReadWrite,
                            source2.PixelFormat);
                    }
                }

                // sourceSize must be resolved here, before CreateResultBitmap sizes the result
                // from it. The later check inside Execute(BitmapData, ...) then finds a non-empty
                // size and changes nothing.
                if (source1Bits != null || source2Bits != null)
                {
                    this.ValidateSourceRoi(source1Bits, source2Bits, ref sourceSize, source1Offset, source2Offset);
                }

                #region Determine the result bits
                if (result != null)
                {
                    // A result that is also a source shares that source's lock for the same
                    // reason, so an in-place call works on one locked buffer.
                    if (result == source1)
                    {
                        resultBits = source1Bits;
                    }
                    else if (result == source2)
                    {
                        resultBits = source2Bits;
                    }
                    else
                    {
                        resultBits = result.LockBits(new Rectangle(Point.Empty, result.Size), ImageLockMode.ReadWrite,
                            result.PixelFormat);
                    }
                }
                else if (this.ResultType == ImageOpResultType.Image)
                {
                    // Only do this if we're really expecting an out of bounds result (e.g. not a ROI only operation)
                    result = this.CreateResultBitmap(source1, source1Bits, source2, source2Bits, sourceSize, resultOffset);
                    resultBits = result.LockBits(new Rectangle(Point.Empty, result.Size), ImageLockMode.ReadWrite,
                            result.PixelFormat);
                }
                #endregion

                this.Execute(source1Bits, source2Bits, sourceSize, source1Offset, source2Offset, resultBits, resultOffset);
            }
            finally
            {
                // Unlocking in finally releases every lock even when validation or ExecuteImpl
                // throws.
                if (source1Bits != null)
                {
                    source1.UnlockBits(source1Bits);
                }

                // Shared BitmapData objects are unlocked once only; these checks mirror the
                // aliasing above, so each distinct lock is released exactly once.
                if (source2Bits != null && source2Bits != source1Bits)
                {
                    source2.UnlockBits(source2Bits);
                }

                if (resultBits != null && resultBits != source2Bits && resultBits != source1Bits)
                {
                    result.UnlockBits(resultBits);
                }
            }

        }
        #endregion
        #region Wrappers for a FastBitmap source

        /// <summary>
        /// Special case operation execution where only a result needs to be specified, but no source
        /// images are given.
        /// </summary>
        /// <param name="result"></param>
        public void Execute(ref FastBitmap result)
        {
            this.Execute(null, null, Size.Empty, Point.Empty, Point.Empty, ref result, Point.Empty);
        }

        /// <summary>
        /// Special case operation execution where only a result needs to be specified, but no source
        /// images are given.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="resultOffset"></param>
        public void Execute(ref FastBitmap result, Point resultOffset)
        {
            this.Execute(null, null, Size.Empty, Point.Empty, Point.Empty, ref result, resultOffset);
        }

        public void Execute(FastBitmap source)
        {
            this.Execute(source, null, Size.Empty, Point.Empty, Point.Empty);
        }

        public void Execute(FastBitmap source, Rectangle sourceRoi)
        {
            Execute(source, null, sourceRoi.Size, sourceRoi.Location, Point.Empty);
        }

        public void Execute(FastBitmap source, ref FastBitmap result)
        {
            this.Execute(source, null, Size.Empty, Point.Empty, Point.Empty, ref result, Point.Empty);
        }

        public void Execute(FastBitmap source, Rectangle sourceRoi, ref FastBitmap result, Point resultOffset)
        {
            this.Execute(source, null, sourceRoi.Size, sourceRoi.Location, Point.Empty, ref result, resultOffset);
        }

        public void Execute(FastBitmap source1, FastBitmap source2)
        {
            this.Execute(source1, source2, Size.Empty, Point.Empty, Point.Empty);
        }

        public void Execute(FastBitmap source1, FastBitmap source2, Size sourceSize, Point source1Offset, Point source2Offset)
        {
            if (this.ResultType == ImageOpResultType.Image)
            {
                throw new CaldaVelException("Image operation '{0}' expects to return a result image", new object[] { this.GetType().ToString() });
            }

            FastBitmap result = null;
            this.Execute(source1, source2, sourceSize, source1Offset, source2Offset, ref result, Point.Empty);

            if (result != null)
            {
                result.Dispose();
                result = null;
                throw new CaldaVelException("Image operation '{0}' with a non-image result type returned an image result", new object[] { this.GetType().ToString() });
            }
        }

        public void Execute(FastBitmap source1, FastBitmap source2, ref FastBitmap result)
        {
            this.Execute(source1, source2, Size.Empty, Point.Empty, Point.Empty, ref result, Point.Empty);
        }

        public void Execute(FastBitmap source1, FastBitmap source2, Size sourceSize, Point source1Offset, Point source2Offset, ref FastBitmap result, Point resultOffset)
        {
            BitmapData source1Bits = null;
            BitmapData source2Bits = null;
            BitmapData resultBits = null;

            if (source1 != null)
            {
                // FastBitmap exposes its data without a LockBits call, so this path needs no lock,
                // no unlock and no aliasing checks.
                source1Bits = source1.Bits;
            }

            if (source2 != null)
            {
                source2Bits = source2.Bits;
            }

            if (source1Bits != null || source2Bits != null)
            {
                this.ValidateSourceRoi(source1Bits, source2Bits, ref sourceSize, source1Offset, source2Offset);
            }

            #region Determine the result bits
            if (result != null)
            {
                resultBits = result.Bits;
            }
            else if (this.ResultType == ImageOpResultType.Image)
            {
                // Like the Bitmap path, a result is only created when none is passed in and the
                // operation returns an image. The caller receives it through the ref parameter.
                result = this.CreateResultFastBitmap(source1, source1Bits, source2, source2Bits, sourceSize, resultOffset);
                resultBits = result.Bits;
            }
            #endregion

            this.Execute(source1Bits, source2Bits, sourceSize, source1Offset, source2Offset, resultBits, resultOffset);
        }		
#endregion
		
		/// <summary>
		/// Validates source bits and result bits and calls the implementation. The
		/// bits don't need to be locked (Bits[Roi]Lock properties are ignored),
		/// because FastBitmap.Bits is used anyway to pass the actual data pointers.
		/// </summary>
		/// <param name="source1">The source1 bits. Can be null for a non-image operation (where OperandsType == OperandsType.Other)</param>
		/// <param name="source2">The source2 bits. Can be null for a unary operation or a non-image operation (where OperandsType == OperandsType.Other).</param>
		/// <param name="sourceSize"></param>
		/// <param name="source1Offset"></param>
		/// <param name="source2Offset"></param>
		/// <param name="result">The result image bits.</param>
		/// <param name="resultOffset"></param>
		public void Execute(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
            // Bits passed in directly get the same empty-ROI resolution as the wrapper overloads.
            if (this.OperandsType != ImageOpOperandsType.Other)
            {
                this.ValidateSourceRoi(source1, source2, ref sourceSize, source1Offset, source2Offset);
            }

            #region Validate that all operand bits are specified
            if (this.OperandsType != ImageOpOperandsType.Other)
            {
                // Unary operations need only source1, and Binary ones need both. Operations with
                // OperandsType Other skip source checks entirely.
                if (source1 == null || (this.OperandsType == ImageOpOperandsType.Binary && source2 == null))
                {
                    throw new CaldaVelException("One or more source image operands are missing for image operation '{0}'", new object[] { this.GetType().ToString() });
                }
            }
            #endregion

            if (result == null && this.ResultType == ImageOpResultType.Image)
            {
                throw new CaldaVelException("Result image is missing for image operation '{0}'", new object[] { this.GetType().ToString() });
            }

            #region Validate result offset if specified and in place

            if (result != null)
            {
                // Both offset coordinates must satisfy 0 <= offset < dimension. Only the offset is
                // checked here, not whether the ROI fits in the result.
                if (resultOffset.X >= result.Width || resultOffset.Y >= result.Height || resultOffset.X < 0 || resultOffset.Y < 0)
                {
                    throw new CaldaVelException("Result offset ({0},{1}) out of range for result image with size ({2},{3}) for image operation {4}", new object[] { resultOffset.X, resultOffset.Y, result.Width, result.Height, this.GetType().ToString() });
                }
            }

            #endregion

            #region Execute the implementation
            this.ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
            #endregion 
        }
        #endregion

        #region Result Modes

        public virtual ImageOpResultMode SupportedResultModes
        {
            get { return ImageOpResultMode.None; }
        }

        private ImageOpResultMode m_ResultMode = ImageOpResultMode.OutOfPlace;
        public ImageOpResultMode ResultMode
        {
            get { return m_ResultMode; }
            set
            {
                // InPlace and OutOfPlace are combinable flags, but the mode must be exactly one of
                // them.
                if (value == (ImageOpResultMode.InPlace | ImageOpResultMode.OutOfPlace))
                {
                    throw new CaldaVelException("ImageOperationBase: ResultMode cannot be set to multiple values ({0})", new object[] { value });
                }

                // The value must share a flag with SupportedResultModes. Because the base returns
                // None, every assignment throws unless a subclass overrides it. Assigning None
                // also always throws.
                if ((value & this.SupportedResultModes) == ImageOpResultMode.None)
                {
                    throw new CaldaVelException("ImageOperationBase: ResultMode {0} is not supported in image operation {1} (supported modes={2})", new object[]{value, GetType().ToString(), SupportedResultModes});
                }

                m_ResultMode = value;
            }
        }

        /// <summary>
        /// The result covers the ROI plus the result offset. For example, sourceSize 640x480 with
        /// resultOffset (10,20) gives a 650x500 result.
        /// </summary>
        protected virtual Size GetResultSize(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
        {
            Size result = sourceSize;
            result.Width += resultOffset.X;
            result.Height += resultOffset.Y;
            return result;
        }

        /// <summary>
        /// The result takes source1's pixel format, falling back to source2's. With no source at
        /// all, creating a result throws here, before any bitmap is allocated.
        /// </summary>
        protected virtual PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
        {
            PixelFormat result = PixelFormat.Undefined;
            if (source1 != null)
            {
                result = source1.PixelFormat;
            }
            else if (source2 != null)
            {
                result = source2.PixelFormat;
            }
            else
            {
                throw new CaldaVelException("One or more source image operands are missing for image operation '{0}'", new object[] { this.GetType().ToString() });
            }

            return result;
        } 
        #endregion

        /// <summary>
        /// The temporary bitmap matches the full dimensions and format of the locked data, not any
        /// ROI within it.
        /// </summary>
        protected static FastBitmap CreateTemporaryBitmap(BitmapData source)
        {
            return CreateTemporaryBitmap(source.Width, source.Height, source.PixelFormat);
        }

        protected static FastBitmap CreateTemporaryBitmap(int width, int height, PixelFormat pixelFormat)
        {
            return new FastBitmap(width, height, pixelFormat);
        }

        #region Utility Methods
        /// <summary>
        /// For unary operations, source2Bits are ignored. If the source ROI size is
        /// empty, it will be updated as follows:
        /// 1) If source1BitsLocked does != null: sourceSize = source1Bits.Width/Height
        /// 2) Else if source2BitsLocked does != null: sourceSize = source2Bits.Width/Height
        /// 3) Otherwise an exception is thrown.
        /// Note that BitmapData.Width and BitmapData.Height are the bitmap dimensions, but
        /// may not be the actual image dimensions if an ROI is set. Use Bmp[Roi]Width and
        /// Bmp[Roi]Height properties if only this roi is of interest.
        /// </summary>
        /// <param name="source1Bits"></param>
        /// <param name="source2Bits"></param>
        /// <param name="sourceSize"></param>
        /// <param name="source1Offset"></param>
        /// <param name="source2Offset"></param>
        private void ValidateSourceRoi(BitmapData source1, BitmapData source2, ref Size sourceSize, Point source1Offset, Point source2Offset)
        {
            // If no roi is specified, use complete source image
            if (sourceSize.IsEmpty)
            {
                // An empty size (width and height both zero) becomes the rest of the image past
                // the offset. For example, 640x480 with offset (100,50) gives 540x430. Only
                // source1's offset is used when source1 is present. A size with just one zero
                // dimension is not empty and is kept.
                if (source1 != null)
                {
                    sourceSize.Width = source1.Width - source1Offset.X;
                    sourceSize.Height = source1.Height - source1Offset.Y;
                }
                else if (source2 != null)
                {
                    sourceSize.Width = source2.Width - source2Offset.X;
                    sourceSize.Height = source2.Height - source2Offset.Y;
                }
                else
                {
                    throw new CaldaVelException("One or more source image operands are missing for image operation '{0}'", new object[] { this.GetType().ToString() });
                }
            }
        }

        private Bitmap CreateResultBitmap(Bitmap source1, BitmapData sourceBits1, Bitmap source2, BitmapData sourceBits2, Size sourceSize, Point resultOffset)
        {
            Size resultSize = this.GetResultSize(sourceBits1, sourceBits2, sourceSize, resultOffset);
            PixelFormat resultPixelFormat = this.GetResultPixelFormat(sourceBits1, sourceBits2, sourceSize, resultOffset);

            Bitmap result = new Bitmap(resultSize.Width, resultSize.Height, resultPixelFormat);
            Bitmap preferredSource = (source1 != null) ? source1 : source2;

            // A missing source is only an error for image operands. An Other operation may create
            // a result without a source, and then no palette copy or resolution copy takes place.
            if (this.OperandsType != ImageOpOperandsType.Other && preferredSource == null)
            {
                throw new CaldaVelException("One or more source image operands are missing for image operation '{0}'", new object[] { this.GetType().ToString() });
            }

            // An indexed result needs a palette. It copies the source palette when the source is
            // also 8bpp indexed; otherwise it gets a grayscale ramp.
            if (result.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                if (preferredSource != null && preferredSource.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    ColorPalette preferredPalette = preferredSource.Palette;
                    ColorPalette palette = result.Palette;

                    // The loop is bounded by both 256 and the source palette length, so a shorter
                    // source palette leaves the remaining entries as created.
                    for (int i = 0; i < 256 && i < preferredPalette.Entries.Length; i++)
                    {
                        palette.Entries[i] = preferredPalette.Entries[i];
                    }

                    // Bitmap.Palette returns a copy, so the edited palette only takes effect once
                    // it is assigned back.
                    result.Palette = palette;
                }
                else
                {
                    ColorPalette palette = result.Palette;
                    for (int i = 0; i < 256; i++)
                    {
                        // standard palette for "normal" grayscale images where black=0
                        palette.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    result.Palette = palette;
                }
            }
            // result was just created, so we have to copy source resolution (if it has one: a bitmap made anew has none under Mono)
            if (preferredSource != null && preferredSource.HorizontalResolution > 0 && preferredSource.VerticalResolution > 0)
            {
                result.SetResolution(preferredSource.HorizontalResolution, preferredSource.VerticalResolution);
            }

            return result;
        }

        private FastBitmap CreateResultFastBitmap(FastBitmap source1, BitmapData sourceBits1, FastBitmap source2, BitmapData sourceBits2, Size sourceSize, Point resultOffset)
        {
            Size resultSize = this.GetResultSize(sourceBits1, sourceBits2, sourceSize, resultOffset);
            PixelFormat resultPixelFormat = this.GetResultPixelFormat(sourceBits1, sourceBits2, sourceSize, resultOffset);

            FastBitmap result = new FastBitmap(resultSize.Width, resultSize.Height, resultPixelFormat);
            FastBitmap preferredSource = (source1 != null) ? source1 : source2;

            // Unlike the Bitmap path, this throws whenever both sources are null, whatever the
            // OperandsType.
            if (preferredSource == null)
            {
                throw new CaldaVelException("One or more source image operands are missing for image operation '{0}'", new object[] { this.GetType().ToString() });
            }

            // result was just created, so we have to copy source resolution
            result.SetResolution(preferredSource.HorizontalResolution, preferredSource.VerticalResolution);

            return result;
        } 
        #endregion
    }
}

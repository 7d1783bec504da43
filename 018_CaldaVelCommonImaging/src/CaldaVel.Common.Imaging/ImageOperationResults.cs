using System.Drawing;

using CaldaVel.Common.Imaging.ImageOperations;

namespace CaldaVel.Common.Imaging
{
	/// <summary>
	/// <c>Execute(..., out result)</c> forms of the image operations: the result is always a new image.
	/// (C# does not allow them beside the <c>ref</c> forms on <see cref="ImageOperationBase"/> itself.)
	/// </summary>
	public static class ImageOperationResults
	{
		public static void Execute(this ImageOperationBase operation, out Bitmap result)
		{
			// An out parameter must be assigned before it can be passed by ref. Passing null hands
			// the ref form no target, so the result is always a new image rather than one supplied
			// by the caller.
			result = null;
			operation.Execute(ref result);
		}

		public static void Execute(this ImageOperationBase operation, out FastBitmap result)
		{
			result = null;
			operation.Execute(ref result);
		}

		public static void Execute(this ImageOperationBase operation, Bitmap source, out Bitmap result)
		{
			result = null;
			operation.Execute(source, ref result);
		}

		public static void Execute(this ImageOperationBase operation, FastBitmap source, out FastBitmap result)
		{
			result = null;
			operation.Execute(source, ref result);
		}

		public static void Execute(this ImageOperationBase operation, Bitmap source1, Bitmap source2, out Bitmap result)
		{
			result = null;
			operation.Execute(source1, source2, ref result);
		}

		public static void Execute(this ImageOperationBase operation, FastBitmap source1, FastBitmap source2, out FastBitmap result)
		{
			result = null;
			operation.Execute(source1, source2, ref result);
		}
	}
}

/*
 * Copies a document region's image into a field, and provides static helpers that crop a clamped
 * rectangle from a document image and run a bitmap through a chain of image processors.
 * ExtractField and ExtractClipRaw lock the DocumentImage while reading its bitmap.
 * ProcessImageClip disposes each input bitmap after its processor returns, so a clip must not be
 * used after it is passed in.
 */
using System.Drawing;
using System.Reflection;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
	[Obfuscation(Exclude=true)]
	sealed class ImageExtractor : IFieldExtractor
	{
		public ImageExtractor(CaldaVel.Common.ISettingCollection settings)
		{

		}


		public void QueueCaptures(IDocument document, Field libraryField)
		{

		}

		/// <summary>
		/// When the region is missing, this is recorded in the audit and the field is left
		/// unchanged. Otherwise the field gets a clone of the bitmap with reliability 0.9, data
		/// source Report, and the image as a reference.
		/// </summary>
		public void ExtractField(IDocument document, DocumentField documentField, IAuditEntry audit)
		{
			var docImage = document.GetRegion(documentField.LibraryField.Region);

			audit.SetPropertyValue(Audit.IsNull, docImage == null);

			if (docImage == null)
			{
				return;
			}

			lock (docImage)
			{
				documentField.Value = docImage.Bitmap.Clone();
			}

			documentField.Reliability = 0.9;
			documentField.DataSource = TransactionDocument.DocumentDataSource.Report;
			documentField.References.Add(docImage);
		}

		/// <summary>
		/// Clamps rect to the bitmap before cloning. Negative X or Y become 0, and the width or
		/// height is cut so the rectangle ends at the bitmap edge; X=90 with Width=20 on a bitmap
		/// 100 wide gives Width=10.
		/// </summary>
		internal static Bitmap ExtractClipRaw(DocumentImage docImage, Rectangle rect)
		{
			lock (docImage)
			{

				if (rect.Y < 0)
				{
					rect.Y = 0;
				}

				if (rect.Y >= docImage.Bitmap.Height)
				{
					rect.Y = docImage.Bitmap.Height - rect.Height;
				}

				if (rect.X < 0)
				{
					rect.X = 0;
				}

				if (rect.X >= docImage.Bitmap.Width)
				{
					rect.X = docImage.Bitmap.Width - rect.Width;
				}

				if (rect.X + rect.Width > docImage.Bitmap.Width)
				{
					rect.Width = docImage.Bitmap.Width - rect.X;
				}

				if (rect.Y + rect.Height > docImage.Bitmap.Height)
				{
					rect.Height = docImage.Bitmap.Height - rect.Y;
				}

				return docImage.Bitmap.Clone(rect, docImage.Bitmap.PixelFormat);
			}
		}

		/// <summary>
		/// Applies the processes in order, feeding each output into the next. A process whose
		/// instance is not an IImageProcessor is logged and skipped, leaving the clip as it was.
		/// </summary>
		internal static Bitmap ProcessImageClip(IDocument document, Bitmap clip, ImageProcess[] imageProcesses)
		{
			foreach (var process in imageProcesses)
			{
				var imageProcessor = process.Processor.Instance as IImageProcessor;

				if (imageProcessor == null)
				{
					Log.Error("No valid extractor for processor [{0}]", process.Processor.Name);
				}
				else
				{
					clip = ProcessImageClip(document, clip, imageProcessor, process.Processor.Settings);
				}
			}

			return clip;
		}

		/// <summary>
		/// The input clip is disposed after Execute, and the returned bitmap becomes the caller's
		/// clip.
		/// </summary>
		internal static Bitmap ProcessImageClip(IDocument document, Bitmap clip, IImageProcessor imageProcessor, CaldaVel.Common.ISettingCollection settings)
		{
			var oldClip = clip;
			var newClip = imageProcessor.Execute(settings, clip);
			oldClip.Dispose();

			return newClip;
		}
	}
}

// Stand-in for Telerik UI for WinForms' PDF viewer (Telerik.WinControls.PdfViewer.dll), which no registry serves:
// a viewer that draws a RadFixedDocument's pages with GDI+ and prints them, and the print preview dialog over the
// WinForms PrintPreviewControl, with the named parts that programs customise.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Telerik.Windows.Documents.Fixed.Model;
using HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment;

namespace Telerik.WinControls.UI
{
	/// <summary>Shows the pages of a fixed document, one under the other, and prints them.</summary>
	public class RadPdfViewer : ScrollableControl, IPrintable
	{
		private RadFixedDocument m_Document;

		public RadPdfViewer()
		{
			AutoScroll = true;
			DoubleBuffered = true;
			BackColor = Color.Gray;
		}

		public string ThemeName { get; set; }

		/// <summary>The document shown.</summary>
		public RadFixedDocument Document
		{
			get { return m_Document; }
			set
			{
				m_Document = value;
				int height = 0, width = 0;
				if (value != null)
				{
					foreach (RadFixedPage page in value.Pages)
					{
						height += (int)page.Size.Height + 10;
						width = Math.Max(width, (int)page.Size.Width);
					}
				}
				AutoScrollMinSize = new Size(width, height);
				Invalidate();
			}
		}

		public void LoadDocument(RadFixedDocument document) { Document = document; }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (m_Document == null) return;
			float y = AutoScrollPosition.Y;
			foreach (RadFixedPage page in m_Document.Pages)
			{
				e.Graphics.ResetTransform();
				e.Graphics.TranslateTransform(AutoScrollPosition.X, y);
				e.Graphics.FillRectangle(Brushes.White, 0, 0, (float)page.Size.Width, (float)page.Size.Height);
				DrawPage(e.Graphics, page);
				y += (float)page.Size.Height + 10;
			}
		}

		/// <summary>Draws a page's content in page units (1/96 inch) on the graphics.</summary>
		public static void DrawPage(Graphics g, RadFixedPage page)
		{
			foreach (PositionedElement element in page.Content)
			{
				RectangleF r = new RectangleF((float)element.Position.X, (float)element.Position.Y, (float)element.Size.Width, (float)element.Size.Height);
				ImageElement image = element as ImageElement;
				if (image != null)
				{
					using (MemoryStream stream = new MemoryStream(image.Source.Data))
					using (Image bitmap = Image.FromStream(stream))
					{
						g.DrawImage(bitmap, r);
					}
					continue;
				}
				BlockElement block = (BlockElement)element;
				if (block.Block.BackgroundColor != null && block.Block.BackgroundColor.ToColor().A > 0)
				{
					using (Brush brush = new SolidBrush(block.Block.BackgroundColor.ToColor())) g.FillRectangle(brush, r);
				}
				if (string.IsNullOrEmpty(block.Block.Text)) continue;
				var props = block.Block.TextProperties;
				FontStyle style = (props.IsBold ? FontStyle.Bold : FontStyle.Regular) | (props.IsItalic ? FontStyle.Italic : FontStyle.Regular);
				using (Font font = new Font(props.FontFamily, (float)props.FontSize, style, GraphicsUnit.Pixel))
				using (Brush brush = new SolidBrush(block.Block.GraphicProperties.FillColor.ToColor()))
				using (StringFormat format = new StringFormat())
				{
					format.Alignment = block.Block.HorizontalAlignment == HorizontalAlignment.Center ? StringAlignment.Center
						: block.Block.HorizontalAlignment == HorizontalAlignment.Right ? StringAlignment.Far : StringAlignment.Near;
					g.DrawString(block.Block.Text, font, brush, r, format);
				}
			}
		}

		int IPrintable.BeginPrint(RadPrintDocument sender, PrintEventArgs args)
		{
			return m_Document != null ? m_Document.Pages.Count : 0;
		}

		bool IPrintable.PrintPage(int pageNumber, RadPrintDocument sender, PrintPageEventArgs args)
		{
			if (m_Document == null || pageNumber > m_Document.Pages.Count) return false;
			RadFixedPage page = m_Document.Pages[pageNumber - 1];
			// Page units are 1/96 inch; printer units are 1/100 inch: fit the page into the margins.
			float scale = Math.Min(args.MarginBounds.Width / (float)page.Size.Width, args.MarginBounds.Height / (float)page.Size.Height);
			args.Graphics.TranslateTransform(args.MarginBounds.Left, args.MarginBounds.Top);
			args.Graphics.ScaleTransform(scale, scale);
			DrawPage(args.Graphics, page);
			return pageNumber < m_Document.Pages.Count;
		}

		bool IPrintable.EndPrint(RadPrintDocument sender, PrintEventArgs args) { return true; }
	}

	/// <summary>Previews and prints a <see cref="RadPrintDocument"/>.</summary>
	public class PdfPrintPreviewDialog : ShapedForm
	{
		private readonly RadGroupBox radGroupBoxPreview = new RadGroupBox { Name = "radGroupBoxPreview", HeaderText = "Preview", Location = new Point(180, 8), Size = new Size(600, 640) };
		private readonly RadGroupBox radGroupBoxSettings = new RadGroupBox { Name = "radGroupBoxSettings", HeaderText = "Settings", Location = new Point(8, 110), Size = new Size(160, 90) };
		private readonly RadGroupBox radGroupBoxOrientation = new RadGroupBox { Name = "radGroupBoxOrientation", HeaderText = "Orientation", Location = new Point(8, 210), Size = new Size(160, 70) };
		private readonly PrintPreviewControl printPreviewControl = new PrintPreviewControl { Name = "printPreviewControl", Dock = DockStyle.Fill, AutoZoom = true };
		private readonly RadButton radButtonPrint = new RadButton { Name = "radButtonPrint", Text = "Print", Location = new Point(8, 8), Size = new Size(160, 24) };
		private readonly RadButton radButtonCancel = new RadButton { Name = "radButtonCancel", Text = "Cancel", Location = new Point(8, 40), Size = new Size(160, 24), DialogResult = DialogResult.Cancel };
		private readonly RadLabel radLabelPaperSIze = new RadLabel { Name = "radLabelPaperSIze", Text = "Paper size", Location = new Point(8, 20) };
		private readonly RadLabel radLabelScale = new RadLabel { Name = "radLabelScale", Text = "Scale", Location = new Point(8, 45) };
		private readonly RadLabel radLabelCurrentPage = new RadLabel { Name = "radLabelCurrentPage", Text = "Page 1", Location = new Point(8, 290) };
		private readonly RadButton radButtonPrevious = new RadButton { Name = "radButtonPrevious", Text = "<", Location = new Point(8, 320), Size = new Size(40, 24) };
		private readonly RadButton radButtonNext = new RadButton { Name = "radButtonNext", Text = ">", Location = new Point(56, 320), Size = new Size(40, 24) };
		private readonly TrackBar radTrackBarPages = new TrackBar { Name = "radTrackBarPages", Location = new Point(8, 350), Minimum = 1, Maximum = 1 };
		private RadPrintDocument m_Document;

		public PdfPrintPreviewDialog()
		{
			radGroupBoxPreview.Controls.Add(printPreviewControl);
			radGroupBoxSettings.Controls.Add(radLabelPaperSIze);
			radGroupBoxSettings.Controls.Add(radLabelScale);
			Controls.AddRange(new Control[] { radGroupBoxPreview, radGroupBoxSettings, radGroupBoxOrientation, radButtonPrint, radButtonCancel,
				radLabelCurrentPage, radButtonPrevious, radButtonNext, radTrackBarPages });
			CancelButton = radButtonCancel;
			radButtonPrint.Click += delegate { if (m_Document != null) m_Document.Print(); DialogResult = DialogResult.OK; };
			radButtonPrevious.Click += delegate { if (printPreviewControl.StartPage > 0) printPreviewControl.StartPage--; };
			radButtonNext.Click += delegate { printPreviewControl.StartPage++; };
		}

		public PdfPrintPreviewDialog(RadPrintDocument printDocument) : this() { Document = printDocument; }

		/// <summary>The document previewed and printed.</summary>
		public RadPrintDocument Document
		{
			get { return m_Document; }
			set { m_Document = value; printPreviewControl.Document = value; }
		}
	}
}

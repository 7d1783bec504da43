using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace UVTMain.Panels
{
    /// <summary>
    /// The images page: a strip of all the document's images; the chosen one is shown large and can be zoomed
    /// with the mouse wheel.
    /// </summary>
    public class _resultsImages2 : UVPanel
    {
        private readonly FlowLayoutPanel thumbnails;
        private readonly ZoomablePictureBox picImage;

        public _resultsImages2()
        {
            thumbnails = new FlowLayoutPanel { Name = "thumbnails", Dock = DockStyle.Left, Width = 180, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            picImage = new ZoomablePictureBox { Name = "picImage", Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            Controls.Add(picImage);
            Controls.Add(thumbnails);
        }

        public override void SetResults(Document D, RuleOverrideResult OV_RESULTS)
        {
            thumbnails.Controls.Clear();
            // The large picture is reset so the check in the loop below shows the new document's
            // first image rather than the old one.
            picImage.Image = null;
            // Images without a bitmap get no thumbnail. The rest are listed by SortOrder.
            foreach (BasicImage image in D.AllImages(true).Where(i => i.Bmp != null).OrderBy(i => i.SortOrder))
            {
                var thumb = new PictureBox { Image = image.Bmp, Size = new Size(150, 100), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle, Tag = image };
                var label = new Label { Text = image.Side + " [" + image.Lighting + "]", AutoSize = true };
                // The handler reads the image from the clicked control's Tag, so each thumbnail
                // opens its own image.
                thumb.Click += (s, e) => picImage.Image = ((BasicImage)((Control)s).Tag).Bmp;
                thumbnails.Controls.Add(thumb);
                thumbnails.Controls.Add(label);
                // The first listed image is shown large until one is clicked. With no images the
                // picture stays empty.
                if (picImage.Image == null)
                    picImage.Image = image.Bmp;
            }
        }
    }
}

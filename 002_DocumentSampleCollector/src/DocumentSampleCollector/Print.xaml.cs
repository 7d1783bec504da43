/*
 * Shows a document sample's details and its front image under white light, and prints that panel.
 * Assigning Sample fills the labels and renders the image through a MemoryStream that the window
 * keeps open until Window_Closed disposes it.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DocumentSampleCollector
{
    public partial class Print : Window
    {
        /// <summary>
        /// Backs WhiteFrontImage. The BitmapImage is built without CacheOption.OnLoad, so it may
        /// still read this stream after EndInit, which is why the stream lives in a field.
        /// </summary>
        MemoryStream stream;
        IDocumentSample sample;

        public Print()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }

        internal IDocumentSample Sample
        {
            get { return sample; }
            set
            {
                sample = value;

                // The value must not be null, because the labels dereference it at once.
                SampleIdLabel.Content = string.Format("{0}", sample.Id);
                DocumentTypeLabel.Content = string.Format("{0}", sample.DocumentType);
                CaptureDateLabel.Content = string.Format("{0}", sample.Timestamp);
                ReaderLabel.Content = string.Format("{0}", sample.DocumentReader);

                // Picks the first image whose lighting is White and whose side is Front; if there
                // is none, the previous picture and stream stay in place.
                var image = sample.ImageDescriptions.FirstOrDefault(it => it.Lighting == "White" && it.Side == "Front");
                if (image != null)
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                        stream = null;
                    }
                    stream = new MemoryStream();

                    using (var ufImage = Sample.GetImage(image.Side, image.Lighting))
                    using (var fastBitmap = ufImage.ToBitmap())
                    {
                        fastBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                    }
                    // Rewound because Save leaves the position at the end, where the decoder would
                    // find no data.
                    stream.Position = 0;

                    BitmapImage src = new BitmapImage();
                    src.BeginInit();
                    src.StreamSource = stream;
                    src.EndInit();

                    WhiteFrontImage.Source = src;
                }
            }
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog dlg = new PrintDialog();
            if (dlg.ShowDialog() == true)
            {
                PrintPanel.LayoutTransform = new System.Windows.Media.ScaleTransform();
                // 96 device-independent units make one inch, so each side gets a one-inch margin
                // and 192 is taken from both printable dimensions; for example, 816 by 1056
                // becomes 624 by 864.
                PrintPanel.Margin = new Thickness(96);

                System.Windows.Size size = new System.Windows.Size(dlg.PrintableAreaWidth - 192, dlg.PrintableAreaHeight - 192);
                PrintPanel.Measure(size);
                PrintPanel.Arrange(new Rect(0, 0, size.Width, size.Height));

                dlg.PrintVisual(PrintPanel, "Print Sample");
                // Only the transform is cleared afterwards and the margin stays; the window closes
                // whether or not printing was confirmed.
                PrintPanel.LayoutTransform = null;
            }
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Shows one image at full size in a zoomable panel.
	/// </summary>
	public class ImageForm : Form
	{
		private readonly ImagePanel m_ImagePanel = new ImagePanel();

		/// <summary>
		/// Creates the window with the texts of the bundle.
		/// </summary>
		public ImageForm(ResourceBundle resources)
		{
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(800, 600);
			Text = resources["DemoApplication.ImageForm"];
			// Mirrors the layout when the bundle's culture reads right to left.
			RightToLeft = resources.RightToLeftCulture;

			// The panel fills the window, so resizing the window resizes the image area.
			m_ImagePanel.Dock = DockStyle.Fill;
			m_ImagePanel.SizeMode = ImagePanelSizeMode.ZoomToFit;
			Controls.Add(m_ImagePanel);
		}

		/// <summary>
		/// The image shown (the caller keeps it: it is not disposed with the window).
		/// </summary>
		public Bitmap Bitmap
		{
			get { return m_ImagePanel.OriginalBitmap; }
			set { m_ImagePanel.OriginalBitmap = value; }
		}
	}
}

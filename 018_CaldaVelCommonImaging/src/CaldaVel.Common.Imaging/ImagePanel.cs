using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CaldaVel.Common.Imaging
{
	/// <summary>
	/// A Windows Control that displays an image and includes member methods and properties
	///   to highlight and select regions within the image.
	/// </summary>
	public class ImagePanel : UserControl
	{

#region Fields (12) 

		private Bitmap m_Bitmap;
		private ImagePanelAlignment m_Alignment;
		// Image will be resized to fit display area...
		private ImagePanelSizeMode m_SizeMode = ImagePanelSizeMode.BestFit;
		private Size m_DisplayedSize = Size.Empty;

		private HighlightRegionCollection m_Regions = new HighlightRegionCollection();
		private Color m_SelectedColor = Color.FromArgb(20,40,80,100);
		private Color m_UnselectedColor = Color.FromArgb(30,100,80,40);
		
		private PointM m_DisplayOffset = PointM.Empty;
		private PointM m_SizeOffset = PointM.Empty;

#endregion Fields 

		private System.Windows.Forms.PictureBox pictureBox;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

#region Constructors (2) 

		public ImagePanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			pictureBox.DoubleClick += new EventHandler(this.DoubleClickHandler);
			pictureBox.Click += new EventHandler(this.ClickHandler);
			pictureBox.MouseUp += new MouseEventHandler(this.MouseUpHandler);
			pictureBox.MouseDown += new MouseEventHandler(this.MouseDownHandler);
			pictureBox.MouseMove += new MouseEventHandler(this.MouseMoveHandler);
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

#endregion Constructors 

#region Properties (13) 

		/// <summary>
		/// Get (not set) the size of the image displayed (if zoom modes are used or best fit then it
		///   may differ from the original Bitmap size).
		/// </summary>
		public Size DisplayedSize
		{
			get
			{
				if (pictureBox != null) return pictureBox.Size;
				else return System.Drawing.Size.Empty;
			}
		}

		/// <summary>
		/// Return list of regions as a HighlightRegionCollection.  Used to access HighlightRegion objects.
		/// </summary>
		public HighlightRegionCollection HighlightRegions
		{
			get{ return m_Regions; }
			set{ m_Regions = value;}
		}

		/// <summary>
		/// Note this bitmap cannot be accessed while the image is being edited - not even for painting.
		/// </summary>
		public Bitmap OriginalBitmap
		{
			get{return m_Bitmap;}
			set
			{
				m_Bitmap = value;
				if(m_Bitmap == null)
				{
					pictureBox.Image = null;
					return;
				}
				switch(m_SizeMode)
				{
					case ImagePanelSizeMode.AutoSize:
					{
						pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
						break;
					}
					case ImagePanelSizeMode.BestFit:
					{
						pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
						break;
					}
					case ImagePanelSizeMode.Normal:
					{
						pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
						AutoScrollMinSize = value.Size;
						break;
					}
				}
				RedrawPictureBox();
				pictureBox.Image = (Image)value;
			}
		}

		/// <summary>
		/// Return a PictureBox object.  Used to access directly - should not be necessary.
		/// </summary>
		public PictureBox PictureBox
		{
			get{ return pictureBox; }

		}

		/// <summary>
		/// Color to use to hightlight the selected HighlightRegion.
		/// </summary>
		public Color SelectedColor
		{
			get{ return m_SelectedColor; }
			set{ m_SelectedColor = value;}
		}

		/// <summary>
		/// Color to use to hightlight the unselected HighlightRegion.
		/// </summary>
		public Color UnselectedColor
		{
			get{ return m_UnselectedColor; }
			set{ m_UnselectedColor = value;}
		}

        /// <summary>
        /// It is recommended that one use the ImagePanel method AddHighlightRegion(name, rect) 
        ///   and access the returned HighlightRegion to change the values of the offsets.
        ///   However, because one may not be able to access the ImagePanel easily, it is made
        ///   public so the user may set the variable directly for new HighlightRegions.
        ///   This variable takes precedence over the static member of HighlightRegion
        ///   of the same name.
        /// </summary>
        public PointM SizeOffset
        {
            get { return m_SizeOffset; }
            set
            {
                m_SizeOffset = value;
                foreach (HighlightRegion hgrn in HighlightRegions)
                {
                    hgrn.SizeOffset = m_SizeOffset;
                    hgrn.Display();
                }
            }
        }

		/// <summary>
		/// Set or get the mode of automatic resizing the image when displayed.
		/// </summary>
		public ImagePanelSizeMode SizeMode
		{
			get{ return m_SizeMode; }
			set{ m_SizeMode = value;}
		}

		/// <summary>
		/// Set or get the alignment of the image when displayed.
		/// </summary>
		public ImagePanelAlignment Alignment
		{
			get{ return m_Alignment; }
			set{ m_Alignment = value;}
		}

#endregion Properties 

#region Methods (18) 

		// Public methods (6) 

		/// <summary>
		/// Associate a name with the specified rectangular region.
		/// </summary>
		/// <returns>An handle to the created data record.</returns>
		public HighlightRegion AddHighlightRegion(string name, RectangleM roi)
		{
            RectangleM adjustedRoi;
            if (pictureBox.Image != null)
            {
                adjustedRoi = new RectangleM(roi.Millimeters, Measure.MeasureUnit.Millimeter,
                    pictureBox.Image.HorizontalResolution, Measure.ResolutionUnit.DotsPerInch);
            }
            else
            {
                adjustedRoi = roi;
            }
			HighlightRegion hgrn = new HighlightRegion(name, adjustedRoi);
			hgrn.HighlightColor = m_UnselectedColor;
			hgrn.SizeOffset = m_SizeOffset;
			hgrn.DisplayOffset = m_DisplayOffset;
			m_Regions.Add(hgrn);
			pictureBox.Controls.Add(hgrn);
			hgrn.Display();
			return hgrn;
		}

		/// <summary>
		/// Associate a name with the specified pixel rectangular region.
		/// </summary>
		/// <returns>An handle to the created data record.</returns>
		public HighlightRegion AddHighlightRegion(string name, System.Drawing.Rectangle rect)
		{
			HighlightRegion hgrn = new HighlightRegion(name, rect);
			hgrn.HighlightColor = m_UnselectedColor;
			m_Regions.Add(hgrn);
			pictureBox.Controls.Add(hgrn);
			hgrn.Display();
			return hgrn;
		}

        /// <summary>
        /// Refreshes all the highlight regions so they display properly.
        /// </summary>
        public void RedrawHighlightRegions()
        {
            // Mark the rects to redraw
            foreach (Control c in pictureBox.Controls)
            {
                HighlightRegion hgrn = (HighlightRegion)c;
                if (hgrn != null)
                {
                    hgrn.Display();
                }
            }
        }

		/// <summary>
		/// Remove the data record with the associated name from the collection.
		/// </summary>
		public void RemoveHighlightRegion(string name)
		{
			pictureBox.Controls.Remove(m_Regions[name]);
			m_Regions.Remove(m_Regions[name]);
			Refresh();
		}

		/// <summary>
		/// Select the highlight region with the associated name (and unselect any others).
		/// </summary>
		public void SelectHighlightRegion(string name)
		{
			foreach(HighlightRegion hgrn in m_Regions)
			{
				if(hgrn.NameID == name)
				{
					hgrn.HighlightColor = m_SelectedColor;
					hgrn.BringToFront();
				}
				else if(hgrn.HighlightColor == m_SelectedColor)
				{
					hgrn.HighlightColor = m_UnselectedColor;
				}
			}
			RedrawHighlightRegions();
		}

        /// <summary>
        /// Return a copy of the extracted highlighted region.
        /// Extraction can be in terms of millimeters and would extract the outer millimeters also.
        /// </summary>
        /// <returns>A copy of the extracted region.</returns>
        public Bitmap ExtractHighlightRegion(string name)
        {
            HighlightRegion hgrn = m_Regions[name];
            if (hgrn == null) return null;
            Rectangle rect = hgrn.Rectangle;
            // if a pixel rect was not entered try the Roi.
            if (rect.IsEmpty) rect = new Rectangle(hgrn.Roi.Pixels.Location, hgrn.Roi.Pixels.Size);

            Bitmap pbBmp = (Bitmap)pictureBox.Image;
            // make sure coordinates are all within the image...
            if (rect.Y < 0) rect.Y = 0;
            if (rect.Y >= pbBmp.Height) rect.Y = pbBmp.Height - rect.Height;
            if (rect.X < 0) rect.X = 0;
            if (rect.X >= pbBmp.Width) rect.X = pbBmp.Width - rect.Width;
            if (rect.X + rect.Width > pbBmp.Width) rect.Width = pbBmp.Width - rect.X;
            if (rect.Y + rect.Height > pbBmp.Height) rect.Height = pbBmp.Height - rect.Y;
            // make sure rectangle is not negative...
            if (rect.Height <= 0 || rect.Width <= 0) return null;

            // do clone
            return this.OriginalBitmap.Clone(rect, pbBmp.PixelFormat);
        }

		// Private methods (12) 

		/// <summary>
		/// Returns the Bounding rectangle of the maximized image.
		/// </summary>
		private Rectangle BestFit(Image image, Rectangle container)
		{
			if(image == null)
				return Rectangle.Empty;
			// Compute best size rect with same aspect ratio as image...
			Rectangle rslt = container;
			// Check width first...
			float wdFactor = (float)container.Width/(float)image.Width;
			float htFactor = (float)container.Height/(float)image.Height;
			rslt.Height = (int)(image.Height * wdFactor + 0.5);
			if(rslt.Height > container.Height)
			{
				rslt.Height = container.Height;
				rslt.Width = (int)(image.Width * htFactor + 0.5);
			}
			return rslt;
		}

		/// <summary>
		/// Draw the image in the background of the picture box fitting it to regions.
		/// </summary>
		private void RedrawPictureBox()
		{
			if(m_SizeMode == ImagePanelSizeMode.BestFit)
			{
				Rectangle rect = BestFit(m_Bitmap, new Rectangle(Point.Empty, Size));
				pictureBox.Size = rect.Size;
			}
			if(m_Alignment == ImagePanelAlignment.Center)
			{
				Point loc = new Point((Width - pictureBox.Width) / 2,
					(Height - pictureBox.Height) / 2);
				if(loc.X < 0)
					loc.X = 0;
				if(loc.Y < 0)
					loc.Y = 0;
				pictureBox.Location = loc;
				if(pictureBox.Image != null)
					Refresh();
			}
			else if(m_Alignment == ImagePanelAlignment.UpperLeft)
				pictureBox.Location = Point.Empty;

			RedrawHighlightRegions();
		}

		private void DoubleClickHandler(object sender, System.EventArgs e)
		{
			OnDoubleClick(e);
		}

		private void ClickHandler(object sender, System.EventArgs e)
		{
			OnClick(e);
		}

		private void MouseUpHandler(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		private void MouseDownHandler(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		private void MouseMoveHandler(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		private void ImagePanel_Resize(object sender, EventArgs e)
		{
			RedrawPictureBox();
		}

		#region Windows Form Designer generated code 
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{  
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox.Location = new System.Drawing.Point(32, 40);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(50, 50);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// ImagePanel
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pictureBox});
			this.Name = "ImagePanel";
			this.Size = new System.Drawing.Size(424, 216);
			this.Resize += new EventHandler(this.ImagePanel_Resize);
			this.ResumeLayout(false);

		}

#endregion Windows Form Designer generated code 

#endregion Methods 
	}
}

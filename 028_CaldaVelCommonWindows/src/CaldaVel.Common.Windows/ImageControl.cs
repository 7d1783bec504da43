using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// Control extends System.Windows.Forms.Control to provide a modified
	/// image viewer.
	/// </summary>
	[ToolboxBitmap(typeof(ImageControl), "MiteTia.ico")]
	public class ImageControl : Control
	{
		// member variables
		private Bitmap m_Bitmap;
		/// <summary>
		/// Zoom is held as a scale factor, not a percent, so 0.1 to 20 means 10% to 2000%.
		/// AdjustZoom clamps every zoom passed through SetZoomAndOrigin to this range. AutoScale in
		/// OnPaint writes m_Zoom directly and does not go through the clamp.
		/// </summary>
		private const float MINZOOM = .1f;
		private const float MAXZOOM = 20;
		private bool m_AllowPanAndZoom = false;
		private ViewModeEnum m_ViewMode = ViewModeEnum.None;
		private bool m_DisplayHighlightRegions = false;
		private bool m_CombineHighlightRegions = false;
		private int m_HighlightRegionRotation = 0;
		private bool m_AutoScale = true;
		/// <summary>
		/// 1.0 means one bitmap pixel per client pixel. The Zoom property exposes this value times
		/// 100.
		/// </summary>
		private float m_Zoom = 1.0f;
		/// <summary>
		/// Each click multiplies the zoom by 1 + factor (left button, wheel up) or 1 - factor
		/// (right button, wheel down). With .33, a zoom of 100% becomes 133% or 67%.
		/// </summary>
		private float m_ZoomClickFactor = .33f;
		private bool m_IsPanning = false;
		private Cursor m_PanningCursor;
		private bool m_MouseDown = false;
		private bool m_SetFocusOnMouseEnter = true;
		private Cursor m_SelectCursor;
		// size of text (if any in Text property)
		private SizeF m_TextSize = SizeF.Empty;
		// Default control size
		private Size m_DefaultSize = new( 50, 50 );

		// A subset of this rectangle may be drawn, depending on the client
		// area of the control and the image size when AutoScale is set.
		// It is also a safe way to avoid GDI+ Exceptions.
		private Rectangle m_ImageRect = Rectangle.Empty;
		// where the image will begin to be drawn (usually Origin).
		// Don't confuse this with AutoScrollPosition, which is the scrolling
		// offset.  They will both likely have the same values if the image
		// boundaries are the same as the window's client boundaries (I think).
		private Point m_ImageOffset = Point.Empty;
		// Used locally to note where the cursor is clicked (in Image coords).
		// It is used for panning when the view mode is PanAndZoom.
		// It is used to determine HighlightRegion rectangle upper-left corner
		// offset when moving an existing HighlightRegion.
		private Size m_ImageClickOffset = Size.Empty;	
		// It would be possible to implement floating point zoom directly
		// without using GDI+ ScaleTransform, but it would be more complicated.
		// It's going to be easier to just use what GDI+ already provides.  It
		// probably won't matter that floating point zoom isn't supported, plus
		// it might always show the image better.
		private HighlightRegionCollection m_HighlightRegionCollection = new HighlightRegionCollection();
		// the region the cursor is placed in when the left mouse button is
		// down and the view mode is HighlightRegion and there are no highlight
		// regions to drag around.
		private Rectangle m_RubBandRect = Rectangle.Empty;
		// the location where the mouse left button is pressed when the view
		// mode is HighlightRegion and there are no highlight regions to drag
		// around.
		private Point m_RubBandPt1 = Point.Empty;
		private Color m_HighlightColor = Color.Transparent;
		private Color m_HighlightBorderColor = Color.Black;
		private int m_HighlightAlphaLevel = 128;
		private int m_HighlightRegionProximity = 10;
		private HighlightRegion m_HrMove = null;
		private BorderStyle m_BorderStyle = BorderStyle.None;
		/// <summary>
		/// These are Win32 window style bits set in CreateParams. WS_EX_CLIENTEDGE gives the sunken
		/// Fixed3D edge and WS_BORDER the thin FixedSingle line.
		/// </summary>
		private const int WS_EX_CLIENTEDGE = 0x200;
		private const int WS_BORDER = 0x800000;
		private Dictionary<HighlightRegion, EventHandler> m_Handlers = new();

		#region Constructors

		public ImageControl()
		{
			this.InitializeComponent();

			// UserPaint and AllPaintingInWmPaint leave all drawing to OnPaint, and DoubleBuffer
			// keeps repeated repaints during panning from flickering. ResizeRedraw repaints on
			// every resize, which AutoScale needs because the best fit depends on the client size.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle( ControlStyles.ContainerControl, false );
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			// create an object to use for the panning cursor
			this.m_PanningCursor = new Cursor( this.GetType(), "H_MOVE.CUR" );
			// Both cursors are loaded from resources in this type's assembly and are released in
			// Dispose.
			this.m_SelectCursor = new Cursor( this.GetType(), "H_POINT.CUR" );

			// The collection is created with the control and never replaced, so these handlers
			// stay attached for the control's lifetime.
			this.m_HighlightRegionCollection.HighlightRegionInserted += new HighlightRegionEventHandler(this.HrColl_HighlightRegionInserted);
			this.m_HighlightRegionCollection.HighlightRegionRemoved += new HighlightRegionEventHandler(this.HrColl_HighlightRegionRemoved);
			this.m_HighlightRegionCollection.HighlightRegionsCleared += new EventHandler(this.HrColl_HighlightRegionsCleared);
		}

		#endregion

		#region Properties

		/// <summary>
		/// If true, this control gets focus when the mouse enters the control's rectangle.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("When true, this control gets focus when the mouse enters the control's rectangle.")]
		public bool SetFocusOnMouseEnter
		{
			get
			{
				return (this.m_SetFocusOnMouseEnter);
			}
			set
			{
				if (this.m_SetFocusOnMouseEnter != value)
				{
					this.m_SetFocusOnMouseEnter = value;
					this.OnSetFocusOnMouseEnterChanged( EventArgs.Empty );
				}
			}
		}
		/// <summary>
		/// This value can be set to FixedSingle or Fixed3D.  The default is
		/// "None".
		/// </summary>
		[Category("Appearance")]
		[Description("Sets/Gets the BorderStyle value for the control")]
		[DefaultValue(typeof(BorderStyle), "None")]
		public BorderStyle BorderStyle
		{
			get
			{
				return (this.m_BorderStyle);
			}
			set
			{
				if (this.m_BorderStyle != value)
				{
					// This rejects out-of-range casts such as (BorderStyle)7 before they reach
					// CreateParams.
					if (!Enum.IsDefined(typeof(BorderStyle), value))
					{
						throw new InvalidEnumArgumentException("BorderStyle", (int)value, typeof(BorderStyle));
					}
					this.m_BorderStyle = value;
					// UpdateStyles makes the window re-read CreateParams, and that is where the
					// border bits are applied.
					UpdateStyles();
					this.OnBorderStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Determines how much to zoom in/out when the left or right mouse button is clicked.
		/// If the value is set outside the allowed m_zoom clicl factor range, an
		/// ArgumentOutOfRangeException is thrown.
		/// </summary>
		[DefaultValue(.33f)]
		[Category("Behavior")]
		[Description("Determines how much to zoom in/out when the left or right mouse button is clicked.")]
		public float ZoomClickFactor
		{
			get
			{
				return (this.m_ZoomClickFactor);
			}
			set
			{
				if (this.m_ZoomClickFactor != value)
				{
					// The factor must satisfy 0 < factor <= 1, so 1 - factor is never negative. At
					// 1, a right click asks for zoom 0, which AdjustZoom raises to MINZOOM.
					if (value <= 0 || value > 1)
					{
						throw new ArgumentOutOfRangeException("ZoomClickFactor", "Value must be greater than 0.0 and less than or equal to 1.0.");
					}
					this.m_ZoomClickFactor = value;
					this.OnZoomClickFactorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Holds the Bitmap being displayed.
		/// </summary>
		[DefaultValue(null)]
		[Category("Appearance")]
		[Description("The bitmap to display.")]
		[Editor(typeof(System.Drawing.Design.BitmapEditor), typeof(UITypeEditor))]
		public Bitmap Bitmap
		{
			get
			{
				return (this.m_Bitmap);
			}

			set
			{
				// The control keeps its own clone and disposes its previous copy. The caller
				// therefore keeps ownership of the bitmap it passed in. The getter returns the
				// internal copy, which is disposed on the next set or in Dispose.
				if (m_Bitmap != value)
				{
					if (this.m_Bitmap != null)
					{
						this.m_Bitmap.Dispose();
						this.m_Bitmap = null;
					}                    
                    if (value != null)
                        this.m_Bitmap = (Bitmap)value.Clone();
					// refresh
					this.Invalidate();
					this.OnBitmapChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// When set to true, ImageControl will auto scale using a "best
		/// fit" method; image will fill as much of the control as possible.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("When true, image is scaled so that it displays as a \"best fit\" for the control's current size.")]
		public bool AutoScale
		{
			get
			{
				return (this.m_AutoScale);
			}
			set
			{
				if (this.m_AutoScale != value)
				{
					this.m_AutoScale = value;
					this.Invalidate();
					OnAutoScaleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Sets the image zoom level.  The zoom level is a percent value, so
		/// scaling between 125, 126, and 127, etc. seems silly.  You
		/// get 125,150,200 or any integral percent whose denominator evenly divides
		/// 100.  But if you scale using the mouse, the zoom level is not altered.
		/// It aids in panning the image.  In other words, rather than cutting off
		/// the zoom level at 90 or 92 (under which circumstances you set the zoom
		/// level rather than click it) and keep your mouse over the image, you can
		/// click the mouse once at, say 87%, and the zoom will be saved at that precision
		/// for panning the image.  If the mouse is not over the image and you click it,
		/// the zoom level is not altered, because the image is not altered (from the
		/// current focus and zoom level).
		/// </summary>
		[DefaultValue(100)]
		[Category("Behavior")]
		[Description("Gets/Sets the image zoom factor in percent.")]
		public int Zoom
		{
			get
			{
				// The value is truncated, so an internal 1.333 reads back as 133.
				return (int)( this.m_Zoom * 100);
			}
			set
			{
				// Setting Zoom switches AutoScale off without raising AutoScaleChanged. It zooms
				// around the bitmap point under the centre of the client area.
				float newZoom = value/ 100.0f;
				if (this.m_Zoom != newZoom)
				{
					this.m_AutoScale = false;
					float oldZoom = this.m_Zoom;
					// SetZoomAndOrigin may clamp the value, so the value read back can differ from
					// the one set. For example, 5000 is stored as 20 and reads back as 2000.
					SetZoomAndOrigin(
						newZoom,
						this.ClientToImage(ClientRectangle.Width/2, ClientRectangle.Height/2));
					// refresh
					if (oldZoom != newZoom)
					{
						this.Invalidate();
						this.OnZoomChanged(EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// When set to true, ImageControl supports panning and zooming the image 
		/// when Bitmap is not null and the mouse left or right button is clicked
		/// and the mouse is over the image.
		/// </summary>
		[Obsolete("Obsolete.  Use 'ViewMode'.")]
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Enables/Disables panning and zooming using the mouse.")]
		public bool AllowPanAndZoom
		{
			get
			{
				return (this.m_AllowPanAndZoom);
			}
			set
			{
				if (value != this.m_AllowPanAndZoom)
				{
					this.m_AllowPanAndZoom = value;

					this.OnAllowPanAndZoomChanged(EventArgs.Empty);
					// The obsolete flag is mapped onto ViewMode. True selects PanAndZoom, and
					// false selects None even if Highlight or Selection was active.
					// AllowPanAndZoomChanged is raised before ViewModeChanged.
					this.ViewMode = (this.m_AllowPanAndZoom)
						? ViewModeEnum.PanAndZoom
						: ViewModeEnum.None;
				}
			}
		}

		/// <summary>
		/// This is the new version of 'AllowPanAndZoom' Taking into account the
		/// the HighlightRegion stuff.
		/// </summary>
		[DefaultValue(ViewModeEnum.None)]
		[Category("Behavior")]
		[Description("Determines the mode of the image control.")]
		public ViewModeEnum ViewMode
		{
			get
			{
				return (this.m_ViewMode);
			}
			set
			{
				if (this.m_ViewMode != value)
				{
					this.m_ViewMode = value;

					this.OnViewModeChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// When true, HighlightRegions will be drawn on the image.
		/// </summary>
		[DefaultValue(false)]
		[Category("HighlightRegion")]
		[Description("When set to true, highlight regions are displayed.")]
		public bool DisplayHighlightRegions
		{
			get
			{
				return (this.m_DisplayHighlightRegions);
			}
			set
			{
				if (value != this.m_DisplayHighlightRegions)
				{
					this.m_DisplayHighlightRegions = value;					
					this.Invalidate();
					this.OnDisplayHighlightRegionsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// When true, "best fit" HighlightRegions are combined and drawn as one region.
		/// </summary>
		[DefaultValue(false)]
		[Category("HighlightRegion")]
		[Description("When set to true, highlight regions are combined if they are within HighlightRegionProximity.")]
		public bool CombineHighlightRegions
		{
			get
			{
				return (this.m_CombineHighlightRegions);
			}
			set
			{
				if (value != this.m_CombineHighlightRegions)
				{
					this.m_CombineHighlightRegions = value;
					// Combining only changes the drawing when two or more regions exist, so fewer
					// regions need no repaint.
					if (this.m_HighlightRegionCollection.Count > 1)
					{
						this.Invalidate();
					}
					this.OnCombineHighlightRegionsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The color to use when drawing highlight regions.
		/// </summary>
		[DefaultValue(typeof(Color), "Transparent")]
		[Category("HighlightRegion")]
		[Description("The color used for highlight regions drawn on the image.")]
		public Color HighlightColor
		{
			get
			{
				return (this.m_HighlightColor);
			}
			set
			{
				if (value != this.m_HighlightColor)
				{
					this.m_HighlightColor = value;
					this.Invalidate();
					this.OnHighlightColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The HighlightRegion border color.
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		[Category("HighlightRegion")]
		[Description("The border color used for highlight regions.")]
		public Color HighlightBorderColor
		{
			get
			{
				return (this.m_HighlightBorderColor);
			}
			set
			{
				if (value != this.m_HighlightBorderColor)
				{
					this.m_HighlightBorderColor = value;
					this.Invalidate();
					this.OnHighlightBorderColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Sets the alpha value for the HighligtColor.  Same as setting
		/// the HighlightColor's alpha value.
		/// </summary>
		[DefaultValue(128)]
		[Category("HighlightRegion")]
		[Description("The transaparency level for the highlight color.  0 = opaque.  255 = transaparent.")]
		public int HighlightAlphaLevel
		{
			get
			{
				return (this.m_HighlightAlphaLevel);
			}
			set
			{
				if (value != this.m_HighlightAlphaLevel)
				{
					this.m_HighlightAlphaLevel = value;
					this.Invalidate();
					this.OnHighlightAlphaLevelChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Returns a reference to the HighlightRegions collection.
		/// </summary>
		[Category("HighlightRegion")]
		[Description("The collection of HighlightRegions to be drawn on the image.")]
		public HighlightRegionCollection HighlightRegions
		{
			get
			{
				return this.m_HighlightRegionCollection;
			}
		}

		/// <summary>
		/// The value used as a percent when determining to combine and
		/// draw "best fit" highlight regions as one region.  The values are ratios out of
		/// 100 and are meant to be a percentage.
		/// </summary>
		[DefaultValue(0)]
		[Category("HighlightRegion")]
		[Description("Percentage value used to determine if the highlight regions should be combined.  10 = regions are combined if they are located within 10 perecent of the width/height of each other. 0 = never combine regions.  100 = Always combine regions.")]
		public int HighlightRegionProximity
		{
			get
			{
				return (this.m_HighlightRegionProximity);
			}
			set
			{
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("Value must be between 0 and 100 inclusive.");
				}
				if (value != this.m_HighlightRegionProximity)
				{
					this.m_HighlightRegionProximity = value;
					// As with CombineHighlightRegions, proximity only matters with two or more
					// regions.
					if (this.m_HighlightRegionCollection.Count > 1)
					{
						this.Invalidate();
					}
					this.OnHighlightRegionProximityChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The value used as a degrees of rotation when drawinging the highlight regions.
		/// </summary>
		[DefaultValue(0)]
		[Category("HighlightRegion")]
		[Description("Angle at which to draw HighlightRegions.")]
		public int HighlightRegionRotation
		{
			get
			{
				return (this.m_HighlightRegionRotation);
			}
			set
			{
				if (this.m_HighlightRegionRotation != value)
				{
					this.m_HighlightRegionRotation = value;
					this.Invalidate();
					this.OnHighlightRegionRotationChanged(EventArgs.Empty);
				}
			}
		}

		#endregion

		#region Helper Functions

		/// <summary>
		/// Converts client to image coordinates
		/// </summary>
		/// <param name="pt">Client point</param>
		/// <returns>Image point</returns>
		private Point ClientToImage(Point pt)
		{
			return this.ClientToImage(pt.X, pt.Y);
		}
		/// <summary>
		/// Converts client to image coordintes
		/// </summary>
		/// <param name="rect">Client rectangle</param>
		/// <returns>Image rectangle</returns>
		private Rectangle ClientToImage(Rectangle rect)
		{
			// Both corners are converted, so the size is scaled by the zoom as well as shifted.
			Point ptLocation = ClientToImage(rect.Location);
			Point ptSize = this.ClientToImage(rect.Right, rect.Bottom);
			return Rectangle.FromLTRB(ptLocation.X, ptLocation.Y, ptSize.X, ptSize.Y);
		}
		/// <summary>
		/// Converts client to image coordinates
		/// </summary>
		/// <param name="x">Client X position</param>
		/// <param name="y">Client Y position</param>
		/// <returns>Image point</returns>
		private Point ClientToImage(int x, int y)
		{
			// This is the inverse of the paint transform (translate by m_ImageOffset, then scale
			// by m_Zoom). With offset (10, 20) and zoom 2, client (110, 220) maps to bitmap (50,
			// 100). The int cast truncates toward zero, so (9 - 10) / 2 = -0.5 becomes 0.
			Point pt = Point.Empty;
			// account for the origin offset (panning) and zoom
			pt.X = (int)((x - this.m_ImageOffset.X) / this.m_Zoom);
			pt.Y = (int)((y - this.m_ImageOffset.Y) / this.m_Zoom);
			return pt;
		}
		private bool ImageHitTest(Point pt)
		{
			bool bHit = false;
			if (this.m_Bitmap != null)
			{
				// The point must already be in bitmap coordinates. Rectangle.Contains excludes the
				// right and bottom edges, so a 100-pixel-wide bitmap hits x from 0 to 99. Without
				// a bitmap nothing hits.
				bHit = new Rectangle(Point.Empty, this.m_Bitmap.Size).Contains(pt);
			}
			return bHit;
		}
		private bool ImageHitTest(Rectangle rect)
		{
			bool bHit = false;
			if (this.m_Bitmap != null)
			{
				bHit = new Rectangle(Point.Empty, this.m_Bitmap.Size).Contains(rect);
			}
			return bHit;
		}
		/// <summary>
		/// Keeps bitmap point pt at the same client position while the zoom changes. Example: a
		/// 200-pixel-wide bitmap, zoom 1 to 2, pt.X = 50. The width goes from 200 to 400 and xPerc
		/// is 0.25, so the offset moves by (200 - 400) * 0.25 = -50. The point was at offset + 50
		/// and is now at offset - 50 + 100, the same client x.
		/// </summary>
		private void SetZoomAndOrigin(float newZoom, Point pt)
		{
			// Without a bitmap only the zoom is stored, and the offset stays as it is.
			if (this.m_Bitmap == null)
			{
				this.m_Zoom = AdjustZoom(newZoom);
				return;
			}
			// convert old zoom and origin into bitmap coordinates
			float oldImageWidth = this.m_Bitmap.Width * this.m_Zoom;
			float oldImageHeight = this.m_Bitmap.Height * this.m_Zoom;
			// The old sizes must be read before m_Zoom is overwritten.
			this.m_Zoom = AdjustZoom(newZoom);
			// get actual new image's size
			float newImageWidth = this.m_Bitmap.Width * this.m_Zoom;
			float newImageHeight= this.m_Bitmap.Height * this.m_Zoom;
			// get relative position of supplied point (any point really, because
			// we're going to use it along with the new zoom factor to calculate
			// a new origin offset for the image).
			float xPerc = (float)pt.X / (float)this.m_Bitmap.Width;
			float yPerc = (float)pt.Y / (float)this.m_Bitmap.Height;
			// Get an origin which keeps the "eye" focus at the supplied
			// coordinates ( usually mouse click location ).
			this.m_ImageOffset.Offset(
				System.Convert.ToInt32((oldImageWidth - newImageWidth) * xPerc),
				System.Convert.ToInt32((oldImageHeight - newImageHeight) * yPerc));

			this.m_ImageRect.Location = new Point(this.m_ImageOffset.X, this.m_ImageOffset.Y);
			this.m_ImageRect.Size = new Size((int)newImageWidth, (int)newImageHeight);
		}

		private float AdjustZoom(float zoom)
		{
			if (zoom > MAXZOOM)
			{
				zoom = MAXZOOM;
			}
			else if (zoom < MINZOOM)
			{
				zoom = MINZOOM;
			}
			return zoom;
		}
		/// <summary>
		/// Restricts the mouse cursor location to inside the
		/// ControlRectangle.
		/// </summary>
		/// <param name="x">Client x coordinate</param>
		/// <param name="y">Client y coordinate</param>
		/// <returns>Point restricted within control boundaries</returns>
		/// <preconditions>None</preconditions>
		/// <postconditions>None</postconditions>
		private Point RestrictCursor(int x, int y)
		{
			// Width and Height themselves are allowed, one past the last client pixel. Moving the
			// system cursor back makes a drag that leaves the control stay pinned to its edge.
			Point pt = new(x, y);
			Point ptNew = pt;
			if (x < 0)
			{
				ptNew.X = 0;
			}
			else if (x > this.ClientRectangle.Width)
			{
				ptNew.X = this.ClientRectangle.Width;
			}
			if (y < 0)
			{
				ptNew.Y = 0;
			}
			else if (y > this.ClientRectangle.Height)
			{
				ptNew.Y = this.ClientRectangle.Height;
			}

			if (ptNew != pt)
			{
				Cursor.Position = PointToScreen(ptNew);
			}

			return ptNew;
		}
		private GraphicsPath GetHighlightRegionGraphicsPath(Rectangle imageRect)
		{
			// With Winding, overlapping rectangles added in the same direction stay filled.
			// Alternate would leave the overlaps as holes.
			GraphicsPath gp = new(FillMode.Winding);
			try
			{
				ArrayList rects = new();
				foreach (HighlightRegion hr in this.HighlightRegions)
				{
					rects.Add(hr.Rectangle);
				}

				// When any pair is within range, all regions are drawn as their single bounding
				// rectangle. For example, (0,0,10,10) and (30,0,10,10) become (0,0,40,10). This
				// branch is reached only when at least two rectangles exist.
				if (this.ShouldCombineHighlightRects(rects, imageRect))
				{
					Rectangle rect = Rectangle.Empty;
					if (rects.Count > 0)
					{
						rect = (Rectangle)rects[0];
					}
					for (int i = 1; i < rects.Count; i++)
					{
						rect = Rectangle.Union(rect, (Rectangle)rects[i]);
					}
					gp.AddRectangle(rect);
				}
				else
				{
					Rectangle rect2 = Rectangle.Empty;
					for (int i = 0; i < rects.Count; i++)
					{
						rect2 = (Rectangle)rects[i];
						gp.AddRectangle(rect2);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and the path built so far is returned, so a failure here does
				// not abort OnPaint.
				string msg = string.Format("DrawHighlights: " + ex.Message);
				Log.Error(ex, msg);
			}
			return gp;
		}

		private Rectangle RotateHighlightRegion(HighlightRegion hr, int rotation)
		{
			Rectangle newRect = Rectangle.Empty;
			switch (rotation)
			{
				case 90:
					newRect.Location = new Point(this.m_Bitmap.Width - hr.Rectangle.Bottom, hr.Rectangle.Left);
					newRect.Size = new Size(hr.Rectangle.Height, hr.Rectangle.Width);
					break;
				case 180:
					newRect.Location = new Point(this.m_Bitmap.Width - hr.Rectangle.Right, this.m_Bitmap.Height - hr.Rectangle.Bottom);
					newRect.Size = hr.Rectangle.Size;
					break;
				case 270:
					newRect.Location = new Point(this.m_Bitmap.Width - hr.Rectangle.Top, this.m_Bitmap.Height - hr.Rectangle.Right);
					newRect.Size = new Size(hr.Rectangle.Height, hr.Rectangle.Width);
					break;
				default:
					newRect = hr.Rectangle;
					break;
			}
			return newRect;
		}

		private void DrawHighlightRegions(Graphics g, GraphicsPath gp)
		{
			using SolidBrush sb = new(Color.FromArgb(this.m_HighlightAlphaLevel,
									  this.m_HighlightColor));
			g.FillPath(sb, gp);

			using Pen p = new(this.m_HighlightBorderColor);
			g.DrawPath(p, gp);
		}

		private bool ShouldCombineHighlightRects(ArrayList rects, Rectangle imageRect)
		{
			bool shouldCombineHighlightRects = false;
			if (!this.m_CombineHighlightRegions)
			{
				return shouldCombineHighlightRects;
			}
			// The range is the proximity percent of the bitmap size, floored. Proximity 10 on a
			// 640x480 bitmap gives 64x48, and proximity 0 gives 0x0.
			double percent = this.m_HighlightRegionProximity / 100.0d;
			SizeF rangeSize = new SizeF((float)Math.Floor(imageRect.Width * percent),
										(float)Math.Floor(imageRect.Height * percent));
			for (int i = 0; i < rects.Count; i++)
			{
				Rectangle rect = (Rectangle)rects[i];
				// Empty rectangles neither start nor join a combine.
				if (rect != Rectangle.Empty && this.AreRectsInRange(rects, i, rangeSize))
				{
					shouldCombineHighlightRects = true;
					break;
				}
			}
			return shouldCombineHighlightRects;
		}

		private bool AreRectsInRange(ArrayList rects, int index, SizeF rangeSize)
		{
			RectangleF inflatedRect = (RectangleF)(Rectangle)rects[index];
			inflatedRect.Inflate(rangeSize.Width * 2, rangeSize.Height * 2);
			inflatedRect.Location = new PointF(inflatedRect.X - rangeSize.Width,
											  inflatedRect.Y - rangeSize.Height);
			bool rectsInRange = false;
			// Only later rectangles are compared, so each pair is checked once.
			for (int i = index + 1; i < rects.Count; i++)
			{
				RectangleF rect = (RectangleF)(Rectangle)rects[i];
				if (rect != (RectangleF)Rectangle.Empty && rect.IntersectsWith(inflatedRect))
				{
					rectsInRange = true;
					break;
				}
			}
			return rectsInRange;
		}
		#endregion

		#region Mouse and Zoom/Pan Helper Functions

		private void ProcessMouseDown(MouseEventArgs e)
		{			
			// Convert the client coordinates in the mouse mouse event to image coordinates.
			Point cursorPos = ClientToImage(e.X, e.Y);

			// if we're not panning or zooming and the mouse is clicked
			if (!this.m_MouseDown && this.ImageHitTest(cursorPos))
			{				
				if (e.Button == MouseButtons.Left ||
					e.Button == MouseButtons.Right)
				{
					// m_MouseDown stays set until ProcessMouseUp. A second button pressed during a
					// drag does not restart it, and a press outside the bitmap starts nothing.
					this.m_MouseDown = true;					
					switch (this.ViewMode)
					{
						case ViewModeEnum.None:
							break;

						case ViewModeEnum.PanAndZoom:
							// store cursor location
							this.m_ImageClickOffset = new Size(cursorPos);
							break;

						case ViewModeEnum.Highlight:							
							// The first region in collection order that contains the point is
							// picked up for moving.
							this.m_HrMove = this.HighlightHitTest(cursorPos);							
							if (this.HighlightRegions.Count > 0 && this.m_HrMove != null)
							{
								// store cursor offset from the region corner to help
								// move the current highlight region
								this.m_ImageClickOffset = new Size(
									cursorPos.X - this.m_HrMove.Rectangle.X,
									cursorPos.Y - this.m_HrMove.Rectangle.Y);
							}
							// user is creating a new highlight region (or there
							// are no highlight regions to be moved).
							else
							{
								// The rubber band start is kept in client coordinates because
								// DrawRubberBand draws straight on the window. It is converted to
								// bitmap coordinates on mouse up.
								this.m_RubBandPt1 = new Point(e.X, e.Y);
							}
							break;

						case ViewModeEnum.Selection:
							this.m_RubBandPt1 = new Point(e.X, e.Y);
							break;
					} // end switch on ViewMode
				} // end if left or right button
			} // end if m_mousedown false
		}
        /// <summary>
        /// Process the mouse move event.
        /// Will restricts the cursor's movement to inside the control boundaries
        /// and move it back if it moves outside.
        /// </summary>
        /// <param name="e"></param>
        private void ProcessMouseMove(MouseEventArgs e)
		{                        
            // If the mouse is down via an earlier mouse down event and the cursor is
            // within the image boundaries...
            if (this.m_MouseDown && this.ImageHitTest(this.ClientToImage(e.X, e.Y)))
			{                
                // restrict mouse pointer to be within control boundaries
                Point hitPt = this.RestrictCursor(e.X, e.Y);
				// Convert the client coordinates in the mouse event to image coordinates
				hitPt = this.ClientToImage(hitPt.X, hitPt.Y);

				// get rid of the rubber band, if any, and redraw
				switch (this.ViewMode)
				{
					case ViewModeEnum.None:
						break;

					case ViewModeEnum.PanAndZoom:
						if (this.m_MouseDown && e.Button == MouseButtons.Left)
						{
							this.m_AutoScale = false;
							// m_IsPanning suppresses the click zoom on mouse up, so a drag never
							// also zooms.
							this.m_IsPanning = true;

							// The offset grows by the client distance between the clicked bitmap
							// point and the one now under the cursor. At zoom 2, clicked x 50 and
							// current x 45 give -10, and x 50 is back under the cursor.
							// m_ImageClickOffset is not changed during the drag.
							this.m_ImageOffset.Offset(
								System.Convert.ToInt32((hitPt.X - this.m_ImageClickOffset.Width) * this.m_Zoom),
								System.Convert.ToInt32((hitPt.Y - this.m_ImageClickOffset.Height) * this.m_Zoom));
							// refresh
							this.Invalidate();
						}
						break;

					case ViewModeEnum.Highlight:							
						if (this.m_HrMove != null)
						{
							// current highlight region rect
							Point newLocation = this.m_HrMove.Rectangle.Location;
							// new rect upper-left corner
							newLocation.Offset(
								(hitPt.X - this.m_ImageClickOffset.Width) - newLocation.X,
								(hitPt.Y - this.m_ImageClickOffset.Height) - newLocation.Y);
				
							Rectangle newRect = new( 
								newLocation,
								this.m_HrMove.Rectangle.Size );

							// if the new current highlight region rect is
							// within the the image boundaries, set it and
							// redraw
							if (new Rectangle(Point.Empty, this.Bitmap.Size).Contains(newRect))
							{
								this.m_HrMove.Rectangle = newRect;
								this.Invalidate();
							}
						}
						// user is making a new highlight region
						else
						{
							// erase old rubberband and draw new one.
							this.DrawRubberBand(this.m_RubBandRect);
							this.m_RubBandRect = this.NormalizeRect(this.m_RubBandPt1, new Point(e.X, e.Y));
							this.DrawRubberBand(this.m_RubBandRect);
						}
						break;
							
					case ViewModeEnum.Selection:
						// erase old rubberband and draw new one.
						this.DrawRubberBand(m_RubBandRect);
						this.m_RubBandRect = this.NormalizeRect(this.m_RubBandPt1, new Point(e.X, e.Y));
						this.DrawRubberBand(this.m_RubBandRect);
						break;
				} // end switch on ViewMode
			}
			else
			{
				// When no drag is active, a move only updates the cursor shape.
				this.SetCursor(e);
			}
		}

		private void ProcessMouseUp(MouseEventArgs e)
		{			
			// if we're not panning or zooming
			if (m_MouseDown)
			{			
				// restrict mouse pointer to be within control boundaries
				Point hitPt = RestrictCursor(e.X, e.Y);
				// Convert the client coordinates in the mouse event to image coordinates
				hitPt = ClientToImage(e.X, e.Y);

				// get rid of the rubberband, if any, and redraw
				switch (ViewMode)
				{
					case ViewModeEnum.None:
						break;

					case ViewModeEnum.PanAndZoom:
						// A click zooms around the bitmap point under the cursor. At zoom 1 with
						// factor .33, left gives 1.33 and right gives 0.67.
						if (this.ImageHitTest(hitPt) &&
							!this.m_IsPanning &&
							(e.Button == MouseButtons.Left || 
							e.Button == MouseButtons.Right))
						{
							// zooming
							this.m_AutoScale = false;

							// zoom
							float newZoom = (e.Button == MouseButtons.Left)
								? this.m_Zoom*(1 + this.ZoomClickFactor)
								: this.m_Zoom*(1 - this.ZoomClickFactor);
							this.SetZoomAndOrigin(newZoom, hitPt);
							// refresh
							this.Invalidate();
						}                        
						break;
						
					case ViewModeEnum.Highlight:						
						if (this.m_HrMove == null)
						{
							// get rid of rubberband, if any
							this.DrawRubberBand(m_RubBandRect);
							// create a new highlight region
							Point ptHighlightStart = this.ClientToImage(this.m_RubBandPt1.X, this.m_RubBandPt1.Y);

							// If the button is released off the bitmap, the last band from a move
							// that was still over the bitmap is converted instead.
							if (this.ImageHitTest(hitPt))
							{
								this.m_RubBandRect = this.NormalizeRect(
									ptHighlightStart, 
									hitPt );
							}
							else
							{
								this.m_RubBandRect = this.ClientToImage(this.m_RubBandRect);
							}
							// A click with no drag still adds a region, of zero size at the click
							// point.
							this.HighlightRegions.Add(new HighlightRegion( this.m_RubBandRect ));
							this.Invalidate();
						}
						break;
						
					case ViewModeEnum.Selection:
						break;
				} // end switch on viewmode
			} // end if m_mousedown
			
			// This reset runs on every mouse up, including presses that started off the bitmap or
			// in another mode.
			this.m_ImageClickOffset = Size.Empty;
			this.m_IsPanning = false;
			this.m_MouseDown = false;
			// reset rubber band placement and size
			this.m_RubBandPt1 = Point.Empty;
			this.m_RubBandRect = Rectangle.Empty;
			// invlaidation of this rectangle is taken care of by the
			// mouse move event, so it's OK to dump the value here.
			this.m_HrMove = null;
		}

		/// <summary>
		/// The wheel zooms whatever the ViewMode, one factor step per event regardless of the Delta
		/// size. A Delta of 0 zooms out.
		/// </summary>
		private void ProcessMouseWheel(MouseEventArgs e)
		{
			// zooming
			this.m_AutoScale = false;
			// convert cursor location to image coordinates
			Point hitPt = this.ClientToImage(e.X, e.Y);
			// zoom
			float newZoom = (e.Delta > 0)
				? this.m_Zoom*(1 + this.ZoomClickFactor)
				: this.m_Zoom*(1 - this.ZoomClickFactor);
			this.SetZoomAndOrigin(newZoom, hitPt);
			// refresh
			this.Invalidate();
		}
		/// <summary>
		/// Normalizes a rectangle defined by two points.
		/// </summary>
		/// <param name="pt1">The first corner of the rectangle</param>
		/// <param name="pt2">The second corner of the rectangle</param>
		/// <returns>Normalized rectangle</returns>
		/// <preconditions>None</preconditions>
		/// <postconditions>None</postconditions>
		private Rectangle NormalizeRect(Point pt1, Point pt2)
		{
			// left
			int left = (pt1.X < pt2.X) ? pt1.X : pt2.X;
			// The order of the corners does not matter. (50, 10) and (20, 40) give left 20, top
			// 10, width 30 and height 30.
			int right = (pt1.X < pt2.X) ? pt2.X : pt1.X;
			int top = (pt1.Y < pt2.Y) ? pt1.Y : pt2.Y;
			int bottom = (pt1.Y < pt2.Y) ? pt2.Y : pt1.Y;
			
			return Rectangle.FromLTRB(left, top, right, bottom);
		}

		/// <summary>
		/// Draws a rubber band to the device context.
		/// </summary>
		/// <param name="rect">Reference to the rectangle to draw or erase</param>
		/// <postconditions>None</postconditions>
		private void DrawRubberBand(Rectangle rect)
		{
			// Empty means no band is on screen, so nothing is drawn and nothing is erased.
			if (rect != Rectangle.Empty)
			{
				using Graphics g = Graphics.FromHwnd(this.Handle);
				RubberbandRectangle rb = new();
				rb.DrawXORRectangle(g, rect);
			}
		}
		/// <summary>
		/// Sets the cursor shape based on cursor location.  It should
		/// be called from within the OnMouseMove event handler.
		/// </summary>
		/// <param name="e">MouseEventArgs instance from MouseEvent</param>
		private void SetCursor(MouseEventArgs e)
		{
			Point cursorPos = this.ClientToImage(e.X, e.Y);
			switch (this.ViewMode)
			{
				case ViewModeEnum.Highlight:
				case ViewModeEnum.Selection:
					// In Highlight and Selection modes the cursor is left unchanged while it is
					// off the bitmap.
					if (this.ImageHitTest( cursorPos ))
					{
                        if ( this.HighlightHitTest( cursorPos ) == null )
							this.Cursor = Cursors.Cross;
						else
							this.Cursor = this.m_SelectCursor;
					}
					break;

				case ViewModeEnum.PanAndZoom:
					this.Cursor = (this.ImageHitTest(ClientToImage(e.X, e.Y)))
						? this.m_PanningCursor
						: Cursors.Default;
					break;

				default:
					this.Cursor = Cursors.Default;
					break;
			}
		}        

        /// <summary>
		/// Retrieves the HighlightRegion if cursorPos is within a highlight
		/// region boundary
		/// </summary>
		/// <param name="pt">Image coordinates of cursor</param>
		/// <returns>HighlightRegion cursor is hitting, or null</returns>
		private HighlightRegion HighlightHitTest(Point pt)
		{
			HighlightRegion hrHit = null;
			
			foreach (HighlightRegion hr in this.HighlightRegions)
			{
				// Contains excludes the right and bottom edges, and earlier regions win where
				// regions overlap.
				if (hr.Rectangle.Contains(pt))
				{
					hrHit = hr;
					break;
				}
			}
			return hrHit;
		}
		#endregion

		#region IDisposable implementation
		/// <summary>
		/// Releases the unmanaged resources and disposes of the managed resources
		/// used by the ImageControl.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_Bitmap != null)
				{
					// This is the control's own clone, so disposing it does not touch the caller's
					// bitmap.
					this.m_Bitmap.Dispose();
				}
				if (m_PanningCursor != null)
				{
					this.m_PanningCursor.Dispose();
				}
				if (m_SelectCursor != null)
				{
					this.m_SelectCursor.Dispose();
				}
			}
			base.Dispose (disposing);		
		}		
		#endregion

		#region eventing
		/// <summary>
		/// Raise the MouseWheel event.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data</param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (this.Bitmap != null)
			{
				this.ProcessMouseWheel(e);
			}
			// raise the mouse event ( there's no ImageViewer mouse-wheel event )
			base.OnMouseWheel (e);
		}
		/// <summary>
		/// Raise the MouseDown event.  It also adjusts the coordinates of MouseEventArgs to
		/// reflect the mouse click position in the Image and not the Control so that the
		/// user can use image coordinates to do calculations and such.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (this.Bitmap != null)
			{
				// Process first so mode state is current before ImageMouseDown handlers run. The
				// event carries bitmap coordinates, which can be negative or past the bitmap when
				// the cursor is off it.
				this.ProcessMouseDown(e);
				// raise the image-mousedown event
				Point cursorPos = this.ClientToImage(e.X, e.Y);
				this.OnImageMouseDown(
					new MouseEventArgs(e.Button, e.Clicks, cursorPos.X, cursorPos.Y, e.Delta));
			}
			// raise the mouse event
			base.OnMouseDown (e);
		}
		/// <summary>
		/// Raise the MouseMove event.  Just like the OnMouseDown event, it also
		/// adjusts the coordinates of MouseEventArgs to
		/// reflect the mouse position in the Image and not the Control so that
		/// the image coordintes can be used for calculations.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.Bitmap != null)
			{
                this.ProcessMouseMove(e);
				// raise the image-mousemove event
				Point cursorPos = this.ClientToImage(e.X, e.Y);
				this.OnImageMouseMove(
					new MouseEventArgs(e.Button, e.Clicks, cursorPos.X, cursorPos.Y, e.Delta));
			}
			// raise the mouse event
			base.OnMouseMove (e);
		}
		/// <summary>
		/// Raise the MouseUp event.  Performs the same mouse position adjust as OnMouseDown and
		/// OnMouseMove
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this.Bitmap != null)
			{
				this.ProcessMouseUp(e);
				// raise the image-mouseup event
				Point cursorPos = this.ClientToImage(e.X, e.Y);
				this.OnImageMouseUp(
					new MouseEventArgs(e.Button, e.Clicks, cursorPos.X, cursorPos.Y, e.Delta));
			}
			// raise the mouse event
			base.OnMouseUp (e);
		}
		#endregion

		#region Overriden methods (paint, resize, etc)
		// Changes the borderstyle
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Both border bits are cleared first so the previous style never lingers. None
				// ends up with neither.
				cp.ExStyle &= (~WS_EX_CLIENTEDGE);
				cp.Style &= (~WS_BORDER);
				switch (this.m_BorderStyle)
				{
					case BorderStyle.FixedSingle:
						cp.Style |= WS_BORDER;
						break;
					case BorderStyle.Fixed3D:
						cp.ExStyle |= WS_EX_CLIENTEDGE;
						break;
				}
				return cp;
			}
		}
		/// <summary>
		/// Overload to refresh.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data</param>
		protected override void OnTextChanged(EventArgs e)
		{
			// A change of Text changes the height reserved for the caption, and so the fit of the
			// image.
			this.Invalidate();			
			// raise the textchanged event
			base.OnTextChanged (e);
		}
		/// <summary>
		/// Raise the Paint event
		/// </summary>
		/// <param name="pe">A PaintEventArgs that contains information about the control to paint</param>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Without a bitmap nothing is painted, not even the text.
			if (this.m_Bitmap != null)
			{
				this.m_TextSize = pe.Graphics.MeasureString(this.Text, this.Font);
				if (this.m_AutoScale)
				{
					// Best fit takes the smaller of the height and width ratios, keeping one text
					// line free. Example: 400x300 client, 16-pixel text and an 800x400 bitmap give
					// min(284/400, 400/800) = 0.5, so the image is 400x200.
					this.m_Zoom = Math.Min((this.ClientRectangle.Height - this.m_TextSize.Height)/ this.m_Bitmap.Height,
						(float)this.ClientRectangle.Width/ (float)this.m_Bitmap.Width);

					float newImageWidth = this.m_Bitmap.Width * this.m_Zoom;
					float newImageHeight = this.m_Bitmap.Height * this.m_Zoom;
					
					// adjust the origin so that the image is centered
					this.m_ImageOffset.X = (int)((this.ClientRectangle.Width - newImageWidth) / 2.0f);
					// Subtracting the text height lifts the image to leave room for the caption
					// below it. In the example, (300 - 200) / 2 - 16 = 34.
					this.m_ImageOffset.Y = (int)((this.ClientRectangle.Height - newImageHeight) / 2.0f - this.m_TextSize.Height);

					this.m_ImageRect.Size = new Size((int)newImageWidth, (int)newImageHeight);
					// account for text size
					if (this.m_ImageRect.Width > this.ClientRectangle.Width)
					{
						this.m_ImageRect.Width = this.ClientRectangle.Width;
					}
					this.m_ImageRect.Location = new Point(this.m_ImageOffset.X, this.m_ImageOffset.Y);
				}
				// adjust image origin so that it is not drawn outside the control area.
				pe.Graphics.TranslateTransform(this.m_ImageOffset.X, this.m_ImageOffset.Y);
				// do the zoom
				pe.Graphics.ScaleTransform(this.m_Zoom, this.m_Zoom);
				// ok.. we're ready to draw the image now.
				// center and size
				pe.Graphics.DrawImage( this.m_Bitmap, new Rectangle(Point.Empty, this.m_Bitmap.Size));
				// create the highlight region GraphicsPath
				GraphicsPath gp = this.GetHighlightRegionGraphicsPath(new Rectangle(Point.Empty, this.m_Bitmap.Size));
				// transform the graphics path directly.
				gp.Transform(pe.Graphics.Transform);
				// we're ready to draw highlights for real.. so reset the transform
				pe.Graphics.ResetTransform();
				// draw the highlight regions on the image?
				if (this.DisplayHighlightRegions)
				{
					this.DrawHighlightRegions(pe.Graphics, gp);
				}
				// draw the text (if any) under the image
				pe.Graphics.ResetTransform();				
				// The caption starts at the bottom of m_ImageRect. It is centred across the full
				// client width, one line high, and trimmed with an ellipsis.
				if (Text != string.Empty)
				{
					using SolidBrush sb = new SolidBrush(ForeColor);
					PointF pt = new PointF(0, (float)m_ImageRect.Bottom );
					StringFormat sf = new StringFormat();
					sf.Alignment = StringAlignment.Center;
					sf.Trimming = StringTrimming.EllipsisCharacter;
					pe.Graphics.DrawString(this.Text, this.Font, sb, 
						new RectangleF( pt, new SizeF(this.ClientRectangle.Width, this.m_TextSize.Height)), sf);
				}
			}
		}
		#endregion

		protected override Size DefaultSize
		{
			get
			{
				return this.m_DefaultSize;
			}
		}

		#region Initialization... Don't worry about the rest of my cruft.
		private void InitializeComponent()
		{
			// ImageControl
			this.Name = "ImageControl";
			this.Size = new System.Drawing.Size(416, 368);

		}
		#endregion

		#region Events
		/// <summary>
		/// This event is raised when the BorderStyle changes.
		/// </summary>
		public event EventHandler BorderStyleChanged;
		/// <summary>
		/// This event is raised when the SetFocusOnMouseEnter property changes.
		/// </summary>
		public event EventHandler SetFocusOnMouseEnterChanged;		
		/// <summary>
		/// This event is raised when the Bitmap property changes.
		/// </summary>
		public event EventHandler BitmapChanged;
		/// <summary>
		/// This event is raised when the AutoScale property changes.
		/// </summary>
		public event EventHandler AutoScaleChanged;
		/// <summary>
		/// This event is raised when the Zoom property changes.
		/// </summary>
		public event EventHandler ZoomChanged;
		/// <summary>
		/// This event is raised when the ZoomClickFactor property value changes.
		/// </summary>
		public event EventHandler ZoomClickFactorChanged;
		/// <summary>
		/// This event is raised when the AllowPanAndZoom property value changes.
		/// </summary>
		[Obsolete("Obsolete. Use 'ViewModeChanged' Event.")]
		public event EventHandler AllowPanAndZoomChanged;
		/// <summary>
		/// This event is raised when the ViewMode property value changes.
		/// </summary>
		public event System.EventHandler ViewModeChanged;
		/// <summary>
		/// This event is raised when the DisplayHighlightRegions property value changes.
		/// </summary>
		public event EventHandler DisplayHighlightRegionsChanged;
		/// <summary>
		/// This event is raised when the CombineHighlightRegions property value changes.
		/// </summary>
		public event EventHandler CombineHighlightRegionsChanged;
		/// <summary>
		/// This event is raised when the HighlightColor property value changes.
		/// </summary>
		public event EventHandler HighlightColorChanged;
		/// <summary>
		/// This event is raised when the HighlightBordreColor property value changes.
		/// </summary>
		public event EventHandler HighlightBorderColorChanged;
		/// <summary>
		/// This event is raised when the HighlightAlphaLevel property value changes.
		/// </summary>
		public event EventHandler HighlightAlphaLevelChanged;
		/// <summary>
		/// This event is raised when the HighlightRegionProximity property value changes.
		/// </summary>
		public event EventHandler HighlightRegionProximityChanged;
		/// <summary>
		/// This event is raised when the HighlightRegionRotation property value changes.
		/// </summary>
		public event EventHandler HighlightRegionRotationchanged;
		/// <summary>
		/// This event is raised when a highlight region is inserted into the 
		/// HighlighRegionCollection.
		/// </summary>
		public event HighlightRegionEventHandler HighlightRegionInserted;
		/// <summary>
		/// This event is raised when a HighlightRegion is removed from the HighlightRegionCollection.
		/// </summary>
		public event HighlightRegionEventHandler HighlightRegionRemoved;
		/// <summary>
		/// This event is raised when the HighlightRegionCollection is cleared.
		/// </summary>
		public event EventHandler HighlightRegionsCleared;
		/// <summary>
		/// This event is raised when the mouse is clicked on the image.
		/// </summary>
		public event MouseEventHandler ImageMouseDown;
		/// <summary>
		/// This event is raised when the mouse is moved on the image.
		/// </summary>
		public event MouseEventHandler ImageMouseMove;
		/// <summary>
		/// The event is raised when the mouse is released on the image.
		/// </summary>
		public event MouseEventHandler ImageMouseUp;

		/// <summary>
		/// Raises the SetFocusOnMouseEnterChanged event.
		/// </summary>
		/// <paramref name="e">An EventArgs containing event datat.</paramref>
		protected virtual void OnSetFocusOnMouseEnterChanged(EventArgs e)
		{
			if (this.SetFocusOnMouseEnterChanged != null)
			{
				this.SetFocusOnMouseEnterChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the BitmapChanged event.
		/// </summary>
		/// <paramref name="e">An EventArgs containing event datat.</paramref>
		protected virtual void OnBitmapChanged(EventArgs e)
		{
			if (this.BitmapChanged != null)
			{
				this.BitmapChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the BorderStyleChanged event.
		/// </summary>
		/// <paramref name="e">An EventArgs containing event datat.</paramref>
		protected virtual void OnBorderStyleChanged(EventArgs e)
		{
			if (this.BorderStyleChanged != null)
			{
				this.BorderStyleChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the AutoScaleChanged event.
		/// </summary>
		/// <paramref name="e">An EventArgs containing event datat.</paramref>
		protected virtual void OnAutoScaleChanged(EventArgs e)
		{
			if (this.AutoScaleChanged != null)
			{
				this.AutoScaleChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the ZoomChanged event.
		/// </summary>
		/// <paramref name="e">An EventArgs containing event datat.</paramref>
		protected virtual void OnZoomChanged(EventArgs e)
		{
			if (this.ZoomChanged != null)
			{
				this.ZoomChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the ZoomClickFactorChanged event
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnZoomClickFactorChanged(EventArgs e)
		{
			if (this.ZoomClickFactorChanged != null)
			{
				this.ZoomClickFactorChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the ViewModeChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing event datat.</param>
		protected virtual void OnViewModeChanged(EventArgs e)
		{
			if (this.ViewModeChanged != null)
			{
				this.ViewModeChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the AllowPanAndZoomChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		[Obsolete("Obsolete.  Use 'OnViewModeChanged'.")]
		protected virtual void OnAllowPanAndZoomChanged(EventArgs e)
		{
			if (this.AllowPanAndZoomChanged != null)
			{
				this.AllowPanAndZoomChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the DisplayHighlightRegionsChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data</param>
		protected virtual void OnDisplayHighlightRegionsChanged(EventArgs e)
		{
			if (this.DisplayHighlightRegionsChanged != null)
			{
				this.DisplayHighlightRegionsChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the CombineHighlightRegionsChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnCombineHighlightRegionsChanged(EventArgs e)
		{
			if (this.CombineHighlightRegionsChanged != null)
			{
				this.CombineHighlightRegionsChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the HighlightColorChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnHighlightColorChanged(EventArgs e)
		{
			if (this.HighlightColorChanged != null)
			{
				this.HighlightColorChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the HighlightBorderColorChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnHighlightBorderColorChanged(EventArgs e)
		{
			if (this.HighlightBorderColorChanged != null)
			{
				this.HighlightBorderColorChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the HighlightAlphaLevelChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnHighlightAlphaLevelChanged(EventArgs e)
		{
			if (this.HighlightAlphaLevelChanged != null)
			{
				this.HighlightAlphaLevelChanged(this,e);
			}
		}
		/// <summary>
		/// Raises the HighlightRegionProximityChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnHighlightRegionProximityChanged(EventArgs e)
		{
			if (this.HighlightRegionProximityChanged != null)
			{
				this.HighlightRegionProximityChanged(this, e);
			}
		}
		/// <summary>
		/// Raises the HighlightRegionRotationChanged event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnHighlightRegionRotationChanged(EventArgs e)
		{
			if (this.HighlightRegionRotationchanged != null)
			{
				this.HighlightRegionRotationchanged(this, e);
			}
		}
		/// <summary>
		/// Raises the HighlightRegionInserted event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnHighlightRegionInserted(HighlightRegionEventArgs e)
		{
			if (this.HighlightRegionInserted != null)
			{
				this.HighlightRegionInserted(this, e);
			}
		}
		/// <summary>
		/// Raises the HighlightRegionRemoved event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnHighlightRegionRemoved(HighlightRegionEventArgs e)
		{
			if (this.HighlightRegionRemoved != null)
			{
				this.HighlightRegionRemoved(this, e);
			}
		}
		/// <summary>
		/// Raises the HighlightRegionsCleared event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnHighlightRegionsCleared(EventArgs e)
		{
			if (this.HighlightRegionsCleared != null)
			{
				this.HighlightRegionsCleared(this, e);
			}
		}
		/// <summary>
		/// Raises the ImageMouseDown event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnImageMouseDown(MouseEventArgs e)
		{
			if (this.ImageMouseDown != null)
			{
				this.ImageMouseDown(this, e);
			}
		}
		/// <summary>
		/// Raises the ImageMouseMove event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnImageMouseMove(MouseEventArgs e)
		{
			if (this.ImageMouseMove != null)
			{
				this.ImageMouseMove(this, e);
			}
		}
		/// <summary>
		/// Raises the ImageMouseUp event.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected virtual void OnImageMouseUp(MouseEventArgs e)
		{
			if (this.ImageMouseUp != null)
			{
				this.ImageMouseUp(this, e);
			}
		}

		/// <summary>
		/// This event is raised when a highlight region is added to the collection.
		/// </summary>
		/// <paramref name="sender">An object</paramref>
		/// <paramref name="e">An EventArgs</paramref>
		private void HrColl_HighlightRegionInserted(object sender, HighlightRegionEventArgs e)
		{
			// Each inserted region is watched, so a change to its rectangle, from code or by
			// dragging, repaints the control.
			e.HighlightRegion.RectangleChanged += this.HrColl_HighlightRegionRectangleChanged;
			this.Invalidate();
			this.OnHighlightRegionInserted(e);
		}
		/// <summary>
		/// This event is raised when a highlight region is removed from the collection.
		/// </summary>
		/// <paramref name="sender">An object</paramref>
		/// <paramref name="e">An EventArgs</paramref>
		private void HrColl_HighlightRegionRemoved(object sender, HighlightRegionEventArgs e)
		{
			this.Invalidate();
			this.OnHighlightRegionRemoved(e);
		}
		/// <summary>
		/// This event is raised when the collection of highlight regions is cleared.
		/// </summary>
		/// <paramref name="sender">An object</paramref>
		/// <paramref name="e">An EventArgs</paramref>
		private void HrColl_HighlightRegionsCleared(object sender, EventArgs e)
		{
			this.Invalidate();
			this.OnHighlightRegionsCleared(e);
		}
		/// <summary>
		/// This event is raised when the rectangle of a highlight region is changed.
		/// </summary>
		/// <paramref name="sender">An object</paramref>
		/// <paramref name="e">An EventArgs</paramref>
		private void HrColl_HighlightRegionRectangleChanged(object sender, EventArgs e)
		{
			this.Invalidate();
		}
		#endregion
	}
}

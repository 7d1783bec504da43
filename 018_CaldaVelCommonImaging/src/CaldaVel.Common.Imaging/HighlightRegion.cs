using System;
using System.Drawing;
using System.Windows.Forms;
using CaldaVel.Common;

namespace CaldaVel.Common.Imaging
{
	#region HighlightRegionEventArgs
	/// <summary>
	/// Event argument packing for a bounded highlight region -- typically used in a HighlightRegionBox
	/// with the bounding source being a PictureBox displaying an image.  The highlight regions are bound
	/// to the image coordinate space, not the PictureBox itself, allowing the ROI to remain constant even
	/// though the size of the PictureBox may change.  The Roi itself may either be a pixel based Roi
	/// (direct image space information) or a real-world Roi (expressed in distances and resolution).
	/// </summary>
	public class HighlightRegionEventArgs : EventArgs
	{
		private HighlightRegion m_Region;
		
		/// <summary>
		/// Constructs a new event argument
		/// </summary>
		/// <param name="region"></param>
		public HighlightRegionEventArgs(HighlightRegion region)
		{
			m_Region = region;
		}

		public HighlightRegion Region { get { return m_Region; } }
	}
	#endregion

	#region HighlightRegionCollection
	/// <summary>
	/// Provides a container class to hold HighlightRegion class instances.  All operations
	/// are NOT protected and not meant to be threadsafe as it is assumed that a single 
	/// event will be bound to this collection
	/// </summary>
	public class HighlightRegionCollection : System.Collections.ICollection
	{
		/// <summary>
		/// One event covers both Add and Remove, and the args carry only the region, so handlers
		/// cannot tell from the args which change happened.
		/// </summary>
		public delegate void HighlightRegionCollectionEventHandler(object sender, HighlightRegionEventArgs e);
		public event HighlightRegionCollectionEventHandler HighlightRegionCollectionEvent = null;
		
		/// <summary>
		/// Internal ArrayList of regions
		/// </summary>
		private System.Collections.ArrayList m_HighlightRegions = new System.Collections.ArrayList();


		/// <summary>
		/// Constructs a new HighlightRegionCollection
		/// </summary>
		public HighlightRegionCollection()
		{}

		/// <summary>
		/// Returns an IEnumerator type for this list
		/// </summary>
		/// <returns></returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.m_HighlightRegions.GetEnumerator();
		}

		/// <summary>
		/// Copies the contents of this collection to the target array at offset index
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public void CopyTo(System.Array array, int index)
		{
			((System.Collections.ICollection)(m_HighlightRegions)).CopyTo(array, index);
		}

		/// <summary>
		/// Adds a highlight region to this collection
		/// </summary>
		/// <param name="p"></param>
		public void Add(HighlightRegion p)
		{
			m_HighlightRegions.Add(p);
			// The event fires after the list has changed, so handlers already see the new Count.
			this.FireEvent(p);
		}

		/// <summary>
		/// Removes a highight region from this collection
		/// </summary>
		/// <param name="p"></param>
		public void Remove(HighlightRegion p)
		{
			// ArrayList.Remove does nothing for a region not in the list, but the event below
			// still fires.
			m_HighlightRegions.Remove(p);
			this.FireEvent(p);
		}

		/// <summary>
		/// Gets the number of items in this collection
		/// </summary>
		public int Count
		{
			get { return m_HighlightRegions.Count; }
		}

		/// <summary>
		/// Gets a value to determine if this collection is threadsafe
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the sync root for this collection
		/// </summary>
		public object SyncRoot
		{
			get { return m_HighlightRegions.SyncRoot; }
		}

		#region Indexers
		/// <summary>
		/// Provides access to a region by integer index
		/// </summary>
		public HighlightRegion this[int index]
		{
			get { return (HighlightRegion)m_HighlightRegions[index]; }
		}

		/// <summary>
		/// Provides access to a region by string name
		/// </summary>
		public HighlightRegion this[string Name]
		{
			get
			{
				// This is a linear, case-sensitive search. With duplicate names the first region
				// added wins, and null means no match.
				foreach (HighlightRegion region in m_HighlightRegions)
				{
					if (region.NameID == Name)
						return region;
				}
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Triggers an event to listeners (if any exist).
		/// </summary>
		/// <param name="region">Event argument HighlightRegion</param>
		private void FireEvent(HighlightRegion region)
		{
			if (HighlightRegionCollectionEvent != null) HighlightRegionCollectionEvent(this, new HighlightRegionEventArgs(region));
		}

	}
	#endregion

	#region HighlightRegion
	/// <summary>
	/// This class defines a highlight region within the bounds of a PictureBox.  This
	/// class is meant to be as snapable as possible to a final application.  Note that this class
	/// can be 'bound' to either a specific pixel based region or a real-world region.  This decision
	/// is made at construction time.
	/// </summary>
	public class HighlightRegion : BoundPictureBox
	{
		#region Definitions
		/// <summary>
		/// Internal event definition of a HighlightRegionEventHandler
		/// </summary>
		public delegate void HighlightRegionEventHandler(object sender, HighlightRegionEventArgs e);

		/// <summary>
		/// Public event handler
		/// </summary>
		public event HighlightRegionEventHandler HighlightRegionMoveEvent = null;
		public event HighlightRegionEventHandler HighlightRegionResizeEvent = null;		
		public event HighlightRegionEventHandler HighlightRegionSelectEvent = null;
		#endregion

		#region Member Variables
		/// <summary>
		/// This tells the system whether this region is real-world or pixel image based
		/// </summary>
		private bool m_RealWorld;

		/// <summary>
		/// Defines an arbitrary string name for the region
		/// </summary>
		private string m_Name = "";

		/// <summary>
		/// Holds the values of the region based on a real world measure
		/// </summary>
		private RectangleM m_Roi = RectangleM.Empty;

		/// <summary>
		/// Holds the values of the region based on an image pixel measure		
		/// </summary>
		private Rectangle m_Rectangle = Rectangle.Empty;

		/// <summary>
		/// Determines if a region is visible on the screen (true by default, not protected)
		/// </summary>
		private bool			m_IsVisible = true;		

		/// <summary>
		/// Defines an arbitrary Z_Order for a region (lower numbered regions
		/// will be rendered first with higher numbered regions on top)
		/// </summary>
		private int				m_ZOrder = 0;

		/// <summary>
		/// Defines a displacement offest from the parent which defines the location
		/// of a real world measure coordinate system starting point.
		/// </summary>
		private PointM			m_SizeOffset = PointM.Empty;

		/// <summary>
		/// Defines a displacement offset from the image which defines the location
		/// of a real world measure coordinate system starting point.
		/// </summary>
		private PointM m_DisplayOffset = PointM.Empty;

		/// <summary>
		/// Defines whether or not the control can be moved with the mouse
		/// </summary>
		private bool m_Movable = true;

		/// <summary>
		/// Defines whether or not the control can be sized with the mouse		
		/// </summary>
		private bool m_Sizable = true;

		/// <summary>
		/// Defines the registration point of a region (default 0, 0).  THe registration
		/// point defines a translucent MOTION box to be displayed during a motion if the 
		/// registration point is set LEFT of the controls origin.  Coordinate system 
		/// follows windows conventions
		/// </summary>
		private PointM m_Registration = PointM.Empty;
		/// <summary>
		/// This box is added to Controls only by the real-world constructor.
		/// </summary>
		private PictureBox m_RegistrationBox = new PictureBox();

		/// <summary>
		/// Defines a bool for internal drag events
		/// </summary>
		private bool m_Dragging = false;

		/// <summary>
		/// Defines a bool for internal resize events
		/// </summary>
		private bool m_Resizing = false;

		/// <summary>
		/// Defines the click offsets for drag/resize events as to where the
		/// control was left clicked
		/// </summary>
		private Point m_ClickOffset = new Point(0, 0);

		#endregion

		#region Constructors
		/// <summary>
		/// Constructs a new highlight region based on a 'real-world' ROI using the 
		/// COMMON RectangleM definition.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="roi"></param>
		public HighlightRegion(string name, RectangleM roi)
		{
			// The mode is fixed here. UpdateRegion and Display branch on m_RealWorld to decide
			// whether m_Roi or m_Rectangle is the stored value.
			m_RealWorld = true;
			m_Name = name;
			m_Roi = roi;
			Size = m_Roi.Size.Pixels;
			Location = m_Roi.Location.Pixels;
			// An alpha of 20 gives a mostly transparent fill, so the image shows through the
			// region.
			this.BackColor = Color.FromArgb(20, 50, 75, 100);
			this.BorderStyle = BorderStyle.FixedSingle;
			MouseUp += new MouseEventHandler(this.Region_MouseUp);
			MouseDown += new MouseEventHandler(this.Region_MouseDown);
			MouseMove += new MouseEventHandler(this.Region_MouseMove);
			MouseEnter += new EventHandler(this.Region_MouseEnter);
			// The registration box stays hidden until Registration is set.
			this.m_RegistrationBox.Size = new Size(20, 20);
			this.m_RegistrationBox.BorderStyle = BorderStyle.None;
			this.m_RegistrationBox.BackColor = Color.FromArgb(15, 175, 175, 175);
			this.m_RegistrationBox.Visible = false;
			this.Controls.Add(this.m_RegistrationBox);
		}

		/// <summary>
		/// Constructs a new highlight region based on a direct rectangular pixel
		/// image coordinate system
		/// </summary>
		/// <param name="name"></param>
		/// <param name="rect"></param>
		public HighlightRegion(string name, Rectangle rect)
		{
			// Location and Size are set directly from the image-pixel rectangle. They only match
			// the display once Display or ScaleToDisplay rescales them to the PictureBox.
			m_RealWorld = false;
			m_Name = name;
			m_Rectangle = rect;
			Size = rect.Size;
			Location = rect.Location;
			this.BackColor = Color.FromArgb(20, 50, 75, 100);
			this.BorderStyle = BorderStyle.FixedSingle;
			MouseUp += new MouseEventHandler(this.Region_MouseUp);
			MouseDown += new MouseEventHandler(this.Region_MouseDown);
			MouseMove += new MouseEventHandler(this.Region_MouseMove);
			MouseEnter += new EventHandler(this.Region_MouseEnter);
		}
		#endregion

		#region Access Methods
		/// <summary>
		/// Gets or sets the name of the highlight region
		/// </summary>
		public string NameID
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>
		/// Gets or sets the values of the rectangle that this highlight
		/// region is defined in as a pixel image measure.
		/// </summary>
		public Rectangle Rectangle
		{
			get { return m_Rectangle; }
			set { m_Rectangle = value; }
		}

		/// <summary>
		/// Gets or sets the values of the rectangle that this highlight
		/// region is defined in as a real world measure
		/// </summary>
		public RectangleM Roi
		{
			get { return m_Roi; }
			// Setting Roi redraws at once. Setting Rectangle does not, so callers must call
			// Display afterwards.
			set { m_Roi = value; this.Display(); }
		}

		/// <summary>
		/// Gets or sets a value as to determine if this region can be
		/// moved via the user's mouse.  This does not say anything to
		/// the control that is actually displaying a region.
		/// </summary>
		public bool Movable
		{
			get { return m_Movable; }
			set { m_Movable = value; }
		}

		/// <summary>
		/// Gets or sets a value as to determine if this region can be
		/// resized (in either direction where WE (edge), NS (edge) and 
		/// NE/SW/NW/SE (corners).
		/// </summary>
		public bool Sizable
		{
			get { return m_Sizable; }
			set { m_Sizable = value; }
		}

		/// <summary>
		/// Gets or sets a value as to whether or not the control is visible
		/// or not.  Visibility means that the control is actually drawn
		/// on its parent's surface (i.e. PicutureBox)
		/// </summary>
		public bool IsVisible
		{
			// This flag is read only by Display. It does not change Control.Visible.
			get { return m_IsVisible; }
			set { m_IsVisible = value; }
		}

		/// <summary>
		/// Gets or sets the highlight color of this region
		/// </summary>
		public Color HighlightColor
		{
			get { return BackColor; }
			set { BackColor = value; }
		}

		/// <summary>
		/// Gets or sets the Z-Ordering of the control
		/// </summary>
		public int Z_Order
		{
			get { return m_ZOrder; }
			set { m_ZOrder = value; }
		}

		/// <summary>
		/// Gets or sets the registration point of this control.  The measurements are based 
		/// on the PictureBox's image size measure (i.e. the image overlayin this pixture box)
		/// Motion registration takes a radial in -x and -y coordinates as a 'ghosting' to
		/// indicate a motion.  If the registration point is set in zero space, no motion
		/// indicator is displayed
		/// </summary>
		public PointM Registration
		{
			get { return m_Registration; }
			set
			{
				PictureBox parent = (PictureBox)this.Parent;
				// Parent must be a PictureBox with an image. Only the horizontal resolution is
				// used, for both axes.
				PointM newRegistration = new PointM(value.Millimeters, Measure.MeasureUnit.Millimeters, parent.Image.HorizontalResolution, Measure.ResolutionUnit.DotsPerInch);
				RectangleM roi = new RectangleM(PointM.Empty, new SizeM(newRegistration.X, newRegistration.Y));
				// Only the size of the converted rectangle is used. The location and offsets do
				// not affect the box.
				Rectangle convert = this.Convert(parent, roi);
				m_Registration = newRegistration;
				this.m_RegistrationBox.Size = convert.Size;
				this.m_RegistrationBox.BackColor = Color.FromArgb(80, 250, 0, 0);
				this.m_RegistrationBox.Visible = true;
			}
		}

		/// <summary>
		/// Defines an arbitrary displacement in real world coordinates of 
		/// displacement over a displayed PictureBox image
		/// </summary>
		public PointM DisplayOffset
		{
			get { return m_DisplayOffset; }
			set { m_DisplayOffset = value; }
		}

		/// <summary>
		/// Defines an arbitrary offset of the 'size' of the parent PictureBox to an 
		/// anticipated real world coordinate system 0,0 origin point in real world 
		/// values.  Sizing determines whether the size of the PictureBox created in real
		/// world values is the intended real world of the underlying image
		/// </summary>
		public PointM SizeOffset
		{
			get { return m_SizeOffset; }
			set { m_SizeOffset = value; }
		}

		#endregion


		#region Events
		/// <summary>
		/// Overrides the default region mouse down event to redirect it to the parent
		/// control so that the parent may post an event out to any listeners.  Also
		/// handles dragging/sizing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Region_MouseDown(object sender, MouseEventArgs e)
		{
			// Drag or Resize?
			Log.Debug("Region_MouseDown");
			// The cursor chosen on enter or move selects the mode. SizeAll is tested first because
			// it is also "not Arrow" and would otherwise start a resize.
			if (this.Cursor == Cursors.SizeAll && Movable)
				m_Dragging = true;
			else if (this.Cursor != Cursors.Arrow && Sizable)
				m_Resizing = true;
			// The offset is recorded for both modes, and DragRegion uses it to keep the grab point
			// under the mouse.
			m_ClickOffset = new Point(e.X, e.Y);
			// Select fires on every mouse down, even when neither a drag nor a resize starts.
			if (HighlightRegionSelectEvent != null) HighlightRegionSelectEvent(this, new HighlightRegionEventArgs(this));
		}

		/// <summary>
		/// Overrides the default region mouse move event to handle drag events from the user
		/// on the mouse button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Region_MouseMove(object sender, MouseEventArgs e)
		{
			// If a drag is pending, continue it.
			if (m_Dragging)
				this.DragRegion(e, m_ClickOffset);
			else if (m_Resizing)
				this.ResizeRegion(e);
			else if (Sizable)
				this.ChangeCursor(e); // otherwise, try to change the cursor
			// A region that is not movable never keeps the SizeAll cursor, whatever ChangeCursor
			// set.
			if (!Movable)
			{
				if (this.Cursor == Cursors.SizeAll)
					this.Cursor = Cursors.Arrow;
			}

		}

		/// <summary>
		/// Overrides the default region mouse up event to handle end drag events from the user
		/// on the mouse button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Region_MouseUp(object sender, MouseEventArgs e)
		{
			// update the region once it has been moved
			Log.Debug("Region_MouseUp");
			// The stored rectangle is updated before the events fire, so Move and Resize handlers
			// read the new values. MouseDown sets at most one of the two flags.
			if (m_Dragging || m_Resizing)
				UpdateRegion();
			if (m_Dragging && HighlightRegionMoveEvent != null) HighlightRegionMoveEvent(this, new HighlightRegionEventArgs(this));
			if (m_Resizing && HighlightRegionResizeEvent != null) HighlightRegionResizeEvent(this, new HighlightRegionEventArgs(this));
			m_Dragging = false;
			m_Resizing = false;
		}

		/// <summary>
		/// Override the default mouse enter event to implement a cursor for dragging
		/// and moving
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Region_MouseEnter(object sender, EventArgs e)
		{
			if (Movable) this.Cursor = Cursors.SizeAll;
			else this.Cursor = Cursors.Arrow;
		}
		#endregion

		#region Functions

		/// <summary>
		/// Fires a virtual Update event to parent windows using this 
		/// HighlightRegion control
		/// </summary>
		private void UpdateRegion()
		{
			// A parent that is not a PictureBox throws here. A missing parent or image leaves the
			// stored rectangle unchanged.
			PictureBox pbox = (PictureBox)Parent;

			// Can't convert without having an image to convert against
			if (pbox == null || pbox.Image == null) return;

			// compute pixel space rectangle
			Rectangle roi = new Rectangle(this.Location, this.Size);
			// Real-world regions store their result in m_Roi, and pixel regions store theirs in
			// m_Rectangle.
			if (m_RealWorld)
				m_Roi = this.Convert(pbox, roi);
			else
				this.ScaleToImage();
		}

		/// <summary>
		/// Converts a pixel space rectangle to a real-world rectangle
		/// </summary>
		/// <param name="pbox"></param>
		/// <param name="input"></param>
		/// <returns></returns>
		public RectangleM Convert(PictureBox pbox, Rectangle input)
		{
			// sanity check
			if (pbox == null || pbox.Image == null) return RectangleM.Empty;
			// scale to image
			float dx = (float)pbox.Width / (float)pbox.Image.Width;
			// dx and dy are display pixels per image pixel. With a 400-wide box and an 800-wide
			// image, dx is 0.5, so a control X of 100 becomes an image X of 200. Adding 0.5 before
			// the cast rounds non-negative values to the nearest integer.
			float dy = (float)pbox.Height / (float)pbox.Image.Height;
			input.X = (int)((float)input.X / dx + 0.5);
			input.Y = (int)((float)input.Y / dy + 0.5);
			input.Width = (int)((float)input.Width / dx + 0.5);
			input.Height = (int)((float)input.Height / dy + 0.5);
			// create the base Roi
			RectangleM result = new RectangleM(input, pbox.Image.HorizontalResolution, Measure.ResolutionUnit.DotsPerInch);
			// The offsets are added after conversion, mirroring the other overload, which
			// subtracts them before scaling. Apart from rounding, each overload undoes the other.
			result.Location += this.m_DisplayOffset;
			result.Location += this.m_SizeOffset;
			return result;
		}

		/// <summary>
		/// Converts a real-world rectangle to a pixel space rectangle
		/// </summary>
		/// <param name="pbox"></param>
		/// <param name="input"></param>
		/// <returns></returns>
		public Rectangle Convert(PictureBox pbox, RectangleM input)
		{
			// This requires pbox and pbox.Image to be non-null.
			input.Location -= m_DisplayOffset;
			input.Location -= m_SizeOffset;
			// scale to image
			float dx = (float)pbox.Width / (float)pbox.Image.Width;
			float dy = (float)pbox.Height / (float)pbox.Image.Height;
			// rectangle
			RectangleM rect1 = new RectangleM(new RectangleF(input.X.Millimeters * dx, input.Y.Millimeters * dy, input.Width.Millimeters * dx, input.Height.Millimeters * dy), Measure.MeasureUnit.Millimeters, pbox.Image.HorizontalResolution, Measure.ResolutionUnit.DotsPerInch);
			return rect1.Pixels;
		}

		/// <summary>
		/// Updates the internal pixel rectangle to scale to the current PictureBox image
		/// space.
		/// </summary>
		public void ScaleToDisplay()
		{
			PictureBox pbox = (PictureBox)this.Parent;
			// scale to image
			float dx = (float)pbox.Width / (float)pbox.Image.Width;
			// An 800x600 image in a 400x300 box gives dx = dy = 0.5, so m_Rectangle
			// (200,100,80,40) is shown at (100,50) with size 40x20.
			float dy = (float)pbox.Height / (float)pbox.Image.Height;
			Point location = Point.Empty;
			Size size = Size.Empty;
			// scale
			location.X = (int)(this.m_Rectangle.X * dx + 0.5f);
			location.Y = (int)(this.m_Rectangle.Y * dy + 0.5f);
			size.Width = (int)(this.m_Rectangle.Width * dx + 0.5f);
			size.Height = (int)(this.m_Rectangle.Height * dy + 0.5f);
			this.Location = location;
			this.Size = size;
		}

		/// <summary>
		/// Updates the displayed (internal) image pixel space rectangle
		/// to scale to the parent PictureBox's pixel space rectangle.
		/// </summary>
		public void ScaleToImage()
		{
			PictureBox pbox = (PictureBox)this.Parent;
			// scale to image
			float dx = (float)pbox.Image.Width / (float)pbox.Width;
			// These ratios are the inverse of ScaleToDisplay's, mapping the control's display
			// bounds back to image pixels.
			float dy = (float)pbox.Image.Height / (float)pbox.Height;
			Point location = Point.Empty;
			Size size = Size.Empty;
			// scale
			location.X = (int)(this.Location.X * dx + 0.5f);
			location.Y = (int)(this.Location.Y * dy + 0.5f);
			size.Width = (int)(this.Size.Width * dx + 0.5f);
			size.Height = (int)(this.Size.Height * dy + 0.5f);
			this.m_Rectangle.Location = location;
			this.m_Rectangle.Size = size;
		}

		/// <summary>
		/// Updates the display of a highlight region box based on underlying pixel
		/// or real-world coordinates.
		/// </summary>
		public void Display()
		{
			PictureBox pbox = (PictureBox)Parent;
			// Can't convert without having an image to convert against
			if (pbox.Image == null) return;
			if (!this.IsVisible) return;

			if (m_RealWorld)
			{
				Rectangle convert = this.Convert(pbox, m_Roi);
				this.Location = convert.Location;
				this.Size = convert.Size;
			}
			else
			{
				this.ScaleToDisplay();
			}
		}

		/// <summary>
		/// Inflates this control's size by the specified size relative to the lower
		/// right corner
		/// </summary>
		/// <param name="s"></param>
		public void Inflate(Size s)
		{
			// UpdateRegion afterwards makes the stored Roi or Rectangle follow the new size.
			this.ResizeRegion(s, Edge.BottomRight);
			UpdateRegion();
		}

		#endregion
	}
	#endregion
}

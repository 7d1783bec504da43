/*
 * A hidden, full-size panel that appears after a period of inactivity. Once its parent is set, it
 * hooks the Click events (or GotFocus if Click fails), ControlAdded and ControlRemoved events of
 * every control under that parent, and the form's MenuStart event. Any of these restarts the
 * countdown and hides the panel. When the timer ticks, the panel comes to the front and paints its
 * text in the lower half, with its image scaled above it. The panel controls its own Dock and
 * Visible, and hides both setters from callers.
 */
namespace CaldaVel.MiteTia.DemoApplication
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	/// <summary>
	/// This panel is exclusivly use for the demo application.
	/// </summary>
	public class TimerPanel : System.Windows.Forms.Panel
	{
		#region Private Member Variables

		private string m_text = String.Empty;
		private string m_defaultText = String.Empty;
		private Image m_image;
		private Image m_defaultImage;
		private System.Windows.Forms.Control m_parent;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		
		#endregion
		
		#region Constructor

		public TimerPanel()
		{
			InitializeComponent();

			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
			
			// Fixed initial state: hidden, filling the parent, timer off until TimerEnabled is
			// set. The 30000 ms interval replaces the 10000 set in InitializeComponent because it
			// runs afterwards.
			base.Visible = false;
			base.Dock = System.Windows.Forms.DockStyle.Fill;
			timer1.Enabled = false;
			timer1.Interval = 30000;
		}

		#endregion
		
		#region Panel Properties

		/// <summary>
		/// Declared with no setter, so code that holds a TimerPanel reference cannot change the
		/// docking.
		/// </summary>
		new public System.Windows.Forms.DockStyle Dock
		{
			get
			{ 
				return base.Dock;
			}
		}

		public Image Image
		{
			get
			{ 
				return m_image; 
			}

			set               
			{ 
				// Repaints only when a different image reference is assigned.
				if (value != m_image)
				{
					m_image = value;
					this.Invalidate();
				}
			}
		}

		public Image DefaultImage
		{
			get
			{ 
				return m_defaultImage; 
			}

			set               
			{ 
				m_defaultImage = value;
			}
		}

		/// <summary>
		/// Null is rejected. An empty string makes OnPaint draw DefaultText instead.
		/// </summary>
		override public string Text
		{
			get
			{ 
				return m_text; 
			}

			set               
			{   
				if (value == null)
				{
					throw new System.Exception("Text field can not be null!");
				}

				if (value != m_text)
				{
					m_text = value;
					this.Invalidate();
				}
			}
		}

		public string DefaultText
		{
			get
			{ 
				return m_defaultText; 
			}

			set               
			{   
				if (value == null)
				{
					throw new System.Exception("DefaultText field can not be null!");
				}

				if (value != m_defaultText)
				{
					m_defaultText = value;
				}
			}
		}

		new private bool Enabled
		{
			get
			{
				return base.Enabled;
			}
		}

		public bool TimerEnabled
		{
			get
			{ 
				return timer1.Enabled; 
			}

			// Turning the timer off also hides the panel. Turning it on does not show the panel;
			// it appears only after a full interval passes with no reset.
			set               
			{   
				if (value == false)
				{
					base.Visible = false;
				}

				timer1.Enabled = value;
			}
		}

		/// <summary>
		/// Read-only, because visibility changes only through ticks, resets and TimerEnabled.
		/// </summary>
		new public bool Visible
		{
			get
			{ 
				return base.Visible; 
			}
		}

		/// <summary>
		/// Milliseconds, as for any Windows Forms Timer.
		/// </summary>
		public int Interval
		{
			get
			{ 
				return timer1.Interval; 
			}

			set               
			{   
				timer1.Interval = value;
			}
		}
		#endregion

		#region Panel Functions

		/// <summary>
		/// A no-op while the timer is off. Stop followed by Start restarts the full interval, so
		/// the panel stays hidden for another whole Interval after each reset.
		/// </summary>
		public void ResetTimer()
		{
			if (!this.TimerEnabled)
			{
				return;
			}

			if (base.Visible)
			{
				base.Visible = false;
			}

			timer1.Stop();
			timer1.Start();
		}
		
		#endregion
		
		#region Private Methods

		private void RegisterControls()
		{
			try
			{
				AttachControlHandler(m_parent);
		
				// Opening a form menu counts as activity, just like a click.
				if( m_parent is System.Windows.Forms.Form )
				{
					((System.Windows.Forms.Form)m_parent).MenuStart += new System.EventHandler(ctl_GotFocus);
				}
			}
			catch(NullReferenceException e)
			{
				throw new NullReferenceException("TimerPanel has no Parent control", e);
			}
		}

		private void UnRegisterControls()
		{
			try
			{
				DetachControlHandler(m_parent);

				if( m_parent is System.Windows.Forms.Form )
				{
					((System.Windows.Forms.Form)m_parent).MenuStart -= new System.EventHandler(ctl_GotFocus);
				}
			}
			catch(NullReferenceException e)
			{
				throw new NullReferenceException("TimerPanel has no Parent control", e);
			}
		}

		/// <summary>
		/// Walks the whole tree recursively. The ControlAdded and ControlRemoved hooks let controls
		/// added later get hooked, and removed ones unhooked, without rescanning the tree.
		/// </summary>
		private void AttachControlHandler(Control parent)
		{
			try
			{
				parent.Click +=new EventHandler(ctl_GotFocus);
			}
			catch
			{
				try
				{
					parent.GotFocus +=new EventHandler(ctl_GotFocus);
				}
				catch
				{
				}
			}
			try
			{
				parent.ControlAdded+=new ControlEventHandler(ctl_ControlAdded);
				parent.ControlRemoved+=new ControlEventHandler(ctl_ControlRemoved);
			}
			catch
			{
			}


			foreach(Control parentControl in parent.Controls)
			{
				AttachControlHandler(parentControl);
			}	
		}

		/// <summary>
		/// Mirrors AttachControlHandler. Removing a freshly created delegate works because
		/// delegates compare equal when their target and method match.
		/// </summary>
		private void DetachControlHandler(Control parent)
		{
			try
			{
				parent.Click -= new EventHandler(ctl_GotFocus);
			}
			catch
			{
				try
				{
					parent.GotFocus -= new EventHandler(ctl_GotFocus);
				}
				catch
				{
				}
			}
			try
			{
				parent.ControlAdded -= new ControlEventHandler(ctl_ControlAdded);
				parent.ControlRemoved -= new ControlEventHandler(ctl_ControlRemoved);
			}
			catch
			{
			}

			foreach(Control parentControl in parent.Controls)
			{
				DetachControlHandler(parentControl);
			}
		}
		
		#endregion
		
		#region Protected Overrides

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}

			base.Dispose( disposing );
		}

		
		protected override void OnParentChanged(EventArgs e)
		{
			// Unhooks the old parent's tree before hooking the new parent's, so no control keeps a
			// stale handler.
			if(m_parent != null)
			{
				this.UnRegisterControls();
			}

			if(this.Parent != null)
			{
				m_parent = this.Parent;
				this.RegisterControls();
			}
		}

		/// <summary>
		/// Clicking the shown panel dismisses it and restarts the countdown.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			ResetTimer();
			base.OnClick (e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// When set to true, outlines the layout rectangles in black, blue and red.
			bool drawBoxes = false;
			float offset = 15;

			// The text occupies the lower half, inset by the offset. For a 400×300 client area
			// this gives a box at (15, 165) sized 370×120.
			PointF location = new PointF(this.ClientRectangle.Location.X + offset, (this.ClientSize.Height - (this.ClientSize.Height/2)) + offset);
			SizeF	size = new SizeF(this.ClientSize.Width - (offset * 2), (this.ClientSize.Height/2) - (offset *2));

			RectangleF rect = new RectangleF(location, size);

			if (drawBoxes)
			{
				e.Graphics.DrawRectangle(Pens.Black, 
					location.X, 
					location.Y, 
					size.Width, 
					size.Height);
			}

			string text = m_text;
			if (text == String.Empty)
			{
				text = m_defaultText;
			}

			StringFormat format = new StringFormat(StringFormat.GenericDefault);
			format.Alignment = StringAlignment.Center;

			SolidBrush brush = new SolidBrush(this.ForeColor);
			e.Graphics.DrawString(text, this.Font, brush, rect, format);

			if (drawBoxes)
			{
				e.Graphics.DrawLine(
					Pens.Blue, 
					new Point((int)offset, this.ClientSize.Height/2),
					new Point(this.ClientSize.Width - (int)offset, this.ClientSize.Height/2));
			}

			Image image = m_image;
			if ( image == null)
			{
				image = m_defaultImage;
			}

			if (image != null)
			{
				// The image box runs from one fifth of the height down to the middle, less the
				// offset. For 400×300 that is top 60, height 150−60−15 = 75, and width 370.
				location = new PointF(location.X, (this.ClientSize.Height/5f));
                size = new SizeF(size.Width, (this.ClientSize.Height/2) - location.Y - offset);

				rect.Location = location;
				rect.Size = size;
				
				if (drawBoxes)
				{
					e.Graphics.DrawRectangle(Pens.Black, 
						rect.Left, 
						rect.Top,
						rect.Width, 
						rect.Height);
				}
				// Find height/width ratio of rect
				float sizeRatio = rect.Width / (float)image.Width;
				// Fits the image using the smaller ratio and centres it. For a 200×100 image in
				// 370×75, the ratios are 1.85 and 0.75. Using 0.75 gives 150×75, placed at x = 15
				// + (370−150)/2 = 125.
				float heightRatio = rect.Height / (float)image.Height;

				// Make smaller ratio equal to other
				if (sizeRatio < heightRatio)
					heightRatio = sizeRatio;
				else if (sizeRatio > heightRatio)
					sizeRatio = heightRatio;

				// Compute scaled image dimensions
				SizeF newSize = new SizeF(sizeRatio * image.Width, heightRatio * image.Height);

				//Place image rect inside center of Rectangle
				PointF upperLeft = new PointF(rect.Left + (rect.Width - newSize.Width) / 2f, rect.Top + (rect.Height - newSize.Height) / 2f);

				if (drawBoxes)
				{
					// Draw red box around image itself
					e.Graphics.DrawRectangle(Pens.Red, 
						upperLeft.X, 
						upperLeft.Y,
						newSize.Width, 
						newSize.Height);
				}
				// Draw scaled image using GDI drawing method.
				e.Graphics.DrawImage(image, new RectangleF(upperLeft, newSize));
			}

			brush.Dispose();
		}

		#endregion
		#region GUI Methods

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer1.Interval = 10000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ForeColor = System.Drawing.Color.Blue;
		}

		private void ctl_ControlAdded(object sender, ControlEventArgs e)
		{
			AttachControlHandler(e.Control);
		}
		
		private void ctl_ControlRemoved(object sender, ControlEventArgs e)
		{
			DetachControlHandler(e.Control);
		}
		
		private void ctl_GotFocus(object sender, EventArgs e)
		{
			if(this.TimerEnabled)
			{
				ResetTimer();
			}
		}

		/// <summary>
		/// The timer keeps running while the panel is shown, so each later tick brings the panel
		/// back to the front above anything opened over it.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			this.BringToFront();

			if (!base.Visible)
			{
				base.Visible = true;
			}
		}
		#endregion

	}
}

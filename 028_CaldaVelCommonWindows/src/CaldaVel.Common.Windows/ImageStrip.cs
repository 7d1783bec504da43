/*
 * A Windows Forms control that draws a row or column of bitmaps, each with an optional caption,
 * and lets the user select one by clicking it. Items live in a BitmapItemCollection, filled by
 * hand or rebuilt from a data source (DataSet, IListSource or IList) through DataBind and
 * AddDataObject, with IBindingList change notifications keeping it in step. OnPaint either divides
 * the client area evenly among the items (AutoArrange) or lays them out at PreferredImageSize with
 * scroll ranges. Painting records each drawn image rectangle in m_ImageRects, which mouse
 * hit-testing reads back, so selection depends on a prior paint. Most property setters only act on
 * a real change: they invalidate and then raise their matching event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// Summary description for ImageContainer.
	/// </summary>
	[ComplexBindingProperties("DataSource", "DataMember")]
	public class ImageStrip : ScrollableControlEx
	{
		private const int WS_EX_CLIENTEDGE = 512; //0x200;
		private const int WS_BORDER = 8388608; //0x800000;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// When true, images are stretched to share the client area and PreferredImageSize is
		/// ignored; when false, images use PreferredImageSize and the strip can scroll.
		/// </summary>
		private bool m_AutoArrange = true;
		private Orientation m_ImageOrientation;

		private int m_ImageSpacing;
		private ImagePaddingEdges m_ImagePadding = new ImagePaddingEdges();
		private BitmapItemCollection m_BitmapItems = new BitmapItemCollection();
		private Size m_PreferredImageSize = new Size(100, 100);
		/// <summary>
		/// Index into BitmapItems, or -1 when nothing is selected; OnMouseDown sets -1 for a click
		/// outside every image.
		/// </summary>
		private int m_SelectedIndex = -1;
		private Cursor m_SelectCursor;
		/// <summary>
		/// Screen rectangles of the images drawn by the last paint, holding only visible items in
		/// collection order, so list position i is the i-th visible item rather than
		/// BitmapItems[i].
		/// </summary>
		private ArrayList m_ImageRects = new ArrayList();
		private object m_DataSource;
		private string m_DataMember = String.Empty;
		private string m_BitmapDataField = String.Empty;
		private string m_TextDataField = String.Empty;
		/// <summary>
		/// The list whose ListChanged event is currently hooked; kept so SetSource can unhook it
		/// before switching sources.
		/// </summary>
		private IBindingList m_BindingList;
		private bool m_ShowText = true;
		private bool m_ShowSelectionRect = true;
		private BorderStyle m_BorderStyle;

		public event EventHandler ImageOrientationChanged;
		public event EventHandler AutoArrangeChanged;
		public event EventHandler ImageSpacingChanged;
		public event EventHandler PreferredImageSizeChanged;
		public event EventHandler ShowTextChanged;
		public event EventHandler ImagePaddingChanged;
		public event EventHandler Cleared;
		public event BitmapItemCollectionEventHandler BitmapItemInserted;
		public event BitmapItemCollectionEventHandler BitmapItemRemoved;
		public event EventHandler SelectedIndexChanged;
		public event EventHandler ShowSelectionRectangleChanged;
		public event BitmapItemDataInitEventHandler BitmapItemDataInit;
		public event EventHandler BorderStyleChanged;


		/// <summary>
		/// Double buffering with AllPaintingInWmPaint and UserPaint lets OnPaint draw every frame
		/// itself without flicker, and ResizeRedraw repaints on every resize because layout depends
		/// on the client size.
		/// </summary>
		public ImageStrip()
		{
			this.InitializeComponent();

			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.ContainerControl, false);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			// Only control within the class can access the embedded cursor resources.
			m_SelectCursor = new Cursor(this.GetType(), "H_POINT.CUR");

			// Changes to padding or to the item collection are forwarded as this control's own
			// events after a repaint is requested.
			m_ImagePadding.PaddingChanged += new EventHandler(Padding_Changed);
			m_BitmapItems.BitmapItemInserted += new BitmapItemCollectionEventHandler(BitmapItem_Inserted);
			m_BitmapItems.BitmapItemRemoved += new BitmapItemCollectionEventHandler(BitmapItem_Removed);
			m_BitmapItems.BitmapItemsCleared += new EventHandler(BitmapItems_Cleared);
		}

		[DefaultValue(typeof(BorderStyle), "None"), Category("Appearance"), Description("Sets/Gets the BorderStyle value for the control")]
		public BorderStyle BorderStyle
		{
			get {return m_BorderStyle;}
			set
			{
				if (m_BorderStyle != value)
				{
					// Values outside the enum are rejected before they reach CreateParams.
					if (!Enum.IsDefined(typeof(BorderStyle), (int) value))
						throw new InvalidEnumArgumentException("BorderStyle", (int) value, typeof(BorderStyle));
					
					m_BorderStyle = value;
					// UpdateStyles makes the control read CreateParams again, which is where the
					// border style becomes a window style bit.
					this.UpdateStyles();
					OnBorderStyleChanged(EventArgs.Empty);
				}
			}
		}

		#region properties

		/// <summary>
		/// Gets or sets the orientation in which the images are laid out.
		/// </summary>
		[Category("Layout"), DefaultValue(Orientation.Horizontal)]
		public Orientation ImageOrientation
		{
			get
			{
				return m_ImageOrientation;
			}
			set
			{
				if (value != m_ImageOrientation)
				{
					// Layout is worked out during painting, so invalidating is enough to lay the
					// images out again.
					m_ImageOrientation = value;
					this.Invalidate();
					OnImageOrientationChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Gets or sets whether the image strip is auto-arranged or not.
		/// </summary>
		[Category("Layout"), DefaultValue(true)]
		public bool AutoArrange
		{
			get
			{
				return m_AutoArrange;
			}
			set
			{
				if (value != m_AutoArrange)
				{
					m_AutoArrange = value;
					this.Invalidate();
					OnAutoArrangeChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the spacing/distance between the images.
		/// </summary>
		[Category("Layout"), DefaultValue(5)]
		public int ImageSpacing
		{
			get
			{
				return m_ImageSpacing;
			}
			set
			{
				if (value != m_ImageSpacing)
				{
					m_ImageSpacing = value;
					this.Invalidate();
					OnImageSpacingChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the padding of the images i.e. the space on the left, right, top and bottom of all images.
		/// </summary>
		[Category("Layout"), TypeConverter(typeof(ExpandableObjectConverter)), RefreshProperties(RefreshProperties.All)]
		public ImagePaddingEdges ImagePadding
		{
			get
			{
				return m_ImagePadding;
			}
		}

		/// <summary>
		/// Gets or sets the preferred size of the image by this image strip.
		/// </summary>
		[Category("Layout")]
		public Size PreferredImageSize
		{
			get
			{
				return m_PreferredImageSize;
			}
			set
			{
				// Only used when AutoArrange is false; the auto-arranged layout sizes cells from
				// the client area.
				if (value != m_PreferredImageSize)
				{
					m_PreferredImageSize = value;
					this.Invalidate();
					OnPreferredImageSizeChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether to show a rectangle around the image or not, when the image is selected.
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool ShowSelectionRectangle
		{
			get
			{
				return m_ShowSelectionRect;
			}
			set
			{
				if (value != m_ShowSelectionRect)
				{
					m_ShowSelectionRect = value;
					this.Invalidate();
					OnShowSelectionRectangleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether to show the text of the image or not.
		/// </summary>
		[Category("Layout"), DefaultValue(true)]
		public bool ShowText
		{
			get
			{
				return m_ShowText;
			}
			set
			{
				if (value != m_ShowText)
				{
					m_ShowText = value;
					this.Invalidate();
					OnShowTextChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the index of the selected image.
		/// </summary>
		[Browsable(false)]
		public int SelectedIndex
		{
			get
			{
				return m_SelectedIndex;
			}
			set
			{
				// No range check is made here; an index beyond the items just draws no selection
				// rectangle.
				if (value != m_SelectedIndex)
				{
					m_SelectedIndex = value;
					this.Invalidate();
					this.OnSelectedIndexChanged(EventArgs.Empty);
				}
			}
		}

		[Editor(typeof(CollectionEditor), typeof(UITypeEditor))]
		public BitmapItemCollection BitmapItems
		{
			get
			{
				return m_BitmapItems;
			}
		}

		[RefreshProperties(RefreshProperties.All), Category("Data"), TypeConverter("System.Windows.Forms.Design.DataSourceConverter, System.Design")]
		public object DataSource
		{
			get
			{
				return m_DataSource;
			}
			set
			{
				if (value != m_DataSource)
				{
					// SetSource must run before DataBind so that change notifications are hooked
					// on the list that is about to be read.
					m_DataSource = value;
					SetSource();
					DataBind();
				}
			}
		}

		[Category("Data"), Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design", typeof(UITypeEditor))]
		public string DataMember
		{
			get
			{
				return m_DataMember;
			}
			set
			{
				if (value != m_DataMember)
				{
					m_DataMember = value;
					SetSource();
					DataBind();
				}
			}
		}

		[Category("Data")]
		public string BitmapDataField
		{
			get
			{
				return m_BitmapDataField;
			}
			set
			{
				if (value != m_BitmapDataField)
				{
					// Only rebinds; the source list and its notification hook stay the same.
					m_BitmapDataField = value;
					DataBind();
				}
			}
		}

		[Category("Data")]
		public string TextDataField
		{
			get
			{
				return m_TextDataField;
			}
			set
			{
				if (value != m_TextDataField)
				{
					m_TextDataField = value;
					DataBind();
				}
			}
		}



		#endregion

		/// <summary>
		/// Sets all four binding values at once and binds a single time, without the per-property
		/// change checks; a null source is rejected.
		/// </summary>
		public void SetDataBinding(object dataSource, string dataMember, string bitmapDataField, string textDataField)
		{
			if (dataSource == null)
				throw new ArgumentNullException("dataSource", "dataSource must not be null.");
			m_DataSource = dataSource;
			m_DataMember = dataMember;
			m_BitmapDataField = bitmapDataField;
			m_TextDataField = textDataField;
			SetSource();
			DataBind();
		}


		#region private methods

		/// <summary>
		/// Repaint and forward; the padding object is owned by this control and hooked once in the
		/// constructor.
		/// </summary>
		private void Padding_Changed(object sender, EventArgs e)
		{
			Invalidate();
			OnImagePaddingChanged(e);
		}

		private void BitmapItem_Inserted(object sender, BitmapItemCollectionEventArgs e)
		{
			Invalidate();
			OnBitmapItemInserted(e);
		}

		private void BitmapItem_Removed(object sender, BitmapItemCollectionEventArgs e)
		{
			Invalidate();
			OnBitmapItemRemoved(e);
		}

		private void BitmapItems_Cleared(object sender, EventArgs e)
		{
			Invalidate();
			OnCleared(EventArgs.Empty);
		}

		#region Data binding

		/// <summary>
		/// Keeps BitmapItems in step with an IBindingList source.
		/// </summary>
		private void BindingList_ListChanged(object sender, ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// The item built from the new row is appended to the end of BitmapItems
					// whatever its NewIndex, so positions can differ from the source order until
					// the next full rebind.
					IList list = InnerDataSource();
					AddDataObject(list[e.NewIndex]);
					break;
				case ListChangedType.ItemDeleted:
					// DataBind clears and rebuilds every item, so a deletion is handled by reading
					// the whole list again.
					DataBind(); 
					break;
				default: // Reset the whole binding
					BitmapItems.Clear();
					DataBind();
					break;
			}
		}

		/// <summary>
		/// A null source leaves the current items untouched; otherwise every item is discarded and
		/// one is built per row of the inner list.
		/// </summary>
		private void DataBind()
		{
			if (m_DataSource == null)
				return;

			BitmapItems.Clear();
			IList innerSource = InnerDataSource();
			for (int i = 0; i < innerSource.Count; i++)
				AddDataObject(innerSource[i]);
		}

		/// <summary>
		/// Rows whose bitmap field is missing or not a Bitmap produce no item, so BitmapItems can
		/// have fewer entries than the source list.
		/// </summary>
		private void AddDataObject(object dataObj)
		{
			object val = GetField(dataObj, BitmapDataField);
			if (val is Bitmap)
			{
				BitmapItem item = new BitmapItem((Bitmap) val, dataObj);
				// The caption is only read when a text field is named, and only a string value is
				// used; other types leave the text unset.
				if (TextDataField.Trim() != String.Empty)
				{
					val = GetField(dataObj, TextDataField);
					if (val is string)
						item.Text = (string) val;
				}
				// BitmapItemDataInit is raised before Add, so handlers can adjust the item before
				// the insertion event and repaint.
				BitmapItemDataInitEventArgs de = new BitmapItemDataInitEventArgs(dataObj, item);
				OnBitmapItemDataInit(de);
				BitmapItems.Add(item);
			}
		}

		/// <summary>
		/// Returns the field in the object that has the given field name.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		private object GetField(object obj, string fieldName)
		{
			// Reads a named value from a row in one of three ways: a DataRowView column, the row
			// itself when it is a primitive or string, or a public property or field found by
			// reflection.
			object retVal = null;
			if (obj is DataRowView) // Bind to DataSet
			{
				if (((DataRowView) obj).Row.Table.Columns.Contains(fieldName))
					retVal = ((DataRowView) obj)[fieldName];
			}
			else if ((obj.GetType().IsValueType && obj.GetType().IsPrimitive) || obj is string) // The row is primitive value
			{
				// The field name is ignored here, so a list of strings binds each string as both
				// bitmap and text value.
				retVal = obj;
			}
			else
			{
				try
				{
					Type t = obj.GetType();
					PropertyInfo pi = t.GetProperty(fieldName);
					if (pi != null && pi.CanRead)
						retVal = pi.GetValue(obj, null);
					else
					{
						// When neither a readable property nor a field exists, GetField returns
						// null and the call throws, which the catch below turns into a null
						// result.
						retVal = t.GetField(fieldName).GetValue(obj);
					}

				}
				catch (Exception)
				{
					retVal = null; // Could not find the field, so return null.
				}
			}
			return retVal;
		}

		/// <summary>
		/// Does a smart convert the DataSource property to IList to support combination of DataSet, IListSource, IList and IBindingList.
		/// </summary>
		/// <returns></returns>
		private IList InnerDataSource()
		{
			// A DataSet is resolved to one table: the one named by DataMember, or the first table
			// when DataMember is empty.
			if (m_DataSource is DataSet) // For DataSet
			{
				if (m_DataMember.Length > 0)
					return ((IListSource) ((DataSet) m_DataSource).Tables[m_DataMember]).GetList();
				else
					return ((IListSource) ((DataSet) m_DataSource).Tables[0]).GetList();
			}
			if (m_DataSource is IListSource)
				return ((IListSource) m_DataSource).GetList(); // For DataTable and other list sources
			else
				return (IList) m_DataSource; // For IList and others
		}

		private void SetSource()
		{
			// Unhooking first means a source set twice never has the handler attached more than
			// once.
			if (m_BindingList != null)
				m_BindingList.ListChanged -= new ListChangedEventHandler(BindingList_ListChanged);
			IList list = InnerDataSource();
			if (list is IBindingList)
			{
				m_BindingList = (IBindingList) list;
				m_BindingList.ListChanged += new ListChangedEventHandler(BindingList_ListChanged);
			}
			else
				m_BindingList = null;
		}
		#endregion

		/// <summary>
		/// Splits the padded client area evenly between items, for example a 480x336 client with
		/// padding 5 on every side is inflated by -10, -10 to 460x316, and with three items and
		/// spacing 5 each cell is (460 - 10) / 3 = 150 wide.
		/// </summary>
		private void PaintAutoArrange(Graphics gfx)
		{
			ShowScrollBar(ScrollBarDirection.SB_HORZ, false);
			ShowScrollBar(ScrollBarDirection.SB_VERT, false);

			RectangleF bounds = ClientRectangle;
			// Inflate moves each edge inward by the given amount, so each side loses the sum of
			// both paddings on that axis.
			bounds.Inflate(-ImagePadding.Left - ImagePadding.Right, -ImagePadding.Top - ImagePadding.Bottom);
			// Gaps are counted between visible items only, while the division below uses the full
			// item count.
			int spacing = (BitmapItems.GetVisibleCount() - 1) * ImageSpacing;
			if (ImageOrientation == Orientation.Horizontal)
				bounds.Width = (bounds.Width - spacing) / BitmapItems.Count;
			else
				bounds.Height = (bounds.Height - spacing) / BitmapItems.Count;

			float fontHeight = ShowText ? this.Font.GetHeight() : 0;
			// The caption line is taken out of the cell height so the text drawn below the image
			// stays inside the cell.
			bounds.Height -= fontHeight;
			PaintImagesAndText(gfx, bounds, fontHeight);
		}

		private void PaintNoAutoArrange(Graphics gfx)
		{
			// Each cell starts at the top-left padding and has PreferredImageSize; scrollBounds
			// collects the total content size for the scroll ranges.
			RectangleF bounds = new RectangleF(new Point(ImagePadding.Left, ImagePadding.Top), PreferredImageSize);
			RectangleF scrollBounds = new RectangleF(PointF.Empty, PreferredImageSize);

			float fontHeight = ShowText ? this.Font.GetHeight() : 0;
			scrollBounds.Height += fontHeight; 
			int visibleCount = m_BitmapItems.GetVisibleCount();
			if (ImageOrientation == Orientation.Horizontal)
			{
				// Total width is padding plus n cells and n gaps minus the last gap; with 100-wide
				// cells, padding 5, spacing 5 and three visible items: 5 + 5 + 105 * 3 - 5 = 320.
				scrollBounds.Width = ImagePadding.Left + ImagePadding.Right + ((int) bounds.Width + ImageSpacing) * visibleCount - ImageSpacing;
				scrollBounds.Height += ImagePadding.Top + ImagePadding.Bottom;
			}
			else
			{
				// Vertically each step also includes the caption height, matching how
				// PaintImagesAndText advances bounds.Y.
				scrollBounds.Height = ImagePadding.Top + ImagePadding.Bottom + ((int) bounds.Height + ImageSpacing + fontHeight) * visibleCount - ImageSpacing;
				scrollBounds.Width += ImagePadding.Left + ImagePadding.Right;
			}

			if (AutoScroll)
			{
				// Shifting the drawing origin by the scroll positions scrolls the content; the
				// ranges use the content size and the page uses the client size.
				bounds.X -= GetScrollPos(ScrollBarDirection.SB_HORZ);
				bounds.Y -= GetScrollPos(ScrollBarDirection.SB_VERT);
				SetScrollRange(ScrollBarDirection.SB_HORZ, new ScrollRange(0, (int) scrollBounds.Width), true);
				SetScrollPage(ScrollBarDirection.SB_HORZ, ClientSize.Width, true);
				SetScrollRange(ScrollBarDirection.SB_VERT, new ScrollRange(0, (int) scrollBounds.Height), true);
				SetScrollPage(ScrollBarDirection.SB_VERT, ClientSize.Height, true);
			}
			else
			{
				ShowScrollBar(ScrollBarDirection.SB_HORZ, false);
				ShowScrollBar(ScrollBarDirection.SB_VERT, false);
			}
			PaintImagesAndText(gfx, bounds, fontHeight);
		}

		/// <summary>
		/// Paints images and text onto the given graphics context.
		/// </summary>
		/// <param name="gfx"></param>
		/// <param name="bounds">The bounds of a text and an image together.</param>
		/// <param name="fontHeight"></param>
		private void PaintImagesAndText(Graphics gfx, RectangleF bounds, float fontHeight)
		{
			SolidBrush textBrush = null;
			HatchBrush selRectBrush = null;
			Pen selRectPen = null;
			try
			{
				textBrush = new SolidBrush(ForeColor);
				
				selRectBrush = new HatchBrush(HatchStyle.Percent70, Color.Black, Color.White);
				selRectPen = new Pen(selRectBrush, 5);
				StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
				sf.Alignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				// The hit-test rectangles are rebuilt on every paint so they always match what is
				// on screen.
				m_ImageRects.Clear();
				for (int index = 0; index < BitmapItems.Count; index++)
				{
					BitmapItem bmItem = BitmapItems[index];
					if (!bmItem.Visible) continue;
					// Taking the smaller scale keeps the whole bitmap inside the cell, for example
					// a 300x200 bitmap in a 150x301 cell gives min(0.5, 1.505) = 0.5, so it is
					// drawn 150x100 and centered 100.5 pixels down.
					float ratio = Math.Min(bounds.Width / bmItem.Bitmap.Width, bounds.Height / bmItem.Bitmap.Height); // Smallest ratio will fit the whole image.
					RectangleF bitmapBounds = new RectangleF(PointF.Empty, new SizeF(bmItem.Bitmap.Width * ratio, bmItem.Bitmap.Height * ratio));
					bitmapBounds.Location = new PointF(((bounds.Width - bitmapBounds.Width) / 2 + bounds.Left), ((bounds.Height - bitmapBounds.Height) / 2 + bounds.Top));
					gfx.DrawImage(bmItem.Bitmap, bitmapBounds);
					m_ImageRects.Add(new RectangleF(bitmapBounds.Location, bitmapBounds.Size));
					if (ShowText && bmItem.Text != String.Empty)
						gfx.DrawString(bmItem.Text, Font, textBrush, new RectangleF(new PointF(bounds.Left, bitmapBounds.Bottom), new SizeF(bounds.Width, fontHeight)), sf);
					// SelectedIndex is compared against the collection index, so hidden items keep
					// their numbering.
					if (SelectedIndex == index && ShowSelectionRectangle)
					{
						RectangleF rect = bitmapBounds;
						gfx.DrawRectangle(selRectPen, rect.X, rect.Y, rect.Width, rect.Height);
					}

					if (ImageOrientation == Orientation.Horizontal)
						bounds.X = bounds.Right + ImageSpacing;
					else // Vertical
						bounds.Y = bounds.Bottom + ImageSpacing + fontHeight;
				}
			}
			catch (Exception)
			{
				// Nothing
			}
			finally
			{
				if (textBrush != null)
					textBrush.Dispose();
				if (selRectBrush != null)
					selRectBrush.Dispose();
				if (selRectPen != null)
					selRectPen.Dispose();
			}
		}

		#endregion

		/// <summary>
		/// Only true after a paint has filled m_ImageRects.
		/// </summary>
		private bool ImageHitTest(Point pt)
		{
			for (int i = 0; i < m_ImageRects.Count; i++)
				if (((RectangleF) m_ImageRects[i]).Contains(pt))
					return true;
			return false;
		}

		#region event firing methods

		protected virtual void OnBorderStyleChanged(EventArgs e)
		{
			if (BorderStyleChanged != null)
				BorderStyleChanged(this, e);
		}

		protected virtual void OnImageOrientationChanged(EventArgs e)
		{
			if (ImageOrientationChanged != null)
				ImageOrientationChanged(this, e);
		}

		protected virtual void OnAutoArrangeChanged(EventArgs e)
		{
			if (AutoArrangeChanged != null)
				AutoArrangeChanged(this, e);
		}

		protected virtual void OnImageSpacingChanged(EventArgs e)
		{
			if (ImageSpacingChanged != null)
				ImageSpacingChanged(this, e);
		}

		protected virtual void OnPreferredImageSizeChanged(EventArgs e)
		{
			if (PreferredImageSizeChanged != null)
				PreferredImageSizeChanged(this, e);
		}

		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, e);
		}

		protected virtual void OnBitmapItemDataInit(BitmapItemDataInitEventArgs e)
		{
			if (BitmapItemDataInit != null)
				BitmapItemDataInit(this, e);
		}

		protected virtual void OnBitmapItemInserted(BitmapItemCollectionEventArgs e)
		{
			if (BitmapItemInserted != null)
				BitmapItemInserted(this, e);
		}

		protected virtual void OnBitmapItemRemoved(BitmapItemCollectionEventArgs e)
		{
			if (BitmapItemRemoved != null)
				BitmapItemRemoved(this, e);
		}

		protected virtual void OnCleared(EventArgs e)
		{
			if (Cleared != null)
				Cleared(this, e);
		}

		protected virtual void OnImagePaddingChanged(EventArgs e)
		{
			if (ImagePaddingChanged != null)
				ImagePaddingChanged(this, e);
		}

		protected virtual void OnShowTextChanged(EventArgs e)
		{
			if (ShowTextChanged != null)
				ShowTextChanged(this, e);
		}

		protected virtual void OnShowSelectionRectangleChanged(EventArgs e)
		{
			if (ShowSelectionRectangleChanged != null)
				ShowSelectionRectangleChanged(this, e);
		}

		#endregion

		#region overridden events

		/// <summary>
		/// Nothing is drawn and both scroll bars are switched off when the collection is empty,
		/// which also keeps the layout code from running with zero items.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			if (BitmapItems.Count > 0)
			{
				if (AutoArrange)
					PaintAutoArrange(pe.Graphics);
				else
					PaintNoAutoArrange(pe.Graphics);
			}
			else
			{
				ShowScrollBar(ScrollBarDirection.SB_HORZ, false);
				ShowScrollBar(ScrollBarDirection.SB_VERT, false);
			}
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Finds which drawn rectangle was clicked, then converts that visible position into a
		/// BitmapItems index.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			int index = -1;
			for (int i = 0; i < m_ImageRects.Count; i++)
			{
				if (((RectangleF) m_ImageRects[i]).Contains(e.X, e.Y))
				{
					index = i;
					break;
				}
			}
			if (index >= 0)
			{
				// Counts visible items until the clicked position is reached, for example with
				// item 0 hidden and items 1 and 2 visible, a click on the second rectangle (index
				// 1) maps to item 2.
				for (int j = 0, v = -1; j < BitmapItems.Count; j++)
				{
					if (BitmapItems[j].Visible && ++v == index)
					{
						index = j;
						break;
					}
				}
			}
			SelectedIndex = index;
			base.OnMouseDown (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Shows the embedded selection cursor only while the pointer is over a drawn image.
			this.Cursor = (ImageHitTest(new Point(e.X, e.Y))) ? m_SelectCursor : Cursors.Default;
		}

		#endregion
		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				System.Windows.Forms.CreateParams createParams = base.CreateParams;
				// Both border bits are cleared first, -513 being the bitwise complement of 0x200
				// and -8388609 that of 0x800000, so only the style chosen below is applied.
				createParams.ExStyle &= -513; // ~CLIENT_EDGE. XOR. ~0x0200
				createParams.Style &= -8388609; // ~BORDER. Unsign sign. You can't use += -WS_BORDER because of the unsign sign.
				// None adds no bit, FixedSingle adds a plain window border and Fixed3D adds the
				// sunken client edge.
				switch (m_BorderStyle)
				{
					case BorderStyle.FixedSingle:
						createParams.Style |= 0x00800000; // WS_BORDER
						break;
					case BorderStyle.Fixed3D:
						createParams.ExStyle |= 0x00000200; // WS_EX_CLIENTEDGE
						break;
				}
				return createParams;
			}
		}

		#region Region Nested Class Padding
		/// <summary>
		/// Per-side image padding whose changes are reported to the owning ImageStrip through
		/// PaddingChanged; each side defaults to 5.
		/// </summary>
		public class ImagePaddingEdges
		{
			internal event EventHandler PaddingChanged;
			/// <summary>
			/// Non-zero only while all four sides were last set together through All; any
			/// single-side change resets it to 0.
			/// </summary>
			private int m_All;
			private int m_Top = 5;
			private int m_Bottom = 5;
			private int m_Left = 5;
			private int m_Right = 5;
			
			/// <summary>
			/// Internal so only the owning control creates instances and hooks their change event.
			/// </summary>
			internal ImagePaddingEdges()
			{
			}

			[DefaultValue(0), RefreshProperties(RefreshProperties.All)]
			public int All
			{
				get
				{
					return m_All;
				}
				set
				{
					if (m_All != value)
					{
						// Assigning All overwrites every side, for example All = 3 then Left = 7
						// leaves Left 7, the others 3 and All 0.
						m_All = value;
						m_Top = value;
						m_Bottom = value;
						m_Left = value;
						m_Right = value;
						OnPaddingChanged(EventArgs.Empty);
					}
				}
			}

			[DefaultValue(5), RefreshProperties(RefreshProperties.All)]
			public int Top
			{
				get
				{
					return m_Top;
				}
				set
				{
					if (m_Top != value)
					{
						m_Top = value;
						m_All = 0;
						OnPaddingChanged(EventArgs.Empty);
					}
				}
			}

			[DefaultValue(5), RefreshProperties(RefreshProperties.All)]
			public int Bottom
			{
				get
				{
					return m_Bottom;
				}
				set
				{
					if (m_Bottom != value)
					{
						m_Bottom = value;
						m_All = 0;
						OnPaddingChanged(EventArgs.Empty);
					}
				}
			}

			[DefaultValue(5), RefreshProperties(RefreshProperties.All)]
			public int Left
			{
				get
				{
					return m_Left;
				}
				set
				{
					if (m_Left != value)
					{
						m_Left = value;
						m_All = 0;
						OnPaddingChanged(EventArgs.Empty);
					}
				}
			}

			[DefaultValue(5), RefreshProperties(RefreshProperties.All)]
			public int Right
			{
				get
				{
					return m_Right;
				}
				set
				{
					if (m_Right != value)
					{
						m_Right = value;
						m_All = 0;
						OnPaddingChanged(EventArgs.Empty);
					}
				}
			}


			protected virtual void OnPaddingChanged(EventArgs e)
			{
				if (PaddingChanged != null)
					PaddingChanged(this, e);
			}


			/// <summary>
			/// Order is Left, Right, Top, Bottom, shown as the collapsed value in the property
			/// grid.
			/// </summary>
			public override string ToString()
			{
				return Left.ToString() + ", " + Right + ", " + Top + ", " + Bottom;
			}
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// ImageStrip
			// 
			this.Name = "ImageStrip";
			this.Size = new System.Drawing.Size(480, 336);

		}
		#endregion

		#region hide properties

		/// <summary>
		/// Redeclared private so code typed as ImageStrip sees no public Controls member; a
		/// reference typed as Control still reaches the base collection.
		/// </summary>
		private Control.ControlCollection Controls
		{
			get {return base.Controls;}
		}
		#endregion
	}

	/// <summary>
	/// Handed to BitmapItemDataInit handlers, pairing the source row with the item built from it
	/// before that item is added.
	/// </summary>
	public class BitmapItemDataInitEventArgs : EventArgs
	{
		private object m_DataObj;
		private BitmapItem m_BitmapItem;
		public BitmapItemDataInitEventArgs(object dataObj, BitmapItem bitmapItem)
		{
			m_DataObj = dataObj;
			m_BitmapItem = bitmapItem;
		}

		public object DataObj
		{
			get
			{
				return m_DataObj;
			}
		}

		public BitmapItem BitmapItem
		{
			get
			{
				return m_BitmapItem;
			}
		}
	}
}

// Stand-in for Telerik UI for WinForms (Telerik.WinControls.UI.dll): the labels, buttons, lists and editors
// that PALIDIN calls, each over the matching WinForms control.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI.Data;

namespace Telerik.WinControls.UI.Data
{
	/// <summary>The new position of a list.</summary>
	public class PositionChangedEventArgs : EventArgs
	{
		public PositionChangedEventArgs(int position) { Position = position; }

		public int Position { get; private set; }
	}

	public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);
}

namespace Telerik.WinControls.UI
{
	/// <summary>A label.</summary>
	public class RadLabel : Label, ISupportInitialize, IThemedControl
	{
		private RootRadElement m_Root;
		private RadElement m_Elements;
		private bool m_TextWrap = true;

		public RadLabel() { AutoSize = true; }

		/// <summary>The element tree: child 0 is the label element (fill, border, text).</summary>
		public RadElement GetChildAt(int index) { return (m_Elements ?? (m_Elements = RadElement.CreateControlTree(this))).GetChildAt(index); }

		/// <summary>Whether long text wraps (else it is cut with an ellipsis).</summary>
		public bool TextWrap
		{
			get { return m_TextWrap; }
			set { m_TextWrap = value; AutoEllipsis = !value; }
		}

		public RootRadElement RootElement { get { return m_Root ?? (m_Root = new RootRadElement(this)); } }

		public string ThemeName { get; set; }

		public ContentAlignment TextAlignment
		{
			get { return TextAlign; }
			set { TextAlign = value; }
		}

		public bool BorderVisible
		{
			get { return BorderStyle != BorderStyle.None; }
			set { BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None; }
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A panel.</summary>
	public class RadPanel : Panel, ISupportInitialize, IThemedControl
	{
		private RadElement m_Elements;

		/// <summary>The element tree: child 0 is the panel element (fill, border 1 pixel wide, text).</summary>
		public RadElement GetChildAt(int index)
		{
			if (m_Elements == null)
			{
				m_Elements = RadElement.CreateControlTree(this);
				((Primitives.BorderPrimitive)m_Elements.GetChildAt(0).GetChildAt(1)).Width = 1;
			}
			return m_Elements.GetChildAt(index);
		}
		public string ThemeName { get; set; }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A push button.</summary>
	public class RadButton : Button, ISupportInitialize, IThemedControl
	{
		public string ThemeName { get; set; }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A group box whose caption is its header text.</summary>
	public class RadGroupBox : GroupBox, ISupportInitialize, IThemedControl
	{
		public string ThemeName { get; set; }

		public string HeaderText
		{
			get { return Text; }
			set { Text = value; }
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A radio button whose checked state is a toggle state.</summary>
	public class RadRadioButton : RadioButton, ISupportInitialize, IThemedControl
	{
		public RadRadioButton() { CheckedChanged += delegate { ToggleStateChanged?.Invoke(this, EventArgs.Empty); }; }

		public string ThemeName { get; set; }

		public event EventHandler ToggleStateChanged;

		public ToggleState ToggleState
		{
			get { return Checked ? ToggleState.On : ToggleState.Off; }
			set { Checked = value == ToggleState.On; }
		}

		public bool IsChecked { get { return Checked; } set { Checked = value; } }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A check box whose checked state is a toggle state.</summary>
	public class RadCheckBox : CheckBox, ISupportInitialize, IThemedControl
	{
		public RadCheckBox() { CheckedChanged += delegate { ToggleStateChanged?.Invoke(this, EventArgs.Empty); }; }

		public string ThemeName { get; set; }

		public event EventHandler ToggleStateChanged;

		public ToggleState ToggleState
		{
			get { return Checked ? ToggleState.On : ToggleState.Off; }
			set { Checked = value == ToggleState.On; }
		}

		public bool IsChecked { get { return Checked; } set { Checked = value; } }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>An item of a drop-down list: a text and a value.</summary>
	public class RadListDataItem
	{
		public RadListDataItem() { }
		public RadListDataItem(string text) { Text = text; }
		public RadListDataItem(string text, object value) { Text = text; Value = value; }

		public string Text { get; set; }

		private object m_Value;
		/// <summary>The value; the text when none was given.</summary>
		public object Value
		{
			get { return m_Value ?? Text; }
			set { m_Value = value; }
		}

		public object Tag { get; set; }

		public override string ToString() { return Text; }
	}

	/// <summary>The items of a <see cref="RadDropDownList"/>, kept in step with the combo box's own items.</summary>
	public class RadListDataItemCollection : Collection<RadListDataItem>
	{
		private readonly ComboBox m_Owner;

		internal RadListDataItemCollection(ComboBox owner) { m_Owner = owner; }

		public void AddRange(IEnumerable<RadListDataItem> items)
		{
			foreach (RadListDataItem item in items) Add(item);
		}

		public RadListDataItem Add(string text)
		{
			RadListDataItem item = new RadListDataItem(text);
			Add(item);
			return item;
		}

		protected override void InsertItem(int index, RadListDataItem item)
		{
			base.InsertItem(index, item);
			m_Owner.Items.Insert(index, item);
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			m_Owner.Items.RemoveAt(index);
		}

		protected override void SetItem(int index, RadListDataItem item)
		{
			base.SetItem(index, item);
			m_Owner.Items[index] = item;
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			m_Owner.Items.Clear();
		}
	}

	/// <summary>A drop-down list of <see cref="RadListDataItem"/>s.</summary>
	public class RadDropDownList : ComboBox, ISupportInitialize, IThemedControl
	{
		private readonly RadListDataItemCollection m_Items;
		private RadDropDownStyle m_Style = RadDropDownStyle.DropDown;

		public RadDropDownList()
		{
			m_Items = new RadListDataItemCollection(this);
			base.SelectedIndexChanged += delegate { SelectedIndexChanged?.Invoke(this, new PositionChangedEventArgs(base.SelectedIndex)); };
		}

		public string ThemeName { get; set; }

		/// <summary>Raised when the selected position changes.</summary>
		public new event PositionChangedEventHandler SelectedIndexChanged;

		public new RadListDataItemCollection Items { get { return m_Items; } }

		public new RadListDataItem SelectedItem
		{
			get { int i = base.SelectedIndex; return i >= 0 && i < m_Items.Count ? m_Items[i] : null; }
			set { base.SelectedIndex = value == null ? -1 : m_Items.IndexOf(value); }
		}

		public new object SelectedValue
		{
			get { RadListDataItem item = SelectedItem; return item != null ? item.Value : null; }
			set { for (int i = 0; i < m_Items.Count; i++) if (Equals(m_Items[i].Value, value)) { base.SelectedIndex = i; return; } }
		}

		/// <summary>The index of the item whose text is exactly the given one, or -1.</summary>
		public new int FindStringExact(string text)
		{
			for (int i = 0; i < m_Items.Count; i++) if (m_Items[i].Text == text) return i;
			return -1;
		}

		public new RadDropDownStyle DropDownStyle
		{
			get { return m_Style; }
			set { m_Style = value; base.DropDownStyle = value == RadDropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
		}

		/// <summary>Text shown when nothing is selected.</summary>
		public string NullText { get; set; }

		public bool DropDownAnimationEnabled { get; set; }

		public bool AutoSizeItems { get; set; }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A text box with a hint text and a value-changed event.</summary>
	public class RadTextBox : TextBox, ISupportInitialize, IThemedControl
	{
		public RadTextBox() { TextChanged += delegate { ValueChanged?.Invoke(this, EventArgs.Empty); }; }

		public string ThemeName { get; set; }

		public event EventHandler ValueChanged;

		/// <summary>Text shown when the box is empty.</summary>
		public string NullText { get; set; }

		public string Value { get { return Text; } set { Text = value; } }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A masked text box (no mask is used by the program: a plain text box).</summary>
	public class RadMaskedEditBox : RadTextBox
	{
		public string Mask { get; set; }
	}

	/// <summary>A numeric up-down editor.</summary>
	public class RadSpinEditor : NumericUpDown, ISupportInitialize, IThemedControl
	{
		public string ThemeName { get; set; }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A date picker; its text takes any date the culture (or the invariant culture) can read.</summary>
	public class RadDateTimePicker : DateTimePicker, ISupportInitialize, IThemedControl
	{
		public string ThemeName { get; set; }

		/// <summary>The chosen date; a value outside <see cref="DateTimePicker.MinDate"/> and <see cref="DateTimePicker.MaxDate"/> is ignored.</summary>
		public new DateTime Value
		{
			get { return base.Value; }
			set { if (value >= MinDate && value <= MaxDate) base.Value = value; }
		}

		public override string Text
		{
			get { return base.Text; }
			set
			{
				DateTime date;
				if (DateTime.TryParse(value, out date) || DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
					Value = date;
			}
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A path editor: a text box and a button that opens a folder browser.</summary>
	public class RadBrowseEditor : UserControl, ISupportInitialize, IThemedControl
	{
		private readonly TextBox m_Text = new TextBox { Dock = DockStyle.Fill };
		private readonly Button m_Browse = new Button { Dock = DockStyle.Right, Width = 30, Text = "..." };

		public RadBrowseEditor()
		{
			Height = 20;
			Controls.Add(m_Text);
			Controls.Add(m_Browse);
			m_Text.TextChanged += delegate { ValueChanged?.Invoke(this, EventArgs.Empty); };
			m_Browse.Click += delegate
			{
				using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = Value ?? string.Empty })
				{
					if (dialog.ShowDialog(FindForm()) == DialogResult.OK) Value = dialog.SelectedPath;
				}
			};
		}

		public string ThemeName { get; set; }

		public event EventHandler ValueChanged;

		/// <summary>The chosen path.</summary>
		public string Value
		{
			get { return m_Text.Text; }
			set { m_Text.Text = value ?? string.Empty; }
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>The rotating rings look of a waiting bar.</summary>
	public class RotatingRingsWaitingBarIndicatorElement
	{
		public string Name { get; set; }
		public Color ElementColor { get; set; }
		public Color ElementColor2 { get; set; }
		public Color ElementColor3 { get; set; }
		public Color InnerRingBackgroundColor { get; set; }
		public Color OuterRingBackgroundColor { get; set; }
		public int InnerRingWidth { get; set; }
		public int OuterRingWidth { get; set; }
		public double Opacity { get; set; }
	}

	/// <summary>A waiting indicator (a marquee progress bar) shown over an associated control.</summary>
	public class RadWaitingBar : ProgressBar, ISupportInitialize, IThemedControl
	{
		public RadWaitingBar() { Style = ProgressBarStyle.Marquee; MarqueeAnimationSpeed = 0; }

		public string ThemeName { get; set; }

		/// <summary>The control over which the bar is centred while waiting.</summary>
		public Control AssociatedControl { get; set; }

		public List<object> WaitingIndicators { get; } = new List<object>();

		public int WaitingStep { get; set; }

		public WaitingBarStyles WaitingStyle { get; set; }

		public bool IsWaiting { get; private set; }

		public void StartWaiting()
		{
			if (AssociatedControl != null && Parent != null)
			{
				Rectangle r = Parent.RectangleToClient(AssociatedControl.RectangleToScreen(AssociatedControl.ClientRectangle));
				Location = new Point(r.X + (r.Width - Width) / 2, r.Y + (r.Height - Height) / 2);
			}
			BringToFront();
			MarqueeAnimationSpeed = Math.Max(10, WaitingStep * 5);
			IsWaiting = true;
		}

		public void StopWaiting()
		{
			MarqueeAnimationSpeed = 0;
			IsWaiting = false;
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}
}

// Stand-in for the ActiveReports 6 viewer (not served, a renderer): a plain WinForms control that holds
// the report document, shows its page count, and has a toolbar whose buttons raise ToolClick.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DataDynamics.ActiveReports.Viewer
{
	/// <summary>Shows a report document with a toolbar.</summary>
	public class Viewer : UserControl
	{
		private readonly ToolStrip _strip = new ToolStrip { Dock = DockStyle.Top };
		private readonly System.Windows.Forms.Label _status = new System.Windows.Forms.Label { Dock = DockStyle.Fill };
		private Document.Document _document;

		public Viewer()
		{
			Toolbar = new Toolbar.Toolbar(this);
			Controls.Add(_status);
			Controls.Add(_strip);
		}

		public event Toolbar.ToolClickEventHandler ToolClick;

		public Toolbar.Toolbar Toolbar { get; private set; }

		public Document.Document Document
		{
			get { return _document; }
			set
			{
				_document = value;
				// Only the page count is shown. The ActiveReports viewer renders the pages
				// themselves.
				_status.Text = value == null ? string.Empty : string.Format("{0} page(s)", value.Pages.Count);
			}
		}

		internal void AddTool(Toolbar.Button tool)
		{
			var item = new ToolStripButton(tool.Caption) { ToolTipText = tool.ToolTip };
			item.Click += (sender, e) => OnToolClick(tool);
			_strip.Items.Add(item);
		}

		/// <summary>Raises <see cref="ToolClick"/> for a tool.</summary>
		public void OnToolClick(Toolbar.Tool tool)
		{
			ToolClick?.Invoke(this, new Toolbar.ToolClickEventArgs(tool));
		}
	}
}

namespace DataDynamics.ActiveReports.Toolbar
{
	public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

	/// <summary>A tool of the viewer's toolbar.</summary>
	public abstract class Tool
	{
		public int Id { get; set; }
		public string Caption { get; set; }
		public string ToolTip { get; set; }
	}

	public class Button : Tool { }

	public class ToolClickEventArgs : EventArgs
	{
		public ToolClickEventArgs(Tool tool) { Tool = tool; }
		public Tool Tool { get; private set; }
	}

	/// <summary>The viewer's toolbar.</summary>
	public class Toolbar
	{
		internal Toolbar(Viewer.Viewer viewer) { Tools = new ToolsCollection(viewer); }
		public ToolsCollection Tools { get; private set; }
	}

	public class ToolsCollection : List<Tool>
	{
		private readonly Viewer.Viewer _viewer;
		internal ToolsCollection(Viewer.Viewer viewer) { _viewer = viewer; }

		public new void Add(Tool tool)
		{
			base.Add(tool);
			if (tool is Button button) _viewer.AddTool(button);
		}
	}
}

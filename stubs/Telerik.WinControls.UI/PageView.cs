// Stand-in for Telerik UI for WinForms (Telerik.WinControls.UI.dll): the page view, over the WinForms tab control.
// A page whose item is collapsed leaves the tab strip and comes back at its place when made visible.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	/// <summary>The tab of a page.</summary>
	public class RadPageViewItem
	{
		private readonly RadPageViewPage m_Page;
		private ElementVisibility m_Visibility = ElementVisibility.Visible;

		internal RadPageViewItem(RadPageViewPage page) { m_Page = page; }

		public ElementVisibility Visibility
		{
			get { return m_Visibility; }
			set
			{
				m_Visibility = value;
				RadPageView owner = m_Page.Owner;
				if (owner != null) owner.UpdateTabs();
			}
		}
	}

	/// <summary>A page of a <see cref="RadPageView"/>.</summary>
	public class RadPageViewPage : TabPage
	{
		public RadPageViewPage() { Item = new RadPageViewItem(this); }

		public RadPageViewItem Item { get; private set; }

		/// <summary>The page view holding this page.</summary>
		public RadPageView Owner { get; internal set; }
	}

	/// <summary>The page that is about to be selected; setting Cancel keeps the current one.</summary>
	public class RadPageViewCancelEventArgs : CancelEventArgs
	{
		public RadPageViewCancelEventArgs(RadPageViewPage page) { Page = page; }

		public RadPageViewPage Page { get; private set; }
	}

	/// <summary>All pages of a page view, shown or collapsed.</summary>
	public class RadPageViewPageCollection : Collection<RadPageViewPage>
	{
		private readonly RadPageView m_Owner;

		internal RadPageViewPageCollection(RadPageView owner) { m_Owner = owner; }

		protected override void InsertItem(int index, RadPageViewPage item)
		{
			base.InsertItem(index, item);
			item.Owner = m_Owner;
			m_Owner.UpdateTabs();
		}

		protected override void RemoveItem(int index)
		{
			RadPageViewPage page = this[index];
			base.RemoveItem(index);
			page.Owner = null;
			m_Owner.TabPages.Remove(page);
		}
	}

	/// <summary>A set of pages with a tab strip.</summary>
	public class RadPageView : TabControl, ISupportInitialize, IThemedControl
	{
		private readonly RadPageViewPageCollection m_Pages;
		private bool m_Updating;

		public RadPageView()
		{
			m_Pages = new RadPageViewPageCollection(this);
			Selecting += OnTabSelecting;
			SelectedIndexChanged += delegate { if (!m_Updating) SelectedPageChanged?.Invoke(this, EventArgs.Empty); };
		}

		/// <summary>
		/// Only stored in this stub; in Telerik, setting ThemeName applies the theme to the page
		/// view.
		/// </summary>
		public string ThemeName { get; set; }

		public RadPageViewPageCollection Pages { get { return m_Pages; } }

		/// <summary>Raised before another page is selected.</summary>
		public event EventHandler<RadPageViewCancelEventArgs> SelectedPageChanging;

		/// <summary>Raised after another page was selected.</summary>
		public event EventHandler SelectedPageChanged;

		public RadPageViewPage SelectedPage
		{
			get { return SelectedTab as RadPageViewPage; }
			set
			{
				if (value == null || value == SelectedTab || !TabPages.Contains(value)) return;
				RadPageViewCancelEventArgs e = new RadPageViewCancelEventArgs(value);
				SelectedPageChanging?.Invoke(this, e);
				if (e.Cancel) return;
				m_Updating = true;
				try { SelectedTab = value; }
				finally { m_Updating = false; }
				SelectedPageChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void OnTabSelecting(object sender, TabControlCancelEventArgs e)
		{
			// A page chosen on the tab strip (selections made through SelectedPage were asked already).
			if (m_Updating) return;
			RadPageViewPage page = e.TabPage as RadPageViewPage;
			if (page == null) return;
			RadPageViewCancelEventArgs args = new RadPageViewCancelEventArgs(page);
			SelectedPageChanging?.Invoke(this, args);
			e.Cancel = args.Cancel;
		}

		/// <summary>Shows the pages whose items are not collapsed, in their order.</summary>
		internal void UpdateTabs()
		{
			m_Updating = true;
			try
			{
				TabPage selected = SelectedTab;
				int shown = 0;
				foreach (RadPageViewPage page in m_Pages)
				{
					bool visible = page.Item.Visibility != ElementVisibility.Collapsed;
					int at = TabPages.IndexOf(page);
					if (visible)
					{
						if (at != shown)
						{
							if (at >= 0) TabPages.Remove(page);
							TabPages.Insert(shown, page);
						}
						shown++;
					}
					else if (at >= 0)
					{
						TabPages.Remove(page);
					}
				}
				if (selected != null && TabPages.Contains(selected) && SelectedTab != selected) SelectedTab = selected;
			}
			finally { m_Updating = false; }
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}
}

/*
 * Lets the user switch document-library fields on and off in a list, with one row per field name.
 * Initialize queries the fields on a thread-pool thread, and the Load handler fills the list from
 * that result, so Initialize must run before the control loads for any rows to appear. Each row's
 * Tag holds every field that shares the row's name, and a click, Space or the all-checkbox writes
 * the Active flag of the whole group. Row state images and the all-checkbox are then recomputed
 * from those flags. An attached FindForm is pointed at the list so it can search and select rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;
using CaldaVel.Common.Threading;

namespace CaldaVel.MiteTia.LibraryCustomization
{
	internal partial class FieldsControl : UserControl
	{
		/// <summary>
		/// Completed by the worker queued in Initialize with either the grouped fields or the
		/// exception thrown while fetching them, and read by the Load handler.
		/// </summary>
		AsyncResult<IEnumerable<IGrouping<string, Field>>> _loadResult;
		private FindForm _formFind;

		public ListView List
		{
			get { return _listView; }
		}

		public FieldsControl()
		{
			InitializeComponent();
		}

		public void Initialize()
		{
			// Stops a second load from being queued when Initialize is called again.
			if (_loadResult == null)
			{
				_loadResult = new AsyncResult<IEnumerable<IGrouping<string, Field>>>(null, null);
				ThreadPool.QueueUserWorkItem(delegate
				{
					try
					{
						// Keeps enabled, non-custom, non-hidden fields that the edition allows,
						// then groups them by name so fields with the same name share one row,
						// sorted by name.
						var fields = DocumentLibraryManager.GetFields().
							Where(it => it.Enabled && !it.Custom && !it.Hidden && IsDocumentFieldAllowed(it)).
							GroupBy(it => it.Name).OrderBy(it => it.Key);
						_loadResult.SetAsCompleted(fields, false);
					}
					catch (Exception ex)
					{
						_loadResult.SetAsCompleted(ex, false);
					}
				});
			}
		}

		public void UpdateData(FindForm formFind)
		{
			// formFind is optional; with null, only the row states and the all-checkbox are
			// refreshed.
			if (formFind != null)
			{
				_formFind = formFind;
				_formFind.SetListView(_listView);
			}
			foreach (ListViewItem item in _listView.Items)
			{
				var group = (IGrouping<string, Field>)item.Tag;
				int selected;
				// Row state follows the group's Active flags: with 3 fields, 0 active gives 0
				// (Disabled), 3 active gives 1 (Enabled) and 2 active gives 2 (Indeterminate).
				selected = group.Count(it => it.Active);
				if (selected > 0)
				{
					item.StateImageIndex = selected == group.Count() ? 1 : 2;
				}
				else
				{
					item.StateImageIndex = 0;
				}
			}
			UpdateEnableAllState();
		}

		public void FindForm_Opened(FindForm formFind)
		{
			_formFind = formFind;
			_formFind.SetListView(_listView);
		}

		public void FindForm_Closed()
		{
			_formFind = null;
		}

		private void EnableAllCheckBox_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in _listView.Items)
			{
			    foreach (var field in (IGrouping<string, Field>) item.Tag)
			    {
			        // The checkbox has already changed state when Click fires, so Checked
			        // activates every field and any other state deactivates them.
			        field.Active = _enableAllCheckBox.CheckState == CheckState.Checked;
			    }
			}
			UpdateData(null);
		}

		private void FieldsControl_Load(object sender, EventArgs e)
		{
			if (_loadResult != null)
			{
				try
				{
					ParentForm.Cursor = Cursors.WaitCursor;
					_listView.BeginUpdate();
					// Rows are built from the groups computed in Initialize; the first field of
					// each group supplies the label and the description.
					foreach (var group in _loadResult.EndInvoke())
					{
					    var field = group.First();
					    string name;
					    if (field.Name != field.DisplayName)
					    {
					        name = string.Format("{0} ({1})", field.Name, field.DisplayName);
					    }
					    else
					    {
					        name = field.Name;
					    }
					    // This initial state image is replaced when UpdateData runs in the finally
					    // block, which derives it from the group's Active counts.
					    var item = new ListViewItem(name, field.Active ? 0 : 1);
					    item.SubItems.Add(field.DisplayDescription);
					    item.Tag = group;
					    _listView.Items.Add(item);
					    
					}
				}
				finally
				{
					_listView.EndUpdate();
					UpdateData(null);
					ParentForm.Cursor = Cursors.Default;
				}
				// Gives the description column whatever client width the name column leaves.
				_listView.Columns[1].Width = _listView.ClientRectangle.Width - _listView.Columns[0].Width;
			}
		}

		private void ListView_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Space:
					foreach (ListViewItem item in _listView.SelectedItems)
					{
						ToggleItemState(item);
					}
					break;
			}
		}

		private void ListView_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				var hitTest = _listView.HitTest(e.Location);
				if (hitTest.Location == ListViewHitTestLocations.StateImage)
				{
					ToggleItemState(hitTest.Item);
				}
			}
		}

		private void ToggleItemState(ListViewItem item)
		{
			// Any non-zero state, including Indeterminate (2), toggles to 0, so a partly active
			// group becomes fully inactive.
			item.StateImageIndex = item.StateImageIndex == 0 ? 1 : 0;
			foreach (var field in (IGrouping<string, Field>)item.Tag)
			{
				field.Active = item.StateImageIndex == 1;
			}
			UpdateEnableAllState();
		}

		private void UpdateEnableAllState()
		{
			int enabled = 0;
			foreach (ListViewItem item in _listView.Items)
			{
				if (item.StateImageIndex == 1) enabled++;
			}
			// With no rows, enabled and Count are both 0, so the checkbox shows Checked.
			if (enabled == _listView.Items.Count)
			{
				_enableAllCheckBox.CheckState = CheckState.Checked;
			}
			else if (enabled == 0)
			{
				_enableAllCheckBox.CheckState = CheckState.Unchecked;
			}
			else
			{
				_enableAllCheckBox.CheckState = CheckState.Indeterminate;
			}
		}

		private bool IsDocumentFieldAllowed(Field field)
		{
			// Only the BasicV2 edition is filtered: names starting with 1D, 2D, MS, SC or VI
			// followed by a space are hidden, while names starting with Data_ are kept.
			if (SoftwareLicense.ProductEdition != LicenseProductEdition.BasicV2)
			{
				return true;
			}
			return field.Name.StartsWith("Data_") || (!field.Name.StartsWith("1D ") && !field.Name.StartsWith("2D ") && !field.Name.StartsWith("MS ") && !field.Name.StartsWith("SC ") && !field.Name.StartsWith("VI "));
		}
	}
}

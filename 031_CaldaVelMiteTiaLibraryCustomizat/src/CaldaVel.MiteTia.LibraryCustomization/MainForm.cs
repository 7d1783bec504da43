using System;
using System.Windows.Forms;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.MiteTia.LibraryCustomization
{
	/// <summary>
	/// Hosts one tab per screen (documents, fields, authentications, capture profiles), the Find dialog over the
	/// screen shown, and saves the tuning of the document library.
	/// </summary>
	public partial class MainForm : Form
	{
		private FindForm _formFind;

		/// <summary>
		/// Creates the form and starts loading every screen from the document library, which must be loaded.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
			_documentsControl.Initialize();
			_fieldsControl.Initialize();
			_authenticationsControl.Initialize();
			_captureProfilesControl.Initialize();
		}

		/// <summary>
		/// Saves what the screens changed as the document library's tuning.
		/// </summary>
		public bool Save()
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				DocumentLibraryManager.SaveTuning();
				return true;
			}
			catch (Exception ex)
			{
				CaldaVel.Common.Log.Error(ex);
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Refreshes the screen shown and points the Find dialog, when given, at its tree or list.
		/// </summary>
		private void UpdateData(FindForm formFind)
		{
			if (_tabControl.SelectedTab == _documentsTabPage)
			{
				_documentsControl.UpdateData(formFind);
			}
			else if (_tabControl.SelectedTab == _fieldsTabPage)
			{
				_fieldsControl.UpdateData(formFind);
			}
			else if (_tabControl.SelectedTab == _authenticationsTabPage)
			{
				_authenticationsControl.UpdateData(formFind);
			}
			else if (_tabControl.SelectedTab == _captureProfilesTabPage)
			{
				_captureProfilesControl.UpdateData(formFind);
			}
		}

		private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateData(_formFind);
		}

		private void FindButton_Click(object sender, EventArgs e)
		{
			if (_formFind != null)
			{
				_formFind.Activate();
				return;
			}
			_formFind = new FindForm();
			_formFind.Text = "Find";
			_formFind.FormClosed += FindForm_FormClosed;
			if (_tabControl.SelectedTab == _documentsTabPage)
			{
				_documentsControl.FindForm_Opened(_formFind);
			}
			else if (_tabControl.SelectedTab == _fieldsTabPage)
			{
				_fieldsControl.FindForm_Opened(_formFind);
			}
			else if (_tabControl.SelectedTab == _authenticationsTabPage)
			{
				_authenticationsControl.FindForm_Opened(_formFind);
			}
			else
			{
				_captureProfilesControl.FindForm_Opened(_formFind);
			}
			_formFind.Show(this);
		}

		private void FindForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			_documentsControl.FindForm_Closed();
			_fieldsControl.FindForm_Closed();
			_authenticationsControl.FindForm_Closed();
			_captureProfilesControl.FindForm_Closed();
			_formFind = null;
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			Save();
		}

		private void CloseButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DocumentLibraryManager.GetHasChanges())
			{
				switch (MessageBox.Show(this, "Save the changes to the document library?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
				{
					case DialogResult.Yes:
						e.Cancel = !Save();
						break;
					case DialogResult.Cancel:
						e.Cancel = true;
						break;
				}
			}
		}
	}
}

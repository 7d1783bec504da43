using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using CaldaVel.Common;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.DemoApplication
{
	public partial class DemoApplication : System.Windows.Forms.Form
	{
		#region Variables

		// Characters that cannot stand in a sample file name
		private static readonly char[] reserved = Path.GetInvalidFileNameChars();

		// Optional risk column of the alert list (shown when added to the list)
		private System.Windows.Forms.ColumnHeader AuthRiskColumn;

		// Stored hashes of the privilege-user passwords (settings and registry): not part of this source, so no
		// password validates and the QA features stay locked.
		private const string _privilegeUserHash1 = "";
		private const string _privilegeUserHash2 = "";

		// Registry key (HKLM) of the registry privilege-user password
		private const string _registryKey = @"SOFTWARE\CaldaVel\MiteTia\DemoApplication";

		#endregion

		#region Toolbar

		/// <summary>
		/// Each toolbar button forwards to its menu handler, so both entry points share one
		/// behaviour. The sender passed on is the toolbar item, not the menu item.
		/// </summary>
		private void ToolStripLoadSample_Click(object sender, EventArgs e) { MenuFileLoadSample_Click(sender, e); }

		private void ToolStripTriggerSample_Click(object sender, EventArgs e) { MenuFileTriggerSample_Click(sender, e); }

		private void ToolStripResetUI_Click(object sender, EventArgs e) { MenuViewResetUI_Click(sender, e); }

		private void ToolStripServiceRestart_Click(object sender, EventArgs e) { MenuServiceRestart_Click(sender, e); }

		private void ToolStripServiceStop_Click(object sender, EventArgs e) { MenuServiceStop_Click(sender, e); }

		private void ToolStripAutoTrigger_Click(object sender, EventArgs e) { MenuServiceAutoTrigger_Click(sender, e); }

		private void ToolStripDocumentDetect_Click(object sender, EventArgs e) { MenuServiceDocumentDetect_Click(sender, e); }

		private void ToolStripGetActiveReaders_Click(object sender, EventArgs e) { MenuServiceGetActiveReaders_Click(sender, e); }

		private void ToolStripContactless_Click(object sender, EventArgs e) { MenuServiceContactless_Click(sender, e); }

		private void ToolStripDuplex_Click(object sender, EventArgs e) { MenuServiceDuplex_Click(sender, e); }

		private void ToolStripOrientation_Click(object sender, EventArgs e) { MenuServiceOrientation_Click(sender, e); }

		private void ToolStripPresentation_Click(object sender, EventArgs e) { MenuServicePresentation_Click(sender, e); }

		private void ToolStripCancelDocument_Click(object sender, EventArgs e) { MenuServiceCancelDocument_Click(sender, e); }

		#endregion

		#region Handlers

		private void DocumentImagesList_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (DocumentImagesList.SelectedItems.Count > 0)
			{
				// Each image list item's Tag is expected to hold a DocumentImage; the cast throws
				// for any other tag type.
				DocumentImage image = (DocumentImage)DocumentImagesList.SelectedItems[0].Tag;
				// Image tabs are matched by a Tag string equal to the image Id. With no match, the
				// current tab stays selected.
				TabPage page = TestImageDisplayTab.TabPages.OfType<TabPage>().FirstOrDefault(t => t.Tag as string == image.Id);
				if (page != null)
				{
					TestImageDisplayTab.SelectedTab = page;
				}
			}
		}

		private void MenueQATestScanners_Click(object sender, EventArgs e)
		{
			// A closed modeless form is disposed, so it is created again instead of reused.
			if (m_TestScannersForm == null || m_TestScannersForm.IsDisposed)
			{
				m_TestScannersForm = new TestScannersForm(this);
			}
			m_TestScannersForm.Show(this);
			m_TestScannersForm.Activate();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Has the platform process a sample file as a document read on a reader.
		/// </summary>
		/// <param name="filename">The filename of the sample.</param>
		public bool TriggerSampleFile(string filename)
		{
			// A missing file is reported and gives false without an exception.
			if (!File.Exists(filename))
			{
				MessageBox.Show(this, string.Format("Could not find selected file: {0}", filename));
				return false;
			}
			try
			{
				// The path check sits inside the try, so a rejected path gets the same message and
				// false result as a read error.
				CaldaVel.Common.Security.PathValidity.Validate(filename);
				// FileShare.Read lets other readers open the sample meanwhile. The stream is
				// closed as soon as the trigger call returns.
				using (FileStream filestream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					Session.TriggerNewDocumentFromSample(filestream);
				}
				return true;
			}
			catch (Exception e)
			{
				MessageBox.Show(this, string.Format("Error trying to trigger from sample {0}: {1}", filename, e.Message));
				return false;
			}
		}

		/// <summary>
		/// Writes the nodes of a tree as CSV, one line a node, each level one column further right.
		/// </summary>
		private bool ExportTreeViewNodes(System.Windows.Forms.TreeView tree, string filename)
		{
			// An empty tree creates no file at all.
			if (tree.Nodes.Count == 0)
			{
				MessageBox.Show("Export failed, no data.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			try
			{
				this.Cursor = Cursors.WaitCursor;
				// An existing file is overwritten, not appended to. Encoding.UTF8 writes a byte
				// order mark at the start.
				using (StreamWriter sw = new StreamWriter(filename, false, Encoding.UTF8))
				{
					WriteTreeNodes(sw, tree.Nodes, 0);
				}
				MessageBox.Show("Export successfully completed.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return true;
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			finally
			{
				// The cursor is restored on both the success and the error path.
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Recursion goes as deep as the tree. The level starts at 0 for the root nodes.
		/// </summary>
		private static void WriteTreeNodes(StreamWriter sw, TreeNodeCollection nodes, int level)
		{
			foreach (TreeNode node in nodes)
			{
				// Text holding a comma or quote is quoted, with inner quotes doubled: a"b,c
				// becomes "a""b,c".
				string text = node.Text.Contains(',') || node.Text.Contains('"') ? "\"" + node.Text.Replace("\"", "\"\"") + "\"" : node.Text;
				// Depth is written as leading commas: a node at level 2 with text X gives ",,X".
				sw.WriteLine(new string(',', level) + text);
				WriteTreeNodes(sw, node.Nodes, level + 1);
			}
		}

		#endregion
	}
}

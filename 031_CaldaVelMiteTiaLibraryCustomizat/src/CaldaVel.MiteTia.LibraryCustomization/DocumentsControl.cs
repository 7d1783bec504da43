/*
 * Lists the enabled documents from the document library in a tree, grouped by a property picked in
 * the combo box, and lets the user switch each document's Active flag on or off. Initialize starts
 * the load on a thread-pool thread, and every later reader collects the result through
 * _loadResult.EndInvoke, so Initialize must run before the control loads or any handler that
 * touches the list. The tree has folder nodes with document nodes under them, and each document
 * node's Tag holds its Document. State image 0 means off, 1 means on and 2 means mixed, and
 * UpdateData and ToggleNodeState keep these images in line with Document.Active and with the two
 * "enable all" check boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CaldaVel.Common.Threading;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.LibraryCustomization
{
	internal partial class DocumentsControl : UserControl
	{
		/// <summary>
		/// Holds the background load; it stays null until Initialize is called.
		/// </summary>
		private AsyncResult<IEnumerable<Document>> _loadResult = null;
		/// <summary>
		/// Find form that is currently open, if any; it is given the tree view so it can search the
		/// nodes.
		/// </summary>
		private FindForm _formFind = null;

		public TreeView Tree
		{
			get { return this._treeView; }
		}

	    public DocumentsControl()
		{
			InitializeComponent();
		}

        public void Initialize()
        {
            // Repeated calls do nothing, so the library is loaded only once per control.
            if (_loadResult == null)
            {
                _loadResult = new AsyncResult<IEnumerable<Document>>(null, null);

                ThreadPool.QueueUserWorkItem(delegate (object e)
                {
                    try
                    {
                        // Where is deferred, so the Enabled filter runs again each time the result
                        // is enumerated, not on this thread.
                        _loadResult.SetAsCompleted(
                            DocumentLibraryManager.GetDocuments().Where(it => it.Enabled),
                            false);
                    }
                    catch (Exception exc)
                    {
                        _loadResult.SetAsCompleted(exc, false);
                    }
                });
            }
        }

        /// <summary>
        /// Sets each node's state image from Document.Active: a folder gets 1 when all its
        /// documents are active, 2 when only some are, and 0 when none are. For example, a folder
        /// with 3 documents, 2 of them active, gets 2. A null formFind keeps the current find form.
        /// </summary>
        public void UpdateData(FindForm formFind)
        {
            if (formFind != null)
            {
                this._formFind = formFind;
                this._formFind.SetTreeView(this._treeView);
            }
            // While nothing is selected in the combo box the tree has not been built yet, so there
            // is nothing to update.
            if(this._displayByComboBox.SelectedIndex != -1 )
            {
                foreach (var objectFolder in this._treeView.Nodes)
                {
                    int activeNumber = 0;
                    foreach (var objectClass in ((TreeNode)objectFolder).Nodes)
                    {
                        Document document = (Document)((TreeNode)objectClass).Tag;
                        ((TreeNode)objectClass).StateImageIndex = document.Active ? 1 : 0;
                        if(document.Active)
                        {
                            activeNumber++;
                        }
                    }
                    if (activeNumber == ((TreeNode)objectFolder).Nodes.Count)
                    {
                        ((TreeNode)objectFolder).StateImageIndex = 1;
                    }
                    else
                    {
                        ((TreeNode)objectFolder).StateImageIndex = (activeNumber > 0) ? 2 : 0;
                    }
                }
                UpdateEnableAllState();
            }
        }

        public void FindForm_Opened(FindForm formFind)
        {
            this._formFind = formFind;
            this._formFind.SetTreeView(this._treeView);
        }

        public void FindForm_Closed()
        {
            this._formFind = null;
        }

        private void AuthenticationsMenuItem_Click(object sender, EventArgs e)
		{
			// The context menu is only shown for document nodes, so SelectedNode.Tag holds a
			// Document here.
			using(AuthenticationsForm authenticationsForm = new AuthenticationsForm((Document)this._treeView.SelectedNode.Tag))
			{
				authenticationsForm.ShowDialog();
			}
		}

		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string textToCopy = ((Document)this._treeView.SelectedNode.Tag).FullName;
			Clipboard.Clear();
			Clipboard.SetText(textToCopy);
		}

		private void CollapseAllButton_Click(object sender, EventArgs e)
		{
			this._treeView.BeginUpdate();
			foreach (object node in this._treeView.Nodes)
			{
				((TreeNode)node).Collapse();
			}
			// Keeps the selected node scrolled into view after the tree's layout changes.
			if (this._treeView.SelectedNode != null)
			{
				this._treeView.SelectedNode.EnsureVisible();
			}
			this._treeView.EndUpdate();
		}

		/// <summary>
		/// Rebuilds the whole tree for the chosen grouping, with folders sorted by key and
		/// documents sorted by FullName inside each folder, and then sets the state images through
		/// UpdateData.
		/// </summary>
		private void DisplayByComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.ParentForm.Cursor = Cursors.WaitCursor;
            IEnumerable<Document> documents = this._loadResult.EndInvoke().OrderBy(it => it.Level);
            IEnumerable<IGrouping<string, Document>> folders;

			switch (this._displayByComboBox.SelectedIndex)
			{
				case 0: // Object Class
                    // Each grouping leaves out documents that have no value for that key, such as
                    // a zero Class or an empty Issue.
                    folders = from it in documents where it.Class != 0 group it by it.ClassName;
					break;
				case 1: // Issuer
					folders = from it in documents where it.Issuer != null group it by it.Issuer.FullName;
					break;
				case 2: // Size
					folders = from it in documents where it.Size != 0 group it by it.Size.ToString();
					break;
				case 3: // ClassCode
                    folders = from it in documents where it.Class != 0 && !string.IsNullOrEmpty(it.ClassCode) group it by it.ClassCode;
					break;
                case 4: // Issue
                    folders = from it in documents where !string.IsNullOrEmpty(it.Issue) group it by it.Issue;
                    break;
				default:
					throw new InvalidOperationException();
			}

            this._treeView.BeginUpdate();
            this._treeView.Nodes.Clear();

            foreach (IGrouping<string, Document> folder in folders.OrderBy(it => it.Key))
            {
                TreeNode objectFolder = new TreeNode(folder.Key);

                foreach (Document document in folder.OrderBy(it => it.FullName))
                {
                    TreeNode objectClass = new TreeNode(document.FullName);
                    objectClass.Tag = document;
                    objectFolder.Nodes.Add(objectClass);
                }

                this._treeView.Nodes.Add(objectFolder);
            }
			
			this._treeView.EndUpdate();

			this.UpdateData(this._formFind);

			this.ParentForm.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Selecting index 0 raises SelectedIndexChanged, which builds the first tree; this only
		/// happens if Initialize has already started the load.
		/// </summary>
		private void DocumentsControl_Load(object sender, EventArgs e)
		{
            if (this._loadResult != null)
            {
                this._displayByComboBox.SelectedIndex = 0;
            }
		}

		/// <summary>
		/// The checked state after the click decides the value for every document in the tree; a
		/// document the current grouping leaves out is not changed.
		/// </summary>
		private void EnableAllCheckBox_Click(object sender, EventArgs e)
		{
			foreach (object nodeObjectFolder in this._treeView.Nodes)
			{
				foreach (TreeNode objectClass in ((TreeNode)nodeObjectFolder).Nodes)
				{
					((Document)objectClass.Tag).Active = this._enableAllCheckBox.CheckState == CheckState.Checked;
				}
			}
			UpdateData(null);
		}

        /// <summary>
        /// Works on every loaded document, not just those in the tree, but leaves any document
        /// named "Unknown" as it is.
        /// </summary>
        private void EnableAllDocsCheckBox_Click(object sender, EventArgs e)
        {
            foreach (Document document in this._loadResult.EndInvoke())
            {
                if (document.Name.CompareTo("Unknown") != 0)
                {
                    document.Active = this._enableAllDocsCheckBox.CheckState == CheckState.Checked;
                }
            }
            UpdateData(null);
        }

        /// <summary>
        /// Expand All stays enabled while any top-level folder is collapsed, and Collapse All while
        /// any folder is expanded. With 3 folders and 1 expanded, both buttons are enabled.
        /// </summary>
        private void EnableButtons()
        {
            int expandedCount = 0;
            foreach (TreeNode node in this._treeView.Nodes)
            {
                if (node.IsExpanded)
                {
                    ++expandedCount;
                }
            }

            this._expandAllButton.Enabled = (expandedCount != this._treeView.Nodes.Count);
            this._collapseAllButton.Enabled = (expandedCount > 0);
        }
                
        private void ExpandAllButton_Click(object sender, EventArgs e)
		{
			this._treeView.BeginUpdate();
			foreach (object node in this._treeView.Nodes)
			{
				((TreeNode)node).Expand();
			}
			if (this._treeView.SelectedNode != null)
			{
				this._treeView.SelectedNode.EnsureVisible();
			}
			this._treeView.EndUpdate();
		}

		/// <summary>
		/// A state of 1 becomes 0, and 0 or 2 becomes 1. Folder nodes have no Tag, so only a
		/// document node flips its own Document.
		/// </summary>
		private void ToggleNodeState(TreeNode node)
        {
			node.StateImageIndex = node.StateImageIndex != 0 ? 0 : 1;
			Document document = (Document)node.Tag;
			if (document != null)
			{
				document.Active = !document.Active;
			}
			// A folder passes its new state down to all its documents and sets their Active flags
			// to match.
			if (node.Nodes.Count > 0)
			{
				// Folder
				foreach (TreeNode objectClass in node.Nodes)
				{
					objectClass.StateImageIndex = node.StateImageIndex;
					document = (Document)objectClass.Tag;
                    document.Active = (objectClass.StateImageIndex == 1);
				}
			}
			else if (node.Parent != null)
			{
				// Object class
				int activeCount = 0;
				// A document node makes its folder recount its children, using the same all, some
				// or none rule as UpdateData.
				foreach (TreeNode objectClass in node.Parent.Nodes)
				{
					if (objectClass.StateImageIndex == 1)
					{
						++activeCount;
					}
				}
				if (activeCount == node.Parent.Nodes.Count)
				{
					node.Parent.StateImageIndex = 1;
				}
				else
				{
					node.Parent.StateImageIndex =
						(activeCount > 0) ? 2 : 0;
				}
			}

			this.UpdateEnableAllState();
		}

        private void TreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            this.EnableButtons();
        }

        private void TreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            this.EnableButtons();
        }

        private void TreeView_Enter(object sender, EventArgs e)
        {
            this.EnableButtons();
        }

        private void TreeView_KeyDown(object sender, KeyEventArgs e)
        {
            // The space bar toggles the selected node in the same way as a click on its state
            // image.
            if (e.KeyCode == Keys.Space)
            {
                TreeNode node = this._treeView.SelectedNode;
                if (node != null)
                {
                    ToggleNodeState(node);
                }
            }
        }

        private void TreeView_Leave(object sender, EventArgs e)
        {
            this.EnableButtons();
        }

        private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			TreeViewHitTestInfo hitTestInfo = this._treeView.HitTest(e.Location);
			switch (e.Button)
			{
				case MouseButtons.Left:
					if (hitTestInfo.Location == TreeViewHitTestLocations.StateImage)
					{
						ToggleNodeState(e.Node);
					}
					break;
				case System.Windows.Forms.MouseButtons.Right:
					// The menu is shown only for document nodes, and not when the click lands on
					// the checkbox image.
					if (hitTestInfo.Location != TreeViewHitTestLocations.StateImage && e.Node.Parent != null)
					{
						this._contextMenuStrip.Show(this._treeView.PointToScreen(e.Location));
					}
					break;
			}
			// The clicked node is selected for every button, so the menu handlers that read
			// SelectedNode act on this node.
			this._treeView.SelectedNode = e.Node;
        }

		private void TreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			TreeViewHitTestInfo hitTestInfo = this._treeView.HitTest(e.Location);
			if (this._treeView.SelectedNode.Parent != null && e.Button == MouseButtons.Left &&
				hitTestInfo.Location != TreeViewHitTestLocations.StateImage)
			{
				// The form gets the node under the mouse, while the check above tests the selected
				// node.
				using (AuthenticationsForm authenticationsForm = new AuthenticationsForm((Document)hitTestInfo.Node.Tag))
				{
					authenticationsForm.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Sets the first box from the folder images: checked when every folder is 1, unchecked
		/// when none is, and mixed otherwise.
		/// </summary>
		private void UpdateEnableAllState()
		{
			int numberChecked = 0;
			foreach (TreeNode node in this._treeView.Nodes)
			{
				if (node.StateImageIndex == 1) // Checked
				{
					++numberChecked;
				}
			}

			if (numberChecked == this._treeView.Nodes.Count)
			{
				this._enableAllCheckBox.CheckState = CheckState.Checked;
			}
			else if (numberChecked == 0)
			{
				this._enableAllCheckBox.CheckState = CheckState.Unchecked;
			}
			else
			{
				this._enableAllCheckBox.CheckState = CheckState.Indeterminate;
			}
            
            numberChecked = 0;
            // The second box counts Active across all loaded documents, whatever grouping is
            // shown.
            IEnumerable<Document> documents = this._loadResult.EndInvoke();
            foreach (Document document in documents)
            {
                if (document.Active) // Checked
                {
                    ++numberChecked;
                }
            }

            if (numberChecked == documents.Count())
            {
                this._enableAllDocsCheckBox.CheckState = CheckState.Checked;
            }
            else if (numberChecked == 1) // Unknown
            {
                this._enableAllDocsCheckBox.CheckState = CheckState.Unchecked;
            }
            else
            {
                this._enableAllDocsCheckBox.CheckState = CheckState.Indeterminate;
            }
        }
	}
}

/*
 * Searches the rows of a list view or the nodes of a tree view handed over by the host, and lets
 * the user jump to a hit. SetTreeView and SetListView each choose one target and clear the other,
 * so only one is searched at a time. A search collects matches into a list whose order mirrors the
 * result list box. Selecting a result entry uses that shared index to select the matching node or
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.LibraryCustomization
{
	public partial class FindForm : Form
	{
		private TreeView _treeView;
		private ListView _listView;
		/// <summary>
		/// Rebuilt on every search; index i matches entry i of listBoxRes.
		/// </summary>
		private List<TreeNode> _nodesMatches;
		private List<ListViewItem> _listMatches;

		public FindForm()
		{
			InitializeComponent();
		}
		public void SetTreeView(TreeView treeView)
		{
			_treeView = treeView;
			_listView = null;
			// Old results refer to the previous target, so they are dropped.
			listBoxRes.Items.Clear();
			lbResFound.Text = "";
		}

		public void SetListView(ListView listView)
		{
			_listView = listView;
			_treeView = null;
			listBoxRes.Items.Clear();
			lbResFound.Text = "";
		}


		private void FindForm_Load(object sender, EventArgs e)
		{
			lbResFound.Text = "";
			btnFind.Enabled = false;
		}

		private void btnFind_Click(object sender, EventArgs e)
		{
			listBoxRes.Items.Clear();
			lbResFound.Text = "";
			var searchText = txtSearch.Text;
			if (string.IsNullOrEmpty(searchText))
			{
				return;
			}
			// Lowercased words of the query; double spaces give empty words, which every text
			// contains.
			var subStrings = searchText.ToLower().Split(new char[] { ' ' });
			_nodesMatches = new List<TreeNode>();
			_listMatches = new List<ListViewItem>();
			if (_treeView != null)
			{
				// Starts at the first root; the walk reaches the other roots through NextNode.
				FindMatches(searchText, subStrings, _treeView.Nodes[0], _nodesMatches);
				lbResFound.Text = "Found " + _nodesMatches.Count + " Results";
				foreach (var node in _nodesMatches)
				{
					listBoxRes.Items.Add(node.Text);
				}
			}
			else if (_listView != null)
			{
				FindMatches(searchText, subStrings, _listView, _listMatches);
				lbResFound.Text = "Found " + _listMatches.Count + " Results";
				foreach (var item in _listMatches)
				{
					listBoxRes.Items.Add(item.Text);
				}
			}
		}

		private void FindMatches(
			string searchText,
			string[] subStrings,
			TreeNode treeNode,
			List<TreeNode> matches)
		{
			// Depth-first: each node is tested, its children are searched starting from the first
			// child, then the loop moves on to the next sibling.
			while (treeNode != null)
			{
				// A node matches if its text contains the whole query or every word of it,
				// ignoring case: the query "serial no" matches "No. Serial" through its words
				// only.
				if (treeNode.Text.ToLower().Contains(searchText.ToLower()))
				{
					matches.Add(treeNode);
				}
				else
				{
					var allMatch = true;
					foreach (var subString in subStrings)
					{
						if (allMatch)
						{
							allMatch = treeNode.Text.ToLower().Contains(subString);
						}
					}
					if (allMatch)
					{
						matches.Add(treeNode);
					}
				}
				if (treeNode.Nodes.Count != 0)
				{
					FindMatches(searchText, subStrings, treeNode.Nodes[0], matches);
				}
				treeNode = treeNode.NextNode;
			}
		}

		private void FindMatches(
			string searchText,
			string[] subStrings,
			ListView listView,
			List<ListViewItem> matches)
		{
			foreach (ListViewItem item in listView.Items)
			{
				// Same rule as the tree search, applied to each item's Text, so subitems such as
				// the description are not searched.
				if (item.Text.ToLower().Contains(searchText.ToLower()))
				{
					matches.Add(item);
				}
				else
				{
					var allMatch = true;
					foreach (var subString in subStrings)
					{
						if (allMatch)
						{
							allMatch = item.Text.ToLower().Contains(subString);
						}
					}
					if (allMatch)
					{
						matches.Add(item);
					}
				}
			}
		}

		private void txtSearch_TextChanged(object sender, EventArgs e)
		{
			if (txtSearch.Text == "")
			{
				btnFind.Enabled = false;
			}
			else
			{
				btnFind.Enabled = true;
			}
		}

		private void txtSearch_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter (13) runs a search the same way the Find button does; Escape (27) closes the
			// form.
			if (e.KeyChar == (char)13)
			{
				btnFind_Click(sender, e);
			}
			else if (e.KeyChar == (char)27)
			{
				Close();
			}
		}

		private void listBoxRes_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(_treeView != null)
			{
				var index = listBoxRes.SelectedIndex;
				// The bounds check skips index -1, which is raised when the result list is cleared
				// or loses its selection.
				if (index >= 0 && index < _nodesMatches.Count())
				{
					var selected = _nodesMatches[listBoxRes.SelectedIndex];
					_treeView.SelectedNode = selected;
				}
			}
			else if (_listView != null)
			{
				var index = listBoxRes.SelectedIndex;
				if (index >= 0 && index < _listMatches.Count())
				{
					var selected = _listMatches[listBoxRes.SelectedIndex];
					selected.Selected = true;
                    selected.EnsureVisible();
                    // Moves focus to the list view.
                    _listView.Select();
				}
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.LibraryCustomization;
using Xunit;

using static CaldaVel.Tests.DocumentLibrary.LibraryTestSupport;

namespace MiteTia.Tests.LibraryCustomization
{
	/// <summary>
	/// The Library Customization program (031): its main form over the shipped document library, loaded behind the
	/// access check under an activated licence that each test sets, shown under Xvfb and driven through its controls.
	/// </summary>
	[Collection("CaldaVel.Common.SoftwareLicense")]
	public class LibraryCustomizationTests : IDisposable
	{
		/// <summary>
		/// Both dates given to SetLicense lie far beyond any test run.
		/// </summary>
		private static readonly DateTime Future = new DateTime(2099, 1, 1);

		private readonly string m_Folder;
		private readonly string m_Library;
		private readonly object m_License;
		private MainForm m_Form;

		public LibraryCustomizationTests()
		{
			m_Folder = Path.Combine(Path.GetTempPath(), "customization-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Folder);
			m_Library = Path.Combine(m_Folder, "DocumentLibrary.ats");
			// Each test works on its own copy, so a save never touches the shipped library in
			// DataFolder.
			File.Copy(Path.Combine(DataFolder, "DocumentLibrary.ats"), m_Library);
			// The previous licence state is kept and put back in Dispose. The xUnit collection
			// keeps tests that share the static licence from running in parallel.
			m_License = SetLicense(LicenseType.Permanent, Future, Future, "Library_Full");
			// The library is loaded before the form is created. The reload in
			// SaveWritesTheTuningThatAReloadShows keeps the same order.
			LoadBehindAccessCheck(m_Library, InstallFolder);
			Open();
		}

		public void Dispose()
		{
			// Teardown runs in reverse order: the form goes before the library it shows, and the
			// folder goes last.
			m_Form.Dispose();
			DocumentLibraryManager.Unload();
			RestoreLicense(m_License);
			Directory.Delete(m_Folder, true);
		}

		/// <summary>
		/// Save writes the tuning file here.
		/// </summary>
		private string InstallFolder
		{
			get { return Path.Combine(m_Folder, "install"); }
		}

		private Control Documents
		{
			get { return Get<Control>(m_Form, "_documentsControl"); }
		}

		private TreeView Tree
		{
			get { return Get<TreeView>(m_Form, "_treeView"); }
		}

		private void Open()
		{
			m_Form = new MainForm();
			m_Form.Show();
			// Lets the messages queued by Show run before any test reads the controls.
			Application.DoEvents();
		}

		/// <summary>Shows the tab of the given screen and returns the screen.</summary>
		private Control ShowTab(string page, string screen)
		{
			TabControl tabs = Get<TabControl>(m_Form, "_tabControl");
			// The messages are processed before the screen is returned, so the newly selected page
			// is in effect.
			tabs.SelectedTab = Get<TabPage>(tabs, page);
			Application.DoEvents();
			return Get<Control>(tabs, screen);
		}

		private static T Get<T>(Control parent, string name) where T : Control
		{
			// Searches nested controls too. Single fails the test if the name is missing or
			// appears twice.
			return (T)parent.Controls.Find(name, true).Single();
		}

		/// <summary>Raises a control's event as the user's action does.</summary>
		private static void Raise(Control control, string onEvent, EventArgs e)
		{
			// Calls the protected On* method that takes exactly this EventArgs type, so the
			// control's own handlers run as for real input without focus or a real keyboard or
			// mouse.
			control.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}

		private static void PressSpace(Control control)
		{
			// Space toggles the check of the selected node or item.
			Raise(control, "OnKeyDown", new KeyEventArgs(Keys.Space));
		}

		private static void Click(CheckBox checkBox)
		{
			// Setting Checked would not raise Click, so the click is raised instead.
			Raise(checkBox, "OnClick", EventArgs.Empty);
		}

		/// <summary>Runs an action, answering the first dialog of the given type that it opens.</summary>
		private static void WithDialog<T>(Action action, Action<T> answer) where T : Form
		{
			// The dialog is modal, so action() blocks until it closes. The WinForms timer keeps
			// ticking inside the modal loop and answers the dialog from there.
			bool answered = false;
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
					// The Visible test waits until the dialog is shown, not merely present in
					// OpenForms.
					if (dialog != null && dialog.Visible && !answered)
					{
						// The flag is set and the timer stopped before answering, so no later tick
						// answers a second time.
						answered = true;
						timer.Stop();
						answer(dialog);
					}
				};
				timer.Start();
				action();
			}
			// Fails if the action returned without showing a dialog of this type.
			Assert.True(answered);
		}

		private static TreeNode Node(TreeNodeCollection nodes, string text)
		{
			return nodes.Cast<TreeNode>().Single(it => it.Text == text);
		}

		private static ListViewItem Item(ListView list, string text)
		{
			return list.Items.Cast<ListViewItem>().Single(it => it.Text == text);
		}

		private static void Select(ListView list, ListViewItem item)
		{
			// A ListView allows several selected items by default, so the selection is cleared to
			// leave exactly one.
			list.SelectedItems.Clear();
			item.Selected = true;
		}

		[Fact]
		public void DocumentsAreGroupedByClassIssuerSizeClassCodeAndIssue()
		{
			ComboBox displayBy = Get<ComboBox>(m_Form, "_displayByComboBox");
			var groupings = new List<string>();
			// The five display modes in order: class, issuer, size, class code, issue year.
			for (int index = 0; index < 5; index++)
			{
				displayBy.SelectedIndex = index;
				groupings.Add(string.Join("; ", Tree.Nodes.Cast<TreeNode>().Select(it => it.Text + ": " + string.Join(", ", it.Nodes.Cast<TreeNode>().Select(node => node.Text)))));
			}

			Assert.Equal(new[]
			{
				"Driver License: Driver License, Driver License (2018), Driver License Back (2018); Identification Card: Identification Card, Identification Card (2021); Passport: Passport, Passport (2020)",
				"California (CA): Driver License (2018), Driver License Back (2018); United States (USA): Driver License; Utopia (UTO): Identification Card (2021), Passport (2020)",
				"ID1: Driver License, Driver License (2018), Driver License Back (2018), Identification Card, Identification Card (2021); ID3: Passport, Passport (2020)",
				"DL: Driver License, Driver License (2018), Driver License Back (2018); I: Identification Card, Identification Card (2021); P: Passport, Passport (2020)",
				"2018: Driver License (2018), Driver License Back (2018); 2020: Passport (2020); 2021: Identification Card (2021)",
			}, groupings);
			// State image 0 is unchecked, 1 checked and 2 mixed. Every group starts checked
			// because every document starts active.
			Assert.All(Tree.Nodes.Cast<TreeNode>(), it => Assert.Equal(1, it.StateImageIndex));
		}

		[Fact]
		public void DocumentChecksAreTriStateAndDisableTheDocuments()
		{
			TreeNode passports = Node(Tree.Nodes, "Passport");
			TreeNode passport2020 = Node(passports.Nodes, "Passport (2020)");
			Tree.SelectedNode = passport2020;
			PressSpace(Tree);

			Assert.False(((Document)passport2020.Tag).Active);
			Assert.Equal(0, passport2020.StateImageIndex);
			// One of two passports off makes the group mixed, and the enable-all box follows as
			// indeterminate.
			Assert.Equal(2, passports.StateImageIndex);
			Assert.Equal(CheckState.Indeterminate, Get<CheckBox>(Documents, "_enableAllCheckBox").CheckState);

			Tree.SelectedNode = passports;
			// Space on a group sets all its documents at once and leaves other groups alone.
			PressSpace(Tree);

			Assert.Equal(0, passports.StateImageIndex);
			Assert.All(passports.Nodes.Cast<TreeNode>(), it => Assert.False(((Document)it.Tag).Active));
			Assert.True(((Document)Node(Node(Tree.Nodes, "Driver License").Nodes, "Driver License").Tag).Active);
			// The change reaches the library itself, not only the tree.
			Assert.False(DocumentLibraryManager.GetDocuments().Single(it => it.DocumentId == PassportId).Active);
		}

		[Fact]
		public void EnableAllDisablesAndEnablesEveryDocumentShown()
		{
			CheckBox enableAll = Get<CheckBox>(Documents, "_enableAllCheckBox");

			Click(enableAll);
			Assert.Equal(CheckState.Unchecked, enableAll.CheckState);
			// Turning off is asserted only for documents above level 0. Turning back on is
			// asserted for every document.
			Assert.All(DocumentLibraryManager.GetDocuments().Where(it => it.Level > 0), it => Assert.False(it.Active));
			Assert.All(Tree.Nodes.Cast<TreeNode>().SelectMany(it => it.Nodes.Cast<TreeNode>().Concat(new[] { it })), it => Assert.Equal(0, it.StateImageIndex));

			Click(enableAll);
			Assert.Equal(CheckState.Checked, enableAll.CheckState);
			Assert.All(DocumentLibraryManager.GetDocuments(), it => Assert.True(it.Active));
		}

		[Fact]
		public void ExpandAllAndCollapseAll()
		{
			Button expandAll = Get<Button>(m_Form, "_expandAllButton");
			Button collapseAll = Get<Button>(m_Form, "_collapseAllButton");

			expandAll.PerformClick();
			Assert.All(Tree.Nodes.Cast<TreeNode>(), it => Assert.True(it.IsExpanded));
			Assert.False(expandAll.Enabled);
			Assert.True(collapseAll.Enabled);

			collapseAll.PerformClick();
			Assert.All(Tree.Nodes.Cast<TreeNode>(), it => Assert.False(it.IsExpanded));
			Assert.True(expandAll.Enabled);
			Assert.False(collapseAll.Enabled);
		}

		[Fact]
		public void DoubleClickOnADocumentOpensItsAuthentications()
		{
			Get<Button>(m_Form, "_expandAllButton").PerformClick();
			TreeNode license = Node(Node(Tree.Nodes, "Driver License").Nodes, "Driver License (2018)");
			Tree.SelectedNode = license;
			Application.DoEvents();
			// A two-click event at a point 2 pixels inside the node's right edge and halfway down,
			// so the point lies on the node.
			var click = new TreeNodeMouseClickEventArgs(license, MouseButtons.Left, 2, license.Bounds.Right - 2, license.Bounds.Top + license.Bounds.Height / 2);

			string title = null;
			string[] authentications = null;
			WithDialog<AuthenticationsForm>(() => Raise(Tree, "OnNodeMouseDoubleClick", click), dialog =>
			{
				title = dialog.Text;
				// Sub-item 3 holds the document name.
				authentications = Get<ListView>(dialog, "_listView").Items.Cast<ListViewItem>().Select(it => it.Text + " " + it.SubItems[3].Text).ToArray();
				dialog.Close();
			});

			Assert.Equal("Authentications of Driver License (2018)", title);
			Assert.Equal(new[] { "Barcode Content Driver License (2018)", "Barcode Read Driver License (2018)", "Birth Date Valid Driver License (2018)", "Visible Pattern Driver License (2018)" }, authentications);
		}

		[Fact]
		public void FieldsAreGroupedByNameAndToggledTogether()
		{
			Control screen = ShowTab("_fieldsTabPage", "_fieldsControl");
			ListView list = Get<ListView>(screen, "_listView");

			// One row per field name, although the library holds several fields under one name.
			Assert.Equal(new[] { "Address City", "Address Line 1", "Address Postal Code", "Address State", "Birth Date", "Document Class Code",
				"Document Class Name", "Document Number", "Expiration Date", "Eye Color", "Full Name", "Given Name", "Hair Color", "Height", "Issue Date",
				"Issuing State Code", "Issuing State Name", "License Number", "Nationality", "Photo", "SC Birth Date", "SC Document Number",
				"SC Expiration Date", "SC Given Name", "SC Surname", "Sex", "Surname", "Weight" },
				list.Items.Cast<ListViewItem>().Select(it => it.Text));
			ListViewItem surname = Item(list, "Surname");
			Assert.Equal(1, surname.StateImageIndex);

			Select(list, surname);
			PressSpace(list);

			Assert.Equal(0, surname.StateImageIndex);
			// Toggling the one Surname row switches off all three Surname fields.
			Assert.Equal(3, DocumentLibraryManager.GetFields().Count(it => it.Name == "Surname" && !it.Active));
			Assert.True(DocumentLibraryManager.GetFields().Where(it => it.Name != "Surname").All(it => it.Active));
			Assert.Equal(CheckState.Indeterminate, Get<CheckBox>(screen, "_enableAllCheckBox").CheckState);
		}

		[Fact]
		public void AuthenticationImportanceIsChangedThroughTheDialog()
		{
			Control screen = ShowTab("_authenticationsTabPage", "_authenticationsControl");
			ListView list = Get<ListView>(screen, "_listView");
			ListViewItem patterns = Item(list, "Visible Pattern");
			// Formatted in the current culture so the check holds where the decimal separator is a
			// comma.
			Assert.Equal(string.Format(CultureInfo.CurrentCulture, "{0:F1}", 10.0), patterns.SubItems[1].Text);
			Select(list, patterns);

			decimal shown = 0;
			// The context menu is read from the list's parent control; its first item opens the
			// importance dialog.
			WithDialog<ChangeImportanceForm>(() => ((ContextMenuStrip)list.Parent.GetType().GetField("_contextMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list.Parent)).Items[0].PerformClick(), dialog =>
			{
				shown = Get<NumericUpDown>(dialog, "_importanceUpDown").Value;
				Get<NumericUpDown>(dialog, "_importanceUpDown").Value = 2.5m;
				Get<Button>(dialog, "_okButton").PerformClick();
			});

			Assert.Equal(10m, shown);
			Assert.Equal(string.Format(CultureInfo.CurrentCulture, "{0:F1}", 2.5), patterns.SubItems[1].Text);
			// The screen and dialog show ten times the stored importance: stored 1.0 shows 10.0,
			// and 2.5 entered is stored as 0.25. Both Visible Pattern authentications change
			// together; Barcode Read keeps 1.0.
			Assert.Equal(new[] { 0.25, 0.25 }, DocumentLibraryManager.GetAuthentications().Where(it => it.Name == "Visible Pattern").Select(it => it.Importance));
			Assert.Equal(1.0, DocumentLibraryManager.GetAuthentications().Single(it => it.Name == "Barcode Read").Importance);
		}

		[Fact]
		public void CaptureProfilesAreToggled()
		{
			Control screen = ShowTab("_captureProfilesTabPage", "_captureProfilesControl");
			ListView list = Get<ListView>(screen, "_listView");
			// Names repeat here: one row per capture profile, not one per name as on the fields
			// screen.
			Assert.Equal(new[] { "NearInfrared", "NearInfrared", "White", "White", "UltravioletA" }, list.Items.Cast<ListViewItem>().Select(it => it.Text));

			ListViewItem infrared = list.Items[0];
			Select(list, infrared);
			PressSpace(list);

			Assert.Equal(0, infrared.StateImageIndex);
			Assert.False(((CaptureProfileType)infrared.Tag).Active);
			// Only the selected row's profile is switched off, not every profile with that name.
			Assert.Equal(1, DocumentLibraryManager.GetCaptureProfileTypes().Count(it => !it.Active));
			Assert.Equal(CheckState.Indeterminate, Get<CheckBox>(screen, "_enableAllCheckBox").CheckState);
		}

		[Fact]
		public void EditionXShowsOnlyNormalWhiteAndUltravioletCaptureProfiles()
		{
			// The edition is written straight into the private static licence state, then the form
			// is reopened after the change.
			object state = typeof(SoftwareLicense).GetField("s_State", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			state.GetType().GetField("Edition").SetValue(state, LicenseProductEdition.X);
			m_Form.Dispose();
			Open();

			ListView list = Get<ListView>(ShowTab("_captureProfilesTabPage", "_captureProfilesControl"), "_listView");
			Assert.Equal(new[] { "White", "White", "UltravioletA" }, list.Items.Cast<ListViewItem>().Select(it => it.Text));
		}

		[Fact]
		public void FindSearchesTheTreeOrListShown()
		{
			Get<Button>(m_Form, "_findButton").PerformClick();
			FindForm find = Application.OpenForms.OfType<FindForm>().Single();
			// Both words must match, case aside: "driver 2018" finds only the two 2018 driver
			// licences.
			Get<TextBox>(find, "txtSearch").Text = "driver 2018";
			Get<Button>(find, "btnFind").PerformClick();

			Assert.Equal(new[] { "Driver License (2018)", "Driver License Back (2018)" }, Get<ListBox>(find, "listBoxRes").Items.Cast<string>());
			// Selecting a result selects the matching node in the tree.
			Get<ListBox>(find, "listBoxRes").SelectedIndex = 0;
			Assert.Equal("Driver License (2018)", Tree.SelectedNode.Text);

			// The find dialog stays open across the tab change and then searches the fields list
			// shown.
			Control screen = ShowTab("_fieldsTabPage", "_fieldsControl");
			Get<TextBox>(find, "txtSearch").Text = "name";
			Get<Button>(find, "btnFind").PerformClick();

			Assert.Equal(new[] { "Document Class Name", "Full Name", "Given Name", "Issuing State Name", "SC Given Name", "SC Surname", "Surname" },
				Get<ListBox>(find, "listBoxRes").Items.Cast<string>());
			Assert.Equal("Found 7 Results", Get<Label>(find, "lbResFound").Text);
			// Index 6 is Surname, the last of the seven results.
			Get<ListBox>(find, "listBoxRes").SelectedIndex = 6;
			Assert.Equal(new[] { "Surname" }, Get<ListView>(screen, "_listView").SelectedItems.Cast<ListViewItem>().Select(it => it.Text));

			find.Close();
			Assert.Empty(Application.OpenForms.OfType<FindForm>());
		}

		[Fact]
		public void SaveWritesTheTuningThatAReloadShows()
		{
			TreeNode passport2020 = Node(Node(Tree.Nodes, "Passport").Nodes, "Passport (2020)");
			Tree.SelectedNode = passport2020;
			PressSpace(Tree);
			Control screen = ShowTab("_fieldsTabPage", "_fieldsControl");
			ListView fields = Get<ListView>(screen, "_listView");
			Select(fields, Item(fields, "Photo"));
			PressSpace(fields);

			Get<Button>(m_Form, "_saveButton").PerformClick();

			Assert.True(File.Exists(Path.Combine(InstallFolder, "DocumentLibrary.sdf.tuning")));
			Assert.False(DocumentLibraryManager.GetHasChanges());
			m_Form.Dispose();
			// Unload and reload, so the states shown come from the saved tuning rather than from
			// memory.
			DocumentLibraryManager.Unload();
			LoadBehindAccessCheck(m_Library, InstallFolder);
			Open();

			// The 2020 passport stays off and its group mixed after the reload; Photo stays off
			// and Surname on.
			Assert.Equal(0, Node(Node(Tree.Nodes, "Passport").Nodes, "Passport (2020)").StateImageIndex);
			Assert.Equal(2, Node(Tree.Nodes, "Passport").StateImageIndex);
			fields = Get<ListView>(ShowTab("_fieldsTabPage", "_fieldsControl"), "_listView");
			Assert.Equal(0, Item(fields, "Photo").StateImageIndex);
			Assert.Equal(1, Item(fields, "Surname").StateImageIndex);
		}
	}
}

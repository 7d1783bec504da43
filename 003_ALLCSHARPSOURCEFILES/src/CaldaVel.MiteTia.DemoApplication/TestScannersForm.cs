/*
 * Drives a two-pane editor and runner for a scanner test list: the upper list shows every
 * ScannerTest held by m_ScannersList, and the lower list shows the steps of whichever scanner is
 * selected. Nearly every edit follows the same path: fetch the selected row and its tagged object,
 * change the model through m_ScannersList or the ScannerTest, refresh or rebuild the rows, then
 * set m_bModified so that closing the form offers to export. Running a step sets m_bRun and
 * remembers the scanner and step rows, which CallbackStatus and StopButton_Click use to refresh
 * those rows while the run is active. Context menus and the file buttons are blocked while m_bRun
 * is true.
 */
using System;
using System.Linq;

using System.Drawing;
using System.Windows.Forms;

using CaldaVel.MiteTia.DemoApplication.Properties;

namespace CaldaVel.MiteTia.DemoApplication
{
    public partial class TestScannersForm : Form
    {
        /// <summary>
        /// Status icons loaded from resources embedded next to DemoApplication; the same bitmaps
        /// are added to both image lists.
        /// </summary>
        Bitmap m_PassIcon = null;
        Bitmap m_FailIcon = null;
        Bitmap m_CautionIcon = null;
        Bitmap m_SkippedIcon = null;
        Bitmap m_TestIcon = null;
        Bitmap m_CancelIcon = null;
        /// <summary>
        /// Image list positions of each icon, filled in by the constructor. They stay -1 until
        /// then, and both lists depend on them.
        /// </summary>
        int m_PassIndex = -1;
        int m_FailIndex = -1;
        int m_CautionIndex = -1;
        int m_SkippedIndex = -1;
        int m_TestIndex = -1;
        int m_CancelIndex = -1;

        /// <summary>
        /// The model behind both lists; it also holds the step clipboard used by the copy and paste
        /// menu items.
        /// </summary>
        ScannersTestList m_ScannersList = null;
        /// <summary>
        /// Set by every edit, run and restart, and cleared only by a successful import or export.
        /// The closing handler checks it before offering to save.
        /// </summary>
        bool m_bModified = false;
        /// <summary>
        /// True only while StartStepMenuItem_Click is inside RunStep. It gates CallbackStatus,
        /// StopButton_Click, both context menus and the button states.
        /// </summary>
        bool m_bRun = false;

        /// <summary>
        /// Rows of the scanner and step being run, kept so that status callbacks can refresh them
        /// without going through the current selection.
        /// </summary>
        ListViewItem m_lvItemTestScanner = null;
        ListViewItem m_lvItemTestStep = null;

        /// <summary>
        /// Passed through to ScannerTest.RunStep when a step is started.
        /// </summary>
        DemoApplication m_DemoApp = null;

        public TestScannersForm(DemoApplication DemoApp)
        {
            InitializeComponent();

            m_DemoApp = DemoApp;

            m_ScannersList = new ScannersTestList();

            m_PassIcon = new Bitmap(typeof(DemoApplication), "PassMark.ico");
            m_FailIcon = new Bitmap(typeof(DemoApplication), "FailMark.ico");
            m_CautionIcon = new Bitmap(typeof(DemoApplication), "CautionMark.ico");
            m_SkippedIcon = new Bitmap(typeof(DemoApplication), "BlueLight.gif");
            m_TestIcon = new Bitmap(typeof(DemoApplication), "TestMark.ico");
            m_CancelIcon = new Bitmap(typeof(DemoApplication), "CancelMark.ico");
            listViewScanners.SmallImageList = new ImageList();
            // The icons are added in a fixed order (Fail 0, Caution 1, Test 2, Pass 3, Skipped 4,
            // Cancel 5), and the index returned for each is stored for use with both lists.
            m_FailIndex = listViewScanners.SmallImageList.Images.Add(m_FailIcon, Color.Transparent);
            m_CautionIndex = listViewScanners.SmallImageList.Images.Add(m_CautionIcon, Color.Transparent);
            m_TestIndex = listViewScanners.SmallImageList.Images.Add(m_TestIcon, Color.Transparent);
            m_PassIndex = listViewScanners.SmallImageList.Images.Add(m_PassIcon, Color.Transparent);
            m_SkippedIndex = listViewScanners.SmallImageList.Images.Add(m_SkippedIcon, Color.Transparent);
            m_CancelIndex = listViewScanners.SmallImageList.Images.Add(m_CancelIcon, Color.Transparent);

            // Setup status icons
            listViewSteps.SmallImageList = new ImageList();
            // The return values are discarded because the steps list reuses the indices stored
            // from the scanners list. Both lists must therefore receive the icons in exactly the
            // same order, or step rows will show the wrong icons.
            listViewSteps.SmallImageList.Images.Add(m_FailIcon, Color.Transparent);
            listViewSteps.SmallImageList.Images.Add(m_CautionIcon, Color.Transparent);
            listViewSteps.SmallImageList.Images.Add(m_TestIcon, Color.Transparent);
            listViewSteps.SmallImageList.Images.Add(m_PassIcon, Color.Transparent);
            listViewSteps.SmallImageList.Images.Add(m_SkippedIcon, Color.Transparent);
            listViewSteps.SmallImageList.Images.Add(m_CancelIcon, Color.Transparent);

            // Wired in code rather than in the designer. It runs before the form closes, so a
            // pending save can still use the list.
            FormClosing += new FormClosingEventHandler(TestScannersForm_Closing);
        }

        private void TestScannersForm_Load(object sender, EventArgs e)
        {
            // Fills the scanner rows, which also clears the steps list because nothing is selected
            // yet.
            LoadScannersList();
            textStatus.Text = "";
            EnableButtons();
        }

        private void TestScannersForm_Closing(object sender, EventArgs e)
        {
            // Stops any running test before the save prompt, so the export writes a list that is
            // no longer changing.
            m_ScannersList.Stop();
            if (m_bModified && 
                MessageBox.Show("Save results?", "Test Scanners", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                ExportButton_Click(null, null);
        }

        /// <summary>
        /// Rebuilds every scanner row from the model. Clearing the items also drops the selection,
        /// so the trailing LoadStepsList empties the steps pane until a row is selected again.
        /// </summary>
        private void LoadScannersList()
        {
            listViewScanners.Items.Clear();
            int iIndex = 0;
            foreach (ScannerTest scanner in m_ScannersList.Scanners)
            {
                iIndex++;
                ListViewItem lvItem = new ListViewItem(iIndex.ToString());
                // The item is added before UpdateScannerItem because that method numbers the row
                // from lvItem.Index, which is -1 until the item belongs to the list.
                listViewScanners.Items.Add(lvItem);
                UpdateScannerItem(lvItem, scanner);
            }
            LoadStepsList();
        }

        /// <summary>
        /// Rewrites one scanner row in place: it clears the old columns, re-tags the row with the
        /// scanner, picks the status icon, and rebuilds the index, name, remark and step progress
        /// columns.
        /// </summary>
        private void UpdateScannerItem(ListViewItem lvItem, ScannerTest scanner)
        {
            string strDescription = "";
            lvItem.SubItems.Clear();
            lvItem.Tag = scanner;
            // Any status not named in the switch keeps the Skipped icon.
            int iImageIndex = m_SkippedIndex;
            switch (scanner.Status)
            {
                case enTestStatus.ScannerTestNotStarted:
                    iImageIndex = m_SkippedIndex;
                    break;
                case enTestStatus.ScannerTesting:
                    iImageIndex = m_TestIndex;
                    break;
                case enTestStatus.ScannerTestFail:
                    iImageIndex = m_FailIndex;
                    break;
                case enTestStatus.ScannerTestPass:
                    iImageIndex = m_PassIndex;
                    break;
                case enTestStatus.ScannerTestCanceled:
                    iImageIndex = m_CancelIndex;
                    break;
                case enTestStatus.ScannerTestProblem:
                    iImageIndex = m_CautionIndex;
                    break;
            }
            lvItem.ImageIndex = iImageIndex;

            // Numbering comes from the row's position, so a row moved by a reload is renumbered.
            // For example, the third row shows "3".
            lvItem.Text = (lvItem.Index + 1).ToString();
            lvItem.SubItems.Add(scanner.ScannerName);
            lvItem.SubItems.Add(scanner.Remark);
            // Shows the step progress as a 1-based current step over the total. For example, Step
            // 2 with five steps gives "3/5".
            strDescription = string.Format("{0}/{1}", scanner.Step + 1, scanner.Steps.Count());
            lvItem.SubItems.Add(strDescription);
            lvItem.ToolTipText = scanner.Remark;
        }

        /// <summary>
        /// Returns true with the selected row and its tagged ScannerTest. MultiSelect is off, so at
        /// most one row can be selected. With no selection, both outputs are null and the method
        /// returns false.
        /// </summary>
        private bool GetSelectedScanner(out ScannerTest scanner, out ListViewItem lvItem)
        {
            scanner = null;
            lvItem = null;
            if (listViewScanners.SelectedItems.Count > 0)
            {
                lvItem = listViewScanners.SelectedItems[0];
                if (lvItem != null)
                {
                    scanner = (ScannerTest)lvItem.Tag;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shared by the four scanner "Set Status" menu items; it changes the model first and then
        /// redraws the row.
        /// </summary>
        private void SetSelectedScannerStatus(enTestStatus enStatus)
        {
            ScannerTest scanner;
            ListViewItem lvItem;
            if (GetSelectedScanner(out scanner, out lvItem))
            {
                scanner.Status = enStatus;
                UpdateScannerItem(lvItem, scanner);
                m_bModified = true;
            }
        }

        /// <summary>
        /// Locks file, restart and add actions while a step runs, and leaves only Stop usable. The
        /// context menus are guarded separately in the mouse handlers.
        /// </summary>
        private void EnableButtons()
        {
            ImportButton.Enabled = !m_bRun;
            ExportButton.Enabled = !m_bRun;
            RestartAllButton.Enabled = !m_bRun;
            AddScannerButton.Enabled = !m_bRun;
            StopButton.Enabled = m_bRun;
        }

        private void ImportButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Import Test";
            // Opens the dialog at the last script used, if one is remembered in Settings.
            string origFile = Settings.Default.ScriptFile;
            if (!string.IsNullOrEmpty(origFile))
            {
                dlg.FileName = System.IO.Path.GetFileName(origFile);
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(origFile);
            }
            dlg.Filter = "TXT Files (*.txt)|*.txt";
            if (dlg.ShowDialog(this) == DialogResult.OK && !string.IsNullOrEmpty(dlg.FileName))
            {
                // Replaces the model from the file and rebuilds the view. The loaded state counts
                // as saved, so m_bModified is cleared, and the path becomes the new default for
                // later dialogs.
                m_ScannersList.ReadTestFile(dlg.FileName);
                LoadScannersList();
                m_bModified = false;
                this.Text = "Test Scanners   " + dlg.FileName;
                Settings.Default.ScriptFile = dlg.FileName;
            }
        }

        private void ExportButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Export Test";
            string origFile = Settings.Default.ScriptFile;
            if (!string.IsNullOrEmpty(origFile))
            {
                dlg.FileName = System.IO.Path.GetFileName(origFile);
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(origFile);
            }
            dlg.Filter = "TXT Files (*.txt)|*.txt";
            if (dlg.ShowDialog(this) == DialogResult.OK && !string.IsNullOrEmpty(dlg.FileName))
            {
                // A successful write clears m_bModified and updates the title and the remembered
                // path. Cancelling the dialog changes nothing.
                m_ScannersList.WriteTestFile(dlg.FileName);
                m_bModified = false;
                this.Text = "Test Scanners  " + dlg.FileName;
                Settings.Default.ScriptFile = dlg.FileName;
            }
        }

        private void RestartAllButton_Click(object sender, EventArgs e)
        {
            // Resets every scanner through the model, then redraws all rows, which also clears the
            // steps pane.
            m_ScannersList.Restart();
            LoadScannersList();
            m_bModified = true;
        }

        private void AddScannerButton_Click(object sender, EventArgs e)
        {
            // The new scanner is edited in the dialog first and is added to the list only if the
            // dialog returns OK; otherwise it is discarded.
            ScannerTest scanner = new ScannerTest();
            TestScannerForm frm = new TestScannerForm(m_ScannersList, scanner);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                m_ScannersList.AddScanner(scanner);
                LoadScannersList();
                m_bModified = true;
            }
        }

        /// <summary>
        /// Public so that status messages can be delivered during a run; this form is handed to
        /// RunStep. It does nothing unless a run is active and both row references are set.
        /// </summary>
        public void CallbackStatus(string strMsg)
        {
            if (m_bRun && m_lvItemTestScanner != null && m_lvItemTestStep != null)
            {
                textStatus.Text = strMsg;

                ScannerTest scanner = (ScannerTest)m_lvItemTestScanner.Tag;
                // The scanner row is refreshed whatever is selected, so its status icon and step
                // count stay current.
                UpdateScannerItem(m_lvItemTestScanner, scanner);

                ScannerTest scannerCurrent = null;
                ListViewItem lvItemCurrent = null;
                // The steps pane shows only the selected scanner's steps, so the step row is
                // refreshed only when that scanner is the one under test.
                if (GetSelectedScanner(out scannerCurrent, out lvItemCurrent) && scannerCurrent == scanner)
                {
                    ScannerTestStep step = (ScannerTestStep)m_lvItemTestStep.Tag;
                    UpdateStepItem(m_lvItemTestStep, step);
                }
            }
        }

        private void StopButton_Click(object sender, EventArgs e)
        {
            if (m_bRun && m_lvItemTestScanner != null && m_lvItemTestStep != null)
            {
                textStatus.Text = "Test canceled by user";
                ScannerTest scanner = (ScannerTest)m_lvItemTestScanner.Tag;
                // Asks the running scanner to stop, then clears m_bRun at once and unlocks the
                // buttons, without waiting for RunStep to return.
                scanner.Stop();

                m_bRun = false;
                EnableButtons();

                ScannerTest scannerCurrent = null;
                ListViewItem lvItemCurrent = null;
                if (GetSelectedScanner(out scannerCurrent, out lvItemCurrent) && scannerCurrent == scanner)
                {
                    ScannerTestStep step = (ScannerTestStep)m_lvItemTestStep.Tag;
                    UpdateStepItem(m_lvItemTestStep, step);
                }
            }
        }

        private void ListScanners_MouseClick(object sender, MouseEventArgs e)
        {
            // Right-click opens the menu only on an actual row and only when no step is running.
            if (!m_bRun && e.Button == MouseButtons.Right && listViewScanners.GetItemAt(e.X, e.Y) != null)
            {
                _contextMenuStripScanner.Show(listViewScanners.PointToScreen(e.Location));
            }
        }

        private void ListScanners_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private void ListScanners_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any change of scanner selection, including the empty selection left by a reload,
            // rebuilds the steps pane.
            LoadStepsList();
        }

        private void RestartScannerMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem lvItem;
            if (GetSelectedScanner(out scanner, out lvItem))
            {
                // Restarting a scanner can change its steps' state, so both its row and the steps
                // pane are redrawn.
                scanner.Restart();
                UpdateScannerItem(lvItem, scanner);
                m_bModified = true;
                LoadStepsList();
            }
        }

        private void PasteStepScannerMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem lvItem;
            if (GetSelectedScanner(out scanner, out lvItem))
            {
                // The model pastes from its own step clipboard; this handler only refreshes the
                // row and the steps pane afterwards.
                m_ScannersList.PasteScannerStep(scanner);
                UpdateScannerItem(lvItem, scanner);
                m_bModified = true;
                LoadStepsList();
            }
        }

        private void PasteStepAtScannerMenuItem_Click(object sender, EventArgs e)
        {
            // Does nothing until a step has been copied with "Copy Step".
            if (m_ScannersList.ClipStep != null )
            {
                ScannerTest scanner;
                ListViewItem lvItem;
                if (GetSelectedScanner(out scanner, out lvItem))
                {
                    // Works on a copy of the clipboard step, so the clipboard is unchanged. The
                    // position defaults to the end (Steps.Count), and the dialog may change it
                    // before the insert.
                    ScannerTestStep step = new ScannerTestStep();
                    step.Copy(m_ScannersList.ClipStep);
                    step.Position = scanner.Steps.Count;
                    TestStepForm frm = new TestStepForm(step);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        scanner.InsertStep(step, step.Position);
                        UpdateScannerItem(lvItem, scanner);
                        m_bModified = true;
                        LoadStepsList();
                    }
                }
            }
        }

        private void CopyStepsScannerMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem lvItem;
            if (GetSelectedScanner(out scanner, out lvItem))
            {
                // Only fills the model's clipboard; the view and m_bModified are left unchanged.
                m_ScannersList.ClipScannerSteps(scanner);
            }
        }

        private void PasteStepsScannerMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem lvItem;
            if (GetSelectedScanner(out scanner, out lvItem))
            {
                // Pastes the clipboard steps into the selected scanner, then refreshes its step
                // count and the steps pane.
                m_ScannersList.PasteScannerSteps(scanner);
                UpdateScannerItem(lvItem, scanner);
                m_bModified = true;
                LoadStepsList();
            }
        }

        private void AddStepScannerMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem lvItem;

            if (GetSelectedScanner(out scanner, out lvItem))
            {
                ScannerTestStep step = new ScannerTestStep();
                // A new step defaults to being appended. For example, a scanner with 4 steps gets
                // Position 4, and the dialog may move it.
                step.Position = scanner.Steps.Count;
                TestStepForm frm = new TestStepForm(step);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    scanner.InsertStep(step, step.Position);
                    UpdateScannerItem(lvItem, scanner);
                    m_bModified = true;
                    LoadStepsList();
                }
            }
        }

        /// <summary>
        /// The four scanner status handlers differ only in the status value they pass on.
        /// </summary>
        private void NotStartedScannerMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedScannerStatus(enTestStatus.ScannerTestNotStarted);
        }

        private void PassScannerMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedScannerStatus(enTestStatus.ScannerTestPass);
        }

        private void FailScannerMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedScannerStatus(enTestStatus.ScannerTestFail);
        }

        private void ProblemScannerMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedScannerStatus(enTestStatus.ScannerTestProblem);
        }

        private void EditScannerMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem lvItem;
            if (GetSelectedScanner(out scanner, out lvItem))
            {
                // The dialog edits the scanner object in place, so an OK result needs only a row
                // redraw.
                TestScannerForm frm = new TestScannerForm(m_ScannersList, scanner);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    UpdateScannerItem(lvItem, scanner);
                    m_bModified = true;
                }
            }
        }

        private void RemoveScannerMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem lvItem;
            if (GetSelectedScanner(out scanner, out lvItem))
            {
                // Remembers the row position before the reload rebuilds the items.
                int iIndex = lvItem.Index;
                if (iIndex >= 0)
                {
                    m_ScannersList.RemoveAt(lvItem.Index);
                    LoadScannersList();
                    // Selects the row that moved into the removed slot, or the new last row if the
                    // last one was removed. For example, with 3 rows and index 2 removed, 2 rows
                    // remain and index 1 is selected. Removing the only row leaves nothing
                    // selected.
                    if (listViewScanners.Items.Count > iIndex)
                    {
                        listViewScanners.Items[iIndex].Selected = true;
                        listViewScanners.EnsureVisible(iIndex);
                    }
                    else if (iIndex >= 1 && listViewScanners.Items.Count > (iIndex - 1))
                    {
                        listViewScanners.Items[iIndex - 1].Selected = true;
                        listViewScanners.EnsureVisible(iIndex - 1);
                    }
                    m_bModified = true;
                }
            }
        }

        private void UpScannerMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem lvItem;
            if (GetSelectedScanner(out scanner, out lvItem))
            {
                int iIndex = lvItem.Index;
                // The top row cannot move up. After the reload, selecting iIndex - 1 keeps the
                // moved scanner selected, for example moving from row 3 to row 2.
                if (iIndex > 0)
                {
                    m_ScannersList.MoveScannerUp(lvItem.Index);
                    LoadScannersList();
                    listViewScanners.Items[iIndex - 1].Selected = true;
                    listViewScanners.EnsureVisible(iIndex - 1);
                    m_bModified = true;
                }
            }
        }

        private void DownScannerMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem lvItem;
            if (GetSelectedScanner(out scanner, out lvItem))
            {
                int iIndex = lvItem.Index;
                // The last row cannot move down. The reload renumbers the rows, and selection
                // follows the moved scanner to iIndex + 1.
                if (iIndex < listViewScanners.Items.Count - 1)
                {
                    m_ScannersList.MoveScannerDown(lvItem.Index);
                    LoadScannersList();
                    listViewScanners.Items[iIndex + 1].Selected = true;
                    listViewScanners.EnsureVisible(iIndex + 1);
                    m_bModified = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the step rows for the selected scanner, or leaves the pane empty when no
        /// scanner is selected.
        /// </summary>
        private void LoadStepsList()
        {
            listViewSteps.Items.Clear();
            ScannerTest scannerParent;
            ListViewItem scannerParentItem = null;
            if (GetSelectedScanner(out scannerParent, out scannerParentItem))
            {
                int iIndex = 0;
                foreach (ScannerTestStep step in scannerParent.Steps)
                {
                    iIndex++;
                    ListViewItem lvItem = new ListViewItem(iIndex.ToString());
                    // Added before UpdateStepItem for the same reason as scanner rows: numbering
                    // uses lvItem.Index.
                    listViewSteps.Items.Add(lvItem);
                    UpdateStepItem(lvItem, step);
                }
            }
        }

        private void UpdateStepItem(ListViewItem lvItem, ScannerTestStep step)
        {
            lvItem.SubItems.Clear();
            lvItem.Tag = step;
            // Uses the index values taken from the scanners list, which match here because both
            // image lists were filled in the same order.
            int iImageIndex = m_SkippedIndex;
            switch (step.Status)
            {
                case enTestStatus.ScannerTestNotStarted:
                    iImageIndex = m_SkippedIndex;
                    break;
                case enTestStatus.ScannerTesting:
                    iImageIndex = m_TestIndex;
                    break;
                case enTestStatus.ScannerTestFail:
                    iImageIndex = m_FailIndex;
                    break;
                case enTestStatus.ScannerTestPass:
                    iImageIndex = m_PassIndex;
                    break;
                case enTestStatus.ScannerTestCanceled:
                    iImageIndex = m_CancelIndex;
                    break;
                case enTestStatus.ScannerTestProblem:
                    iImageIndex = m_CautionIndex;
                    break;
            }
            lvItem.ImageIndex = iImageIndex;
            lvItem.Text = (lvItem.Index + 1).ToString();
            lvItem.SubItems.Add(step.Name);
            lvItem.SubItems.Add(step.Remark);
            // Unlike the scanner progress column, the loop counter is shown as stored, with no +1.
            // For example, LoopIndex 2 of 10 requested loops shows "2/10".
            lvItem.SubItems.Add(string.Format("{0}/{1}", step.LoopIndex, step.RequestedLoops));
            lvItem.ToolTipText = step.Remark;
        }

        /// <summary>
        /// Same contract as GetSelectedScanner, for the steps list, whose MultiSelect is also off.
        /// </summary>
        private bool GetSelectedStep(out ScannerTestStep step, out ListViewItem lvItem)
        {
            step = null;
            lvItem = null;
            if (listViewSteps.SelectedItems.Count > 0)
            {
                lvItem = listViewSteps.SelectedItems[0];
                if (lvItem != null)
                {
                    step = (ScannerTestStep)lvItem.Tag;
                    return true;
                }
            }
            return false;
        }

        private void SetSelectedStepStatus(enTestStatus enStatus)
        {
            ScannerTestStep step;
            ListViewItem lvItemStep;
            if (GetSelectedStep(out step, out lvItemStep))
            {
                step.Status = enStatus;
                UpdateStepItem(lvItemStep, step);
                m_bModified = true;
            }
        }

        private void ListSteps_MouseClick(object sender, MouseEventArgs e)
        {
            // Same guard as for scanners: no menu while running, and only over a row.
            if (!m_bRun && e.Button == MouseButtons.Right && listViewSteps.GetItemAt(e.X, e.Y) != null)
            {
                _contextMenuStripStep.Show(listViewSteps.PointToScreen(e.Location));
            }
        }

        private void ListSteps_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click starts the selected step directly, through the same checks as the
            // menu item.
            StartStepMenuItem_Click(sender, e);
        }

        private void StartStepMenuItem_Click(object sender, EventArgs e)
        {
            if (!m_bRun)
            {
                ScannerTest scannerParent;
                ListViewItem scannerParentItem;
                if (GetSelectedScanner(out scannerParent, out scannerParentItem))
                {
                    ScannerTestStep scannerTestStep;
                    ListViewItem stepTestItem;
                    if (GetSelectedStep(out scannerTestStep, out stepTestItem))
                    {
                        // The rows are stored and m_bRun is set before RunStep, so callbacks made
                        // during the call can find and refresh them.
                        m_lvItemTestScanner = scannerParentItem;
                        m_lvItemTestStep = stepTestItem;
                        m_bModified = true;
                        textStatus.Text = "";
                        m_bRun = true;
                        EnableButtons();
                        // Runs the step at its row position, and only returns after that call
                        // ends. The run state is then cleared and the final step status is drawn.
                        scannerParent.RunStep(m_DemoApp, this, stepTestItem.Index);
                        m_bRun = false;
                        EnableButtons();
                        UpdateStepItem(m_lvItemTestStep, scannerTestStep);
                    }
                }
            }
        }

        /// <summary>
        /// The four step status handlers differ only in the status value they pass on.
        /// </summary>
        private void NotStartedStepMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedStepStatus(enTestStatus.ScannerTestNotStarted);
        }

        private void PassStepMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedStepStatus(enTestStatus.ScannerTestPass);
        }

        private void FailStepMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedStepStatus(enTestStatus.ScannerTestFail);
        }

        private void ProblemStepMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedStepStatus(enTestStatus.ScannerTestProblem);
        }

        private void EditStepMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scanner;
            ListViewItem scannerItem;
            if (GetSelectedScanner(out scanner, out scannerItem))
            {
                ScannerTestStep step;
                ListViewItem stepItem;
                if (GetSelectedStep(out step, out stepItem))
                {
                    // Loads the step's current position into the step before the dialog opens, so
                    // the dialog starts from where the step is now.
                    step.Position = stepItem.Index;
                    TestStepForm frm = new TestStepForm(step);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        UpdateScannerItem(scannerItem, scanner);
                        // Passes both the old index and the position chosen in the dialog so the
                        // model can move the step; the pane is then rebuilt from the new order.
                        scanner.UpdateStep(stepItem.Index, step, step.Position);
                        m_bModified = true;
                        LoadStepsList();
                    }
                }
            }
        }

        private void RemoveStepMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scannerParent;
            ListViewItem scannerParentItem;
            if (GetSelectedScanner(out scannerParent, out scannerParentItem))
            {
                ScannerTestStep step;
                ListViewItem stepItem;
                if (GetSelectedStep(out step, out stepItem))
                {
                    int iIndex = stepItem.Index;
                    if (iIndex >= 0)
                    {
                        scannerParent.RemoveStep(iIndex);
                        LoadStepsList();

                        // Uses the same reselection rule as scanner removal: the slot's new
                        // occupant, otherwise the previous row.
                        if (listViewSteps.Items.Count > iIndex)
                        {
                            listViewSteps.Items[iIndex].Selected = true;
                            listViewSteps.EnsureVisible(iIndex);
                        }
                        else if (iIndex >= 1 && listViewSteps.Items.Count > (iIndex - 1))
                        {
                            listViewSteps.Items[iIndex - 1].Selected = true;
                            listViewSteps.EnsureVisible(iIndex - 1);
                        }
                        m_bModified = true;
                    }
                }
            }
        }

        private void UpStepMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scannerParent;
            ListViewItem scannerParentItem;
            if (GetSelectedScanner(out scannerParent, out scannerParentItem))
            {
                ScannerTestStep step;
                ListViewItem stepItem;
                if (GetSelectedStep(out step, out stepItem))
                {
                    int iIndex = stepItem.Index;
                    // Selection follows the moved step after the rebuild, for example from row 4
                    // to row 3.
                    if (iIndex > 0)
                    {
                        scannerParent.MoveStepUp(iIndex);
                        LoadStepsList();
                        listViewSteps.Items[iIndex - 1].Selected = true;
                        listViewSteps.EnsureVisible(iIndex - 1);
                        m_bModified = true;
                    }
                }
            }
        }

        private void DownStepMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scannerParent;
            ListViewItem scannerParentItem;
            if (GetSelectedScanner(out scannerParent, out scannerParentItem))
            {
                ScannerTestStep step;
                ListViewItem stepItem;
                if (GetSelectedStep(out step, out stepItem))
                {
                    int iIndex = stepItem.Index;
                    // The last step cannot move down; selection follows it to iIndex + 1 after the
                    // rebuild.
                    if (iIndex < listViewSteps.Items.Count - 1)
                    {
                        scannerParent.MoveStepDown(iIndex);
                        LoadStepsList();
                        listViewSteps.Items[iIndex + 1].Selected = true;
                        listViewSteps.EnsureVisible(iIndex + 1);
                        m_bModified = true;
                    }
                }
            }
        }

        private void CopyStepMenuItem_Click(object sender, EventArgs e)
        {
            ScannerTest scannerParent;
            ListViewItem scannerParentItem;
            if (GetSelectedScanner(out scannerParent, out scannerParentItem))
            {
                ScannerTestStep step;
                ListViewItem stepItem;
                if (GetSelectedStep(out step, out stepItem))
                {
                    int iIndex = stepItem.Index;
                    // Copies by position within the parent scanner into the model's clipboard;
                    // this is what enables "Paste Step" and "Paste Step At".
                    m_ScannersList.ClipScannerStep(scannerParent, iIndex);
                }
            }
        }
    }
}

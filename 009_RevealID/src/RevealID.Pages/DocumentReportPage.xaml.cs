/*
 * Shows a generated report for the session's current document inside `_wfh` and lets the user
 * export it. On load, a DocumentReport is built from the current document and software version,
 * run, and handed to an ActiveReports viewer with one extra toolbar button. A Backspace binding
 * that navigates to the results page is also placed on the enclosing window. On unload those
 * window bindings are removed and the viewer is disposed. Clicks on the extra button call
 * TxReports.SaveReport with the same document and version.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataDynamics.ActiveReports.Toolbar;
using RevealID.Utility;
using RevealID.ViewModel;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for DocumentReportPage.xaml
    /// </summary>
    public partial class DocumentReportPage : Page
    {
        /// <summary>
        /// Window that received this page's key bindings; it stays null if no ancestor window was
        /// found, which tells Page_Unloaded there is nothing to remove.
        /// </summary>
        private FrameworkElement _parent;
        /// <summary>
        /// Bindings this page added to the window, kept so that exactly these can be removed on
        /// unload.
        /// </summary>
        private readonly ICollection<InputBinding> _inputBindings = new List<InputBinding>();

        /// <summary>
        /// Id of the custom Save button; ReportViewer_ToolClick compares the clicked tool's Id with
        /// it to pick this button out from the viewer's other tools.
        /// </summary>
        private readonly int _saveReportButtonId = 666;

        public DocumentReportPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ApplicationViewModel avm = DataContext as ApplicationViewModel;
            if (avm != null)
            {
                using (DocumentReport dr = new DocumentReport(avm.Session.CurrentDocument, avm.Session.SoftwareVersion))
                {
                    // The report is run before its Document is given to the viewer.
                    dr.Run(true);
                    var viewer = new DataDynamics.ActiveReports.Viewer.Viewer();
                    var saveReportButton = new DataDynamics.ActiveReports.Toolbar.Button()
                    {
                        Id = _saveReportButtonId,
                        Caption = Properties.Resources.SaveReport,
                        ToolTip = "Export report to PDF"
                    };
                    // This handler receives clicks from every toolbar tool, so it filters them by
                    // Id.
                    viewer.ToolClick += ReportViewer_ToolClick;
                    viewer.Toolbar.Tools.Add(saveReportButton);
                    viewer.Document = dr.Document;
                    _wfh.Child = viewer;
                }
                var window = this.FindAncestor<Window>();
                if (window != null)
                {
                    _parent = window;
                    if (avm != null)
                        _inputBindings.Add(new KeyBinding(avm.NavigateCommand, Key.Back, ModifierKeys.None) { CommandParameter = "/Pages/DocumentResultsPage.xaml" });

                    // The bindings live on the window, not the page, so they stay there after
                    // navigation unless Page_Unloaded removes them.
                    _parent.InputBindings.AddRange(_inputBindings.ToList());
                }
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_parent != null)
            {
                // Only the bindings this page added are removed, and the list is cleared so a
                // later load starts again from empty.
                foreach (InputBinding ib in _inputBindings)
                {
                    _parent.InputBindings.Remove(ib);
                }
                _inputBindings.Clear();
            }

            // The viewer is disposed when the page unloads.
            if (_wfh.Child != null && _wfh.Child is DataDynamics.ActiveReports.Viewer.Viewer)
            {
                (_wfh.Child as DataDynamics.ActiveReports.Viewer.Viewer).Dispose();
            }
        }

        private void ReportViewer_ToolClick(object sender, DataDynamics.ActiveReports.Toolbar.ToolClickEventArgs e)
        {
            if (e.Tool.Id == _saveReportButtonId)
            {
                var avm = DataContext as ApplicationViewModel;
                bool saveClosed;
                // The save uses the view model's current document again, not the report the viewer
                // shows; saveClosed is not read afterwards.
                TxReports.SaveReport(avm.Session.CurrentDocument, avm.Session.SoftwareVersion, out saveClosed);
            }
        }
    }
}

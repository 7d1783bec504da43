using System.Windows.Controls;
using RevealID.ViewModel;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for ScannerErrorPage.xaml
    /// </summary>
    public partial class ScannerErrorPage : Page
    {
        /// <summary>
        /// Loads the layout and bindings that ScannerErrorPage.xaml declares.
        /// </summary>
        public ScannerErrorPage()
        {
            InitializeComponent();
        }

    }
}

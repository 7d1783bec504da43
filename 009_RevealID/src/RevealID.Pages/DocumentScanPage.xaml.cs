using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for DocumentScanPage.xaml
    /// </summary>
    public partial class DocumentScanPage : Page
    {
        /// <summary>
        /// Loads the layout and bindings that DocumentScanPage.xaml declares.
        /// </summary>
        public DocumentScanPage()
        {
            InitializeComponent();
        }
    }
}

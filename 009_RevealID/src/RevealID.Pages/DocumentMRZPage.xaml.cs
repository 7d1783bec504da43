using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for DocumentMRZPage.xaml
    /// </summary>
    public partial class DocumentMRZPage : Page
    {
        /// <summary>
        /// Loads the layout and bindings that DocumentMRZPage.xaml declares.
        /// </summary>
        public DocumentMRZPage()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for DocumentErrorPage.xaml
    /// </summary>
    public partial class DocumentErrorPage : Page
    {
        /// <summary>
        /// Loads the layout and bindings that DocumentErrorPage.xaml declares.
        /// </summary>
        public DocumentErrorPage()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for DocumentFlipPage.xaml
    /// </summary>
    public partial class DocumentFlipPage : Page
    {
        /// <summary>
        /// Loads the layout and bindings that DocumentFlipPage.xaml declares.
        /// </summary>
        public DocumentFlipPage()
        {
            InitializeComponent();
        }
    }
}

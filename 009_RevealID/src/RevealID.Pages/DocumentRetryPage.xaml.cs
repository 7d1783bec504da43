using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for DocumentRetryPage.xaml
    /// </summary>
    public partial class DocumentRetryPage : Page
    {
        /// <summary>
        /// Loads the layout and bindings that DocumentRetryPage.xaml declares.
        /// </summary>
        public DocumentRetryPage()
        {
            InitializeComponent();
        }


    }
}

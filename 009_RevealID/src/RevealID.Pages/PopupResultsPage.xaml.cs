using System.Windows.Controls;
using RevealID.ViewModel;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for PopupResultsPage.xaml
    /// </summary>
    public partial class PopupResultsPage : Page
    {
        /// <summary>
        /// Loads the layout and bindings that PopupResultsPage.xaml declares.
        /// </summary>
        public PopupResultsPage()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace RevealID.Controls
{
    /// <summary>
    /// Interaction logic for DocumentResultsControl.xaml
    /// </summary>
    public partial class DocumentResultsControl : UserControl
    {
        /// <summary>
        /// Has no code-behind logic. It only loads the component defined in XAML.
        /// </summary>
        public DocumentResultsControl()
        {
            InitializeComponent();

        }
    }
}

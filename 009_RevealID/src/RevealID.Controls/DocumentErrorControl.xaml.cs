/*
 * Code-behind for a user control that only loads its XAML-defined content and adds no behavior of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RevealID.ViewModel;

namespace RevealID.Controls
{
    /// <summary>
    /// Interaction logic for DocumentErrorControl.xaml
    /// </summary>
    public partial class DocumentErrorControl : UserControl
    {
        public DocumentErrorControl()
        {
            InitializeComponent();
        }
    }
}

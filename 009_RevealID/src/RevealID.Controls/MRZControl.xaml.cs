/*
 * Shows up to three MRZ text lines, collapsing any that are empty. Whenever ParentGrid is resized,
 * all three lines are set to one font size that fits MRZ1's text in the grid.
 */
using RevealID.Utility;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RevealID.Controls
{
    /// <summary>
    /// Interaction logic for MRZControl.xaml
    /// </summary>
    public partial class MRZControl : UserControl
    {
        public MRZControl()
        {
            InitializeComponent();
        }

        private void MRZ1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Collapsed rather than Hidden, so an empty line also gives up its layout space.
            MRZ1.Visibility = (string.IsNullOrEmpty(MRZ1.Text) ? Visibility.Collapsed : Visibility.Visible);
        }

        private void MRZ2_TextChanged(object sender, TextChangedEventArgs e)
        {
            MRZ2.Visibility = (string.IsNullOrEmpty(MRZ2.Text) ? Visibility.Collapsed : Visibility.Visible);
        }

        private void MRZ3_TextChanged(object sender, TextChangedEventArgs e)
        {
            MRZ3.Visibility = (string.IsNullOrEmpty(MRZ3.Text) ? Visibility.Collapsed : Visibility.Visible);
        }

        private void ParentGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateFontSize();
        }

        private void UpdateFontSize()
        {
            // With MRZ1 empty, the current font size is kept. Only MRZ1's text is measured; MRZ2
            // and MRZ3 take the same size, so all lines render at one size.
            if (!string.IsNullOrEmpty(MRZ1.Text))
            {
                double size;
                size = TextExtent.GetFontSizeToFit(MRZ1.Text, MRZ1.FontFamily.GetTypefaces().First(), MRZ1.FontSize, new System.Windows.Size(ParentGrid.ActualWidth, ParentGrid.ActualHeight), true, 0.9);
                MRZ1.FontSize = size;
                MRZ2.FontSize = size;
                MRZ3.FontSize = size;
            }
        }
    }
}

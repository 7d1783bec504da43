/*
 * Wraps a document sample header for display in a list, adding a bindable IsChecked flag as a
 * dependency property, while DisplayString and Source read straight through to the wrapped header.
 */
using System.Windows;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.iDentify.iDentifyEmulator
{
    class DocumentSampleView : DependencyObject
    {
        #region IsChecked dependency property
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(DocumentSampleView));
        #endregion
        public bool IsChecked
        {
            get { return (bool)this.GetValue(DocumentSampleView.IsCheckedProperty); }
            set { this.SetValue(DocumentSampleView.IsCheckedProperty, value); }
        }
        public IDocumentSampleHeader Sample { get; private set; }
        public DocumentSampleView(IDocumentSampleHeader sample)
        {
            this.Sample = sample;
        }
        public string DisplayString
        {
            get
            {
                // A null or empty SampleName falls back to the document type, so unnamed samples
                // still show a label.
                return !string.IsNullOrEmpty(this.Sample.SampleName) ? this.Sample.SampleName : this.Sample.DocumentType;
            }
        }
        public string Source
        {
            get
            {
                return this.Sample.Source;
            }
        }

    }
}

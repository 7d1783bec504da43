using System;
using System.Windows;

using CaldaVel.Common;

namespace DocumentSampleCollector
{
	/// <summary>
	/// Class providing a window for prompting the tester to flip the document prior to collecting a new
	/// document sample.
	/// </summary>
	public partial class DocumentFlip
	{
		public DocumentFlip()
		{
			InitializeComponent();
		}

		public event EventHandler DocumentFlipContinue;
		public event EventHandler DocumentFlipCanceled;

		/// <summary>
		/// Hide rather than Close, so the same window can be shown again for the next flip.
		/// Listeners run after it is already hidden.
		/// </summary>
		void Continue_Click(object sender, RoutedEventArgs e)
		{
			Hide();
			// The null check skips raising the event when nothing has subscribed.
			if (DocumentFlipContinue != null)
			{
				DocumentFlipContinue(this, EventArgs.Empty);
			}
		}

		void Cancel_Click(object sender, RoutedEventArgs e)
		{
			Hide();
			if (DocumentFlipCanceled != null)
			{
				DocumentFlipCanceled(this, EventArgs.Empty);
			}
		}
	}
}

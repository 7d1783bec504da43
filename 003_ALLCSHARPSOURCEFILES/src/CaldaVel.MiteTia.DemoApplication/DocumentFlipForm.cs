using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Asks the operator to turn the document over, then to continue or cancel the document.
	/// </summary>
	public class DocumentFlipForm : Form
	{
		private readonly Label m_Message = new Label();
		private readonly Button m_ContinueButton = new Button();
		private readonly Button m_CancelButton = new Button();

		/// <summary>
		/// Raised when the operator has turned the document over.
		/// </summary>
		public event EventHandler DocumentFlipContinue;

		/// <summary>
		/// Raised when the operator cancels the second side.
		/// </summary>
		public event EventHandler DocumentFlipCanceled;

		/// <summary>
		/// Creates the prompt with the texts of the bundle.
		/// </summary>
		public DocumentFlipForm(ResourceBundle resources)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(360, 110);
			Text = resources["DemoApplication.DocumentFlip.Title"];

			m_Message.SetBounds(12, 12, 336, 50);
			m_Message.Text = resources["DemoApplication.DocumentFlip.Message"];
			m_ContinueButton.SetBounds(176, 75, 80, 25);
			m_ContinueButton.Text = resources["DemoApplication.DocumentFlip.Continue"];
			m_ContinueButton.Click += ContinueButton_Click;
			m_CancelButton.SetBounds(268, 75, 80, 25);
			m_CancelButton.Text = resources["DemoApplication.DocumentFlip.Cancel"];
			m_CancelButton.Click += CancelButton_Click;
			// Enter acts as Continue and Esc as Cancel.
			AcceptButton = m_ContinueButton;
			CancelButton = m_CancelButton;
			Controls.AddRange(new Control[] { m_Message, m_ContinueButton, m_CancelButton });
		}

		/// <summary>
		/// Shows the prompt modally on the thread of its owner (the platform's events arrive on another thread).
		/// </summary>
		public new DialogResult ShowDialog(IWin32Window owner)
		{
			Control control = owner as Control;
			if (control != null && control.InvokeRequired)
			{
				// Invoke runs the dialog on the owner's thread and blocks the caller until it
				// closes, then hands back its result.
				return (DialogResult)control.Invoke(new Func<DialogResult>(() => base.ShowDialog(owner)));
			}
			return base.ShowDialog(owner);
		}

		/// <summary>
		/// Hides the prompt on the thread that shows it.
		/// </summary>
		public new void Hide()
		{
			// Invoke needs a window handle, so without one the prompt is hidden directly on the
			// calling thread.
			if (IsHandleCreated && InvokeRequired)
			{
				Invoke(new Action(base.Hide));
				return;
			}
			base.Hide();
		}

		private void ContinueButton_Click(object sender, EventArgs e)
		{
			// Hidden before the event is raised, so handlers run with the prompt already gone and
			// may show it again.
			Hide();
			DocumentFlipContinue?.Invoke(this, EventArgs.Empty);
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			Hide();
			DocumentFlipCanceled?.Invoke(this, EventArgs.Empty);
		}
	}
}

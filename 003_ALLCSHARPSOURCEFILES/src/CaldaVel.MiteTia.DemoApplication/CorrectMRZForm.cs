using System;
using System.Drawing;
using System.Windows.Forms;

using CaldaVel.MiteTia.SDK;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Lets the operator correct the machine readable zone that the reader needs as the chip's access key,
	/// and hands the corrected key to the platform.
	/// </summary>
	public class CorrectMRZForm : Form
	{
		private readonly MiteTiaSession m_Session;
		private readonly Label m_Prompt = new Label();
		private readonly TextBox m_Line1 = new TextBox();
		private readonly TextBox m_Line2 = new TextBox();
		private readonly Button m_OKButton = new Button();
		private readonly Button m_CancelButton = new Button();

		/// <summary>
		/// Creates the window with the two halves of the key as read.
		/// </summary>
		public CorrectMRZForm(MiteTiaSession session, string machineReadableZone1, string machineReadableZone2)
		{
			m_Session = session;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(420, 140);
			Text = "Correct MRZ";

			m_Prompt.SetBounds(12, 9, 396, 20);
			m_Prompt.Text = "The chip could not be opened. Correct the machine readable zone:";
			Font mono = new Font(FontFamily.GenericMonospace, 10);
			m_Line1.SetBounds(12, 35, 396, 22);
			m_Line1.Font = mono;
			// Typed letters become upper case, as in the lines read from the document.
			m_Line1.CharacterCasing = CharacterCasing.Upper;
			m_Line1.Text = machineReadableZone1;
			m_Line2.SetBounds(12, 65, 396, 22);
			m_Line2.Font = mono;
			m_Line2.CharacterCasing = CharacterCasing.Upper;
			m_Line2.Text = machineReadableZone2;
			m_OKButton.SetBounds(236, 105, 80, 25);
			m_OKButton.Text = "OK";
			m_OKButton.Click += OKButton_Click;
			m_CancelButton.SetBounds(328, 105, 80, 25);
			m_CancelButton.Text = "Cancel";
			// Cancel only closes the window; no key is sent to the platform.
			m_CancelButton.Click += (sender, e) => Close();
			AcceptButton = m_OKButton;
			CancelButton = m_CancelButton;
			Controls.AddRange(new Control[] { m_Prompt, m_Line1, m_Line2, m_OKButton, m_CancelButton });
		}

		/// <summary>
		/// Shows the window on the thread of its owner (the platform's events arrive on another thread).
		/// </summary>
		public new void Show(IWin32Window owner)
		{
			Control control = owner as Control;
			// Called from a platform event thread, the window would belong to a thread without a
			// message loop, so showing it is posted to the owner's UI thread.
			if (control != null && control.InvokeRequired)
			{
				// Posted asynchronously, so this returns before the window exists.
				control.BeginInvoke(new Action(() => base.Show(owner)));
				return;
			}
			base.Show(owner);
		}

		/// <summary>
		/// The corrected key: both lines joined.
		/// </summary>
		public string Key
		{
			// Each line is trimmed and the two are joined with no separator, so stray spaces at
			// the ends never reach the key.
			get { return m_Line1.Text.Trim() + m_Line2.Text.Trim(); }
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The window closes only after the platform accepts the key. On an exception the
				// message is shown and the window stays open for another try.
				m_Session.SetReaderAccessKey(Key);
				Close();
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, exception.Message, Text);
			}
		}
	}
}

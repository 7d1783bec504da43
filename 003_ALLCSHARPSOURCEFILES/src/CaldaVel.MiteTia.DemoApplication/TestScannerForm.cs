using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Edits the name and remark of a scanner test.
	/// </summary>
	public class TestScannerForm : Form
	{
		private readonly ScannersTestList m_ScannersList;
		private readonly ScannerTest m_Scanner;
		private readonly Label labelScannerName = new Label();
		private readonly TextBox ScannerName = new TextBox();
		private readonly Label labelScannerRemark = new Label();
		private readonly TextBox ScannerRemark = new TextBox();
		private readonly Button OKButton = new Button();
		private readonly Button CancelButton = new Button();

		/// <summary>
		/// The given scanner is edited in place, and only on OK; Cancel leaves it unchanged.
		/// </summary>
		public TestScannerForm(ScannersTestList scannersList, ScannerTest scanner)
		{
			m_ScannersList = scannersList;
			m_Scanner = scanner;

			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(400, 160);
			Text = "Test Scanner";

			labelScannerName.SetBounds(10, 14, 70, 20);
			labelScannerName.Text = "Scanner:";
			ScannerName.SetBounds(88, 12, 300, 22);
			ScannerName.Text = scanner.ScannerName;
			labelScannerRemark.SetBounds(10, 44, 70, 20);
			labelScannerRemark.Text = "Remark:";
			ScannerRemark.SetBounds(88, 42, 300, 70);
			ScannerRemark.Multiline = true;
			ScannerRemark.Text = scanner.Remark;
			OKButton.SetBounds(216, 125, 80, 25);
			OKButton.Text = "OK";
			OKButton.Click += OKButton_Click;
			CancelButton.SetBounds(308, 125, 80, 25);
			CancelButton.Text = "Cancel";
			CancelButton.DialogResult = DialogResult.Cancel;
			base.AcceptButton = OKButton;
			// The OKButton and CancelButton fields hide the Form properties of the same name, so
			// base. is needed to set the form's accept and cancel buttons.
			base.CancelButton = CancelButton;
			Controls.AddRange(new Control[] { labelScannerName, ScannerName, labelScannerRemark, ScannerRemark, OKButton, CancelButton });
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			string name = ScannerName.Text.Trim();
			ScannerTest other = m_ScannersList.GetScannerByName(name);
			// An empty name is rejected, and so is a name held by another scanner. The scanner
			// being edited may keep its own name.
			if (name.Length == 0 || (other != null && other != m_Scanner))
			{
				MessageBox.Show(this, "Enter a scanner name that is not in the test yet.", Text);
				// The dialog stays open so the name can be corrected.
				return;
			}
			m_Scanner.ScannerName = name;
			m_Scanner.Remark = ScannerRemark.Text;
			DialogResult = DialogResult.OK;
		}
	}
}

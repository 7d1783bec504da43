using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Edits the alert levels: the risk values from which an alert shows as caution and as failed.
	/// </summary>
	public class FormRiskDialog : Form
	{
		private readonly Label m_CautionLabel = new Label();
		private readonly Label m_FailLabel = new Label();
		private readonly NumericUpDown m_Caution = new NumericUpDown();
		private readonly NumericUpDown m_Fail = new NumericUpDown();
		private readonly Button m_OKButton = new Button();
		private readonly Button m_CancelButton = new Button();
		private double m_CautionValue;
		private double m_FailValue;

		/// <summary>
		/// Creates the dialog.
		/// </summary>
		public FormRiskDialog()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(260, 110);
			Text = "Alert Levels";

			m_CautionLabel.SetBounds(12, 14, 110, 20);
			m_CautionLabel.Text = "Caution from:";
			m_FailLabel.SetBounds(12, 44, 110, 20);
			m_FailLabel.Text = "Fail from:";
			// Both boxes accept 0 to 1000 with two decimals, stepping by 0.05.
			foreach (NumericUpDown box in new[] { m_Caution, m_Fail })
			{
				box.DecimalPlaces = 2;
				box.Increment = 0.05m;
				box.Maximum = 1000;
			}
			m_Caution.SetBounds(130, 12, 118, 22);
			m_Fail.SetBounds(130, 42, 118, 22);
			m_OKButton.SetBounds(76, 76, 80, 25);
			m_OKButton.Text = "OK";
			m_OKButton.Click += OKButton_Click;
			m_CancelButton.SetBounds(168, 76, 80, 25);
			m_CancelButton.Text = "Cancel";
			m_CancelButton.DialogResult = DialogResult.Cancel;
			AcceptButton = m_OKButton;
			CancelButton = m_CancelButton;
			Controls.AddRange(new Control[] { m_CautionLabel, m_Caution, m_FailLabel, m_Fail, m_OKButton, m_CancelButton });
		}

		/// <summary>
		/// The risk value from which an alert is a caution.
		/// </summary>
		public double CautionValue
		{
			get { return m_CautionValue; }
			// NumericUpDown.Value throws outside Minimum and Maximum, so the shown value is
			// clamped: 1500 shows as 1000, and -2 as 0. The property still returns the unclamped
			// value until OK stores the box's value.
			set { m_CautionValue = value; m_Caution.Value = Math.Min(m_Caution.Maximum, (decimal)Math.Max(0, value)); }
		}

		/// <summary>
		/// The risk value from which an alert fails; not below the caution value.
		/// </summary>
		public double FailValue
		{
			get { return m_FailValue; }
			set { m_FailValue = value; m_Fail.Value = Math.Min(m_Fail.Maximum, (decimal)Math.Max(0, value)); }
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			// Equal levels are accepted. On rejection DialogResult stays unset, so the dialog
			// remains open.
			if (m_Fail.Value < m_Caution.Value)
			{
				MessageBox.Show(this, "The fail level cannot be below the caution level.", Text);
				return;
			}
			m_CautionValue = (double)m_Caution.Value;
			m_FailValue = (double)m_Fail.Value;
			// Setting DialogResult closes the modal dialog. Cancel closes it without touching the
			// stored values.
			DialogResult = DialogResult.OK;
		}
	}
}

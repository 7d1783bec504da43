using System;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.LibraryCustomization
{
	/// <summary>
	/// Asks for the importance (0 to 10) of an authentication.
	/// </summary>
	public partial class ChangeImportanceForm : Form
	{
		/// <summary>
		/// Creates the dialog for the named authentication, showing its current importance.
		/// </summary>
		public ChangeImportanceForm(string name, double importance)
		{
			InitializeComponent();
			_nameLabel.Text = name;
			_importanceUpDown.Value = Math.Max(_importanceUpDown.Minimum, Math.Min(_importanceUpDown.Maximum, (decimal)Math.Round(importance, 1)));
		}

		/// <summary>
		/// The importance chosen, from 0 to 10.
		/// </summary>
		public double Importance
		{
			get { return (double)_importanceUpDown.Value; }
		}
	}
}

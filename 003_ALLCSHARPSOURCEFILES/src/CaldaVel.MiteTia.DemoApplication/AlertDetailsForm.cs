using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Shows everything that an alert says: result, risk, description, information, actions, disposition and the
	/// document objects it refers to.
	/// </summary>
	public class AlertDetailsForm : Form
	{
		private readonly TextBox m_Details = new TextBox();

		/// <summary>
		/// Creates the window for one alert.
		/// </summary>
		public AlertDetailsForm(DocumentAlert alert)
		{
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(520, 320);
			Text = alert.DisplayName;

			m_Details.Dock = DockStyle.Fill;
			m_Details.Multiline = true;
			m_Details.ReadOnly = true;
			m_Details.ScrollBars = ScrollBars.Vertical;
			// Lines are joined with CRLF so the multiline box breaks them. Only references that
			// are DocumentObjects are named; others are left out, and none gives an empty list.
			m_Details.Text = string.Join("\r\n", new[] {
				"Name: " + alert.Name,
				"Result: " + alert.Result,
				"Description: " + alert.Description,
				"Information: " + alert.Information,
				"Actions: " + alert.Actions,
				"Disposition: " + alert.Disposition,
				"References: " + string.Join(", ", alert.GetReferences().OfType<DocumentObject>().Select(o => o.Name)) });
			Controls.Add(m_Details);
		}

		/// <summary>
		/// The details shown.
		/// </summary>
		public string DetailsText
		{
			get { return m_Details.Text; }
		}
	}
}

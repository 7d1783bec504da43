using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Selects the document type that the platform evaluates documents against (manual classification),
	/// or automatic classification.
	/// </summary>
	public class SelectType : Form
	{
		/// <summary>
		/// This entry is a string, not a DocumentType, so picking it makes OKButton_Click switch to
		/// automatic classification.
		/// </summary>
		private const string Automatic = "(Automatic classification)";

		private readonly MiteTiaSession m_Session;
		private readonly ListBox m_TypeList = new ListBox();
		private readonly Button m_OKButton = new Button();
		private readonly Button m_CancelButton = new Button();

		/// <summary>
		/// Creates the window with the platform's document types.
		/// </summary>
		public SelectType(MiteTiaSession session)
		{
			m_Session = session;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(400, 360);
			Text = "Select Document Type";

			m_TypeList.SetBounds(12, 12, 376, 300);
			m_TypeList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// A double-click on the list acts as OK for the selected entry.
			m_TypeList.DoubleClick += OKButton_Click;
			m_OKButton.SetBounds(216, 325, 80, 25);
			m_OKButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			m_OKButton.Text = "OK";
			m_OKButton.Click += OKButton_Click;
			m_CancelButton.SetBounds(308, 325, 80, 25);
			m_CancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			m_CancelButton.Text = "Cancel";
			m_CancelButton.DialogResult = DialogResult.Cancel;
			AcceptButton = m_OKButton;
			CancelButton = m_CancelButton;
			Controls.AddRange(new Control[] { m_TypeList, m_OKButton, m_CancelButton });

			m_TypeList.Items.Add(Automatic);
			DocumentTypeCollection types = session.GetDocumentTypes();
			if (types != null)
			{
				// Types are listed by name after the automatic entry; a null collection leaves
				// only the automatic entry.
				m_TypeList.Items.AddRange(types.OrderBy(type => type.Name).Cast<object>().ToArray());
			}
			// A type is preselected only in manual mode; otherwise the automatic entry is.
			DocumentType current = session.ClassificationMode == ClassificationMode.Manual ? session.ManualDocumentType : null;
			// The match is by Id, not by reference. A type that is not listed gives IndexOf -1,
			// and Math.Max turns that into the automatic entry.
			m_TypeList.SelectedIndex = current == null ? 0 : Math.Max(0, m_TypeList.Items.IndexOf(m_TypeList.Items.OfType<DocumentType>().FirstOrDefault(type => type.Id == current.Id)));
		}

		/// <summary>
		/// The list of the document types.
		/// </summary>
		public ListBox TypeList
		{
			get { return m_TypeList; }
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			DocumentType type = m_TypeList.SelectedItem as DocumentType;
			if (type == null)
			{
				m_Session.ClassificationMode = ClassificationMode.Auto;
			}
			else
			{
				m_Session.ManualDocumentType = type;
				m_Session.ClassificationMode = ClassificationMode.Manual;
			}
			DialogResult = DialogResult.OK;
		}
	}
}

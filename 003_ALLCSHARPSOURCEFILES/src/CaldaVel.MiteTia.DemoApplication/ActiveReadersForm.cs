using System;
using System.Drawing;
using System.Windows.Forms;

using CaldaVel.MiteTia.SDK;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Lists the readers attached to the platform.
	/// </summary>
	public class ActiveReadersForm : Form
	{
		private readonly ListView m_ReaderList = new ListView();
		private readonly Button m_CloseButton = new Button();
		private ReaderInfoCollection m_Readers;

		/// <summary>
		/// Creates the window.
		/// </summary>
		public ActiveReadersForm()
		{
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			ClientSize = new Size(560, 220);
			Text = "Active Readers";

			m_ReaderList.SetBounds(12, 12, 536, 160);
			m_ReaderList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			m_ReaderList.View = View.Details;
			m_ReaderList.FullRowSelect = true;
			// Each of the eight columns starts at 66 pixels, 528 in all, within the list's
			// 536-pixel width.
			foreach (string column in new[] { "Device", "Class", "Version", "Serial Number", "Status", "Trigger", "Duplex", "Calibrated" })
			{
				m_ReaderList.Columns.Add(column, 66);
			}
			m_CloseButton.SetBounds(468, 185, 80, 25);
			m_CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			m_CloseButton.Text = "Close";
			m_CloseButton.DialogResult = DialogResult.OK;
			// One button serves as both Accept and Cancel, so Enter and Esc both close with
			// DialogResult.OK.
			AcceptButton = CancelButton = m_CloseButton;
			Controls.AddRange(new Control[] { m_ReaderList, m_CloseButton });
		}

		/// <summary>
		/// The readers shown.
		/// </summary>
		public ReaderInfoCollection ReaderInfoCollection
		{
			get { return m_Readers; }
			set
			{
				m_Readers = value;
				// Items are cleared before the null check, so assigning null empties the list.
				m_ReaderList.Items.Clear();
				if (value == null)
				{
					return;
				}
				foreach (ReaderInfo reader in value)
				{
					ListViewItem item = new ListViewItem(reader.DeviceName);
					item.SubItems.Add(reader.DeviceClass);
					item.SubItems.Add(reader.DeviceVersion);
					item.SubItems.Add(reader.SerialNumber);
					item.SubItems.Add(reader.ReaderStatus.ToString());
					item.SubItems.Add(reader.DocumentTriggerMode.ToString());
					item.SubItems.Add(reader.DuplexMode.ToString());
					// Uncalibrated readers show "No"; calibrated ones show a short date in the
					// current culture.
					item.SubItems.Add(reader.Calibrated ? reader.CalibrationDate.ToShortDateString() : "No");
					// Tag keeps the ReaderInfo so code using ReaderList can reach the reader
					// behind a selected row.
					item.Tag = reader;
					m_ReaderList.Items.Add(item);
				}
			}
		}

		/// <summary>
		/// The list of the readers.
		/// </summary>
		public ListView ReaderList
		{
			get { return m_ReaderList; }
		}
	}
}

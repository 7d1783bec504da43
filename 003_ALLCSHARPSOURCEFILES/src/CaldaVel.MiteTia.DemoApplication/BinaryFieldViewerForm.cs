using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Shows the value of a binary field as a hexadecimal dump.
	/// </summary>
	public class BinaryFieldViewerForm : Form
	{
		private readonly TextBox m_Dump = new TextBox();

		/// <summary>
		/// Creates the window for one field.
		/// </summary>
		public BinaryFieldViewerForm(string name, byte[] value)
		{
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(640, 400);
			Text = name;

			m_Dump.Dock = DockStyle.Fill;
			m_Dump.Multiline = true;
			m_Dump.ReadOnly = true;
			m_Dump.ScrollBars = ScrollBars.Both;
			m_Dump.WordWrap = false;
			m_Dump.Font = new Font(FontFamily.GenericMonospace, 9);
			m_Dump.Text = Dump(value);
			Controls.Add(m_Dump);
		}

		/// <summary>
		/// The dump shown.
		/// </summary>
		public string DumpText
		{
			get { return m_Dump.Text; }
		}

		/// <summary>
		/// Sixteen bytes a line: offset, hexadecimal bytes and their printable characters.
		/// </summary>
		public static string Dump(byte[] value)
		{
			StringBuilder text = new StringBuilder();
			// A null or empty array yields an empty string.
			for (int offset = 0; value != null && offset < value.Length; offset += 16)
			{
				// The offset is eight hex digits; the third line starts "00000020".
				text.AppendFormat("{0:X8}  ", offset);
				for (int i = offset; i < offset + 16; i++)
				{
					// A short last line is padded with three spaces per missing byte, so its
					// character column lines up with full lines.
					text.Append(i < value.Length ? value[i].ToString("X2") + " " : "   ");
				}
				text.Append(' ');
				for (int i = offset; i < Math.Min(offset + 16, value.Length); i++)
				{
					// Only printable ASCII from 0x20 to 0x7E is shown as itself; every other byte
					// shows as '.'.
					text.Append(value[i] >= 0x20 && value[i] < 0x7F ? (char)value[i] : '.');
				}
				text.Append("\r\n");
			}
			return text.ToString();
		}
	}
}

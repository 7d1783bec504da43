using System;
using System.Drawing;
using System.Windows.Forms;

using CaldaVel.MiteTia.SDK;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Splash and About window: the product name and the versions of the program, the platform and its library.
	/// </summary>
	public class SplashForm : Form
	{
		private readonly Timer m_Timer = new Timer();
		private readonly PictureBox m_Logo = new PictureBox();
		private readonly Label m_Title = new Label();
		private readonly Label m_Versions = new Label();
		private readonly Button m_OKButton = new Button();

		/// <summary>
		/// Creates the window for a session (whose platform versions are shown when it is connected).
		/// </summary>
		public SplashForm(MiteTiaSession session)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(420, 200);
			Text = "About MiteTia Authenticator";

			m_Logo.SetBounds(12, 12, 96, 96);
			m_Logo.SizeMode = PictureBoxSizeMode.Zoom;
			// The logo is an embedded resource found through the DemoApplication type; if it is
			// missing, the constructor throws.
			m_Logo.Image = new Bitmap(typeof(DemoApplication), "Valridex.png");
			m_Title.SetBounds(120, 12, 290, 30);
			m_Title.Font = new Font(Font.FontFamily, 14, FontStyle.Bold);
			m_Title.Text = "MiteTia Authenticator";
			m_Versions.SetBounds(120, 48, 290, 100);
			m_Versions.Text = Versions(session);
			m_OKButton.SetBounds(330, 165, 80, 25);
			m_OKButton.Text = "OK";
			m_OKButton.DialogResult = DialogResult.OK;
			m_OKButton.Click += (sender, e) => Close();
			AcceptButton = m_OKButton;
			Controls.AddRange(new Control[] { m_Logo, m_Title, m_Versions, m_OKButton });

			// The timer is stopped before closing, so the tick fires only once.
			m_Timer.Tick += (sender, e) => { m_Timer.Stop(); Close(); };
		}

		/// <summary>
		/// Closes the window after an interval.
		/// </summary>
		/// <param name="milliseconds">The interval.</param>
		public void StartTimer(int milliseconds)
		{
			// Interval must be at least 1, or the timer throws.
			m_Timer.Interval = milliseconds;
			m_Timer.Start();
		}

		/// <summary>
		/// The version lines shown.
		/// </summary>
		public string VersionText
		{
			get { return m_Versions.Text; }
		}

		private static string Versions(MiteTiaSession session)
		{
			// The program version is always shown; the platform lines are added only for a
			// connected session.
			string text = string.Format("Version {0}", typeof(SplashForm).Assembly.GetName().Version);
			if (session != null && session.IsConnected)
			{
				// If either platform version cannot be read, the += never happens, so only the
				// program version line remains.
				try
				{
					text += string.Format("\nPlatform version {0}\nDocument library version {1}", session.SoftwareVersion, session.LibraryVersion);
				}
				catch (Exception exception)
				{
					CaldaVel.Common.Log.Warning(exception, "Cannot read the platform versions");
				}
			}
			return text;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The timer is not a control on the form, so it is disposed here; the base class
				// disposes the controls.
				m_Timer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}

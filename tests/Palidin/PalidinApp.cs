using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK;
using UVTMain;

namespace MiteTia.Tests.Palidin
{
	/// <summary>
	/// Runs PALIDIN's main window on the UI thread, connected to a test platform, with a timer that answers its dialogs.
	/// </summary>
	internal sealed class PalidinApp : IDisposable
	{
		public MainForm2 Form;
		/// <summary>
		/// A Forms timer ticks on the thread that pumps messages, so dialogs are answered on the UI
		/// thread.
		/// </summary>
		private readonly System.Windows.Forms.Timer m_Dialogs = new System.Windows.Forms.Timer { Interval = 100 };

		/// <summary>The texts of the message boxes shown, in order.</summary>
		public readonly List<string> Messages = new List<string>();

		/// <summary>Chooses the answer to a message box from its text.</summary>
		public Func<string, DialogResult> Answer = text => DialogResult.OK;

		/// <summary>Called on the UI thread with each other dialog shown over the main window.</summary>
		public Action<Form> OnDialog = f => { };

		/// <summary>The settings the program starts with: saved where the program reads them.</summary>
		public static UVSettings Settings(Action<UVSettings> change = null)
		{
			UVSettings settings = new UVSettings
			{
				scannerUsageThreshold = 0,
				selectedDisplayFields = (enumUVFields)134660,
				selectedReportFields = (enumUVFields)450052,
				reportNamingElements = new List<string> { "Result", "Surname", "Issuing State Name" },
			};
			change?.Invoke(settings);
			// Saved so that the constructor's UVSettingMgr.Load starts with these values.
			UVSettingMgr.Save(settings);
			return settings;
		}

		/// <summary>Lets the current user edit settings, or not (the check's cached answer).</summary>
		public static void SetAdministrator(bool admin)
		{
			typeof(UVSettingMgr).GetField("_isUserAdmin", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, (bool?)admin);
		}

		public PalidinApp(int port)
		{
			Program.SETTINGS = UVSettingMgr.Load();
			UiThread.Claim();
			m_Dialogs.Tick += delegate { AnswerDialogs(); };
			m_Dialogs.Start();
			Form = new MainForm2();
			// The session is pointed at the test platform's port by reflection, before Show.
			MiteTiaSession session = Field<MiteTiaSession>("AssureSession");
			typeof(MiteTiaSession).GetProperty("PlatformListenerPort").SetValue(session, port);
			Form.Show();
		}

		private void AnswerDialogs()
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
			{
				// Skips the main window and hidden forms, so a box already answered but not yet
				// closed is not handled again.
				if (f == Form || !f.Visible) continue;
				// Message boxes are recognised by type name and their text is read from a private
				// field; renaming either breaks this.
				if (f.GetType().Name == "MessageBoxForm")
				{
					string text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
					// Locked because MessagesSeen reads the list from the test thread.
					lock (Messages) Messages.Add(text);
					f.DialogResult = Answer(text);
				}
				else
				{
					OnDialog(f);
				}
			}
		}

		/// <summary>A private field of the main window (its controls, panels, presenter).</summary>
		public T Field<T>(string name)
		{
			return (T)typeof(MainForm2).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		}

		public T Ui<T>(Func<T> f)
		{
			// Invoke blocks until the UI thread has run f, and its exceptions reach the caller.
			return (T)Form.Invoke(f);
		}

		public void Ui(Action a)
		{
			Form.Invoke(a);
		}

		/// <summary>Waits until the condition holds while the UI thread runs.</summary>
		public bool WaitUntil(Func<bool> condition, int milliseconds = 20000)
		{
			// Defaults to 20 seconds.
			return UiThread.WaitFor(condition, milliseconds);
		}

		public string[] MessagesSeen()
		{
			lock (Messages) return Messages.ToArray();
		}

		public void Dispose()
		{
			// The program keeps its session to the end of the process; an open one holds up the test domain's unload.
			Field<MiteTiaSession>("AssureSession").Dispose();
			Form.Close();
			Form.Dispose();
			m_Dialogs.Dispose();
		}

		/// <summary>A folder of its own for a test.</summary>
		public static string NewFolder()
		{
			// A GUID folder per call keeps exports from different tests apart.
			string dir = Path.Combine(Path.GetTempPath(), "palidin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}

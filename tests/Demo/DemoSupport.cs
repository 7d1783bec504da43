using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK;
using Xunit;
using DemoForm = CaldaVel.MiteTia.DemoApplication.DemoApplication;

namespace MiteTia.Tests.Demo
{
	/// <summary>
	/// Puts the program behind its checks once: the configuration access check is taken as passed, and its
	/// configuration, log and user settings live in a temporary folder.
	/// </summary>
	internal static class DemoEnvironment
	{
		/// <summary>
		/// The static constructor runs once per process, at first use. Ensure is empty; calling it
		/// only makes sure that has happened.
		/// </summary>
		public static readonly string Folder;

		static DemoEnvironment()
		{
			// The field name must match the private static field. If it is renamed, GetField
			// returns null, this constructor throws, and every test then fails with
			// TypeInitializationException.
			typeof(CaldaVel.Common.Configuration).GetField("m_SecurityChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);

			Folder = Path.Combine(Path.GetTempPath(), "demo-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			// Static field initializers run before this body, so Errors already exists here even
			// though it is declared below.
			Application.ThreadException += (sender, e) => { lock (Errors) Errors.Add(e.Exception); };
			Environment.SetEnvironmentVariable("DEMO_TESTS_DIR", Folder);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);

			string program = AppDomain.CurrentDomain.BaseDirectory;
			// The log folder becomes Folder, and each <resourceFile> value gets the program folder
			// prefixed. With the trailing slash trimmed, "/bin/" gives "/bin/" + the file.
			string configuration = File.ReadAllText(Path.Combine(program, "CaldaVel.MiteTia.DemoApplication.xml"))
				.Replace("[LocalApplicationData]/CaldaVel/MiteTia/Logs", Folder)
				.Replace("<resourceFile>", "<resourceFile>" + program.TrimEnd('/') + "/");
			// Only this copy in Folder is changed; the file next to the program stays as it was.
			File.WriteAllText(Path.Combine(Folder, "CaldaVel.MiteTia.DemoApplication.xml"), configuration);
		}

		/// <summary>The exceptions the program's window handlers let through (Application.ThreadException).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		public static void Ensure()
		{
		}
	}

	/// <summary>
	/// The program's main window on this thread, connected to a test-side platform.
	/// </summary>
	internal sealed class DemoHost : IDisposable
	{
		public readonly DemoPlatform Platform = new DemoPlatform();
		public readonly DemoForm Form;
		public readonly MiteTiaSession Session;

		public DemoHost(bool privileged = false)
		{
			DemoEnvironment.Ensure();
			// One log a program run: each window opens it again.
			CaldaVel.Common.Log.Close();
			Form = new DemoForm();
			Session = R.Get<MiteTiaSession>(Form, "Session");
			// Set before Show, because the connection is awaited right after Show.
			typeof(MiteTiaSession).GetProperty("PlatformListenerPort").SetValue(Session, Platform.Port);
			Form.Show();
			// Failures from loading the window are reported before waiting for the connection.
			AssertNoErrors();
			// Waits up to the 10 s default.
			Assert.True(Dialogs.WaitFor(() => Session.IsConnected), "the session did not connect");
			if (privileged)
			{
				// Behind the privilege-user check: the state it guards.
				R.Set(Form, "m_bPrivilegeUser", true);
			}
		}

		/// <summary>The program's user settings (Properties.Settings.Default).</summary>
		public static System.Configuration.ApplicationSettingsBase Settings
		{
			// The settings class is not public, so it is found by name.
			get { return (System.Configuration.ApplicationSettingsBase)typeof(DemoForm).Assembly.GetType("CaldaVel.MiteTia.DemoApplication.Properties.Settings").GetProperty("Default").GetValue(null); }
		}

		/// <summary>Fails with the first exception that a handler let through.</summary>
		public static void AssertNoErrors()
		{
			lock (DemoEnvironment.Errors)
			{
				Exception error = DemoEnvironment.Errors.FirstOrDefault();
				// All errors are cleared, not just the first, so one failure does not fail the
				// tests that follow.
				DemoEnvironment.Errors.Clear();
				if (error != null)
				{
					throw new Xunit.Sdk.XunitException("A handler failed: " + error);
				}
			}
		}

		public T Get<T>(string name)
		{
			return R.Get<T>(Form, name);
		}

		/// <summary>Triggers a read of the passport on the platform and waits until the window shows it complete.</summary>
		public void ReadPassport()
		{
			Session.TriggerNewDocument();
			Assert.True(Dialogs.WaitFor(() => Get<TextBox>("EventsTextBox").Text.Contains("TransactionComplete")), "the document was not shown");
		}

		public void Dispose()
		{
			Form.Close();
			Form.Dispose();
			Platform.Dispose();
			CaldaVel.Common.Log.Close();
		}
	}

	/// <summary>
	/// Reaches the program's own (private) members.
	/// </summary>
	internal static class R
	{
		private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static T Get<T>(object target, string name)
		{
			// GetField does not return private members of base classes, so each base type is
			// searched. Fields are tried before properties at each level.
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, All);
				if (field != null)
				{
					return (T)field.GetValue(target);
				}
				PropertyInfo property = type.GetProperty(name, All);
				if (property != null)
				{
					return (T)property.GetValue(target, null);
				}
			}
			throw new MissingMemberException(name);
		}

		public static void Set(object target, string name, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, All);
				if (field != null)
				{
					field.SetValue(target, value);
					return;
				}
			}
			throw new MissingMemberException(name);
		}

		public static object Call(object target, string name, params object[] args)
		{
			// Picks the first method whose parameter count matches; parameter types are not
			// compared. Throws InvalidOperationException if no method matches.
			MethodInfo method = target.GetType().GetMethods(All).First(it => it.Name == name && it.GetParameters().Length == args.Length);
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				// Rethrows the handler's own exception so tests see its type; its stack trace
				// restarts here.
				throw ex.InnerException;
			}
		}

		/// <summary>Raises a control's event handler as a click does.</summary>
		public static void Click(object form, string handler)
		{
			Call(form, handler, form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Answers the dialogs a job opens on this thread (modal loops run the timer); copied from tests/Tray.
	/// </summary>
	internal static class Dialogs
	{
		/// <summary>
		/// Runs the action; each form it opens is handed once to the answer, which returns the result that closes
		/// it, or null to leave it open. Returns the text of every form seen (a message box's message).
		/// </summary>
		public static List<string> Answer(Action action, Func<Form, string, DialogResult?> answer)
		{
			List<string> seen = new List<string>();
			HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			HashSet<Form> handled = new HashSet<Form>();
			// A forms timer ticks on this thread's message loop, so it also runs inside a modal
			// loop that the action starts.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					// Forms open before the action, and hidden forms, are skipped. Each form is
					// handled at most once, so one left open (null) is not asked again.
					if (before.Contains(form) || handled.Contains(form) || !form.Visible)
					{
						continue;
					}
					handled.Add(form);
					FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
					string text = message != null ? (string)message.GetValue(form) : form.Text;
					seen.Add(text);
					DialogResult? result = answer(form, text);
					if (result.HasValue)
					{
						// Setting DialogResult on a modal form closes it.
						form.DialogResult = result.Value;
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			return seen;
		}

		public static IEnumerable<T> FindAll<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				if (child is T)
				{
					yield return (T)child;
				}
				// Depth first: a parent comes before its children.
				foreach (T inner in FindAll<T>(child))
				{
					yield return inner;
				}
			}
		}

		/// <summary>Waits for a condition while the thread's messages run.</summary>
		public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
		{
			return UiThread.WaitFor(condition, milliseconds);
		}
	}
}

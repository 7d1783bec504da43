using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Xunit;

namespace MiteTia.Tests.Tray
{
	/// <summary>
	/// Puts the programs behind their checks once: the configuration access check is taken as passed, the tray's
	/// settings file and licence folder live in a temporary folder, and sounds go to a silent sound device.
	/// </summary>
	internal static class TrayEnvironment
	{
		public static readonly string Folder;

		/// <summary>
		/// Runs once per AppDomain, the first time the class is touched.
		/// </summary>
		static TrayEnvironment()
		{
			// Sets the library's private static flag directly. If the field is renamed, GetField
			// returns null and this line throws.
			typeof(CaldaVel.Common.Configuration).GetField("m_SecurityChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);

			// A fresh folder for each run, named with 32 hex digits, so runs never share settings
			// or licences.
			Folder = Path.Combine(Path.GetTempPath(), "tray-tests-" + Guid.NewGuid().ToString("N"));
			// Creates Folder and its License subfolder in one call.
			Directory.CreateDirectory(Path.Combine(Folder, "License"));
			// The rewritten tray settings below name the folder through this variable.
			Environment.SetEnvironmentVariable("TRAY_TESTS_DIR", Folder);

			// Mono's SoundPlayer spins without a sound card: give ALSA a null device.
			if (File.Exists("/usr/share/alsa/alsa.conf"))
			{
				string alsa = Path.Combine(Folder, "asound.conf");
				// Includes the system's ALSA configuration, then overrides its default PCM with a
				// null device that accepts sound and plays nothing.
				File.WriteAllText(alsa, "</usr/share/alsa/alsa.conf>\npcm.!default { type null }\n");
				Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", alsa);
			}

			string activator = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CaldaVel.MiteTia.LicenseActivator.exe");
			// Replace leaves the text unchanged when a pattern is absent, so a changed settings
			// file keeps its own paths without any error.
			string settings = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CaldaVel.MiteTia.Platform.SystemTray.xml"))
				.Replace("[CommonApplicationData]/CaldaVel/MiteTia", "%TRAY_TESTS_DIR%")
				.Replace("<fileName>CaldaVel.MiteTia.LicenseActivator.exe</fileName>", "<fileName>%TRAY_TESTS_ACTIVATOR%</fileName>");
			Environment.SetEnvironmentVariable("TRAY_TESTS_ACTIVATOR", activator);
			File.WriteAllText(Path.Combine(Folder, "SystemTray.xml"), settings);
		}

		/// <summary>
		/// Empty on purpose: calling it makes sure the static constructor has run before a test
		/// touches the programs.
		/// </summary>
		public static void Ensure()
		{
		}
	}

	/// <summary>
	/// Reaches the programs' own (internal) classes and members.
	/// </summary>
	internal static class R
	{
		/// <summary>
		/// Without DeclaredOnly these flags still miss private members of base types, so Get and
		/// Set walk the base types themselves.
		/// </summary>
		private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static Type Tray(string name)
		{
			return Type.GetType("CaldaVel.MiteTia.Platform.SystemTray." + name + ", CaldaVel.MiteTia.Platform.SystemTray", true);
		}

		public static Type Activator(string name)
		{
			return Type.GetType("CaldaVel.MiteTia.LicenseActivator." + name + ", CaldaVel.MiteTia.LicenseActivator", true);
		}

		public static object New(Type type, params object[] args)
		{
			try
			{
				// NonPublic reaches internal constructors. The constructor is chosen by the
				// arguments given.
				return System.Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
			}
			catch (TargetInvocationException ex)
			{
				// Rethrows the constructor's own exception with its stack trace, instead of the
				// TargetInvocationException wrapper.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		public static T Get<T>(object target, string name)
		{
			// A Type target means a static member, read with no instance.
			Type type = target as Type ?? target.GetType();
			object instance = target is Type ? null : target;
			for (; type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, All);
				if (field != null)
				{
					// At each level, a field wins over a property of the same name.
					return (T)field.GetValue(instance);
				}
				PropertyInfo property = type.GetProperty(name, All);
				if (property != null)
				{
					return (T)property.GetValue(instance, null);
				}
			}
			throw new MissingMemberException(name);
		}

		public static void Set(object target, string name, object value)
		{
			// Sets fields only, and only on an instance.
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
			Type type = target as Type ?? target.GetType();
			object instance = target is Type ? null : target;
			// Matched by name and argument count only; among overloads with the same count,
			// whichever GetMethods lists first is invoked. A lone null argument arrives as a null
			// array, so it must be wrapped in an array.
			MethodInfo method = type.GetMethods(All).First(it => it.Name == name && it.GetParameters().Length == args.Length);
			try
			{
				return method.Invoke(instance, args);
			}
			catch (TargetInvocationException ex)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		/// <summary>Raises a control's event handler as a click does.</summary>
		public static void Click(object form, string handler)
		{
			// The form is passed as the sender.
			Call(form, handler, form, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Answers the dialogs a job opens on this thread (modal loops run the timer).
	/// </summary>
	internal static class Dialogs
	{
		/// <summary>
		/// Runs the action; the form it opened last is handed to the answer, which returns the result that closes
		/// it, or null to be asked again on the next tick (and again after a refused close). Returns the text of
		/// every form seen (a message box's message).
		/// </summary>
		public static List<string> Answer(Action action, Func<Form, string, DialogResult?> answer)
		{
			List<string> seen = new List<string>();
			// Forms already open before the action are never answered.
			HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			HashSet<Form> met = new HashSet<Form>();
			HashSet<Form> pending = new HashSet<Form>();
			// A Windows Forms timer ticks on this thread, and only while a message loop runs. Here
			// that is the loop of the dialog the action opens.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				// The last visible open form is the one opened last.
				Form form = Application.OpenForms.Cast<Form>().LastOrDefault(it => it.Visible);
				if (form == null || before.Contains(form) || pending.Contains(form))
				{
					return;
				}
				// Mono's MessageBox keeps its message in this private field. Other forms give
				// their title.
				FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				string text = message != null ? (string)message.GetValue(form) : form.Text;
				// Each form's text is recorded once, however often it is answered.
				if (met.Add(form))
				{
					seen.Add(text);
				}
				DialogResult? result = answer(form, text);
				if (result.HasValue)
				{
					// Closed from the form's own loop, not from inside the timer.
					pending.Add(form);
					form.BeginInvoke((Action)(() =>
					{
						// Reset first, so that assigning the same result again after a refused
						// close still counts as a change.
						form.DialogResult = DialogResult.None;
						form.DialogResult = result.Value;
						// Once removed from pending, the form is answered again on a later tick if
						// it is still open.
						pending.Remove(form);
					}));
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				// Stopped even when the action throws, so no answer reaches a later dialog.
				timer.Stop();
				timer.Dispose();
			}
			return seen;
		}

		public static T Find<T>(Control parent) where T : Control
		{
			return FindAll<T>(parent).First();
		}

		/// <summary>
		/// Depth first, each control before its children, in Controls order. The tests' First, Last
		/// and ElementAt rely on this order.
		/// </summary>
		public static IEnumerable<T> FindAll<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				if (child is T)
				{
					yield return (T)child;
				}
				foreach (T inner in FindAll<T>(child))
				{
					yield return inner;
				}
			}
		}

		/// <summary>
		/// Runs a message loop to its end: the tray calls Application.Exit when it ends, which ends the next
		/// message loop of this thread.
		/// </summary>
		public static void DrainExit()
		{
			using (Form form = new Form())
			{
				// Ends on a pending exit, or on the answer's OK when there is none, so it never
				// waits forever.
				Answer(() => form.ShowDialog(), (f, text) => DialogResult.OK);
			}
		}

		/// <summary>Waits for a condition while the thread's messages run.</summary>
		public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
		{
			// Gives up after ten seconds by default and returns false. Callers assert the result.
			return UiThread.WaitFor(condition, milliseconds);
		}
	}

	/// <summary>
	/// The platform service as the tray reaches it (NetTcpBinding on the SDK's default port of this machine), with
	/// a state, a licence and readers the test sets, and events the test raises.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
	internal sealed class TrayPlatform : IDocumentAuthenticationPlatform, IDisposable
	{
		public const int DefaultPort = 8765;

		private readonly ServiceHost m_Host;
		private IMiteTiaSessionEvents m_Callback;

		/// <summary>
		/// The service behaviour makes this one object serve every session, so each call returns
		/// the fields the test sets. Multiple concurrency lets the tray's polls and its session run
		/// at once.
		/// </summary>
		public PlatformState State = PlatformState.Ready;
		public LicenseInfo License = new LicenseInfo { Activated = true, MaintenanceExpirationDate = DateTime.Today.AddYears(1) };
		public ReaderInfoCollection Readers = new ReaderInfoCollection();
		public readonly ManualResetEvent SessionOpened = new ManualResetEvent(false);

		public TrayPlatform()
		{
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
			// 64 MiB, or 67,108,864 bytes, well above NetTcpBinding's default of 65,536.
			binding.MaxReceivedMessageSize = 64 * 1024 * 1024;
			m_Host = new ServiceHost(this, new Uri(string.Format("net.tcp://localhost:{0}/CaldaVel", DefaultPort)));
			m_Host.AddServiceEndpoint(typeof(IDocumentAuthenticationPlatform), binding, "MiteTiaService");
			// As the platform service's host: Mono's default throttle accepts no session past the tenth.
			m_Host.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceThrottlingBehavior { MaxConcurrentSessions = 100 * Environment.ProcessorCount, MaxConcurrentCalls = 16 * Environment.ProcessorCount });
			// Throws when the port is already held.
			m_Host.Open();
		}

		public void Dispose()
		{
			// Abort closes at once, without waiting for open sessions.
			m_Host.Abort();
		}

		/// <summary>Raises events on the session from a platform thread.</summary>
		public void Raise(params MiteTiaSessionEventArgs[] events)
		{
			// Only the session opened last gets the events, in order, on one new thread.
			IMiteTiaSessionEvents callback = m_Callback;
			new Thread(() =>
			{
				foreach (MiteTiaSessionEventArgs e in events)
				{
					callback.OnSessionEvent(e);
				}
			}).Start();
		}

		public void OpenSession(string application, int processId, MiteTiaSessionEventType eventTypes)
		{
			m_Callback = OperationContext.Current.GetCallbackChannel<IMiteTiaSessionEvents>();
			// Stays set once any session opens.
			SessionOpened.Set();
		}

		public void CloseSession() { }
		public void SetEventTypes(MiteTiaSessionEventType eventTypes) { }
		public PlatformState GetPlatformStatus() { return State; }
		public LicenseInfo GetLicenseInfo() { return License; }
		public string GetSoftwareVersion() { return "6.0.8.48"; }
		public string GetLibraryVersion() { return "2024.1.0.0"; }
		/// <summary>
		/// Returns the test's collection itself, so readers added later show on the next call.
		/// </summary>
		public ReaderInfoCollection GetActiveReaders() { return Readers; }

		#region Not used by the tray
		/// <summary>
		/// A tray call to any of these fails, carrying the NotSupportedException's details.
		/// </summary>
		public DocumentTypeCollection GetDocumentTypes() { throw new NotSupportedException(); }
		public ReaderInfo GetReaderInfo(string reader) { throw new NotSupportedException(); }
		public void SetReaderAccessKey(string key) { throw new NotSupportedException(); }
		public void ResetDevice(string reader) { throw new NotSupportedException(); }
		public void TriggerNewDocument(string reader) { throw new NotSupportedException(); }
		public void TriggerNewDocumentFromSample(byte[] sample) { throw new NotSupportedException(); }
		public Document LoadDocumentFromSample(byte[] sample) { throw new NotSupportedException(); }
		public void ScanUnknownDocument(string reader) { throw new NotSupportedException(); }
		public void NewTransaction() { throw new NotSupportedException(); }
		public void CancelDocument() { throw new NotSupportedException(); }
		public void CancelDocumentFlip() { throw new NotSupportedException(); }
		public void ContinueDocument() { throw new NotSupportedException(); }
		public Document GetCurrentDocument() { throw new NotSupportedException(); }
		public Transaction GetCurrentTransaction() { throw new NotSupportedException(); }
		public DocumentTriggerType GetDocumentTriggerMode() { throw new NotSupportedException(); }
		public void SetDocumentTriggerMode(string reader, DocumentTriggerType mode) { throw new NotSupportedException(); }
		public bool GetDocumentDetectEnabled() { throw new NotSupportedException(); }
		public void SetDocumentDetectEnabled(string reader, bool enabled) { throw new NotSupportedException(); }
		public DuplexModeType GetDuplexMode() { throw new NotSupportedException(); }
		public void SetDuplexMode(string reader, DuplexModeType mode) { throw new NotSupportedException(); }
		public AuthenticationSensitivityType GetAuthenticationSensitivity() { throw new NotSupportedException(); }
		public void SetAuthenticationSensitivity(AuthenticationSensitivityType sensitivity) { throw new NotSupportedException(); }
		public ClassificationMode GetClassificationMode() { throw new NotSupportedException(); }
		public void SetClassificationMode(ClassificationMode mode) { throw new NotSupportedException(); }
		public DocumentType GetManualDocumentType() { throw new NotSupportedException(); }
		public void SetManualDocumentType(DocumentType documentType) { throw new NotSupportedException(); }
		public bool GetContactlessChipReadEnabled() { throw new NotSupportedException(); }
		public void SetContactlessChipReadEnabled(bool enabled) { throw new NotSupportedException(); }
		public bool GetPresentationCorrection() { throw new NotSupportedException(); }
		public void SetPresentationCorrection(bool enabled) { throw new NotSupportedException(); }
		#endregion
	}
}

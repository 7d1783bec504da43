// Stand-in for the Calrefen Icon scanner SDK (Calrefen.Scan.dll and its USB driver), which no registry serves.
// It simulates one attached Icon scanner fed from the folder named by the environment variable CALREFEN_SCAN_DIR
// (the scanner is plugged while the folder exists):
//   front-white.png, front-ir.png, front-uv.png   the snapshot images per light; a document is on the scanner
//                        while front-white.png exists
//   mrz.txt              the MRZ the scanner reads from its scan (after the exposure time) when MRZ auto trigger is on
//   serial.txt           the serial number (default 1)
// Events are queued and delivered by Runtime.HandleNextEvent, as the SDK does. Only the members that the
// Calrefen Icon reader driver calls are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Calrefen.Scan
{
	public enum Color { NoLight, Black = NoLight, White, Red, Green, Blue, Yellow }

	public enum CommState { Unknown, Good, Incompatible, Lost }

	[Flags]
	public enum ScanFlags { None = 0, MainCamera = 1, MainLight = 2, CrimeLight = 4 }

	public enum Resolution { Low, Medium, High }

	public enum LedUsage { Signaling, Custom }

	public enum Light { Visible, Infrared, Ultraviolet }

	public class StateEventArgs : EventArgs
	{
		public StateEventArgs(CommState state) { State = state; }
		public CommState State { get; private set; }
	}

	public class DocumentEventArgs : EventArgs
	{
		public DocumentEventArgs(bool present) { Present = present; }
		public bool Present { get; private set; }
	}

	public class SnapshotEventArgs : EventArgs
	{
		public SnapshotEventArgs(Light light, Bitmap fullPane)
		{
			Light = light;
			FullPane = fullPane;
			ClippedDocument = fullPane.Clone(new Rectangle(Point.Empty, fullPane.Size), fullPane.PixelFormat);
			ClippedFace = new Bitmap(1, 1);
		}

		public Light Light { get; private set; }
		public double Motion { get; private set; }
		public Bitmap FullPane { get; private set; }
		public Bitmap ClippedDocument { get; private set; }
		public Bitmap ClippedFace { get; private set; }
	}

	public class SnapshotCompletedEventArgs : EventArgs
	{
	}

	public class MrzEventArgs : EventArgs
	{
		public MrzEventArgs(byte[] mrz) { Mrz = mrz; }
		public byte[] Mrz { get; private set; }
	}

	/// <summary>Device properties (name=value).</summary>
	public class Dictionary
	{
		private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public string this[string key]
		{
			get { string value; return m_Values.TryGetValue(key, out value) ? value : string.Empty; }
			set { m_Values[key] = value; }
		}
	}

	/// <summary>One light of a snapshot.</summary>
	public class SnapshotLight
	{
		public bool Enabled { get; set; }
		public ScanFlags Flags { get; set; }
		public double ShutterWidthFactor { get; set; }
	}

	/// <summary>The snapshot settings and trigger.</summary>
	public class Snapshot
	{
		private readonly Device m_Device;

		internal Snapshot(Device device)
		{
			m_Device = device;
			Reset();
		}

		public Resolution Resolution { get; set; }
		public System.Drawing.Imaging.ImageFormat ImageFormat { get; set; }
		public SnapshotLight Infrared { get; private set; }
		public SnapshotLight Visible { get; private set; }
		public SnapshotLight Ultraviolet { get; private set; }

		public void Reset()
		{
			Infrared = new SnapshotLight();
			Visible = new SnapshotLight();
			Ultraviolet = new SnapshotLight();
		}

		/// <summary>Takes the snapshot: one snapshot event per enabled light, then the completed event.</summary>
		public void Perform()
		{
			m_Device.TakeSnapshot(this);
		}
	}

	public class Led
	{
		public LedUsage Usage { get; set; }
		public int Duration { get; set; }
		public int HighTime { get; set; }
		public int LowTime { get; set; }
		public Color Color { get; set; }
		public void Perform() { }
	}

	public class Buzzer
	{
		public int Volume { get; set; }
		public int Frequency { get; set; }
		public int Duration { get; set; }
		public int HighTime { get; set; }
		public int LowTime { get; set; }
		public void Perform() { }
	}

	public class Feedback
	{
		public Feedback() { Led = new Led(); Buzzer = new Buzzer(); }
		public Led Led { get; private set; }
		public Buzzer Buzzer { get; private set; }
	}

	/// <summary>The scanner.</summary>
	public class Device : IDisposable
	{
		public const string DirectoryVariable = "CALREFEN_SCAN_DIR";
		private const int SnapshotMilliseconds = 300;
		private bool m_DocumentPresent;
		private bool m_Closed;

		public Device(string name)
		{
			Properties = new Dictionary();
			Snapshot = new Snapshot(this);
			Feedback = new Feedback();
			Runtime.Register(this);
			if (Plugged)
			{
				Properties["Firmware.FirmwareVersion"] = "2.1";
				Properties["Firmware.CompileDate"] = "2020-01-01";
				Properties["Firmware.CompileTime"] = "00:00:00";
				Properties["Eeprom.SerialNumber"] = ReadText("serial.txt", "1");
				Runtime.Queue(() => RaiseStateEvent?.Invoke(this, new StateEventArgs(State)));
			}
		}

		private static string Folder
		{
			get { return Environment.GetEnvironmentVariable(DirectoryVariable); }
		}

		private static string ReadText(string name, string defaultValue)
		{
			string file = Path.Combine(Folder, name);
			return File.Exists(file) ? File.ReadAllText(file).Trim() : defaultValue;
		}

		public bool Plugged
		{
			get { return !string.IsNullOrEmpty(Folder) && Directory.Exists(Folder); }
		}

		public CommState State
		{
			get { return Plugged && !m_Closed ? CommState.Good : CommState.Lost; }
		}

		public Dictionary Properties { get; private set; }
		public Snapshot Snapshot { get; private set; }
		public Feedback Feedback { get; private set; }
		public bool MrzOnRequestEventsEnabled { get; set; }
		public bool MrzAutoTriggerEnabled { get; set; }

		public event EventHandler<StateEventArgs> RaiseStateEvent;
		public event EventHandler<DocumentEventArgs> RaiseDocumentEvent;
		public event EventHandler<SnapshotEventArgs> RaiseSnapshotEvent;
		public event EventHandler<SnapshotCompletedEventArgs> RaiseSnapshotCompletedEvent;
		public event EventHandler<MrzEventArgs> RaiseMrzEvent;

		/// <summary>Checks the document presence; a change is reported as a document event.</summary>
		internal void Detect()
		{
			if (m_Closed || !Plugged) return;
			bool present = File.Exists(Path.Combine(Folder, "front-white.png"));
			if (present == m_DocumentPresent) return;
			m_DocumentPresent = present;
			RaiseDocumentEvent?.Invoke(this, new DocumentEventArgs(present));
			string mrzFile = Path.Combine(Folder, "mrz.txt");
			if (present && MrzAutoTriggerEnabled && File.Exists(mrzFile))
			{
				byte[] mrz = Encoding.ASCII.GetBytes(File.ReadAllText(mrzFile).Trim().Replace("\r\n", "\n").Replace("\n", "\r"));
				Runtime.Queue(() => RaiseMrzEvent?.Invoke(this, new MrzEventArgs(mrz)), SnapshotMilliseconds);
			}
		}

		internal void TakeSnapshot(Snapshot snapshot)
		{
			var lights = new List<KeyValuePair<Light, string>>();
			if (snapshot.Visible.Enabled) lights.Add(new KeyValuePair<Light, string>(Light.Visible, "front-white.png"));
			if (snapshot.Infrared.Enabled) lights.Add(new KeyValuePair<Light, string>(Light.Infrared, "front-ir.png"));
			if (snapshot.Ultraviolet.Enabled) lights.Add(new KeyValuePair<Light, string>(Light.Ultraviolet, "front-uv.png"));
			foreach (var light in lights)
			{
				string file = Path.Combine(Folder, light.Value);
				if (!File.Exists(file)) continue;
				// the scanner's 24 bit colour at the file's resolution, whatever the file's pixel format
				Bitmap image;
				using (var loaded = new Bitmap(file))
				{
					image = new Bitmap(loaded.Width, loaded.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
					using (Graphics g = Graphics.FromImage(image))
						g.DrawImage(loaded, new Rectangle(Point.Empty, loaded.Size));
					image.SetResolution(loaded.HorizontalResolution, loaded.VerticalResolution);
				}
				Light which = light.Key;
				Runtime.Queue(() => RaiseSnapshotEvent?.Invoke(this, new SnapshotEventArgs(which, image)), SnapshotMilliseconds);
			}
			Runtime.Queue(() => RaiseSnapshotCompletedEvent?.Invoke(this, new SnapshotCompletedEventArgs()), SnapshotMilliseconds);
		}

		/// <summary>Connects to the scanner; the state event follows.</summary>
		public void Open()
		{
			if (!Plugged) throw new InvalidOperationException("The scanner is not plugged");
			m_Closed = false;
			Runtime.Register(this);
			Runtime.Queue(() => RaiseStateEvent?.Invoke(this, new StateEventArgs(State)));
		}

		public void Close()
		{
			m_Closed = true;
		}

		public void Dispose()
		{
			Runtime.Unregister(this);
		}
	}

	/// <summary>The SDK's event pump.</summary>
	public static class Runtime
	{
		private static readonly List<KeyValuePair<DateTime, Action>> s_Events = new List<KeyValuePair<DateTime, Action>>();
		private static readonly List<Device> s_Devices = new List<Device>();

		internal static void Register(Device device) { lock (s_Devices) if (!s_Devices.Contains(device)) s_Devices.Add(device); }

		internal static void Unregister(Device device) { lock (s_Devices) s_Devices.Remove(device); }

		internal static void Queue(Action raise) { Queue(raise, 0); }

		/// <summary>Queues an event, due after the delay (a snapshot takes the exposure time).</summary>
		internal static void Queue(Action raise, int delayMilliseconds)
		{
			lock (s_Events) s_Events.Add(new KeyValuePair<DateTime, Action>(DateTime.UtcNow.AddMilliseconds(delayMilliseconds), raise));
		}

		/// <summary>Delivers the pending events (and the document presence changes), waiting up to the timeout for one.</summary>
		public static void HandleNextEvent(int timeoutMilliseconds)
		{
			Device[] devices;
			lock (s_Devices) devices = s_Devices.ToArray();
			foreach (var device in devices)
				device.Detect();

			var until = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
			while (true)
			{
				Action raise = null;
				lock (s_Events)
				{
					int due = s_Events.FindIndex(it => it.Key <= DateTime.UtcNow);
					if (due >= 0)
					{
						raise = s_Events[due].Value;
						s_Events.RemoveAt(due);
					}
				}
				if (raise != null)
				{
					raise();
					continue;
				}
				if (DateTime.UtcNow >= until) return;
				System.Threading.Thread.Sleep(10);
			}
		}
	}
}

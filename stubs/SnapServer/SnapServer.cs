// Stand-in for the SnapShell camera server (SnapServer.exe / SnapServer64.exe), the vendor program that 032's
// SnapShellReader starts from its SnapServerDir and commands through memory-mapped mailboxes. It simulates one
// attached passport camera (camera 0) whose captures come from files in the folder named by SNAPSHELL_CAMERA_DIR
// (else the first argument, else the working directory):
//   serial.txt                                 the camera's serial number
//   front-white.png, front-ir.png, front-uv.png what the camera sees in white, infrared and ultraviolet light;
//                                              the document is on the window while front-white.png exists.
// It speaks the mailbox protocol of 032's SnapShell classes: mailboxes "SnapMng" (manager) and "MsgCtrl0" (camera),
// each a shared block [int32 length][message] guarded by the mutex "<name>_mtx" and signalled by the auto-reset
// events "<name>ToServer" and "<name>ToClient"; the mutex "SnapServerAppInstance" is held while the server runs and
// the event "SnapShellServiceStarted" is set once it serves; a scan leaves each image as [int32 size][image file] in
// "ValridexMemMapFl_snapTmp0_<index>" (+ "_ir", "_uv") and sets "SnapSignal:IrCaptured" / "SnapSignal:UvCaptured".
// Named kernel objects are files in /dev/shm, as the reader's wrappers keep them outside Windows. The server stops
// on the manager's kill command, or when the reader process that holds "LinkSdkToSnapServer" is gone.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading;

namespace CaldaVel.MiteTia.Devices2.SnapShell.StandIn
{
	/// <summary>
	/// The simulated SnapServer: one camera fed from a folder.
	/// </summary>
	public sealed class SnapServer
	{
		private const string SharedMemoryFolder = "/dev/shm";
		private const int CameraIndex = 0;
		// The camera type OBBETRO_PASS_APP ("SnapShell Passport"), and the hardware type it reports.
		private const int PassportCameraType = 5;
		private const int HardwareType = 72;
		private const int UnknownCommand = -1, NoImage = -1006, NotExists = -9;

		private readonly string m_Folder;
		private readonly List<string> m_ImageFiles = new List<string>();
		private volatile bool m_Running = true;
		private bool m_Assigned;
		private int m_GrabIndex;

		public SnapServer(string folder)
		{
			m_Folder = folder;
		}

		public static int Main(string[] args)
		{
			string folder = Environment.GetEnvironmentVariable("SNAPSHELL_CAMERA_DIR") ?? (args.Length > 0 ? args[0] : ".");
			using (var instance = new SharedMutex("SnapServerAppInstance"))
			{
				if (!instance.Acquire(2000))
				{
					Console.Error.WriteLine("SnapServer: another SnapServer is running");
					return 1;
				}
				new SnapServer(folder).Run();
			}
			return 0;
		}

		/// <summary>Serves the manager and camera mailboxes until the kill command or until the reader is gone.</summary>
		public void Run()
		{
			var manager = new MailBox("SnapMng");
			var camera = new MailBox("MsgCtrl" + CameraIndex);
			var threads = new[] { Serve(manager, OnManagerCommand), Serve(camera, OnCameraCommand) };
			using (var started = new SharedWord("SnapShellServiceStarted"))
			using (var reader = new SharedWord("LinkSdkToSnapServer"))
			{
				started.Exchange(1);
				while (m_Running)
				{
					int owner = reader.Read();
					if (owner == 0 || !Directory.Exists("/proc/" + owner))
						break;
					Thread.Sleep(200);
				}
				m_Running = false;
				started.Exchange(0);
			}
			foreach (Thread thread in threads)
				thread.Join();
			foreach (string file in m_ImageFiles)
				File.Delete(file);
		}

		private Thread Serve(MailBox mailBox, Func<BinaryReader, BinaryWriter, Action> onCommand)
		{
			mailBox.ToServer.Exchange(0);
			var thread = new Thread(() =>
			{
				while (m_Running)
				{
					if (!mailBox.ToServer.WaitAndReset(100))
						continue;
					var response = new MemoryStream();
					Action afterResponse;
					using (var request = new BinaryReader(new MemoryStream(mailBox.Read())))
						afterResponse = onCommand(request, new BinaryWriter(response));
					mailBox.Write(response.ToArray());
					mailBox.ToClient.Exchange(1);
					if (afterResponse != null)
						afterResponse();
				}
			}) { Name = "SnapServer " + mailBox.Name, IsBackground = true };
			thread.Start();
			return thread;
		}

		/// <summary>The manager commands (OpcodesForCamMngr).</summary>
		private Action OnManagerCommand(BinaryReader request, BinaryWriter response)
		{
			int opcode = request.ReadInt32();
			switch (opcode)
			{
				case 0: // ENUM_CAM: the number of cameras, then index and assignment of each
					response.Write(1);
					response.Write(CameraIndex);
					response.Write(m_Assigned ? 1 : 0);
					break;
				case 1: // ASSIGN_CAM
				case 3: // UNASSIGN_CAM
					int index = request.ReadInt32();
					if (index == CameraIndex)
						m_Assigned = opcode == 1;
					response.Write(index == CameraIndex ? 1 : NotExists);
					response.Write(index);
					break;
				case 2: // IS_ASSIGN_CAM
					response.Write(request.ReadInt32() == CameraIndex && m_Assigned ? 1 : 0);
					break;
				case 4: // KILL_CAM: answer, then stop
					response.Write(0);
					return () => m_Running = false;
				case 5: // PING_SNAPSERVER
					response.Write(0);
					break;
				case 6: // SET_MMF_SUPPORT
					response.Write(0);
					response.Write(request.ReadBoolean());
					break;
				default:
					response.Write(UnknownCommand);
					break;
			}
			return null;
		}

		/// <summary>The camera commands (OpcodesForCamera; a scan is the copy-file command).</summary>
		private Action OnCameraCommand(BinaryReader request, BinaryWriter response)
		{
			int opcode = request.ReadInt32();
			switch (opcode)
			{
				case 8: // COPY_FILE: scan, answered with the grab index the images are named by
					return Scan(response);
				case 12: // IS_SCANNER_VALID
					response.Write(1);
					break;
				case 18: // IS_PAPER_ON
					response.Write(File.Exists(ImageFile("white")) ? 1 : 0);
					break;
				case 25: // GET_CAM_TYPE
					response.Write(PassportCameraType);
					break;
				case 31: // GET_CAM_INFO: three CamInfo blocks of 44 bytes, the first one this camera's
					response.Write(opcode);
					for (int camera = 0; camera < 3; camera++)
						WriteCamInfo(response, camera == 0);
					break;
				case 32: // GET_HW_TYPE
					response.Write(HardwareType);
					break;
				case 36: // GET_SNAP_SERIAL: the length, then the characters
					string serialFile = Path.Combine(m_Folder, "serial.txt");
					byte[] serial = Encoding.ASCII.GetBytes(File.Exists(serialFile) ? File.ReadAllText(serialFile).Trim() : string.Empty);
					response.Write(serial.Length);
					response.Write(serial);
					break;
				case 19: // SET_GRAB_MODE
				case 33: // SET_IR_UV
				case 34: // SET_LOAD_SETTINGS
					response.Write(0);
					break;
				default:
					response.Write(UnknownCommand);
					break;
			}
			return null;
		}

		private Action Scan(BinaryWriter response)
		{
			if (!File.Exists(ImageFile("white")))
			{
				response.Write(NoImage);
				response.Write(-1);
				return null;
			}
			int grabIndex = ++m_GrabIndex;
			string baseName = string.Format("ValridexMemMapFl_snapTmp{0}_{1}", CameraIndex, grabIndex);
			PublishImage(ImageFile("white"), baseName);
			bool ir = PublishImage(ImageFile("ir"), baseName + "_ir");
			bool uv = PublishImage(ImageFile("uv"), baseName + "_uv");
			response.Write(0);
			response.Write(grabIndex);
			response.Write(new byte[260]);
			// The filtered images are signalled after the scan's answer, as the camera takes them after the white one.
			return () =>
			{
				if (ir)
					Signal("SnapSignal:IrCaptured");
				if (uv)
					Signal("SnapSignal:UvCaptured");
			};
		}

		private string ImageFile(string light)
		{
			return Path.Combine(m_Folder, "front-" + light + ".png");
		}

		private bool PublishImage(string file, string name)
		{
			if (!File.Exists(file))
				return false;
			byte[] image = File.ReadAllBytes(file);
			// the camera's 24 bit colour, as a PNG file with the file's resolution chunk (pHYs), which libgdiplus does not write
			using (var loaded = new Bitmap(new MemoryStream(image)))
			using (var scan = new Bitmap(loaded.Width, loaded.Height, PixelFormat.Format24bppRgb))
			using (var png = new MemoryStream())
			{
				using (Graphics g = Graphics.FromImage(scan))
					g.DrawImage(loaded, new Rectangle(Point.Empty, loaded.Size));
				scan.Save(png, ImageFormat.Png);
				int phys = Encoding.ASCII.GetString(image).IndexOf("pHYs") - 4;
				image = png.ToArray().Take(33).Concat(phys < 0 ? new byte[0] : image.Skip(phys).Take(21)).Concat(png.ToArray().Skip(33)).ToArray();
			}
			var block = new byte[4 + image.Length];
			BitConverter.GetBytes(image.Length).CopyTo(block, 0);
			image.CopyTo(block, 4);
			string path = Path.Combine(SharedMemoryFolder, name);
			File.WriteAllBytes(path, block);
			m_ImageFiles.Add(path);
			return true;
		}

		private static void Signal(string eventName)
		{
			using (var signal = new SharedWord(eventName))
				signal.Exchange(1);
		}

		private static void WriteCamInfo(BinaryWriter w, bool attached)
		{
			w.Write((short)(attached ? 1 : 0)); // device type
			w.Write((short)(attached ? PassportCameraType : 0)); // application type
			w.Write(false); // duplex
			w.Write((byte)0);
			w.Write((short)(attached ? PassportCameraType : 0));
			w.Write((short)0); // frame top
			w.Write((short)0); // frame bottom
			w.Write(1f); // x scale
			w.Write(1f); // y scale
			w.Write(new byte[16]); // grab rectangle
			w.Write(attached); // IR supported
			w.Write(attached); // UV supported
			w.Write(attached); // IR generated
			w.Write(attached); // UV generated
			w.Write(false); // duplex camera
			w.Write((byte)0);
			w.Write((short)0); // CMOS type
		}
	}

	/// <summary>
	/// A mailbox shared with the reader: the block [int32 length][message] of 1024 message bytes, its mutex and its two events.
	/// </summary>
	internal sealed class MailBox
	{
		private const int Size = 4 + 1024;
		private readonly MemoryMappedViewAccessor m_View;
		private readonly SharedMutex m_Mutex;
		public readonly string Name;
		public readonly SharedWord ToServer, ToClient;

		public MailBox(string name)
		{
			Name = name;
			m_View = SharedWord.Open(name, Size).CreateViewAccessor(0, Size);
			m_Mutex = new SharedMutex(name + "_mtx");
			ToServer = new SharedWord(name + "ToServer");
			ToClient = new SharedWord(name + "ToClient");
		}

		public byte[] Read()
		{
			var buffer = new byte[Size - 4];
			m_Mutex.Acquire(Timeout.Infinite);
			try
			{
				m_View.ReadArray(4, buffer, 0, buffer.Length);
			}
			finally
			{
				m_Mutex.Release();
			}
			return buffer;
		}

		public void Write(byte[] message)
		{
			int length = Math.Min(message.Length, Size - 4);
			m_Mutex.Acquire(Timeout.Infinite);
			try
			{
				m_View.Write(0, length + 4);
				m_View.WriteArray(4, message, 0, length);
			}
			finally
			{
				m_Mutex.Release();
			}
		}
	}

	/// <summary>
	/// A named mutex as the reader keeps it outside Windows: a shared word holding the owner's process id (0 when free).
	/// </summary>
	internal sealed class SharedMutex : IDisposable
	{
		private static readonly int s_ProcessId = Process.GetCurrentProcess().Id;
		private readonly SharedWord m_Owner;
		private bool m_Owned;

		public SharedMutex(string name)
		{
			m_Owner = new SharedWord(name);
		}

		public bool Acquire(int timeout)
		{
			var watch = Stopwatch.StartNew();
			while (!m_Owned)
			{
				int owner = m_Owner.CompareExchange(s_ProcessId, 0);
				m_Owned = owner == 0 || (owner != s_ProcessId && !Directory.Exists("/proc/" + owner) && m_Owner.CompareExchange(s_ProcessId, owner) == owner);
				if (!m_Owned && timeout != Timeout.Infinite && watch.ElapsedMilliseconds >= timeout)
					return false;
				if (!m_Owned)
					Thread.Sleep(1);
			}
			return true;
		}

		public void Release()
		{
			if (m_Owned)
				m_Owner.CompareExchange(0, s_ProcessId);
			m_Owned = false;
		}

		public void Dispose()
		{
			Release();
			m_Owner.Dispose();
		}
	}

	/// <summary>
	/// A 32-bit word under a global name (a file in /dev/shm): the state of a named event (1 when set) or mutex.
	/// </summary>
	internal sealed unsafe class SharedWord : IDisposable
	{
		private readonly MemoryMappedFile m_File;
		private readonly MemoryMappedViewAccessor m_View;
		private readonly int* m_Word;

		public SharedWord(string name)
		{
			m_File = Open(name, sizeof(int));
			m_View = m_File.CreateViewAccessor(0, sizeof(int));
			byte* pointer = null;
			m_View.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
			m_Word = (int*)pointer;
		}

		public static MemoryMappedFile Open(string name, int size)
		{
			var stream = new FileStream(Path.Combine("/dev/shm", name), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
			if (stream.Length < size)
				stream.SetLength(size);
			return MemoryMappedFile.CreateFromFile(stream, null, 0, MemoryMappedFileAccess.ReadWrite, null, HandleInheritability.None, false);
		}

		public int Read()
		{
			return Interlocked.CompareExchange(ref *m_Word, 0, 0);
		}

		public int CompareExchange(int value, int comparand)
		{
			return Interlocked.CompareExchange(ref *m_Word, value, comparand);
		}

		public int Exchange(int value)
		{
			return Interlocked.Exchange(ref *m_Word, value);
		}

		/// <summary>Waits until the word is 1 and sets it back to 0 (an auto-reset event).</summary>
		public bool WaitAndReset(int timeout)
		{
			var watch = Stopwatch.StartNew();
			while (CompareExchange(0, 1) != 1)
			{
				if (watch.ElapsedMilliseconds >= timeout)
					return false;
				Thread.Sleep(1);
			}
			return true;
		}

		public void Dispose()
		{
			m_View.SafeMemoryMappedViewHandle.ReleasePointer();
			m_View.Dispose();
			m_File.Dispose();
		}
	}
}

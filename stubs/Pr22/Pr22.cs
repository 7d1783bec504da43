// Stand-in for the ARH Pr22 document reader SDK (Pr22.dll and its native runtime), which no registry serves.
// It simulates one attached ARH reader fed from the folder named by the environment variable PR22_DEVICE_DIR:
//   device.txt         the device name, "<model><6-digit serial>" (default ComboSmart000001)
//   front-white.png, front-ir.png, front-uv.png   the page images per light; the document is on the reader
//                      while front-white.png exists
//   mrz.txt            the MRZ lines the engine reads
//   chip/<file>.bin    the chip files (COM, SOD, DG1...DG16); a chip is present when the folder exists
// Only the members that the ARH reader driver calls are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Pr22.ECardHandling;
using Pr22.Events;
using Pr22.Exceptions;
using Pr22.Imaging;
using Pr22.Processing;
using Pr22.Task;
using Pr22.Util;

namespace Pr22
{
	/// <summary>The simulated reader: one device, fed from the PR22_DEVICE_DIR folder.</summary>
	public class DocumentReaderDevice : IDisposable
	{
		internal const string DirectoryVariable = "PR22_DEVICE_DIR";
		private readonly Dictionary<string, string> m_Properties = new Dictionary<string, string>();
		private string m_Device;
		private Timer m_Detection;
		private PresenceState m_State = PresenceState.Empty;

		public DocumentReaderDevice()
		{
			Scanner = new Control.DocScanner(this);
			Engine = new Engine();
			Readers = new List<ECardReader>();
			CertificateManager = new CertificateManager();
			Peripherals = new Control.Peripherals();
		}

		internal static string Folder
		{
			get { return Environment.GetEnvironmentVariable(DirectoryVariable); }
		}

		internal string DeviceFolder
		{
			get
			{
				if (m_Device == null) General.ThrowException(ErrorCodes.NO_DEVICE, "No device is in use");
				return Folder;
			}
		}

		public static List<string> GetDeviceList()
		{
			var list = new List<string>();
			string folder = Folder;
			if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
			{
				string nameFile = Path.Combine(folder, "device.txt");
				list.Add(System.IO.File.Exists(nameFile) ? System.IO.File.ReadAllText(nameFile).Trim() : "ComboSmart000001");
			}
			return list;
		}

		public DocumentReaderDevice UseDevice(string deviceName)
		{
			if (!GetDeviceList().Contains(deviceName))
				General.ThrowException(ErrorCodes.NO_DEVICE, "Device " + deviceName + " is not connected");
			m_Device = deviceName;
			if (Directory.Exists(Path.Combine(Folder, "chip")))
				Readers.Add(new ECardReader(this));
			Connection?.Invoke(this, new ConnectionEventArgs(1));
			return this;
		}

		public DocumentReaderDevice SetProperty(string name, string value)
		{
			m_Properties[name] = value;
			return this;
		}

		public Control.DocScanner Scanner { get; private set; }
		public Engine Engine { get; private set; }
		public List<ECardReader> Readers { get; private set; }
		public CertificateManager CertificateManager { get; private set; }
		public Control.Peripherals Peripherals { get; private set; }

		public event EventHandler<ConnectionEventArgs> Connection;
		public event EventHandler<DetectionEventArgs> PresenceStateChanged;

		internal bool DocumentPresent
		{
			get { return m_Device != null && System.IO.File.Exists(Path.Combine(Folder, "front-white.png")); }
		}

		internal void StartDetection()
		{
			if (m_Detection == null)
				m_Detection = new Timer(_ => Detect(), null, 0, 100);
		}

		private void Detect()
		{
			PresenceState state = DocumentPresent ? (Readers.Count > 0 ? PresenceState.SmartCard : PresenceState.Card) : PresenceState.Nodocument;
			if (state == m_State) return;
			m_State = state;
			PresenceStateChanged?.Invoke(this, new DetectionEventArgs(state));
		}

		public void Close()
		{
			if (m_Detection != null)
			{
				m_Detection.Dispose();
				m_Detection = null;
			}
			m_Device = null;
			Readers.Clear();
		}

		public void Dispose()
		{
			Close();
		}
	}

	/// <summary>Runs the data extraction of a scanned page.</summary>
	public class Engine
	{
		public Document Analyze(Page page, EngineTask task)
		{
			var document = new Document();
			foreach (var field in task.Fields)
			{
				if (field.Value == FieldId.Mrz)
				{
					string mrzFile = Path.Combine(page.Folder, "mrz.txt");
					if (!System.IO.File.Exists(mrzFile))
						General.ThrowException(ErrorCodes.ENTRY_NOT_FOUND, "No MRZ found");
					document.Fields[field] = System.IO.File.ReadAllText(mrzFile).Trim().Replace("\r\n", "\n").Replace("\n", "\r");
				}
			}
			return document;
		}
	}

	/// <summary>Certificates for the chip authentications.</summary>
	public class CertificateManager
	{
		private readonly List<BinData> m_Certificates = new List<BinData>();

		public void Load(BinData certificate)
		{
			m_Certificates.Add(certificate);
		}

		public void Load(BinData certificate, BinData privateKey)
		{
			m_Certificates.Add(certificate);
		}
	}
}

namespace Pr22.Control
{
	/// <summary>The scanner of the reader.</summary>
	public class DocScanner
	{
		private readonly DocumentReaderDevice m_Device;

		internal DocScanner(DocumentReaderDevice device)
		{
			m_Device = device;
			Info = new ScannerInfo();
		}

		public ScannerInfo Info { get; private set; }

		public Page Scan(DocScannerTask task, PagePosition position)
		{
			string folder = m_Device.DeviceFolder;
			if (!m_Device.DocumentPresent)
				General.ThrowException(ErrorCodes.NO_DOCUMENT, "No document on the reader");
			return new Page(folder, task.Lights);
		}

		public TaskControl StartTask(FreerunTask task)
		{
			m_Device.StartDetection();
			return new TaskControl();
		}
	}

	/// <summary>What the scanner can do.</summary>
	public class ScannerInfo
	{
		public List<Light> GetLights()
		{
			return new List<Light> { Light.VisFull, Light.Ir, Light.UvFull };
		}
	}

	/// <summary>A running free-run task (document detection).</summary>
	public class TaskControl
	{
		public void Stop() { }
	}

	/// <summary>The LEDs and buzzer of the reader.</summary>
	public class Peripherals
	{
		private readonly StatusLed m_StatusLed = new StatusLed();

		private StatusLed GetGlobalStatusLed()
		{
			return m_StatusLed;
		}
	}

	/// <summary>The status LED.</summary>
	public class StatusLed
	{
		public enum Color { Off, On, Green, Red, Amber, GreenFlash, RedFlash, AmberFlash }

		public Color Current { get; private set; }

		public void Turn(Color color)
		{
			Current = color;
		}
	}
}

namespace Pr22.Task
{
	/// <summary>The lights to scan a page with.</summary>
	public class DocScannerTask
	{
		internal readonly List<Light> Lights = new List<Light>();

		public DocScannerTask Add(Light light)
		{
			Lights.Add(light);
			return this;
		}
	}

	/// <summary>The fields to read from a page.</summary>
	public class EngineTask
	{
		internal readonly List<KeyValuePair<FieldSource, FieldId>> Fields = new List<KeyValuePair<FieldSource, FieldId>>();

		public EngineTask Add(FieldSource source, FieldId id)
		{
			Fields.Add(new KeyValuePair<FieldSource, FieldId>(source, id));
			return this;
		}
	}

	/// <summary>Tasks the scanner runs on its own.</summary>
	public class FreerunTask
	{
		public static FreerunTask Detection()
		{
			return new FreerunTask();
		}
	}

	public enum PagePosition { Front, Next, Current }
}

namespace Pr22.Processing
{
	/// <summary>A scanned page: one image per light.</summary>
	public class Page
	{
		internal Page(string folder, List<Light> lights)
		{
			Folder = folder;
			Lights = lights;
		}

		internal string Folder { get; private set; }
		internal List<Light> Lights { get; private set; }

		public DocImage Select(Light light)
		{
			if (!Lights.Contains(light))
				General.ThrowException(ErrorCodes.ENTRY_NOT_FOUND, "Light " + light + " was not scanned");
			return new DocImage(Path.Combine(Folder, "front-" + LightFile(light) + ".png"));
		}

		private static string LightFile(Light light)
		{
			switch (light)
			{
				case Light.Ir:
				case Light.IrTx: return "ir";
				case Light.UvFull:
				case Light.EUvA: return "uv";
				default: return "white";
			}
		}
	}

	/// <summary>An image of a page under one light.</summary>
	public class DocImage
	{
		private readonly string m_File;

		internal DocImage(string file)
		{
			m_File = file;
		}

		/// <summary>The document area of the image (the stand-in's images are already the document).</summary>
		public DocImage DocView()
		{
			return this;
		}

		public RawImage GetImage()
		{
			if (!System.IO.File.Exists(m_File))
				General.ThrowException(ErrorCodes.ENTRY_NOT_FOUND, "Image " + Path.GetFileName(m_File) + " not found");
			using (var bitmap = new Bitmap(m_File))
				return RawImage.FromBitmap(bitmap);
		}
	}

	/// <summary>The result of an analysis.</summary>
	public class Document
	{
		internal readonly Dictionary<KeyValuePair<FieldSource, FieldId>, string> Fields = new Dictionary<KeyValuePair<FieldSource, FieldId>, string>();

		public Field GetField(FieldSource source, FieldId id)
		{
			string value;
			if (!Fields.TryGetValue(new KeyValuePair<FieldSource, FieldId>(source, id), out value))
				General.ThrowException(ErrorCodes.ENTRY_NOT_FOUND, "Field not found");
			return new Field(value);
		}
	}

	public class Field
	{
		private readonly string m_Value;

		internal Field(string value)
		{
			m_Value = value;
		}

		public string GetRawStringValue()
		{
			return m_Value;
		}
	}

	/// <summary>Binary data (files, passwords, certificates).</summary>
	public class BinData
	{
		private byte[] m_Data = new byte[0];

		public BinData Load(string fileName)
		{
			m_Data = System.IO.File.ReadAllBytes(fileName);
			return this;
		}

		public BinData SetString(string value)
		{
			m_Data = System.Text.Encoding.ASCII.GetBytes(value ?? string.Empty);
			return this;
		}

		internal BinData SetBytes(byte[] data)
		{
			m_Data = data;
			return this;
		}

		public byte[] ToByteArray()
		{
			return (byte[])m_Data.Clone();
		}

		public override string ToString()
		{
			return System.Text.Encoding.ASCII.GetString(m_Data);
		}
	}

	public enum FieldSource { All, Mrz, Viz, Barcode, MrzCams }

	public enum FieldId { All, Mrz, Name, DocumentNumber, BirthDate, ExpiryDate }
}

namespace Pr22.Imaging
{
	public enum Light { Null, Off, White, VisFull, Ir, IrTx, UvFull, EUvA, Blue, Coax }

	/// <summary>An uncompressed image with its resolution in pixels per metre.</summary>
	public class RawImage : IDisposable
	{
		public enum PixelFormat { undef, gray, bgr24, rgb24, bgra32 }

		private GCHandle m_Pin;
		private byte[] m_Data;

		public RawImage(Size size, PixelFormat format, int sline, byte[] data, int hres, int vres)
		{
			Size = size;
			Format = format;
			SLine = sline;
			m_Data = data;
			m_Pin = GCHandle.Alloc(m_Data, GCHandleType.Pinned);
			HRes = hres;
			VRes = vres;
		}

		internal static RawImage FromBitmap(Bitmap bitmap)
		{
			var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			BitmapData bits = bitmap.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			try
			{
				byte[] data = new byte[bits.Stride * bits.Height];
				Marshal.Copy(bits.Scan0, data, 0, data.Length);
				int res = (int)Math.Round((bitmap.HorizontalResolution > 1 ? bitmap.HorizontalResolution : 300) * 39.37008f);
				return new RawImage(bitmap.Size, PixelFormat.bgr24, bits.Stride, data, res, res);
			}
			finally
			{
				bitmap.UnlockBits(bits);
			}
		}

		public Size Size { get; private set; }
		public PixelFormat Format { get; private set; }
		public int SLine { get; private set; }
		public int HRes { get; private set; }
		public int VRes { get; private set; }

		/// <summary>The pixels, pinned while the image lives.</summary>
		public IntPtr RawData
		{
			get { return m_Pin.AddrOfPinnedObject(); }
		}

		internal byte[] Data
		{
			get { return m_Data; }
		}

		public void Dispose()
		{
			if (m_Pin.IsAllocated)
				m_Pin.Free();
		}
	}
}

namespace Pr22.ECardHandling
{
	/// <summary>The contactless chip reader of the device.</summary>
	public class ECardReader
	{
		private readonly DocumentReaderDevice m_Device;

		internal ECardReader(DocumentReaderDevice device)
		{
			m_Device = device;
		}

		public List<string> GetCards()
		{
			var cards = new List<string>();
			if (m_Device.DocumentPresent && Directory.Exists(Path.Combine(DocumentReaderDevice.Folder, "chip")))
				cards.Add("ECard0");
			return cards;
		}

		public ECard ConnectCard(int index)
		{
			if (index >= GetCards().Count)
				General.ThrowException(ErrorCodes.ENTRY_NOT_FOUND, "Entry not found[prrfid] No such card!");
			return new ECard(Path.Combine(DocumentReaderDevice.Folder, "chip"));
		}
	}

	/// <summary>A connected chip: the authentications run in order, then its files are read.</summary>
	public class ECard
	{
		private static readonly AuthProcess[] Order = { AuthProcess.ApplicationSelection, AuthProcess.BasicAccessControl, AuthProcess.PassiveAuthentication };
		private readonly string m_Folder;
		private int m_Next;

		internal ECard(string folder)
		{
			m_Folder = folder;
			Applications = new List<Application> { Application.Passport };
			Files = new List<File>();
			foreach (string file in Directory.GetFiles(folder, "*.bin"))
			{
				int id;
				if (File.TryGetId(Path.GetFileNameWithoutExtension(file), out id))
					Files.Add(new File(id));
			}
			Info = new ECardInfo();
		}

		public List<Application> Applications { get; private set; }
		public List<File> Files { get; private set; }
		public ECardInfo Info { get; private set; }

		public AuthProcess GetNextAuthentication(bool forceNext)
		{
			return m_Next < Order.Length ? Order[m_Next] : AuthProcess.None;
		}

		public void Authenticate(AuthProcess process, BinData data, int selector)
		{
			m_Next++;
			if (process == AuthProcess.BasicAccessControl)
			{
				string keyFile = Path.Combine(m_Folder, "key.txt");
				if (System.IO.File.Exists(keyFile) && (data == null || data.ToString() != System.IO.File.ReadAllText(keyFile).Trim()))
					General.ThrowException(ErrorCodes.AUTH_FAILED, "Basic access control failed");
			}
		}

		public File ConvertFileId(File file)
		{
			return file;
		}

		public BinData GetFile(File file)
		{
			return new BinData().Load(Path.Combine(m_Folder, File.GetName(file.Id) + ".bin"));
		}

		public void Disconnect() { }
	}

	/// <summary>A chip file: 0 is SOD, 1..16 are DG1..DG16, 28 CardAccess, 30 CardSecurity, 31 ChipSecurity, 99 COM.</summary>
	public class File
	{
		public File(int id)
		{
			Id = id;
		}

		public int Id { get; private set; }

		internal static bool TryGetId(string name, out int id)
		{
			id = -1;
			if (name.Equals("SOD", StringComparison.OrdinalIgnoreCase)) id = 0;
			else if (name.Equals("COM", StringComparison.OrdinalIgnoreCase)) id = 99;
			else if (name.Equals("CardAccess", StringComparison.OrdinalIgnoreCase)) id = 28;
			else if (name.Equals("CardSecurity", StringComparison.OrdinalIgnoreCase)) id = 30;
			else if (name.Equals("ChipSecurity", StringComparison.OrdinalIgnoreCase)) id = 31;
			else if (name.StartsWith("DG", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(2), out id)) { }
			return id >= 0;
		}

		internal static string GetName(int id)
		{
			switch (id)
			{
				case 0: return "SOD";
				case 99: return "COM";
				case 28: return "CardAccess";
				case 30: return "CardSecurity";
				case 31: return "ChipSecurity";
				default: return "DG" + id;
			}
		}
	}

	public class ECardInfo
	{
		public Variant ToVariant()
		{
			return new Variant(0, string.Empty);
		}
	}

	public enum Application { None, Passport, ID, DrivingLicense }

	public enum AuthProcess
	{
		None, Passive, ApplicationSelection, BasicAccessControl, SupplementalAccessControl, ActiveAuthentication,
		ChipAuthentication, TerminalAuthentication, PassiveAuthentication
	}
}

namespace Pr22.Util
{
	/// <summary>A tree of values (authentication details).</summary>
	public class Variant
	{
		private readonly List<Variant> m_Items = new List<Variant>();
		private readonly string m_Value;

		public Variant(int id, string value)
		{
			ID = id;
			m_Value = value;
		}

		public int ID { get; private set; }

		public int NItems
		{
			get { return m_Items.Count; }
		}

		public Variant this[int index]
		{
			get { return m_Items[index]; }
		}

		public Variant GetChild(int id, int index)
		{
			foreach (var item in m_Items)
				if (item.ID == id && index-- == 0)
					return item;
			return new Variant(id, string.Empty);
		}

		public override string ToString()
		{
			return m_Value;
		}
	}

	public enum PresenceState { Empty, Nodocument, Moving, NoMove, Dirty, Card, SmartCard }
}

namespace Pr22.Events
{
	public class ConnectionEventArgs : EventArgs
	{
		public ConnectionEventArgs(int deviceNumber)
		{
			DeviceNumber = deviceNumber;
		}

		public int DeviceNumber { get; private set; }
	}

	public class DetectionEventArgs : EventArgs
	{
		public DetectionEventArgs(PresenceState state)
		{
			State = state;
		}

		public PresenceState State { get; private set; }
	}
}

namespace Pr22.Exceptions
{
	public enum ErrorCodes
	{
		NOERR = 0,
		ENTRY_NOT_FOUND = 2,
		NO_DEVICE = 0x1001,
		NO_DOCUMENT = 0x1002,
		AUTH_FAILED = 0x1003
	}

	/// <summary>An SDK error with its code.</summary>
	public class General : Exception
	{
		public General(ErrorCodes code, string message)
			: base(message)
		{
			ErrorCode = code;
		}

		public ErrorCodes ErrorCode { get; private set; }

		public static void ThrowException(ErrorCodes code, string message)
		{
			throw new General(code, message);
		}

		public static explicit operator ErrorCodes(General exception)
		{
			return exception.ErrorCode;
		}
	}
}

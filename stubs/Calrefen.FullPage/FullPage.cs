// Stand-in for the Calrefen full-page scanner API (Calrefen.FullPage.dll and its native driver), which no
// registry serves. It simulates one attached Penta scanner fed from the folder named by the environment
// variable CALREFEN_FULLPAGE_DIR (the scanner is plugged while the folder exists):
//   front-white.png, front-ir.png, front-uv.png   the images of the last scan per light; a document is on
//                       the scanner while front-white.png exists
//   back-white.png, back-ir.png, back-uv.png   the back of a two-sided document, which the user turned over: a scan
//                       gives it for a light asked again after the front's image under it
//   mrz.txt             the MRZ the PC-side OCR reads
//   barcode.bin         the barcode the PC-side decoder reads (PDF417)
//   model.txt, serial.txt   the device properties (default "Penta", "1")
// Only the members that the Calrefen reader driver calls are here.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;

namespace Calrefen.FullPage
{
	public enum LightSource { Visible, Infrared, Ultraviolet, UltravioletVisible }

	[Flags]
	public enum ScanLightFlags { None = 0, WidePixelMode = 1, AmbientLightElimination = 2 }

	public enum ScanResolution { LowImprecise, LowPrint, MediumImprecise, MediumPrint, HighPrint }

	public enum ImageOptimize { None, Automatic }

	public enum ImageClipping { None, Document }

	public enum PropertyKey { ModelName, SerialNumber, HasPcBarcodeReader, HasDeviceBarcodeReader }

	public enum LedColor { Off, Black = Off, Red, Green, Blue, Yellow, Orange, Purple, Turquoise, White }

	public enum LedUsage { Constant, Blinking }

	public class ScanSettings
	{
		public int Flags;
		public ScanResolution Resolution;
		public ScanLightFlags Infrared;
		public ScanLightFlags Visible;
		public ScanLightFlags Ultraviolet;
		public ScanLightFlags UltravioletVisible;
	}

	public class LedSettings
	{
		public LedColor Color;
		public int Duration;
		public int HighTime;
		public int LowTime;
		public LedUsage Usage;
		public bool Enabled;
	}

	public class BuzzerSettings
	{
		public int Volume;
		public int Duration;
		public int HighTime;
		public int LowTime;
	}

	/// <summary>The scanner API (static, one scanner).</summary>
	public static class Api
	{
		public const string DirectoryVariable = "CALREFEN_FULLPAGE_DIR";
		private static bool s_Connected;
		private static bool s_Scanned;
		private static bool s_DocumentPresent;
		private static bool s_BarcodeRead;
		private static string s_Side = "front";
		private static readonly System.Collections.Generic.HashSet<LightSource> s_Taken = new System.Collections.Generic.HashSet<LightSource>();
		private static Timer s_Detection;
		private static ScanSettings s_Settings = new ScanSettings();

		public static event EventHandler<EventArgs> OnDocumentPresent;
		public static event EventHandler<EventArgs> OnDocumentRemove;

		private static string Folder
		{
			get { return Environment.GetEnvironmentVariable(DirectoryVariable); }
		}

		private static string DeviceFile(string name)
		{
			if (!s_Connected) throw new InvalidOperationException("The scanner is not connected");
			return Path.Combine(Folder, name);
		}

		public static bool IsDevicePlugged()
		{
			return !string.IsNullOrEmpty(Folder) && Directory.Exists(Folder);
		}

		public static bool IsDeviceConnected()
		{
			return s_Connected && IsDevicePlugged();
		}

		public static void ConnectToDevice()
		{
			if (!IsDevicePlugged()) throw new InvalidOperationException("No scanner is plugged");
			s_Connected = true;
			s_DocumentPresent = IsDocumentPresent();
			if (s_Detection == null)
				s_Detection = new Timer(_ => Detect(), null, 100, 100);
		}

		public static void DisconnectFromDevice()
		{
			if (s_Detection != null)
			{
				s_Detection.Dispose();
				s_Detection = null;
			}
			s_Connected = false;
			s_Scanned = false;
		}

		private static void Detect()
		{
			bool present = IsDocumentPresent();
			if (present == s_DocumentPresent) return;
			s_DocumentPresent = present;
			if (present)
			{
				s_BarcodeRead = false;
				OnDocumentPresent?.Invoke(null, EventArgs.Empty);
			}
			else
			{
				s_Scanned = false;
				OnDocumentRemove?.Invoke(null, EventArgs.Empty);
			}
		}

		public static bool IsDocumentPresent()
		{
			return s_Connected && File.Exists(Path.Combine(Folder, "front-white.png"));
		}

		public static ScanSettings GetScanSettings()
		{
			return s_Settings;
		}

		public static void SetScanSettings(ScanSettings settings)
		{
			s_Settings = settings;
		}

		public static void Scan()
		{
			DeviceFile(string.Empty);
			s_Scanned = true;
			s_Side = "front";
			s_Taken.Clear();
		}

		public static void ResetScan()
		{
			s_Scanned = false;
		}

		/// <summary>The image file of the side lying on the scanner: the front, until a light is asked again and the document has a back.</summary>
		private static string ImageFile(LightSource light)
		{
			if (!s_Taken.Add(light) && s_Side == "front" && File.Exists(DeviceFile("back-white.png")))
			{
				s_Side = "back";
				s_Taken.Clear();
				s_Taken.Add(light);
			}
			switch (light)
			{
				case LightSource.Infrared: return DeviceFile(s_Side + "-ir.png");
				case LightSource.Ultraviolet: return DeviceFile(s_Side + "-uv.png");
				default: return DeviceFile(s_Side + "-white.png");
			}
		}

		/// <summary>The scanned image under the light; null when nothing was scanned under it.</summary>
		public static Bitmap GetImage(LightSource light, ImageClipping clipping, ImageOptimize optimize)
		{
			string file = ImageFile(light);
			if (!s_Scanned || !File.Exists(file)) return null;
			// the scanner's 24 bit colour at the file's resolution, whatever the file's pixel format
			using (var image = new Bitmap(file))
			{
				var scan = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
				using (Graphics g = Graphics.FromImage(scan))
					g.DrawImage(image, new Rectangle(Point.Empty, image.Size));
				scan.SetResolution(image.HorizontalResolution, image.VerticalResolution);
				return scan;
			}
		}

		/// <summary>The raw scan data (24 bit pixels) under the light; null when nothing was scanned.</summary>
		public static byte[] GetRawScan(LightSource light)
		{
			using (Bitmap image = GetImage(light, ImageClipping.None, ImageOptimize.None))
			{
				if (image == null) return null;
				var data = new byte[image.Width * image.Height * 3];
				int i = 0;
				for (int y = 0; y < image.Height; y++)
					for (int x = 0; x < image.Width; x++)
					{
						Color c = image.GetPixel(x, y);
						data[i++] = c.B; data[i++] = c.G; data[i++] = c.R;
					}
				return data;
			}
		}

		/// <summary>0 while the document lies still (the stand-in's documents never move).</summary>
		public static double EstimateDocumentMotion(LightSource light)
		{
			return 0.0;
		}

		/// <summary>The MRZ read by the PC-side OCR from the last scan, lines separated by CR.</summary>
		public static string GetOcrPc()
		{
			string file = DeviceFile("mrz.txt");
			if (!s_Scanned || !File.Exists(file)) return null;
			return File.ReadAllText(file).Trim().Replace("\r\n", "\n").Replace("\n", "\r");
		}

		/// <summary>The barcode the device decoder read (the Penta has none).</summary>
		public static byte[] GetBarcode()
		{
			return null;
		}

		/// <summary>The next barcode the PC-side decoder read: 4 byte header ('Z' = PDF417 at index 2), data, 4 byte CRC; null after the last (the call after it reads the scan again).</summary>
		public static byte[] GetBarcodePc()
		{
			string file = DeviceFile("barcode.bin");
			if (!s_Scanned || !File.Exists(file)) return null;
			s_BarcodeRead = !s_BarcodeRead;
			if (!s_BarcodeRead) return null;
			byte[] data = File.ReadAllBytes(file);
			byte[] result = new byte[data.Length + 8];
			result[0] = 0x02; result[2] = (byte)'z';
			Buffer.BlockCopy(data, 0, result, 4, data.Length);
			return result;
		}

		public static string GetProperty(PropertyKey key, string defaultValue)
		{
			string value = GetPropertyString(key);
			return string.IsNullOrEmpty(value) ? defaultValue : value;
		}

		public static string GetPropertyString(PropertyKey key)
		{
			switch (key)
			{
				case PropertyKey.ModelName: return ReadText("model.txt", "Penta");
				case PropertyKey.SerialNumber: return ReadText("serial.txt", "1");
				default: return GetPropertyInt(key).ToString();
			}
		}

		public static int GetPropertyInt(PropertyKey key)
		{
			switch (key)
			{
				case PropertyKey.HasPcBarcodeReader: return 1;
				case PropertyKey.HasDeviceBarcodeReader: return 0;
				default: return 0;
			}
		}

		private static string ReadText(string name, string defaultValue)
		{
			string file = DeviceFile(name);
			return File.Exists(file) ? File.ReadAllText(file).Trim() : defaultValue;
		}

		public static void UseStatusLed(bool use) { }

		public static void SetStatusLed(bool on, LedSettings settings) { }

		public static void SetExtStatusLed(LedColor color) { }

		public static void SetBuzzer(BuzzerSettings settings) { }

		public static void UseBuzzer() { }
	}
}

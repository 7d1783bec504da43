using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Xml;
using CaldaVel.Common.Devices2;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2;
using Xunit;

namespace MiteTia.Tests.Readers
{
	[Collection("Readers")]
	public class SnapShellReaderTests
	{
		/// <summary>
		/// Sets (or with null removes) the appSettings entry naming the SnapShell SDK folder, as the host program's
		/// configuration file carries it.
		/// </summary>
		private static void SetSdkPath(string folder)
		{
			var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
			System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
			config.AppSettings.Settings.Remove("AccuFillSDKPath");
			if (folder != null)
				config.AppSettings.Settings.Add("AccuFillSDKPath", folder);
			config.Save();
			// Mono keeps the configuration it read first: drop it, so the next read takes the saved file.
			FieldInfo system = typeof(ConfigurationManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static).First(it => it.FieldType.Name == "IInternalConfigSystem");
			object configSystem = system.GetValue(null);
			foreach (FieldInfo cached in configSystem.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(it => it.FieldType == typeof(System.Configuration.Configuration)))
				cached.SetValue(configSystem, null);
			ConfigurationManager.RefreshSection("appSettings");
		}

		[Fact]
		public void DetectsTheDocumentAndCapturesItsImagesPerLightingThroughTheSnapServer()
		{
			// The SDK folder with the SnapServer stand-in, the camera's files, and the camera on the USB device list.
			string sdk = ReaderTestSupport.NewFolder("SnapShell SDK");
			string server = Path.Combine(Path.GetDirectoryName(typeof(SnapShellReaderTests).Assembly.Location), "SnapServer.exe");
			File.Copy(server, Path.Combine(sdk, "SnapServer.exe"));
			File.Copy(server, Path.Combine(sdk, "SnapServer64.exe"));
			File.WriteAllText(Path.Combine(sdk, "SnapShellReader.xml"), "<settings><cropMargin>4</cropMargin></settings>");
			string camera = ReaderTestSupport.NewFolder("snapshell");
			File.WriteAllText(Path.Combine(camera, "serial.txt"), "SNP004217");
			string usb = ReaderTestSupport.NewFolder("usb");
			Directory.CreateDirectory(Path.Combine(usb, "1-1.4"));
			File.WriteAllText(Path.Combine(usb, "1-1.4", "product"), "SnapShell Passport Reader\n");
			SetSdkPath(sdk);
			Environment.SetEnvironmentVariable("SNAPSHELL_CAMERA_DIR", camera);
			Environment.SetEnvironmentVariable("SNAPSHELL_USB_DEVICES", usb);
			ReaderTestSupport.PassAccessCheck();
			// The SDK's mutex is machine-wide (a word in /dev/shm holding its owner's process id): wait until no other program holds it.
			ReaderTestSupport.WaitFor(() =>
			{
				string sdkMutex = "/dev/shm/LinkSdkToSnapServer";
				int owner = File.Exists(sdkMutex) ? BitConverter.ToInt32(File.ReadAllBytes(sdkMutex), 0) : 0;
				return owner == 0 || !Directory.Exists("/proc/" + owner);
			}, 120000);
			var settings = new XmlDocument();
			settings.LoadXml("<device href=\"" + Path.Combine(sdk, "SnapShellReader.xml") + "\"/>");
			try
			{
				using (var reader = new SnapShellReader())
				{
					string[] devices = reader.EnumerateDevices(null);
					Assert.Equal(new[] { "1-1.4" }, devices);
					var recorder = new CaptureRecorder(reader);
					reader.Open(devices[0], settings.DocumentElement);
					Assert.Equal("SnapShell Passport", reader.DeviceName);
					Assert.Equal("SNP004217", reader.DeviceSerialNumber);
					reader.AutoDocumentDetect = true;

					// The passport is put on the window.
					ReaderTestSupport.WriteImage(Path.Combine(camera, "front-ir.png"), 36, 24, Color.FromArgb(80, 80, 80));
					ReaderTestSupport.WriteImage(Path.Combine(camera, "front-uv.png"), 32, 24, Color.FromArgb(20, 20, 90));
					ReaderTestSupport.WriteImage(Path.Combine(camera, "front-white.png"), 40, 24, Color.FromArgb(200, 200, 200));
					Assert.True(recorder.Detected.WaitOne(10000), "document not detected");

					reader.BeginDocument();
					reader.BeginCapture();
					foreach (var spectrum in new[] { DocumentLighting.LightSpectrum.White, DocumentLighting.LightSpectrum.Infrared, DocumentLighting.LightSpectrum.Ultraviolet })
						reader.CaptureImageAsync(DocumentSide.Front, new DocumentLighting(spectrum, DocumentLighting.LightAxis.Vertical), new DocumentCaptureSettings());
					// The engine may ask for the back while the reader is active: the camera has none, and says so at once.
					reader.CaptureImageAsync(DocumentSide.Back, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared, DocumentLighting.LightAxis.Vertical), new DocumentCaptureSettings());
					reader.CaptureDataAsync(ReaderDataType.MRZ, "MRZ");
					reader.EndCapture();
					Assert.True(recorder.Completed.WaitOne(10000), "capture not completed");

					// Each lighting's image is the file the camera saw in that light.
					var widths = recorder.Images.Zip(recorder.Widths, (image, width) => new { image.Side, image.Lighting.Spectrum, width }).ToDictionary(it => Tuple.Create(it.Side, it.Spectrum), it => it.width);
					Assert.Equal(-1, widths[Tuple.Create(DocumentSide.Back, DocumentLighting.LightSpectrum.Infrared)]);
					Assert.Equal(40, widths[Tuple.Create(DocumentSide.Front, DocumentLighting.LightSpectrum.White)]);
					Assert.Equal(36, widths[Tuple.Create(DocumentSide.Front, DocumentLighting.LightSpectrum.Infrared)]);
					Assert.Equal(32, widths[Tuple.Create(DocumentSide.Front, DocumentLighting.LightSpectrum.Ultraviolet)]);
					// The camera gives images only: the MRZ is read from them by the engine, not by the reader.
					Assert.Null(recorder.Data.Single(it => it.DataType == ReaderDataType.MRZ).Data);
					reader.EndDocument();

					File.Delete(Path.Combine(camera, "front-white.png"));
					Assert.True(recorder.Removed.WaitOne(10000), "removal not detected");
				}
			}
			finally
			{
				// The reader keeps its link to the SnapServer (and the SDK's machine-wide mutex) for the process: let go of it.
				FieldInfo link = typeof(SnapShellReader).Assembly.GetType("CaldaVel.MiteTia.Devices2.SnapShell.SnapShellCtl").GetField("m_Ctl", BindingFlags.NonPublic | BindingFlags.Static);
				object control = link.GetValue(null);
				if (control != null)
					((IDisposable)control.GetType().GetProperty("CamLink").GetValue(control)).Dispose();
				link.SetValue(null, null);
				SetSdkPath(null);
				Environment.SetEnvironmentVariable("SNAPSHELL_CAMERA_DIR", null);
				Environment.SetEnvironmentVariable("SNAPSHELL_USB_DEVICES", null);
			}
		}

		/// <summary>
		/// The camera's command link (internal to the driver), answering as a camera of the given type, validity and IR/UV support.
		/// </summary>
		private sealed class CameraCommands : RealProxy
		{
			private static readonly Assembly Driver = typeof(SnapShellReader).Assembly;
			private readonly int m_Valid, m_CamType;
			private readonly bool m_Ir, m_Uv;
			public string ExtractIrUv;

			public CameraCommands(int valid, int camType, bool ir, bool uv) : base(Driver.GetType("CaldaVel.MiteTia.Devices2.SnapShell.ISnapShellClntCmd"))
			{
				m_Valid = valid;
				m_CamType = camType;
				m_Ir = ir;
				m_Uv = uv;
			}

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				var method = (MethodInfo)call.MethodBase;
				object[] args = (object[])call.Args.Clone();
				object result = method.ReturnType == typeof(int) ? (object)0 : null;
				if (method.Name == "IsScannerValid")
					result = m_Valid;
				else if (method.Name == "GetCamType")
					result = m_CamType;
				else if (method.Name == "GetSnapSerial")
					result = Encoding.ASCII.GetBytes("SNP1");
				else if (method.Name == "SetExtractIrUv")
					ExtractIrUv = args[0] + "/" + args[1];
				else if (method.Name == "GetCamInfo")
				{
					Type camInfo = Driver.GetType("CaldaVel.MiteTia.Devices2.SnapShell.CamInfo");
					args[0] = Activator.CreateInstance(camInfo, true);
					camInfo.GetField("m_bIrSupported", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(args[0], m_Ir);
					camInfo.GetField("m_bUvGenerated", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(args[0], m_Uv);
				}
				return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
			}

			/// <summary>The camera (internal to the driver) driven over these commands.</summary>
			public object Camera
			{
				get
				{
					if (m_Camera == null)
						m_Camera = Activator.CreateInstance(Driver.GetType("CaldaVel.MiteTia.Devices2.SnapShell.SnapShellFxCam"), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { "1-1.4", 0, GetTransparentProxy(), new CaldaVel.Common.Threading.AssignableWorkerThread() }, null);
					return m_Camera;
				}
			}
			private object m_Camera;

			public int Init() { return (int)Camera.GetType().GetMethod("Init").Invoke(Camera, null); }

			public int Close() { return (int)Camera.GetType().GetMethod("Close").Invoke(Camera, null); }
		}

		[Fact]
		public void ClosesACameraWhoseDocumentDetectionWasNeverStarted()
		{
			var camera = new CameraCommands(1, 5, true, true);
			Assert.Equal(0, camera.Init());
			Assert.Equal(0, camera.Close());
		}

		[Fact]
		public void InitFailsWhenTheScannerIsNotValid()
		{
			var camera = new CameraCommands(0, 5, true, true);
			Assert.NotEqual(0, camera.Init());
			camera.Close();
		}

		[Fact]
		public void InitSetsIrAndUvExtractionFromTheCameraInfo()
		{
			var idr = new CameraCommands(1, 2, true, true);
			idr.Init();
			idr.Close();
			Assert.Equal("True/False", idr.ExtractIrUv);
			Assert.False((bool)idr.Camera.GetType().GetProperty("UvSupported").GetValue(idr.Camera));
			var plain = new CameraCommands(1, 5, false, false);
			plain.Init();
			plain.Close();
			Assert.Equal("False/False", plain.ExtractIrUv);
		}
	}
}

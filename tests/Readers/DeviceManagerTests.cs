using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CaldaVel.Common.Devices2;
using CaldaVel.MiteTia.Devices2;
using Xunit;

namespace MiteTia.Tests.Readers
{
	[Collection("Readers")]
	public class DeviceManagerTests
	{
		private static readonly string Assembly = typeof(SampleReader).Assembly.Location;

		/// <summary>A readers configuration as the platform service ships it.</summary>
		private static XmlElement ReadersConfiguration(params string[] classes)
		{
			var doc = new XmlDocument();
			doc.LoadXml("<readers><settings><autoOpenOnDiscovery>true</autoOpenOnDiscovery><autoCloseOnError>true</autoCloseOnError>" +
				"<autoCloseOnOffline>true</autoCloseOnOffline><pollingInterval>100</pollingInterval><autoDiscoverNewDevices>true</autoDiscoverNewDevices></settings>" +
				"<devices>" + string.Concat(classes.Select(c => "<device><assembly>" + Assembly + "</assembly><class>" + c + "</class><settings /></device>")) +
				"</devices></readers>");
			return doc.DocumentElement;
		}

		[Fact]
		public void OpensLicensedDriversAndTheirDevices()
		{
			// Any licence left by another test is cleared, so only drivers that need none can open
			// here.
			ReaderTestSupport.DeactivateLicence();
			string arhFolder = ReaderTestSupport.NewFolder("arh");
			Environment.SetEnvironmentVariable("PR22_DEVICE_DIR", arhFolder);
			var found = new ConcurrentQueue<string>();
			var opened = new ConcurrentQueue<string>();
			try
			{
				using (var manager = new DeviceManager())
				{
					manager.DeviceFound += (s, e) => found.Enqueue(e.DeviceName);
					manager.DeviceOpened += (s, e) => opened.Enqueue(e.Device.DeviceName);
					// NoSuchReader names no type. The manager must skip it and still open the
					// others.
					manager.Open(ReadersConfiguration("CaldaVel.MiteTia.Devices2.SampleReader", "CaldaVel.MiteTia.Devices2.ARHReader", "CaldaVel.MiteTia.Devices2.NoSuchReader"));

					Assert.True(ReaderTestSupport.WaitFor(() => manager.GetDeviceCount() == 1), "device not opened");
					ManagedDevice device = manager.GetDevice("SampleReader");
					Assert.Equal("SampleReader", device.DeviceClass);
					Assert.Equal(DeviceStatus.Online, device.DeviceStatus);
					Assert.Null(device.LastDeviceError);
					// Five polling intervals pass, so any device of a dropped driver would have
					// been found by now.
					Thread.Sleep(500);
					// The ARH reader is attached but not licensed: its driver was dropped and its device never found.
					Assert.Equal(new[] { "SampleReader" }, found.Distinct());
					Assert.Equal(new[] { "SampleReader" }, opened);

					IDevice allocated = manager.AllocateDevice("SampleReader");
					Assert.True(device.IsAllocated);
					manager.ReleaseDevice(allocated);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("PR22_DEVICE_DIR", null);
			}
		}

		[Fact]
		public void ReportsDeviceErrorsAndOfflineDevices()
		{
			var errors = new ConcurrentQueue<Exception>();
			var offline = new ConcurrentQueue<string>();
			var opened = new ConcurrentQueue<string>();
			// The emulator device is present only while this named mutex is held. It is created
			// owned by this thread, which must also be the one that releases it.
			var emulator = new Mutex(true, "Global\\i-DentifyEmulator");
			using (var manager = new DeviceManager())
			{
				manager.DeviceError += (s, e) => errors.Enqueue(e.Error);
				manager.DeviceOffline += (s, e) => offline.Enqueue(e.Device.DeviceName);
				manager.DeviceOpened += (s, e) => opened.Enqueue(e.Device.DeviceName);
				manager.Open(ReadersConfiguration("CaldaVel.MiteTia.Devices2.IdentifyEmulator"));
				Assert.True(ReaderTestSupport.WaitFor(() => opened.Count == 1), "emulator not opened");

				// A sample that cannot be loaded puts the emulator in error; the manager reports and closes it.
				IdentifyEmulatorTests.SendCommand("insert", Path.Combine(Path.GetTempPath(), "no-such-sample-" + Guid.NewGuid().ToString("N")));
				Assert.True(ReaderTestSupport.WaitFor(() => errors.Count > 0), "error not reported");
				Assert.NotNull(errors.First());

				// Reopened by discovery; then the emulator program quits and the device goes off-line.
				Assert.True(ReaderTestSupport.WaitFor(() => opened.Count == 2), "emulator not reopened");
				// Releasing the mutex is how the emulator program quitting is simulated.
				emulator.ReleaseMutex();
				emulator.Dispose();
				Assert.True(ReaderTestSupport.WaitFor(() => offline.Count > 0), "offline not reported");
				Assert.Equal(IdentifyEmulatorTests.DeviceName, offline.First());
			}
		}
	}
}

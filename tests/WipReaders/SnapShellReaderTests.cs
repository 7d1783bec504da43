using System;
using Xunit;

namespace MiteTia.Tests.Readers
{
	public class SnapShellReaderTests
	{
		[Fact]
		public void Probe()
		{
			System.IO.File.WriteAllText("/tmp/snapt/probe.txt", System.Windows.Forms.Application.ExecutablePath + "\n" + AppDomain.CurrentDomain.SetupInformation.ConfigurationFile + "\n" + System.Configuration.ConfigurationManager.AppSettings.Get("DAPService"));
		}
	}
}

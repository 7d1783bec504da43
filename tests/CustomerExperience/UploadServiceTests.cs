using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CaldaVel.EnterpriseServices;
using CaldaVel.EnterpriseServices.Data;
using CaldaVel.EnterpriseServices.StandIn;
using CaldaVel.MiteTia.DocumentAudit;
using Microsoft.Win32;
using Xunit;
using static MiteTia.Tests.CustomerExperience.CustomerExperienceTestBed;

namespace MiteTia.Tests.CustomerExperience
{
	/// <summary>
	/// 030 with 007: the customer-experience service uploads the audits and samples that the installed products'
	/// plug-ins leave in their working directories, through the background transfer queue, to the server.
	/// </summary>
	[Collection(CustomerExperienceTestBed.Collection)]
	public class UploadServiceTests : IDisposable
	{
		private readonly CustomerExperienceTestBed m_Bed = new CustomerExperienceTestBed();
		private readonly string m_Archive = Path.Combine(Path.GetTempPath(), "cx-archive-" + Guid.NewGuid().ToString("N"));

		public UploadServiceTests()
		{
			Directory.CreateDirectory(m_Archive);
			m_Bed.Settings["ArchiveDocumentSamples"] = true;
			m_Bed.Settings["ArchiveDocumentSamplesFolder"] = m_Archive;
		}

		public void Dispose()
		{
			m_Bed.Dispose();
			Directory.Delete(m_Archive, true);
		}

		private string ReceivedFile(string name)
		{
			return Directory.Exists(m_Bed.Received) ? Directory.GetFiles(m_Bed.Received, name, SearchOption.AllDirectories).FirstOrDefault() : null;
		}

		private long Transferred(CustomerExperienceType type)
		{
			var records = (FileTransferInfo[])m_Bed.Transfers["FileTransfers"];
			return records.Where(it => it.Date == DateTime.Today && it.Type == type).Sum(it => it.TotalBytes);
		}

		/// <summary>Creates the service's upload manager connected to the server, with its own timer stopped.</summary>
		private static IDisposable CreateManager()
		{
			var manager = (IDisposable)Activator.CreateInstance(Service.GetType("CaldaVel.EnterpriseServices.FileUploadManager"), true);
			Get<Timer>(manager, "Timer").Change(Timeout.Infinite, Timeout.Infinite);
			Invoke(manager, "Refresh");
			return manager;
		}

		/// <summary>Runs one pass of the manager's timer (after a pass of its own timer that may be running).</summary>
		private static void RunPass(object manager)
		{
			lock (manager)
			{
				Invoke(manager, "OnTimer", new object[] { null });
			}
		}

		[Fact]
		public void Service_UploadsAuditsAndSamples_RecordsThem_AndArchivesTheSamples()
		{
			new Audit(Guid.NewGuid(), "hash").TrySave("cx-test-audit.dat");
			string audit = Path.Combine(m_Bed.AuditDirectory, "cx-test-audit.dat");
			Assert.True(File.Exists(audit), "the audit plug-in writes into the working directory the service reads");
			long auditLength = new FileInfo(audit).Length;
			string sample = WriteFile(SampleDirectory, "cx-test-sample.dat", SampleMagic, 2000);
			string junk = WriteFile(SampleDirectory, "cx-test-junk.dat", new byte[] { 1, 2, 3 }, 100);

			var service = (IDisposable)Activator.CreateInstance(Service.GetType("CaldaVel.EnterpriseServices.CustomerExperienceService"), true);
			try
			{
				Invoke(service, "OnStart", new object[] { new string[0] });
				WaitFor(() => !File.Exists(sample) && !File.Exists(audit), TimeSpan.FromSeconds(90), "the uploads to complete");
			}
			finally
			{
				service.Dispose();
			}

			Assert.Equal(auditLength, new FileInfo(ReceivedFile("cx-test-audit.dat")).Length);
			Assert.Equal(File.ReadAllBytes(Path.Combine(m_Archive, "cx-test-sample.dat")), File.ReadAllBytes(ReceivedFile("cx-test-sample.dat")));
			Assert.False(File.Exists(junk), "a file without a known header is deleted");
			Assert.Null(ReceivedFile("cx-test-junk.dat"));
			Assert.Equal(auditLength, Transferred(CustomerExperienceType.DocumentAudit));
			Assert.Equal(2000, Transferred(CustomerExperienceType.DocumentSample));
		}

		[Theory]
		[InlineData(TransferLimitInterval.Day, true, false)]
		[InlineData(TransferLimitInterval.Day, false, true)]
		[InlineData(TransferLimitInterval.Month, false, false)]
		public void SampleTransferLimit_DeletesSamplesBeyondIt(TransferLimitInterval interval, bool earlierTransferToday, bool uploaded)
		{
			DateTime today = DateTime.Today;
			DateTime date = earlierTransferToday ? today : (today.Day == 1 ? today.AddDays(1) : today.AddDays(-1));
			var earlier = (FileTransferInfo)Activator.CreateInstance(typeof(FileTransferInfo), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { date, CustomerExperienceType.DocumentSample }, null);
			earlier.TotalBytes = 1048576 - 1000;
			m_Bed.Transfers["FileTransfers"] = new[] { earlier };
			m_Bed.Settings["EnableDocumentSampleTransferLimit"] = true;
			m_Bed.Settings["DocumentSampleTransferLimit"] = 1;
			m_Bed.Settings["DocumentSampleTransferLimitInterval"] = interval;
			string sample = WriteFile(SampleDirectory, "cx-test-limit.dat", SampleMagic, 2000);
			string audit = WriteFile(m_Bed.AuditDirectory, "cx-test-limit-audit.dat", AuditMagic, 2000);

			using (IDisposable manager = CreateManager())
			{
				RunPass(manager);
				Assert.Equal(uploaded, File.Exists(sample));
				WaitFor(() => new BackgroundCopyManager().GetJobs(true).All(job => job.State == JobState.Transferred), TimeSpan.FromSeconds(20), "the transfers");
				RunPass(manager);
			}
			Assert.NotNull(ReceivedFile("cx-test-limit-audit.dat"));	// audits have no limit
			Assert.Equal(uploaded, ReceivedFile("cx-test-limit.dat") != null);
			Assert.False(File.Exists(audit));
			Assert.Equal(uploaded ? 2000 : 0, Transferred(CustomerExperienceType.DocumentSample) - (earlierTransferToday ? earlier.TotalBytes : 0));
		}

		[Fact]
		public void OldFiles_ArePurged_SamplesToTheArchive()
		{
			m_Bed.Settings["DataRetentionDays"] = 3;
			string oldSample = WriteFile(SampleDirectory, "cx-test-old-sample.dat", SampleMagic, 500);
			string oldAudit = WriteFile(m_Bed.AuditDirectory, "cx-test-old-audit.dat", AuditMagic, 500);
			foreach (string file in new[] { oldSample, oldAudit })
			{
				File.SetCreationTime(file, DateTime.Now.AddDays(-4));
				File.SetLastWriteTime(file, DateTime.Now.AddDays(-4));
			}
			string newSample = WriteFile(SampleDirectory, "cx-test-new-sample.dat", SampleMagic, 500);

			using (IDisposable manager = CreateManager())
			{
				RunPass(manager);
				Assert.False(File.Exists(oldSample));
				Assert.False(File.Exists(oldAudit));
				Assert.True(File.Exists(Path.Combine(m_Archive, "cx-test-old-sample.dat")));
				Assert.False(File.Exists(Path.Combine(m_Archive, "cx-test-old-audit.dat")), "only samples are archived");
				Assert.Contains(new BackgroundCopyManager().GetJobs(true), job => job.GetFiles().Single().LocalName == newSample);
			}
			Assert.Null(ReceivedFile("cx-test-old-sample.dat"));
		}

		[Fact]
		public void FileOfATypeWithoutUploadThere_IsLeft_AndTheOtherDirectoriesAreStillUploaded()
		{
			// the sample plug-in's directory (searched first) has no audit upload
			string stray = WriteFile(SampleDirectory, "cx-test-stray-audit.dat", AuditMagic, 300);
			string audit = WriteFile(m_Bed.AuditDirectory, "cx-test-queued-audit.dat", AuditMagic, 300);

			using (IDisposable manager = CreateManager())
			{
				RunPass(manager);
				Assert.Contains(new BackgroundCopyManager().GetJobs(true), job => job.GetFiles().Single().LocalName == audit);
			}
			Assert.True(File.Exists(stray));
		}

		[Fact]
		public void UploadThatCannotBeSetUp_LeavesNoJob_AndTheFile()
		{
			// proxy credentials that do not decode
			m_Bed.Settings["UseProxyServer"] = true;
			m_Bed.Settings["ProxyAddress"] = "http://localhost:3128/";
			m_Bed.Settings["ProxyCredentials"] = "not credentials";
			string audit = WriteFile(m_Bed.AuditDirectory, "cx-test-unsent-audit.dat", AuditMagic, 300);

			using (IDisposable manager = CreateManager())
			{
				RunPass(manager);
				RunPass(manager);
				Assert.Empty(new BackgroundCopyManager().GetJobs(true));
			}
			Assert.True(File.Exists(audit));
		}

		[Fact]
		public void WithoutPlugins_TheLocalServersWorkingDirectoriesAreUploaded()
		{
			// an intermediary server on this machine keeps what it receives in its working directories
			string folder = Path.Combine(Path.GetTempPath(), "cx-local-" + Guid.NewGuid().ToString("N"));
			CustomerExperienceTestBed.Install(false);
			try
			{
				using (var local = new CustomerExperienceServer(FreePort(), folder))
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\CaldaVel\Enterprise Services"))
				{
					key.SetValue("InstallAddress", local.Address);
					Directory.CreateDirectory(local.GetWorkingDirectory(true));
					string production = WriteFile(local.GetWorkingDirectory(false), "cx-test-production.dat", SampleMagic, 300);
					string sandbox = WriteFile(local.GetWorkingDirectory(true), "cx-test-sandbox.dat", AuditMagic, 300);

					using (IDisposable manager = CreateManager())
					{
						RunPass(manager);
						WaitFor(() => new BackgroundCopyManager().GetJobs(true).Count(job => job.State == JobState.Transferred) == 2, TimeSpan.FromSeconds(20), "the transfers");
						RunPass(manager);
					}
					key.DeleteValue("InstallAddress");
					Assert.False(File.Exists(production) || File.Exists(sandbox));
				}
				Assert.Equal(m_Bed.Server.GetWorkingDirectory(false), Path.GetDirectoryName(ReceivedFile("cx-test-production.dat")));
				Assert.Equal(m_Bed.Server.GetWorkingDirectory(true), Path.GetDirectoryName(ReceivedFile("cx-test-sandbox.dat")));
			}
			finally
			{
				CustomerExperienceTestBed.Install(true);
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void RefusedUpload_IsRetried_ThenCancelledAndDeleted()
		{
			// the server takes plain file names only: it refuses this one for good (HTTP 400)
			string refused = WriteFile(m_Bed.AuditDirectory, "cx-test-refused\\name.dat", AuditMagic, 300);
			Func<BackgroundCopyJob> job = () => new BackgroundCopyManager().GetJobs(true).SingleOrDefault();

			using (IDisposable manager = CreateManager())
			{
				RunPass(manager);
				for (int errors = 1; errors <= 11; errors++)
				{
					WaitFor(() => job().State == JobState.Error && job().ErrorCount == errors, TimeSpan.FromSeconds(20), "error " + errors);
					Assert.True(File.Exists(refused));
					RunPass(manager);
				}
				Assert.Null(job());
			}
			Assert.False(File.Exists(refused));
			Assert.Equal(0, Transferred(CustomerExperienceType.DocumentAudit));
		}
	}
}

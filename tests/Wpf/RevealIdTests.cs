using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.Text;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using RevealID;
using RevealID.Utility;
using RevealID.ViewModel;
using Xunit;

namespace MiteTia.Tests.Wpf
{
	[ServiceContract(Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK", Name = "IDocumentSampleBuilder")]
	public interface IRevealSampleBuilder
	{
		[OperationContract]
		Stream Save(bool compressed);
	}

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class RevealSampleBuilder : IRevealSampleBuilder
	{
		public Stream Save(bool compressed)
		{
			return new MemoryStream(new byte[] { 0x84, 0xBC, 0x00, 0x00, 0x80, 0xC4, 0x7B, 0x9E });
		}
	}

	/// <summary>Reveal ID's (009) view models, MRZ entry, sample collection and transaction report.</summary>
	[Collection("RevealID settings")]
	public class RevealIdTests : IDisposable
	{
		public const string Td3Line1 = "P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<";
		public const string Td3Line2 = "L898902C36UTO7408122F1204159ZE184226B<<<<<10";

		public void Dispose()
		{
			Settings.Default.Reload();
		}

		private static readonly DocumentType Passport = new DocumentType("T1", "6f1c2b1e-0000-4000-8000-000000000001", "Utopia Passport", DocumentClass.Passport,
			"P", "Passport", "UTO", "Utopia", "2019", "Regular", "UTO-P-2019", false, "UTO", IssuerType.Country);

		internal static Document NewDocument(AuthenticationResult result, DateTime birthDate, DateTime expirationDate, DocumentType type = null)
		{
			Document document = new Document();
			document.DocumentInfo = new DocumentInfo("D1", DateTime.Now, 1200, DocumentCompletionStatus.Success, string.Empty, 0.4f, true, type ?? Passport, "SampleReader",
				new SizeF(125, 88), "TD3", result, null, 0, 0, 0, 0, false, false);
			AddField(document, "F1", "Full Name", "ERIKSSON, ANNA MARIA");
			AddField(document, "F2", "Birth Date", birthDate);
			AddField(document, "F3", "Expiration Date", expirationDate);
			AddField(document, "F4", "Document Number", "L898902C3");
			AddField(document, "F5", "Sex", "F");
			document.Alerts.Add(new DocumentAlert("A1", "Check Digits", "Check Digits", "The MRZ check digits are correct", "", "", "Passed", AuthenticationResult.Passed, 0, null));
			document.Alerts.Add(new DocumentAlert("A2", "UV Dull", "UV Dull Paper", "The paper glows under UV", "", "", "Review", AuthenticationResult.Caution, 0.4f, null));
			return document;
		}

		private static void AddField(Document document, string id, string name, object value)
		{
			document.Fields.Add(new DocumentField(id, name, name, name + " of the holder", value, value.GetType(),
				Rectangle.Empty, 0.9, DocumentDataSource.MachineReadableZone, new ArrayList(), new DocumentRegionText { Text = value.ToString(), Confidence = 0.9 }));
		}

		/// <summary>Hands the document to the view model as the session's events do: fields, then completion.</summary>
		private static DocumentViewModel Show(Document document)
		{
			var avm = new ApplicationViewModel(new MiteTiaSession());
			DocumentViewModel vm = avm.Document;
			MethodInfo fieldChanged = typeof(DocumentViewModel).GetMethod("Session_DocumentFieldChanged", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (DocumentField field in document.Fields)
				fieldChanged.Invoke(vm, new object[] { new DocumentFieldEventArgs(MiteTiaSessionEventType.DocumentFieldChanged, document.DocumentInfo, field, null) });
			typeof(DocumentViewModel).GetMethod("Session_DocumentComplete", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(vm, new object[] { new DocumentEventArgs(MiteTiaSessionEventType.DocumentComplete, document, null) });
			return vm;
		}

		[Fact]
		public void DocumentViewModelShowsFieldsAndAlertsOfTheDocument()
		{
			DocumentViewModel vm = Show(NewDocument(AuthenticationResult.Caution, new DateTime(1974, 8, 12), DateTime.Today.AddYears(3)));

			Assert.Equal("ERIKSSON, ANNA MARIA", vm.FullName);
			Assert.Equal(AuthenticationResult.Caution, vm.AuthenticationResult);
			Assert.Contains(vm.Fields, f => f.Name == "Document Number");
			// passed alerts are hidden unless the settings ask for them
			Assert.Equal(new[] { "UV Dull Paper" }, vm.Alerts.Select(a => a.DisplayName).ToArray());
			Assert.Same(vm.Alerts[0], vm.TopAlert);
		}

		[Fact]
		public void ExpiringAndUnderageRulesChangeAPassedResult()
		{
			Settings.Default.AcceptExpiringEnabled = true;
			Settings.Default.AcceptExpiringGracePeriod = 2;
			Settings.Default.AcceptExpiringGraceUnit = TimePeriodUnits.Months;
			Settings.Default.AcceptExpiringAs = AuthenticationResult.Caution;

			DocumentViewModel expiring = Show(NewDocument(AuthenticationResult.Passed, new DateTime(1974, 8, 12), DateTime.Today.AddDays(20)));
			Assert.Equal(AuthenticationResult.Caution, expiring.AuthenticationResult);
			DocumentViewModel valid = Show(NewDocument(AuthenticationResult.Passed, new DateTime(1974, 8, 12), DateTime.Today.AddMonths(3)));
			Assert.Equal(AuthenticationResult.Passed, valid.AuthenticationResult);

			Settings.Default.AcceptExpiringEnabled = false;
			Settings.Default.UnderageEnabled = true;
			Settings.Default.UnderageYears = 21;
			Settings.Default.UnderageAs = AuthenticationResult.Attention;
			DocumentViewModel minor = Show(NewDocument(AuthenticationResult.Passed, DateTime.Today.AddYears(-18), DateTime.Today.AddYears(3)));
			Assert.Equal(AuthenticationResult.Attention, minor.AuthenticationResult);
			Assert.Equal(18, minor.Age);

			// an underage holder whose document is also expiring is flagged too
			Settings.Default.AcceptExpiringEnabled = true;
			DocumentViewModel expiringMinor = Show(NewDocument(AuthenticationResult.Passed, DateTime.Today.AddYears(-18), DateTime.Today.AddDays(20)));
			Assert.Contains(expiringMinor.Alerts, a => a.Disposition == RevealID.Properties.Resources.AuthenticationDisposition_Underage);
		}

		[Fact]
		public void ManualMrzEntryIsParsedAndValidated()
		{
			var avm = new ApplicationViewModel(new MiteTiaSession());
			MRZViewModel mrz = avm.Document.MRZ;

			mrz.MRZ = Td3Line1 + "\r" + Td3Line2;
			Assert.Equal(Td3Line1, mrz.Line1);
			Assert.True(mrz.IsMrzValid);

			mrz.MRZ = Td3Line1 + "\r" + Td3Line2.Replace("7408122", "7408123");
			Assert.False(mrz.IsMrzValid);

			var parser = new MRZParser(new[] { Td3Line1, Td3Line2, string.Empty });
			Assert.True(parser.Parse());
			Assert.Equal("L898902C3", parser.DocNumber);
			Assert.Equal("ERIKSSON", parser.PrimaryIdentifier);
		}

		[Fact]
		public void ValidVisaMrzIsValid()
		{
			var parser = new MRZParser(new[] { "V<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<", "L8988901C4XXX4009078F96121096ZE184226B<<<<<<", string.Empty });
			Assert.True(parser.Parse());
		}

		[Fact]
		public void ChipDetailsTellWhichDataGroupsWereRead()
		{
			Document document = NewDocument(AuthenticationResult.Passed, new DateTime(1974, 8, 12), DateTime.Today.AddYears(3));
			document.Fields.Add(new DocumentField("C1", "Data_SmartCard_EF.DG1", "DG1", "DG1", new byte[] { 0x61, 0x00 }, typeof(byte[]),
				Rectangle.Empty, 1, DocumentDataSource.ContactlessChip, new ArrayList(), new DocumentRegionText { Text = "" }));
			var details = new ChipDetails(new ApplicationViewModel(new MiteTiaSession()));

			details.Update(document);

			Assert.True(details.HasEFDG1);
			Assert.False(details.HasEFDG2);
		}

		[Fact]
		public void SamplesAreCollectedAsTheFiltersSay()
		{
			string folder = Path.Combine(Path.GetTempPath(), "wpf-tests", Guid.NewGuid().ToString("N"));
			Settings.Default.SampleCollectionPath = folder;
			Settings.Default.SampleCollectionWithResult = true;
			Settings.Default.SampleCollectionWithFailed = true;

			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			string address = string.Format("net.tcp://localhost:{0}/CaldaVel/MiteTiaService/DocumentSampleBuilder/D1", port);
			var host = new ServiceHost(new RevealSampleBuilder());
			host.AddServiceEndpoint(typeof(IRevealSampleBuilder), new NetTcpBinding(SecurityMode.None) { TransferMode = TransferMode.StreamedResponse }, address);
			host.Open();
			try
			{
				Document passed = NewDocument(AuthenticationResult.Passed, new DateTime(1974, 8, 12), DateTime.Today.AddYears(3));
				Document failed = NewDocument(AuthenticationResult.Failed, new DateTime(1974, 8, 12), DateTime.Today.AddYears(3));
				foreach (Document document in new[] { passed, failed })
					typeof(Document).GetProperty("SampleAddress", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(document, address);

				bool found;
				Assert.False(SampleCollection.TryCollectSample(passed, out found));
				Assert.True(SampleCollection.TryCollectSample(failed, out found));
				string file = Directory.GetFiles(folder).Single();
				Assert.EndsWith("Utopia Passport (2019) {D1}.sample", file);
				Assert.Equal(0x84, File.ReadAllBytes(file)[0]);
				// the same document is not collected twice
				Assert.False(SampleCollection.TryCollectSample(failed, out found));
			}
			finally
			{
				host.Abort();
			}
		}

		[Fact]
		public void FailedDocumentAsksForARetryUntilItIsPresentedAgain()
		{
			var avm = new ApplicationViewModel(new MiteTiaSession());
			Document failed = NewDocument(AuthenticationResult.Failed, new DateTime(1974, 8, 12), DateTime.Today.AddYears(3));

			avm.Session_DocumentComplete(new DocumentEventArgs(MiteTiaSessionEventType.DocumentComplete, failed, null));
			Assert.Equal(ApplicationViewModel.DocumentRetryPageUri, avm.CurrentMainPage);
			Assert.True(avm.IsRetryPending);

			avm.Session_DocumentComplete(new DocumentEventArgs(MiteTiaSessionEventType.DocumentComplete,
				NewDocument(AuthenticationResult.Failed, new DateTime(1974, 8, 12), DateTime.Today.AddYears(3)), null));
			Assert.False(avm.IsRetryPending);

			avm.Session_DocumentComplete(new DocumentEventArgs(MiteTiaSessionEventType.DocumentComplete, failed, null));
			avm.CancelRetryCommand.Execute(null);
			Assert.False(avm.IsRetryPending);
			Assert.Equal(ApplicationViewModel.DocumentResultsPageUri, avm.CurrentMainPage);
		}

		[Fact]
		public void TransactionReportIsSavedAsPdf()
		{
			string folder = Path.Combine(Path.GetTempPath(), "wpf-tests", Guid.NewGuid().ToString("N"));
			Settings.Default.TxReportsPath = folder;
			Document document = NewDocument(AuthenticationResult.Caution, new DateTime(1974, 8, 12), DateTime.Today.AddYears(3));

			bool found;
			Assert.True(TxReports.SaveReport(document, new Version(6, 0, 8), out found));

			byte[] pdf = File.ReadAllBytes(Path.Combine(folder, "Utopia Passport (2019) {D1}.pdf"));
			Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
			Assert.True(found);
		}
	}
}

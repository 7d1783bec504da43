using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Xunit;

namespace MiteTia.Tests.Sdk
{
	/// <summary>The platform's sample builder contract, as the engine hosts it for each finished document.</summary>
	[ServiceContract(Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK", Name = "IDocumentSampleBuilder")]
	public interface ISampleBuilder
	{
		/// <summary>
		/// The contract namespace, the contract name and the operation name make up the message
		/// action, so they must match what Document.SaveSample calls.
		/// </summary>
		[OperationContract]
		Stream Save(bool compressed);
	}

	/// <summary>
	/// ServiceHost built from an instance requires InstanceContextMode.Single.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class SampleBuilder : ISampleBuilder
	{
		public Stream Save(bool compressed)
		{
			// The last byte echoes the compressed flag, so the expected 0 proves that false was
			// passed through.
			return new MemoryStream(new byte[] { 1, 2, 3, (byte)(compressed ? 1 : 0) });
		}
	}

	public class DocumentSampleTests
	{
		[Fact]
		public void DocumentSavesItsSampleStreamedFromThePlatform()
		{
			string address = string.Format("net.tcp://localhost:{0}/CaldaVel/MiteTiaService/DocumentSampleBuilder/D1", FakePlatform.FreePort());
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None) { TransferMode = TransferMode.StreamedResponse };
			ServiceHost host = new ServiceHost(new SampleBuilder());
			host.AddServiceEndpoint(typeof(ISampleBuilder), binding, address);
			host.Open();
			try
			{
				Document document = new Document();
				document.DocumentInfo = new DocumentInfo("D1", DateTime.Now, 0, DocumentCompletionStatus.Success, null, 0, true, null, null, System.Drawing.SizeF.Empty, null, AuthenticationResult.Passed, null, 0, 0, 0, 0, false, false);
				// The platform sends the address with the document.
				typeof(Document).GetProperty("SampleAddress", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(document, address);

				MemoryStream sample = new MemoryStream();
				document.SaveSample(sample, false);

				Assert.Equal(new byte[] { 1, 2, 3, 0 }, sample.ToArray());
			}
			finally
			{
				// Abort ends the host at once, whether or not the assertions passed.
				host.Abort();
			}
		}
	}
}

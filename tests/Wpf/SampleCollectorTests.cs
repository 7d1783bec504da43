using System;
using System.Globalization;
using System.IO;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using DocumentSampleCollector;
using Xunit;

namespace MiteTia.Tests.Wpf
{
	/// <summary>The Document Sample Collector's (002) sample list and upload target.</summary>
	public class SampleCollectorTests
	{
		[Fact]
		public void SampleListShowsWhatTheSortOrderLeavesOut()
		{
			IDocumentSampleHeader header = DocumentSampleHeaderManager.Load(EmulatorTests.WriteSample("UTO listed"));
			var view = new DocumentSampleView(header);
			string when = header.Timestamp.ToString(CultureInfo.CurrentCulture);

			view.SortBy = SortBy.ByDate;
			Assert.Equal(string.Format("{0} [{1}]", header.DocumentType, header.DocumentReader), view.DisplayString);
			view.SortBy = SortBy.ByDocumentType;
			Assert.Equal(string.Format("{0} [{1}]", when, header.DocumentReader), view.DisplayString);
			view.SortBy = SortBy.ByReader;
			Assert.Equal(string.Format("{0} [{1}]", header.DocumentType, when), view.DisplayString);
		}

		[Fact]
		public void UploadsGoToTheCustomerExperienceDocumentSampleDirectory()
		{
			var client = new DocumentSampleClient();

			Assert.Equal(CaldaVel.EnterpriseServices.CustomerExperienceType.DocumentSample, client.Type);
			Assert.Equal(AbsolutePath.GetAbsolutePath("[CommonApplicationData]\\CaldaVel\\Enterprise Services\\Customer Experience\\Document Samples"), client.WorkingDirectory);
			Assert.True(Path.IsPathRooted(client.WorkingDirectory));
		}
	}
}

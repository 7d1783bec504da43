using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using DocumentSampleCollector;
using Xunit;

namespace MiteTia.Tests.Wpf
{
	/// <summary>The Document Sample Collector's (002) sample list and upload target.</summary>
	public class SampleCollectorTests
	{
		/// <summary>
		/// Each sort order leaves its own key out of the display string and shows the other two,
		/// the second in brackets.
		/// </summary>
		[Fact]
		public void SampleListShowsWhatTheSortOrderLeavesOut()
		{
			IDocumentSampleHeader header = DocumentSampleHeaderManager.Load(EmulatorTests.WriteSample("UTO listed"));
			var view = new DocumentSampleView(header);
			// Formatted with the current culture, so the expected text holds on any machine only
			// if the view formats the same way.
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
			// A rooted path shows the [CommonApplicationData] token was expanded, not kept
			// literally.
			Assert.True(Path.IsPathRooted(client.WorkingDirectory));

			// the Upload command copies the whole sample there, as a file the upload service takes for a sample
			var copy = new MemoryStream();
			new DocumentSampleView(DocumentSampleHeaderManager.Load(EmulatorTests.WriteSample("UTO uploaded"))).Save(copy);
			// Only the first eight bytes are compared, so the rest of the saved sample may vary.
			Assert.Equal(new byte[] { 0x84, 0xBC, 0x00, 0x00, 0x80, 0xC4, 0x7B, 0x9E }, copy.ToArray().Take(8));
		}
	}
}

using System;
using System.Linq;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using UVTMain;
using Xunit;

namespace MiteTia.Tests.Palidin
{
	/// <summary>
	/// The result rules that decide the overall result, and the filters that decide what is saved.
	/// </summary>
	public class RuleTests
	{
		/// <summary>
		/// Expired 5 days ago with a bearer of 40, so only expiry rules can apply.
		/// </summary>
		private static Document Read(AuthenticationResult result, params DocumentAlert[] alerts)
		{
			return PalidinPlatform.NewDocument("R", result, DateTime.Today.AddDays(-5), DateTime.Today.AddYears(-40), alerts);
		}

		[Fact]
		public void AcceptedExpiryIsSuppressedAndAttentionIsReportedAsTheSettingsSay()
		{
			// Accepting expired ids removes the expiry attention and passes the document.
			Program.SETTINGS = PalidinApp.Settings(s => s.acceptExpiredId = true);
			RuleOverrideResult accepted = Read(AuthenticationResult.Attention, PalidinPlatform.Alert("Document Expired", AuthenticationResult.Attention)).OverriddenResult();
			Assert.Equal(AuthenticationResult.Passed, accepted.OverrideResult);

			// A 2-day accept range is exceeded by the 5 days since expiry, so Attention stays.
			Program.SETTINGS = PalidinApp.Settings(s => { s.acceptExpiredId = true; s.expiredIdAcceptRange = 2; s.expiredIdAcceptRangeType = UVTMain.Enums.enumRangeType.Days; });
			RuleOverrideResult tooOld = Read(AuthenticationResult.Attention, PalidinPlatform.Alert("Document Expired", AuthenticationResult.Attention)).OverriddenResult();
			Assert.Equal(AuthenticationResult.Attention, tooOld.OverrideResult);

			// Attention reported as Fail keeps the causing alert in OVERRIDE_ATTENTIONS.
			Program.SETTINGS = PalidinApp.Settings(s => s.reportAttentionResultsAsPassOrFail = UVTMain.Enums.enumStatusSetting.Fail);
			RuleOverrideResult failed = Read(AuthenticationResult.Attention, PalidinPlatform.Alert("Document Expired", AuthenticationResult.Attention)).OverriddenResult();
			Assert.Equal(AuthenticationResult.Failed, failed.OverrideResult);
			Assert.Equal("Document Expired", failed.OVERRIDE_ATTENTIONS.Single().Name);

			Program.SETTINGS = PalidinApp.Settings(s => s.reportAttentionResultsAsPassOrFail = UVTMain.Enums.enumStatusSetting.Pass);
			RuleOverrideResult passed = Read(AuthenticationResult.Attention, PalidinPlatform.Alert("Document Expired", AuthenticationResult.Attention)).OverriddenResult();
			Assert.Equal(AuthenticationResult.Passed, passed.OverrideResult);
		}

		[Fact]
		public void SuppressedAndHiddenAttentionsStayOutOfTheAlertList()
		{
			Program.SETTINGS = PalidinApp.Settings(s => s.acceptExpiredId = true);
			RuleOverrideResult accepted = Read(AuthenticationResult.Attention, PalidinPlatform.Alert("Document Expired", AuthenticationResult.Attention),
				PalidinPlatform.Alert("Photo Check", AuthenticationResult.Attention)).OverriddenResult();
			// Only the accepted expiry is suppressed; the other attention keeps the result at
			// Attention.
			Assert.Equal(AuthenticationResult.Attention, accepted.OverrideResult);
			Assert.Equal("Photo Check", accepted.OVERRIDE_ATTENTIONS.Single().Name);

			Program.SETTINGS = PalidinApp.Settings(s => s.reportAttentionResultsAsPassOrFail = UVTMain.Enums.enumStatusSetting.Pass);
			RuleOverrideResult passed = Read(AuthenticationResult.Attention, PalidinPlatform.Alert("Photo Check", AuthenticationResult.Attention)).OverriddenResult();
			Assert.Equal(AuthenticationResult.Passed, passed.OverrideResult);
			// Reporting attention as Pass also empties the alert list.
			Assert.Empty(passed.OVERRIDE_ATTENTIONS);
		}

		[Fact]
		public void ReportsAndSamplesAreTakenOnlyForTheChosenResults()
		{
			Program.SETTINGS = PalidinApp.Settings();
			Document failed = Read(AuthenticationResult.Failed, PalidinPlatform.Alert("Photo Substitution", AuthenticationResult.Failed));
			Assert.Equal("Photo Substitution", failed.OverriddenResult().OVERRIDE_ATTENTIONS.First().Name);
			// A failed document is reported only when FailedResult is among the flags.
			Assert.False(DocumentSettingBehaviors.ShouldTakeReport(failed, true, UVTMain.Enums.enumSettingsFilters.PassResult));
			Assert.True(DocumentSettingBehaviors.ShouldTakeReport(failed, true, UVTMain.Enums.enumSettingsFilters.PassResult | UVTMain.Enums.enumSettingsFilters.FailedResult));
			// With false as the second argument no sample is taken even though the filter matches.
			// With true, a sample is taken even with None.
			Assert.False(DocumentSettingBehaviors.ShouldTakeSample(failed, false, UVTMain.Enums.enumSettingsFilters.FailedResult));
			Assert.True(DocumentSettingBehaviors.ShouldTakeSample(failed, true, UVTMain.Enums.enumSettingsFilters.None));
		}
	}
}

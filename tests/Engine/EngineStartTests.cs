using System;
using CaldaVel.MiteTia.Platform.Engine;
using CaldaVel.MiteTia.SDK;
using Xunit;

namespace CaldaVel.Tests.Engine
{
	[Collection("CaldaVel.Common.SoftwareLicense")]
	public class EngineStartTests
	{
		[Fact]
		public void WithoutLicenceTheEngineHaltsPendingActivation()
		{
			object previous = EngineTestSupport.SetNoLicense();
			try
			{
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					bool transactionStarted = false;
					engine.TransactionNew += (sender, e) => transactionStarted = true;
					Assert.False(engine.Start(EngineTestSupport.Settings()));
					Assert.Equal(PlatformState.HaltedPendingLicenseActivation, engine.PlatformState);
					Assert.Throws<CaldaVel.Common.CaldaVelException>(() => engine.BeginTransaction());
					Assert.False(transactionStarted);
					Assert.Equal(PlatformState.HaltedPendingLicenseActivation, engine.PlatformState);
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}

		[Fact]
		public void StartsFromConfigurationWithTheShippedLibrary()
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					Assert.Equal(PlatformState.Ready, engine.PlatformState);
					Assert.Contains(CaldaVel.MiteTia.DocumentLibrary.DocumentLibraryManager.GetDocuments(), d => d.DocumentId == EngineTestSupport.PassportId);
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}
	}
}

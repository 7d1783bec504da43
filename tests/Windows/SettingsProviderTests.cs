using System;
using System.Configuration;
using System.IO;
using CaldaVel.Common.Windows;
using Xunit;

namespace MiteTia.Tests.Windows
{
	/// <summary>
	/// 028: the settings providers that the programs' settings classes name.
	/// </summary>
	public class SettingsProviderTests
	{
		/// <summary>
		/// A settings class written like the programs' generated ones.
		/// </summary>
		private sealed class TestSettings : ApplicationSettingsBase
		{
			/// <summary>
			/// Each property names its own provider, so one class writes through both providers.
			/// </summary>
			[UserScopedSetting]
			[SettingsProvider(typeof(LocalFileSystemSettingsProvider))]
			[DefaultSettingValue("Monday")]
			public DayOfWeek Day
			{
				// The indexer returns object; the default text "Monday" has to come back as a
				// DayOfWeek for this cast.
				get { return (DayOfWeek)this["Day"]; }
				set { this["Day"] = value; }
			}

			[UserScopedSetting]
			[SettingsProvider(typeof(ApplicationSettingsProvider))]
			public DateTime CheckForUpdateDate
			{
				get { return (DateTime)this["CheckForUpdateDate"]; }
				set { this["CheckForUpdateDate"] = value; }
			}

			[UserScopedSetting]
			[SettingsProvider(typeof(LocalFileSystemSettingsProvider))]
			[DefaultSettingValue("5")]
			public int Count
			{
				get { return (int)this["Count"]; }
				set { this["Count"] = value; }
			}
		}

		[Fact]
		public void SavedValues_AreReadBackByANewInstance()
		{
			// A settings class of a library (these tests) has the machine's file.
			string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CaldaVel", typeof(TestSettings).FullName + ".config");
			try
			{
				// A leap day with a time of day checks that the whole date and time come back, not
				// just the day.
				DateTime date = new DateTime(2024, 2, 29, 13, 45, 0);
				TestSettings settings = new TestSettings { Day = DayOfWeek.Friday, CheckForUpdateDate = date };
				settings.Save();
				Assert.True(File.Exists(file));

				// A second instance has none of the first one's values in memory, so what it shows
				// was read back from storage.
				TestSettings reloaded = new TestSettings();
				Assert.Equal(DayOfWeek.Friday, reloaded.Day);
				Assert.Equal(date, reloaded.CheckForUpdateDate);
				// A value never set keeps its default.
				Assert.Equal(5, reloaded.Count);
			}
			finally
			{
				// Runs even when an assertion fails, so no saved file is left for the next run.
				File.Delete(file);
			}
		}
	}
}

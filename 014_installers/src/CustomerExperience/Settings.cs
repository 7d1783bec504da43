namespace CustomerExperience {
  using System.Configuration;

  internal sealed partial class Settings {
    /// <summary>
    /// The name under which the customer experience service and its admin program keep their settings, so that
    /// the service reads what the admin program saves, whichever program or host runs them.
    /// </summary>
    internal const string StoreName = "CustomerExperience";

    public Settings() {
      // This runs before any value is read, so every provider reads and writes under StoreName
      // rather than its own application name.
      UseStore(this);
    }

    /// <summary>
    /// Points the providers of a settings class at the customer experience store.
    /// </summary>
    internal static void UseStore(SettingsBase settings) {
      foreach (SettingsProvider provider in settings.Providers) {
        provider.ApplicationName = StoreName;
      }
    }
  }
}

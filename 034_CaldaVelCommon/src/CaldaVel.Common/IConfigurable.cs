namespace CaldaVel.Common
{
  /// <summary>
  /// Defines a method by which an object can persist user data.
  /// </summary>
  public interface IConfigurable
  {
    /// <summary>
    /// Loads configuration data from a <see cref="ConfigurationNode"/>.
    /// </summary>
    /// <param name="node">A node in configuration.</param>
    void LoadConfigData(ConfigurationNode node);
      /// <summary>
    /// Saves configuration data to a <see cref="ConfigurationNode"/>.
    /// </summary>
    /// <param name="node">A node in configuration.</param>
    void SaveConfigData(ConfigurationNode node);
  }

  /// <summary>
  /// Defines a method by which an object can persist user data.
  /// </summary>
  public interface IConfigurable2 : IConfigurable
  {
    /// <summary>
    /// Loads configuration data from an instance of <see cref="ISettingCollection"/>.
    /// </summary>
    /// <param name="settings">Settings to load configuration data from.</param>
    void LoadConfigData(ISettingCollection settings);
  }
}

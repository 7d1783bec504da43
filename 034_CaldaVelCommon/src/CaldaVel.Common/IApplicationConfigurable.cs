namespace CaldaVel.Common
{
  /// <summary>
  /// Defines a method whereby an object can load and save application configuration.
  /// </summary>
  public interface IApplicationConfigurable
  {
    /// <summary>
    /// Loads configuration data from a node in <see cref="ApplicationConfiguration"/>.
    /// </summary>
    /// <param name="node">A node in application configuration.</param>
    void LoadConfigData(ApplicationConfigurationNode node);

    /// <summary>
    /// Saves configuration data to a node in <see cref="ApplicationConfiguration"/>.
    /// </summary>
    /// <param name="node">A node in application configuration.</param>
    void SaveConfigData(ApplicationConfigurationNode node);
  }
}

namespace CaldaVel.Common
{
  /// <summary>
  /// Represents a name/value pair with a priority used to override other settings.
  /// </summary>
  public interface ISetting
  {
    /// <summary>
    /// Gets the name of the setting.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the priority of the setting.  Settings with higher priority overwrite settings of lower priority.
    /// </summary>
    byte Priority { get; }

    /// <summary>
    /// Gets the value of the settings.
    /// </summary>
    object Value { get;}
  }
}

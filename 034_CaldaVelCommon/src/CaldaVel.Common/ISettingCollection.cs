using System;
using System.Collections;

namespace CaldaVel.Common
{
  /// <summary>
  /// Represents a hierarchical collection of name/value pairs.
  /// </summary>
  public interface ISettingCollection : IEnumerable
  {
    /// <summary>
    /// Gets the setting collection name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the value of named setting.
    /// </summary>
    /// <typeparam name="T">Type of setting value.</typeparam>
    /// <param name="name">Name of the setting to retrieve.</param>
    /// <returns>The setting value.</returns>
    T Get<T>(string name);

    /// <summary>
    /// Gets the value of the named setting
    /// </summary>
    /// <typeparam name="T">Type of setting value.</typeparam>
    /// <param name="name">Name of the setting ot retrieve.</param>
    /// <param name="defaultValue">Default value to return if named setting not found.</param>
    /// <returns>The setting value.</returns>
    T Get<T>(string name, T defaultValue);
  }
}

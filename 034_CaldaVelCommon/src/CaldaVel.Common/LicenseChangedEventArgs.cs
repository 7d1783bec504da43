using System;

namespace CaldaVel.Common
{
  /// <summary>
  /// Arguments of the <see cref="SoftwareLicense.Changed"/> event.
  /// </summary>
  public class LicenseChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseChangedEventArgs"/> class.
    /// </summary>
    /// <param name="changeType">What has changed in the license.</param>
    public LicenseChangedEventArgs(LicenseChangeType changeType)
    {
      // The setter is private, so the change type is fixed when the arguments are constructed.
      ChangeType = changeType;
    }

    /// <summary>
    /// Gets what has changed in the license.
    /// </summary>
    public LicenseChangeType ChangeType { get; private set; }
  }
}

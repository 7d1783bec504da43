using System;

namespace CaldaVel.Common.Security
{
  /// <summary>
  /// Service access rights
  /// </summary>
  [Flags]
  public enum ServiceRights
  {
    /// <summary>
    /// Query service configuration
    /// </summary>
    QueryConfig = 0x00001,

    /// <summary>
    /// Change service configuration
    /// </summary>
    ChangeConfig = 0x00002,

    /// <summary>
    /// Query service status
    /// </summary>
    QueryStatus = 0x00004,

    /// <summary>
    /// Enumerate dependensts
    /// </summary>
    EnumerateDependents = 0x00008,

    /// <summary>
    /// Start service
    /// </summary>
    Start = 0x00010,

    /// <summary>
    /// Stop service
    /// </summary>
    Stop = 0x00020,

    /// <summary>
    /// Same as <see cref="Start"/>
    /// </summary>
    StartService = Start,

    /// <summary>
    /// Same as <see cref="Stop"/>
    /// </summary>
    StopService = Stop,

    /// <summary>
    /// Pause service
    /// </summary>
    PauseContinue = 0x00040,

    /// <summary>
    /// Interrogate service
    /// </summary>
    Interrogate = 0x00080,

    /// <summary>
    /// Send user control
    /// </summary>
    UserDefinedControl = 0x00100,

    /// <summary>
    /// All rights
    /// </summary>
    AllAccess = (int)StandardRights.Required | QueryConfig | ChangeConfig | QueryStatus | EnumerateDependents | Start | Stop | PauseContinue | Interrogate | UserDefinedControl
  }
}

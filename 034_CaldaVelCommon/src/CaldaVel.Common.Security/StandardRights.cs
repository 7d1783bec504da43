using System;

namespace CaldaVel.Common.Security
{
  /// <summary>
  /// Access control rights
  /// </summary>
  [Flags]
  public enum StandardRights
  {
    /// <summary>
    /// Right to delete object
    /// </summary>
    Delete = 0x10000,

    /// <summary>
    /// Right to read access control
    /// </summary>
    ReadControl = 0x20000,

    /// <summary>
    /// Right to edit access control
    /// </summary>
    WriteDac = 0x40000,

    /// <summary>
    /// Right to set owner
    /// </summary>
    WriteOwner = 0x80000,

    /// <summary>
    /// Required standard rights
    /// </summary>
    Required = Delete | ReadControl | WriteDac | WriteOwner
  }
}

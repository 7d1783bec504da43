/*
 * Raised when input declares a newer AAMVA version; the message comes from a resource string
 * formatted with that version byte as its first argument.
 */
using System;

namespace MelmeVel.DLIDLib
{
  /// <summary>An invalid format.</summary>
  public class UpdateRequiredException
    : DLIDLibException
  {
    const string message = "A newer AAMVA version ({0}) was detected, which did not exist as of the current version of this parser. Contact your application vendor for a parser update.";

    internal UpdateRequiredException(byte Version)
      : base(string.Format(Resources.UpdateRequiredException_Message, Version))
    {

    }

  }
}

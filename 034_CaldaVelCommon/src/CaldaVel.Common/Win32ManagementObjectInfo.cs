/*
 * Holds one named item and its value from a management query, with a debugger summary showing them
 * compactly.
 */
using System;
using System.Management;
using System.Reflection;

namespace CaldaVel.Common
{

    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    internal class Win32ManagementObjectInfo
    {
        public Win32ManagementObjectInfo()
        {

        }
        public string Item { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public BiosIdentifierVersion Version { get; set; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [Obfuscation(Exclude = true)]
        private string DebuggerDisplay
        {
            get
            {
                // Doubled braces are literal, so Name "Bios", Item "Serial" and an empty Value
                // display as {Bios_Serial=(none)}.
                return string.Format("{{{0}_{1}={2}}}", this.Name,
                                                        this.Item,
                                                        !string.IsNullOrEmpty(this.Value) ? this.Value : "(none)"
                                                        );
            }
        }
    }
}

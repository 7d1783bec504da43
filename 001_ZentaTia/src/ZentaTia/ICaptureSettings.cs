using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>
    /// Declaration order is the vtable layout. Inserting or reordering members misroutes calls.
    /// </summary>
    [Guid("94CC1B49-4CE5-4A0E-9FFC-2B637BBF154C")]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ICaptureSettings
    {
        /// <summary>
        /// Positions are unsigned 16-bit, so only 0 to 65535 can be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void setRayDirection([In] ushort positionX, [In] ushort positionY, [In] double theta, [In] double phi);
    }
}

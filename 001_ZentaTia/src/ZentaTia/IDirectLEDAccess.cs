using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>
    /// Reached by casting the capture settings object. Member order is the vtable layout and must
    /// stay as it is.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
    [Guid("F3DCB913-1F29-4555-B6A3-2AC6193532D2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IDirectLEDAccess
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void resetAllLEDs();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void addActiveLED([In] short wing, [In] short row, [In] short column);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        short getActiveLEDCount();
        /// <summary>
        /// The index is a short, like the count, so at most 32767 entries can be addressed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void getActiveLEDAt([In] short index, out short pWing, out short pRow, out short pColumn);
    }
}

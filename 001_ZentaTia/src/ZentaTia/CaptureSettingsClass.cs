using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>
    /// Creatable COM class whose GUID is the CLSID. One native object serves both interfaces, and
    /// casting between them calls QueryInterface.
    /// </summary>
    [Guid("1B239320-BF2B-4EA2-A16B-7123C3554186")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class CaptureSettingsClass : ICaptureSettings, CaptureSettings, IDirectLEDAccess
    {
        /// <summary>
        /// The runtime binds each extern to the native object. A failing HRESULT is thrown as
        /// COMException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void setRayDirection([In] ushort positionX, [In] ushort positionY, [In] double theta,
            [In] double phi);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void resetAllLEDs();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void addActiveLED([In] short wing, [In] short row, [In] short column);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern short getActiveLEDCount();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void getActiveLEDAt([In] short index, out short pWing, out short pRow, out short pColumn);
    }
}

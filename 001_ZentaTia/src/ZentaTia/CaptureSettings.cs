using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>Coclass interface of the CaptureSettings COM object.</summary>
    [Guid("94CC1B49-4CE5-4A0E-9FFC-2B637BBF154C")]
    [CoClass(typeof(CaptureSettingsClass))]
    [ComImport]
    public interface CaptureSettings : ICaptureSettings
    {
    }
}

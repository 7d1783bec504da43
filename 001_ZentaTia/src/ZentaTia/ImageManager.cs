using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>Coclass interface of the ImageManager COM object (IImageManager with its events).</summary>
    [Guid("8E7E8EC6-05D3-48FA-87C7-E771A2CBD665")]
    [CoClass(typeof(ImageManagerClass))]
    [ComImport]
    public interface ImageManager : IImageManager, _IImageManagerEvents_Event
    {
    }
}

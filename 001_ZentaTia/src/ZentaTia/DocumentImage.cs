using System.Runtime.InteropServices;

namespace ZentaTia
{
    /// <summary>Coclass interface of the DocumentImage COM object.</summary>
    [Guid("77056D0F-9C28-4EEF-BD84-467B18B047E9")]
    [CoClass(typeof(DocumentImageClass))]
    [ComImport]
    public interface DocumentImage : IDocumentImage
    {
    }
}

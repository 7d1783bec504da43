using System;
using System.Collections.Generic;
using System.Drawing;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Sample that also exposes named field bitmaps, a location image for each DocumentSide and an
    /// SDK document string.
    /// </summary>
    public interface IDocumentSample2 : IDocumentSample, IDocumentSampleHeader, IDisposable
    {
        IDictionary<string, Bitmap> FieldBitmaps { get; }
        FastBitmap GetLocationImage(DocumentSide side);
        string SdkDocument { get; }
    }
}

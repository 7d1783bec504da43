/*
 * Pairs a clone of a bitmap with the document side it belongs to, and frees that clone through the
 * standard dispose pattern.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Platform.Engine
{
    public class LocationImage: IDisposable
    {
        public LocationImage(FastBitmap bitmap, CaldaVel.MiteTia.Common.DocumentSide side)
        {
            // Stores a clone, so Dispose frees only the clone and not the caller's bitmap; the
            // cast gives null if the clone is not a FastBitmap.
            Bitmap = bitmap.Clone() as FastBitmap;
            Side = side;
        }

        public FastBitmap Bitmap { get; private set; }

        public CaldaVel.MiteTia.Common.DocumentSide Side { get; private set; }

        ~LocationImage()
        {
            // Passes false, so the finalizer never touches Bitmap, which may already be finalized.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Bitmap != null)
            {
                Bitmap.Dispose();
                // Clearing the reference makes any later Dispose call skip the bitmap.
                Bitmap = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

using System;
using System.Drawing;
using System.Runtime.InteropServices;
using FREngine;

namespace CaldaVel.Common.Imaging.Ocr.Pcr
{
  /// <summary>
  /// Loads the ABBYY FineReader Engine once for the process (one instance per user, reference counted)
  /// and creates the extractors that read text and barcodes with it
  /// </summary>
  public sealed class PCREngine : IDisposable
  {
    /// <summary>
    /// Shared by all instances and guarded by s_Sync. The engine is loaded when the count goes from
    /// 0 to 1 and freed when it returns to 0.
    /// </summary>
    private static readonly object s_Sync = new object();
    private static int s_RefCount;
    private static IEngine s_Engine;
    private static ILanguageDatabase s_LanguageDatabase;
    private bool m_Disposed;

    [DllImport("FREngine.dll", CharSet = CharSet.Unicode)]
    private static extern int InitializeEngine([MarshalAs(UnmanagedType.BStr)] string customerProjectId, [MarshalAs(UnmanagedType.BStr)] string licensePath,
      [MarshalAs(UnmanagedType.BStr)] string licensePassword, [MarshalAs(UnmanagedType.BStr)] string dataFolder, [MarshalAs(UnmanagedType.BStr)] string tempFolder,
      [MarshalAs(UnmanagedType.VariantBool)] bool isSharedCpuCoresMode, out IntPtr engine);

    [DllImport("FREngine.dll")]
    private static extern int DeinitializeEngine();

    /// <summary>
    /// Loads the engine (the first instance does) with its data and user languages in the given folder
    /// </summary>
    /// <param name="enginePath">Folder of the engine data, user patterns and language database</param>
    public PCREngine(string enginePath)
    {
      lock (s_Sync)
      {
        if (s_RefCount == 0)
        {
          IntPtr engine;
          // Uses empty project and license arguments, the user's temp folder, and not the shared
          // CPU cores mode.
          int hr = InitializeEngine(string.Empty, string.Empty, string.Empty, enginePath, System.IO.Path.GetTempPath(), false, out engine);
          // A negative HRESULT means failure. The count stays 0, so the next constructor tries
          // again.
          if (hr < 0 || engine == IntPtr.Zero)
            throw new CaldaVelException("FineReader Engine cannot be loaded from [{0}], error 0x{1:X8}", enginePath, hr);
          try
          {
            // The runtime wrapper holds its own reference, so the raw pointer from
            // InitializeEngine is released either way.
            s_Engine = (IEngine)Marshal.GetObjectForIUnknown(engine);
          }
          finally
          {
            Marshal.Release(engine);
          }
          s_LanguageDatabase = s_Engine.CreateLanguageDatabase();
          // When the folder does not exist, the language database stays empty.
          if (System.IO.Directory.Exists(enginePath)) s_LanguageDatabase.LoadFrom(enginePath);
          Log.Info("PCREngine: FineReader Engine loaded from [{0}]", s_Engine.Path);
        }
        s_RefCount++;
      }
    }

    /// <summary>
    /// The finalizer also decrements the shared count, so an undisposed instance keeps the engine
    /// loaded until it is collected.
    /// </summary>
    ~PCREngine()
    {
      Dispose(false);
    }

    /// <summary>The loaded engine</summary>
    public static IEngine Engine
    {
      get
      {
        if (s_Engine == null) throw new CaldaVelException("FineReader Engine is not loaded");
        return s_Engine;
      }
    }

    /// <summary>The language database holding the user-defined languages</summary>
    public static ILanguageDatabase LanguageDatabase
    {
      get
      {
        if (s_LanguageDatabase == null) throw new CaldaVelException("FineReader Engine is not loaded");
        return s_LanguageDatabase;
      }
    }

    /// <summary>
    /// Opens an image (1-bit, 8-bit grey or 24-bit colour) for text and barcode extraction
    /// </summary>
    public Extractor CreateExtractor(Bitmap bitmap, bool inverted, int orientationAngle, bool removeGarbage, bool removeTexture)
    {
      if (m_Disposed) throw new ObjectDisposedException("PCREngine");
      return new Extractor(bitmap, inverted, orientationAngle, removeGarbage, removeTexture);
    }

    /// <summary>
    /// Returns the black-and-white (1-bit) image the engine makes of a bitmap, black text on white or inverted
    /// </summary>
    public Bitmap Binarize(Bitmap bitmap, bool invert)
    {
      // Always opened without inversion or rotation; inversion is applied only when binarising.
      // The returned bitmap outlives the disposed extractor.
      using (Extractor extractor = CreateExtractor(bitmap, false, 0, false, false))
        return extractor.GetBinarizedBitmap(invert);
    }

    /// <summary>
    /// Copies the black-and-white image of an image document into a 1-bit bitmap, inverted if asked
    /// </summary>
    public static Bitmap ImgDoc2BinBmp(ImageDocument imageDocument, bool invert)
    {
      IImage image = null; IImageModification modification = null; IRegion region = null; IHandle handle = null;
      try
      {
        image = imageDocument.BlackWhiteImage;
        modification = Engine.CreateImageModification();
        // Inverts by adding an invert region that covers the whole image.
        if (invert)
        {
          region = Engine.CreateRegion();
          region.AddRect(0, 0, image.Width, image.Height);
          modification.AddInvertRegion(region);
        }
        handle = image.GetBitmap(modification);
        Bitmap bitmap = Image.FromHbitmap(handle.Handle);
        // The GDI handle carries no resolution, so it is copied from the engine image.
        bitmap.SetResolution(image.XResolution, image.YResolution);
        return bitmap;
      }
      finally
      {
        // Released in reverse order of creation, including when GetBitmap throws.
        if (handle != null) Marshal.ReleaseComObject(handle);
        if (region != null) Marshal.ReleaseComObject(region);
        if (modification != null) Marshal.ReleaseComObject(modification);
        if (image != null) Marshal.ReleaseComObject(image);
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// m_Disposed is tested under the lock, so Dispose twice, or Dispose followed by the finalizer,
    /// decrements the count only once.
    /// </summary>
    private void Dispose(bool disposing)
    {
      lock (s_Sync)
      {
        if (m_Disposed) return;
        m_Disposed = true;
        if (--s_RefCount == 0)
        {
          // The wrappers are released before DeinitializeEngine unloads the engine.
          if (s_LanguageDatabase != null) Marshal.ReleaseComObject(s_LanguageDatabase);
          if (s_Engine != null) Marshal.ReleaseComObject(s_Engine);
          s_LanguageDatabase = null;
          s_Engine = null;
          DeinitializeEngine();
        }
      }
    }
  }
}

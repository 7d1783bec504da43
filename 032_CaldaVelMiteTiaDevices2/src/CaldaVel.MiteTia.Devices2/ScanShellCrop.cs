/*
 * Crops a FastBitmap with a native image routine. The routine is found in a DLL loaded at run time
 * from a folder named by the AccuFillSDKPath app setting, relative to the executable's directory.
 * The image goes in as a GDI bitmap handle; the returned handle is converted back to a managed
 * bitmap in 24 bpp, and the original DPI is restored. On success the caller's reference is
 * replaced and true is returned; load, lookup or call failures are logged and return false.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Windows.Forms;
using CaldaVel.Common.Imaging;
using CaldaVel.Common;
using System.IO;
using System.Drawing.Imaging;

namespace CaldaVel.MiteTia.Devices2
{
    class ScanShellCrop
    {
        /// <summary>
        /// The Win32 flag for LoadLibraryEx that makes the DLL's dependencies resolve from the
        /// DLL's own folder.
        /// </summary>
        public const int LOAD_WITH_ALTERED_SEARCH_PATH = 8;

        #region PreProc functions

        /// <summary>
        /// Matches the native export; it takes an HBITMAP and returns an HBITMAP, and the argument
        /// order must stay as declared.
        /// </summary>
        public delegate IntPtr FrameDetectAndCrop(IntPtr inImage,
                                         Boolean bDrawRes,
                                         Boolean bDoProcess,
                                         Boolean bPassportReader,
                                         Int32 nScannerType,
                                         Int32 nSideProcessed,
                                         float xDPI,
                                         float yDPI);

        /// <summary>
        /// orgImg is passed by ref because on success it is disposed and replaced with the cropped
        /// image.
        /// </summary>
        public static Boolean CropScanShellImage(ref FastBitmap orgImg,
                                           Boolean bDrawRes,
                                           Boolean bDoProcess,
                                           Boolean bPassportReader,
                                           Int32 nScannerType,
                                           Int32 nSideProcessed)
        {
            Bitmap bmp = orgImg.ToBitmap();

            //Bitmap Structure
            float fltXDPI = bmp.HorizontalResolution;
            // The resolution is read before the call, because a bitmap rebuilt from an HBITMAP
            // does not keep it.
            float fltYDPI = bmp.VerticalResolution;
            Rectangle rect = new Rectangle(0, 0, orgImg.Width, orgImg.Height);
            BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, bmp.PixelFormat);
            bmp.UnlockBits(bmpData);
            // Creates a GDI handle for the native call; it must be released with DeleteObject.
            IntPtr ptr = bmp.GetHbitmap();

            try
            {
                string accuFillPath = ConfigurationManager.AppSettings.Get("AccuFillSDKPath");
                // The DLL path is the executable's folder, then the configured sub-path, then the
                // DLL file name.
                string strPathDll = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), accuFillPath, "OCR_PreProc64.dll");

                // The path is absolute, and the flag makes dependencies load from next to
                // OCR_PreProc64.dll.
                IntPtr ptrDll = LoadLibraryEx(strPathDll, IntPtr.Zero, (uint)LOAD_WITH_ALTERED_SEARCH_PATH);
                if (ptrDll == IntPtr.Zero)
                {
                    int error = GetLastError();
                    Log.Error("Failed to crop the image using OcrPreProc crop function, Load dll failed)");
                    return false;
                }

                IntPtr ptrProc = GetProcAddress(ptrDll, "FrameDetectAndCrop");
                if (ptrProc == IntPtr.Zero)
                {
                    Log.Error("Failed to crop the image using OcrPreProc crop function, Failed to find the function  )");
                    FreeLibrary(ptrDll);
                    return false;
                }

                // Wraps the raw export address so it can be called like a managed method.
                FrameDetectAndCrop fnFrameDetectAndCrop = (FrameDetectAndCrop)Marshal.GetDelegateForFunctionPointer(ptrProc, typeof(FrameDetectAndCrop));
                IntPtr ptrOut = fnFrameDetectAndCrop(ptr,
                                                                          bDrawRes,
                                                                          bDoProcess,
                                                                          bPassportReader,
                                                                          nScannerType,
                                                                          nSideProcessed,
                                                                          fltXDPI,
                                                                          fltYDPI);
                // Copies the returned handle into a managed Bitmap.
                Bitmap imgOut = Image.FromHbitmap(ptrOut);
                // Results in any other pixel format are cloned to 24 bpp RGB before being wrapped.
                if (imgOut.PixelFormat != PixelFormat.Format24bppRgb)
                {
                    imgOut = imgOut.Clone(new Rectangle(0, 0, imgOut.Width, imgOut.Height), PixelFormat.Format24bppRgb);
                }
                

                // Frees the input handle, and disposes the old image before the caller's reference
                // is replaced.
                DeleteObject(ptr);
                orgImg.Dispose();
                FastBitmap fb = new FastBitmap(imgOut);
                orgImg = fb;
                // Restores the DPI read at the start.
                orgImg.SetResolution(fltXDPI, fltYDPI);
                FreeLibrary(ptrDll);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to crop the image using OcrPreProc crop function)");
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Releases the GDI handle made by GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Loads the native DLL by full path with the given flags.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);

        /// <summary>
        /// Looks up the export by name; a zero result is treated as failure.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        /// <summary>
        /// Unloads the DLL once the call is done.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll")]
        public static extern int GetLastError();
    }
}

/*
 * Turns WSQ-compressed bytes into a WPF BitmapSource by passing them to a native decoder in
 * WSQDll.dll, which writes image bytes into a managed buffer; BitmapFrame then decodes that buffer
 * through a MemoryStream.
 */
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace RevealID.Utility
{
    class WsqDecoder
    {
        /// <summary>
        /// Cdecl import: the byte arrays pass as pointers, and the ref ints receive the values the
        /// native code writes.
        /// </summary>
        [DllImport("WSQDll.dll", EntryPoint = "WsqDecoder", CallingConvention = CallingConvention.Cdecl)]
        static private extern int NativeWsqDecoder([MarshalAs(UnmanagedType.LPArray)] byte[] wsqData,
                                                   int len,
                                                   [MarshalAs(UnmanagedType.LPArray)] byte[] bmpData,
                                                   ref int width,
                                                   ref int height,
                                                   ref int bitWidth,
                                                   ref int ppi,
                                                   ref int lossyflag);

        public static BitmapSource Decode(byte[] wsqData)
        {
            // The output buffer is 100 times the input size, so a 10,000-byte WSQ input gets a
            // 1,000,000-byte buffer.
            byte[] bmpData = new byte[wsqData.Length * 100];
            int width = 0;
            int height = 0;
            int nBits = 0;
            int ppi = 0;
            int lossyflag = 0;
            int nRetCode = NativeWsqDecoder(wsqData,
                                              wsqData.Length,
                                              bmpData,
                                              ref width,
                                              ref height,
                                              ref nBits,
                                              ref ppi,
                                              ref lossyflag);
            BitmapSource bitmapSource = null;
            // BitmapCacheOption.OnLoad reads the whole image during Create, so the stream can be
            // disposed when the using block ends.
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(bmpData))
                bitmapSource = BitmapFrame.Create(ms,
                                                    BitmapCreateOptions.None,
                                                    BitmapCacheOption.OnLoad);
            return bitmapSource;
        }
    }
}

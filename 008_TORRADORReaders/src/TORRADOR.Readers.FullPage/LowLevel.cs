using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace TORRADOR.Readers.FullPage
{
    namespace LowLevel
    {
        #region Delegates
        /// <summary>
        /// Callback for data read from the Data File Process Engine.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DataDelegate(IntPtr aParam, Int32 aSequenceNum, DataFormat aDataType, Int32 aDataLen, IntPtr aDataPtr);
        /// <summary>
        /// Callback for Events that occur in the reader.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void EventDelegate(IntPtr aParam, EventCode aEventType);
        /// <summary>
        /// Callback to skip data file plugins. Return false to not skip (default), or true to skip. Only applies when
        /// skipping the data file plugin order.
        /// Overrides the TORRADORReader_SkipPluginCallback if it is set.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public delegate bool SkipPluginDelegate(IntPtr aParam, [MarshalAs(UnmanagedType.LPStr)] string aPluginName);

        /// <summary>
        /// Callback to validate the location of the document. Return false to not skip (default), or true to
        /// skip.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public delegate bool ValidateDocPositionDelegate(IntPtr aParam, IntPtr aImageData);

        /// <summary>
        /// Callback for the document detection callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public delegate bool ReaderDocumentDetectionDelegate(IntPtr aParam, ReaderDocumentDetection aReaderDocumentDetection);
        /// <summary>
        /// Callback that occurs when the chip is removed during an extraction of RF data.
        /// Any cached data extracted up to that point in time has been nulled.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BacDelegate(IntPtr aParam, Int32 aSequenceNum, Int32 aCodelineBufferLen, IntPtr aCodelineBuffer, [MarshalAs(UnmanagedType.I1)] ref bool aChipRemovedFromField);
        #endregion
    }
}

/*
 * These methods drive a document reader through a native library: locating a document on the
 * window, querying RF chip status, loading barcode plugins, and handling the callbacks the library
 * invokes. Most data callbacks recover a managed parameter object from the GCHandle passed in as
 * aParam and write their results into it, so the calling code reads those results after the native
 * call returns. The status queries do the reverse: they allocate the handle, pass it down, and
 * free it afterwards. OnCameraDetectDocument moves the reader between InsertDetect and
 * RemoveDetect under lock(this), and releases that lock while it raises the inserted and removed
 * events. Each callback catches and logs its own exceptions.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Threading;
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Management;

namespace CaldaVel.MiteTia.Devices2
{
  internal sealed partial class TORRADORReader : DocumentReaderImpl
  {
    /// <summary>
    /// Runs the native locate call at most twice and returns whether a document was found. A
    /// cancelled or failed status ends the loop at once. A successful call that finds nothing gets
    /// one more try. The located boxes are written by ref straight into m_DocumentPosition and
    /// m_DocumentPositionSide2.
    /// </summary>
    private bool GetDocumentPresent()
    {
      Log.Debug("TORRADORReader:  Entering GetDocumentPresent");
      Stopwatch sw = Stopwatch.StartNew();
      bool aDocFound = false;

      // aDocFound is declared outside the loop, so the second try starts from the first call's
      // value, which is false because the loop only continues when nothing was found.
      for (int nTry = 0; nTry < 2; nTry++)
      {
        bool aIsMoreData = false;
        bool aDarkObjectFound = false;
        TORRADORReaderLowLevel.TORRADORReaderErrorCode aStatus = TORRADORReaderErrorCode.NO_ERROR_OCCURRED;
        var locateDocPos = true;

        if (m_Settings.UseHRCrop)
        {
          if (m_UseHiResDeviceCropping)
          {
            // this clears the result cache, forcing the code to search the finder region for a document
            m_DocumentPosition = TORRADORReaderLowLevel.Box.Empty;
            m_DocumentPositionSide2 = TORRADORReaderLowLevel.Box.Empty;
          }
          // locateDocPos is false only when UseHRCrop and m_UseHiResDeviceCropping are both set.
          // For example, UseHRCrop true with hi-res cropping false gives true, and UseHRCrop false
          // leaves the initial true.
          locateDocPos = !m_UseHiResDeviceCropping;
        }

        Log.Debug(" locateDocPos = {0}", locateDocPos);

        // Cropping is always requested for both the single-sided and the two-sided locate call.
        bool aCropping = true;

        // Double-sided hardware calls InsertDocument first and then the two-sided locate, which
        // fills both side boxes. Single-sided hardware fills only m_DocumentPosition.
        if (m_HardwareConfig.puIsDoubleSidedImage)
        {
          TORRADORReaderImport.InsertDocument();
          aStatus = TORRADORReaderImport.LocateDocumentTwoSidedEx(
          m_HardwareConfig.puHasUV,
           false,
          ref m_DocumentPosition, ref m_DocumentPositionSide2,
          ref aDocFound,
          ref m_ReaderSettings.puCameraSettings,
          ref m_ReaderSettings.puOcrUserSettings,
          ref m_ReaderSettings.puDocDetectSettings,
          aCropping,
          null,
          ref m_ReaderSettings.puDocumentPositionSettings, ref m_ReaderSettings.puDocumentPositionSettingsSide2,
          ref m_ReaderSettings.puImageSettings,
          IntPtr.Zero/*MRZ callback param*/,
          locateDocPos,
          true/*insert a document*/,
          ref aDarkObjectFound);
        }
        else
        {
          aStatus = TORRADORReaderImport.LocateDocumentEx(
              m_HardwareConfig.puHasUV,
               false,
              ref m_DocumentPosition,
              ref aDocFound,
              ref m_ReaderSettings.puCameraSettings,
              ref m_ReaderSettings.puOcrUserSettings,
              ref m_ReaderSettings.puDocDetectSettings,
              aCropping,
              null,
              ref m_ReaderSettings.puDocumentPositionSettings,
              ref m_ReaderSettings.puImageSettings,
              IntPtr.Zero/*MRZ callback param*/,
              locateDocPos,
              ref aDarkObjectFound);
        }

        // Cancellation leaves the loop without logging, so the result is whatever aDocFound the
        // native call left.
        if (aStatus == TORRADORReaderLowLevel.TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED)
        {
          break;
        }
        else if (aStatus == TORRADORReaderLowLevel.TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
        {
          if (aDocFound)
          {
            // DocumentInReader is only ever set to true here. This method never clears it when no
            // document is found.
            DocumentInReader = aDocFound;
            if (m_HardwareConfig.puIsDoubleSidedImage)
            {
              Log.Debug("TORRADORReader:  LocateDocumentTwoSidedEx complete, aDocFound = {0}, aDocPosition = [ave:{1:F6}, hgt:{2}, left:{3}, top:{4}, wdt:{5}], aDocPositionSide2 = [ave:{6:F6}, hgt:{7}, left:{8}, top:{9}, wdt:{10}], darkObjectFound = {11}",
                aDocFound,
                m_DocumentPosition.ave, m_DocumentPosition.hgt, m_DocumentPosition.left, m_DocumentPosition.top, m_DocumentPosition.wdt,
                m_DocumentPositionSide2.ave, m_DocumentPositionSide2.hgt, m_DocumentPositionSide2.left, m_DocumentPositionSide2.top, m_DocumentPositionSide2.wdt,
                aDarkObjectFound);
            }
            else
            {
              Log.Debug("TORRADORReader:  LocateDocumentEx complete, aDocFound = {0}, aDocPosition = [ave:{1:F6}, hgt:{2}, left:{3}, top:{4}, wdt:{5}], darkObjectFound = {6}",
                aDocFound,
                m_DocumentPosition.ave, m_DocumentPosition.hgt, m_DocumentPosition.left, m_DocumentPosition.top, m_DocumentPosition.wdt,
                aDarkObjectFound);
            }
            break; // Doc found and position locked in
          }
          continue; // No doc found so retry
        }
        else
        {
          // Errors are logged as warnings and are not retried. The second try is reserved for a
          // successful call that saw no document.
          if (m_HardwareConfig.puIsDoubleSidedImage)
          {
            Log.Warning("TORRADORReader:  LocateDocumentTwoSidedEx, error = {0}", aStatus);
          }
          else
          {
            Log.Warning("TORRADORReader:  LocateDocumentEx, error = {0}", aStatus);
          }
          break;
        }
      }

      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting GetDocumentPresent, found = {0}, elapsed = {1} ms", aDocFound, sw.ElapsedMilliseconds);
      return aDocFound;
    }

    /// <summary>
    /// Allocates a GCHandle to a fresh RFStatus and passes it as the callback parameter, so the
    /// shared m_RFGetStatusDelegate can reach this particular object. The method returns whatever
    /// rfStatus.Value holds after the call, including on error or cancel. The handle is freed in
    /// finally, so it must not be used after the native call returns.
    /// </summary>
    private TORRADORReaderLowLevel.TRISTATE GetSACStatus()
    {
      Log.Debug("TORRADORReader:  Entering GetSACStatus");
      var sw = Stopwatch.StartNew();
      RFStatus rfStatus = new RFStatus();
      GCHandle hnd = GCHandle.Alloc(rfStatus);

      try
      {
        TORRADORReaderErrorCode aStatus = TORRADORReaderImport.RFGetSACStatus(true, m_RFGetStatusDelegate, (IntPtr)hnd, 0, null);

        // Success and cancellation pass silently. ERROR_RF_BAC_FAILURE is logged only at info
        // level, and every other code as a warning.
        if (aStatus != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED && aStatus != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
        {
          if (aStatus == TORRADORReaderErrorCode.ERROR_RF_BAC_FAILURE)
          {
            Log.Info("TORRADORReader:  RFGetSACStatus, error = {0}", aStatus);
          }
          else
          {
            Log.Warning("TORRADORReader:  RFGetSACStatus, error = {0}", aStatus);
          }
        }
        return rfStatus.Value;
      }
      finally
      {
        hnd.Free();
        sw.Stop();
        Log.Debug("TORRADORReader:  Exiting GetSACStatus, elapsed = {0} ms", sw.ElapsedMilliseconds);
      }
    }

    /// <summary>
    /// Uses the same handle-and-delegate pattern as GetSACStatus, but every failure except
    /// cancellation is logged as a warning.
    /// </summary>
    private TORRADORReaderLowLevel.TRISTATE GetTerminalAuthenticationStatus()
    {
      Log.Debug("TORRADORReader:  Entering GetTerminalAuthenticationStatus");
      var sw = Stopwatch.StartNew();
      RFStatus rfStatus = new RFStatus();
      GCHandle hnd = GCHandle.Alloc(rfStatus);

      try
      {
        TORRADORReaderErrorCode aStatus = TORRADORReaderImport.RFGetTerminalAuthenticationStatus(true, m_RFGetStatusDelegate, (IntPtr)hnd, 0, null);

        if (aStatus != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED && aStatus != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
        {
          Log.Warning("TORRADORReader:  RFGetTerminalAuthenticationStatus, error = {0}", aStatus);
        }
        return rfStatus.Value;
      }
      finally
      {
        hnd.Free();
        sw.Stop();
        Log.Debug("TORRADORReader:  Exiting GetTerminalAuthenticationStatus, elapsed = {0} ms", sw.ElapsedMilliseconds);
      }
    }

    /// <summary>
    /// Builds the plugin path in the plugin directory and the ini path in the reader directory. For
    /// example, name "codes.dll" gives "#codes.ini" under the reader directory. The native load
    /// fills decoder.Handle by ref. Any non-success code throws, and the finally still logs the
    /// elapsed time.
    /// </summary>
    private BarcodeDecoder LoadBarcodePlugin(string name)
    {
      Log.Debug("TORRADORReader:  Entering LoadBarcodePlugin({0})", name);
      var sw = Stopwatch.StartNew();

      try
      {
        string rdrDir = TORRADORReaderImport.GetReaderDir();
        string pluginDir = TORRADORReaderImport.GetPluginDir();
        string plugin = Path.Combine(pluginDir, name);
        string pluginIni = Path.Combine(rdrDir, "#" + Path.ChangeExtension(name, ".ini"));
        BarcodeDecoder decoder = new BarcodeDecoder();

        decoder.Name = name;
        TORRADORReaderErrorCode rc = TORRADORReaderImport.ImagePluginLoad(plugin, pluginIni, ref decoder.Handle, rdrDir);
        if (rc != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
        {
          throw new CaldaVelException("TORRADORReader:  ImagePluginLoad, error = {0}", rc);
        }
        return decoder;
      }
      finally
      {
        sw.Stop();
        Log.Debug("TORRADORReader:  Exiting LoadBarcodePlugin, elapsed = {0} ms", sw.ElapsedMilliseconds);
      }
    }

    /// <summary>
    /// Runs entirely under lock(this). The lock serialises these events with other code that locks
    /// the reader, and keeps each state check and transition consistent.
    /// </summary>
    private void OnCameraDetectDocument(IntPtr aParam, TORRADORReaderEventCode aEventType)
    {
      Log.Debug("TORRADORReader:  Entering OnCameraDetectDocument({0})", aEventType);
      var sw = Stopwatch.StartNew();

      lock (this)
      {
        try
        {
          switch (aEventType)
          {
            case TORRADORReaderLowLevel.TORRADORReaderEventCode.DOC_ON_WINDOW:

              if (IsReaderState(DocumentReaderState.InsertDetect))
              {
                // Releasing the monitor lets event handlers take the reader lock from any thread
                // without deadlocking. Re-entering in finally keeps the lock statement's own exit
                // balanced even if a handler throws.
                Monitor.Exit(this);

                try
                {
                  FireDocumentInsertedEvent();
                }
                finally
                {
                  Monitor.Enter(this);
                }

                // State is checked again because it may have changed while the lock was released
                // during the event.
                if (AutoDocumentDetect && IsReaderState(DocumentReaderState.InsertDetect))
                {
                  SetReaderState(DocumentReaderState.InsertDetect, DocumentReaderState.RemoveDetect);
                }
              }
              else
              {
                Log.Warning("TORRADORReader:  Document inserted while reader state is [{0}]", ReaderState);

                // An insert arriving while the state is already RemoveDetect restarts detection on
                // the device worker instead of running it inside this callback.
                if (AutoDocumentDetect && IsReaderState(DocumentReaderState.RemoveDetect))
                {
                  // Restart the auto document detect
                  m_DeviceWorker.QueueTask(new Action(DetectDocument));
                }
              }
              break;

            case TORRADORReaderLowLevel.TORRADORReaderEventCode.DOC_REMOVED:

              if (IsReaderState(DocumentReaderState.RemoveDetect))
              {
                // A failed queue cancel is only logged, and removal handling continues.
                var aStatus = TORRADORReaderImport.CameraCancelQueue();
                if (aStatus != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                {
                  Log.Warning("TORRADORReader:  CameraCancelQueue, error = {0}", aStatus);
                }

                // Take a background image
                if (!m_Settings.Cropping.UseDevice && !IsDocumentTx)
                {
                  m_DeviceWorker.QueueTask(new Action(CaptureBackgroundImage));
                }

                Monitor.Exit(this);

                try
                {
                  FireDocumentRemovedEvent();
                }
                finally
                {
                  Monitor.Enter(this);
                }

                // The return to InsertDetect happens only in auto-detect mode and only if a
                // handler did not change the state meanwhile.
                if (AutoDocumentDetect && IsReaderState(DocumentReaderState.RemoveDetect))
                {
                  SetReaderState(DocumentReaderState.RemoveDetect, DocumentReaderState.InsertDetect);
                }
              }
              else
              {
                Log.Warning("TORRADORReader:  Document removed while reader state is [{0}]", ReaderState);
              }
              break;
          }
        }
        catch (Exception e)
        {
          // The exception is logged and swallowed, so it never leaves the callback. The lock is
          // still released by the lock statement.
          Log.Warning(e, "TORRADORReader:  OnCameraDetectDocument error");
        }
      }

      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnCameraDetectDocument, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// Only DF_IMAGE data is kept. The raw data pointer is stored without copying and aDataLen is
    /// not used, so the image lives in memory the native side provides.
    /// </summary>
    private void OnCameraTakeSnapshot(IntPtr aParam, int aSequenceNum, TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnCameraTakeSnapshot({0})", aDataType);
      var sw = Stopwatch.StartNew();

      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_IMAGE)
        {
          var args = (CameraTakeSnapshotParam)((GCHandle)aParam).Target;
          args.Image = aDataPtr;
        }
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnCameraTakeSnapshot error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnCameraTakeSnapshot, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// Only USB and scanner device errors act, and every other code is just logged on entry.
    /// </summary>
    private void OnDeviceError(TORRADORReaderErrorCode aErrorCode, string aErrorMessage, IntPtr aParam)
    {
      Log.Debug("TORRADORReader:  Entering OnDeviceError({0})", aErrorCode);
      var sw = Stopwatch.StartNew();

      try
      {
        switch (aErrorCode)
        {
          case TORRADORReaderErrorCode.ERROR_USB_DEVICE_ERROR:
          case TORRADORReaderErrorCode.ERROR_SCANNER_DEVICE_ERROR:

            // Close is run on a thread-pool thread rather than inside the callback. When that
            // thread runs, it checks m_DeviceClosing and IsOpen so that a close already in
            // progress or finished is not repeated.
            ThreadPool.QueueUserWorkItem((state) =>
            {
              if (!m_DeviceClosing && IsOpen)
              {
                Close();
              }
            }, aErrorMessage);
            break;
        }
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnDeviceError error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnDeviceError, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    private void OnDeviceWarning(TORRADORReaderWarningCode aWarningCode, string aWarningMsg, IntPtr aCallbackParam)
    {
      Log.Debug("TORRADORReader:  Entering OnDeviceWarning({0})", aWarningCode);
      var sw = Stopwatch.StartNew();

      try
      {
        // Only the message text is logged as a warning. The warning code appears only in the debug
        // entry line.
        Log.Warning("TORRADORReader: {0}", aWarningMsg);
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnDeviceWarning error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnDeviceWarning, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// Handles one decoded barcode per call. Only non-empty DF_BINARYDATA is read; it is marshalled
    /// into TORRADORReaderPluginData and mapped to a DocumentBarcodeType, with any unlisted plugin
    /// ID becoming Unknown.
    /// </summary>
    private void OnImagePluginBarcodeDecode(IntPtr aParam, int aSequenceNum, TORRADORReaderLowLevel.TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnImagePluginBarcodeDecode({0})", aDataType);
      var sw = Stopwatch.StartNew();

      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_BINARYDATA && aDataLen > 0)
        {
          GCHandle hnd = (GCHandle)aParam;
          ImagePluginBarcodeDecodeParam args = (ImagePluginBarcodeDecodeParam)hnd.Target;
          TORRADORReaderPluginData plugin = (TORRADORReaderPluginData)Marshal.PtrToStructure(aDataPtr, typeof(TORRADORReaderPluginData));
          DocumentBarcodeType type;

          switch (plugin.puFeatureTypeID)
          {
            case TORRADORPluginID.TORRADOR_PID_1DBarcode_Codabar:
              type = DocumentBarcodeType.Codabar;
              break;
            case TORRADORPluginID.TORRADOR_PID_1DBarcode_Code128:
              type = DocumentBarcodeType.Code128;
              break;
            case TORRADORPluginID.TORRADOR_PID_1DBarcode_Code3Of9:
              type = DocumentBarcodeType.Code39;
              break;
            case TORRADORPluginID.TORRADOR_PID_1DBarcode_Code93:
              type = DocumentBarcodeType.Code93;
              break;
            case TORRADORPluginID.TORRADOR_PID_1DBarcode_IATA2Of5:
              type = DocumentBarcodeType.IATA2of5;
              break;
            case TORRADORPluginID.TORRADOR_PID_1DBarcode_Industrial2Of5:
              type = DocumentBarcodeType.Industrial2of5;
              break;
            case TORRADORPluginID.TORRADOR_PID_1DBarcode_Interleaved2Of5:
              type = DocumentBarcodeType.Interleaved2of5;
              break;
            case TORRADORPluginID.TORRADOR_PID_1DBarcode_UPC_EAN:
              type = DocumentBarcodeType.Code972;
              break;
            case TORRADORPluginID.TORRADOR_PID_2DBarcode_AztecCode:
              type = DocumentBarcodeType.Aztec;
              break;
            case TORRADORPluginID.TORRADOR_PID_2DBarcode_DataMatrix:
              type = DocumentBarcodeType.DataMatrix;
              break;
            case TORRADORPluginID.TORRADOR_PID_2DBarcode_PDF417:
              type = DocumentBarcodeType.PDF417;
              break;
            case TORRADORPluginID.TORRADOR_PID_2DBarcode_QRCode:
              type = DocumentBarcodeType.QRCode;
              break;
            default:
              type = DocumentBarcodeType.Unknown;
              break;
          }

          TORRADORReaderLowLevel.TORRADORRegion region = plugin.puFeatureRegion;
          // The four region corners are taken in the order top-left, bottom-left, bottom-right,
          // top-right.
          Point[] points = new Point[]
{
                new Point(region.puTopLeft_X, region.puTopLeft_Y),
                new Point(region.puBottomLeft_X, region.puBottomLeft_Y),
                new Point(region.puBottomRight_X, region.puBottomRight_Y),
                new Point(region.puTopRight_X, region.puTopRight_Y),
};
          // Each dimension is the Euclidean distance between consecutive corners in that array.
          // For example, corners (10,10) and (13,14) give sqrt(9 + 16) = 5.
          double width = Math.Sqrt(Math.Pow(points[1].X - points[0].X, 2) + Math.Pow(points[1].Y - points[0].Y, 2));
          double height = Math.Sqrt(Math.Pow(points[2].X - points[1].X, 2) + Math.Pow(points[2].Y - points[1].Y, 2));
          SizeF size = new SizeF((float)width, (float)height);
          // args.Side tags the barcode with the side the caller set. Each callback appends to
          // args.Barcodes, so several barcodes collect in one list.
          BarcodeData barcode = new BarcodeData(args.Side, type, size, plugin.puData);

          args.Barcodes.Add(barcode);

          Log.Debug("TORRADORReader:  Barcode found, Type = {0}, Size = {1}, Length = {2} bytes", type, size, plugin.puData.Length);
        }
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnImagePluginBarcodeDecode error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnImagePluginBarcodeDecode, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// The first DF_IMAGE pointer fills Image and the second fills RearImage, and any later images
    /// are ignored. Both fields must start as IntPtr.Zero for the slots to fill. The pointers are
    /// stored without copying.
    /// </summary>
    private void OnImagePostProcessImage(IntPtr aParam, int aSequenceNum, TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnImagePostProcessImage({0})", aDataType);
      var sw = Stopwatch.StartNew();

      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_IMAGE)
        {
          GCHandle hnd = (GCHandle)aParam;
          ImagePostProcessImageParam args = (ImagePostProcessImageParam)hnd.Target;

          if (args.Image == IntPtr.Zero)
          {
            args.Image = aDataPtr;
          }
          else if (args.RearImage == IntPtr.Zero)
          {
            args.RearImage = aDataPtr;
          }
        }
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnImagePostProcessImage error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnImagePostProcessImage, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// Handles codeline text from the image. Only DF_STRING with a positive length is read, and
    /// args.Lines is left unchanged in every other case.
    /// </summary>
    private void OnImageReadCodeline(IntPtr aParam, int aSequenceNum, TORRADORReaderLowLevel.TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnImageReadCodeline({0})", aDataType);
      var sw = Stopwatch.StartNew();

      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_STRING)
        {
          GCHandle hnd = (GCHandle)aParam;
          ImageReadCodeLineParam args = (ImageReadCodeLineParam)hnd.Target;

          if (aDataLen > 0)
          {
            byte[] data = new byte[aDataLen];

            Marshal.Copy(aDataPtr, data, 0, aDataLen);

            // length is the index of the first zero byte. When there is no terminator it is -1,
            // and a leading zero gives 0; both skip parsing.
            int length = System.Array.IndexOf(data, (byte)0);

            if (length > 0)
            {
              // Both searches and the decoded text cover the first length - 1 bytes. For example,
              // bytes A, B, \n, C, D, 0 give length 5 and decode "AB\nC". If either marker is
              // found, Lines keeps its previous value.
              if (System.Array.IndexOf(data, Convert.ToByte('*'), 0, length - 1) == -1 && System.Array.IndexOf(data, Convert.ToByte('^'), 0, length - 1) == -1)  // filter out the OCR codes
              {
                var actual = data.Take(length - 1).ToArray();

                // RemoveEmptyEntries stops a \r\n pair from producing a blank line between two
                // lines of text.
                args.Lines = Encoding.ASCII.GetString(actual).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnImageReadCodeline error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnImageReadCodeline, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// The value arrives as ASCII digits padded with NULs. After trimming, Convert.ToInt32 parses
    /// it. Empty or non-numeric text throws, and the catch below swallows that, leaving AirBaudRate
    /// as it was.
    /// </summary>
    private void OnRFGetAirBaudRate(IntPtr aParam, int aSequenceNum, TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnRFGetAirBaudRate({0})", aDataType);
      var sw = Stopwatch.StartNew();

      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_BINARYDATA && aDataLen > 0)
        {
          GCHandle hnd = (GCHandle)aParam;
          RFOpenParam args = (RFOpenParam)hnd.Target;
          byte[] data = new byte[aDataLen];

          Marshal.Copy(aDataPtr, data, 0, aDataLen);
          args.AirBaudRate = Convert.ToInt32(Encoding.ASCII.GetString(data).Trim('\0'));
        }
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnRFGetAirBaudRate error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnRFGetAirBaudRate, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// Fills ChipId on the same RFOpenParam type as the baud rate, using the same ASCII decode and
    /// NUL trim but without numeric parsing.
    /// </summary>
    private void OnRFGetChipId(IntPtr aParam, int aSequenceNum, TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnRFGetChipId({0})", aDataType);
      var sw = Stopwatch.StartNew();

      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_BINARYDATA && aDataLen > 0)
        {
          GCHandle hnd = (GCHandle)aParam;
          RFOpenParam args = (RFOpenParam)hnd.Target;
          byte[] data = new byte[aDataLen];

          Marshal.Copy(aDataPtr, data, 0, aDataLen);
          args.ChipId = Encoding.ASCII.GetString(data).Trim('\0');
        }
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnRFGetChipId error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnRFGetChipId, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// Each call allocates a new array and copies the whole block, so a later callback replaces
    /// earlier data instead of appending to it. Empty or non-binary data leaves Data untouched.
    /// </summary>
    private void OnRFGetFile(IntPtr aParam, int aSequenceNum, TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnRFGetFile({0})", aDataType);
      var sw = Stopwatch.StartNew();

      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_BINARYDATA && aDataLen > 0)
        {
          GCHandle hnd = (GCHandle)aParam;
          RFGetFileParam args = (RFGetFileParam)hnd.Target;

          args.Data = new byte[aDataLen];
          Marshal.Copy(aDataPtr, args.Data, 0, aDataLen);
        }
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnRFGetFile error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnRFGetFile, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }

    /// <summary>
    /// Marshals a SmartCardReaderInfo from the data pointer and joins its name and index with a
    /// slash. For example, name X and index 2 give "X/2".
    /// </summary>
    private void OnRFGetReaderInfo(IntPtr aParam, int aSequenceNum, TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnRFGetReaderInfo({0})", aDataType);
      var sw = Stopwatch.StartNew();

      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_BINARYDATA && aDataLen > 0)
        {
          GCHandle hnd = (GCHandle)aParam;
          RFGetReaderInfoParam args = (RFGetReaderInfoParam)hnd.Target;
          SmartCardReaderInfo info = (SmartCardReaderInfo)Marshal.PtrToStructure(aDataPtr, typeof(SmartCardReaderInfo));

          args.Name = string.Format("{0}/{1}", info.puReaderName, info.puReaderIndex);
        }
      }
      catch (Exception e)
      {
        Log.Warning(e, "TORRADORReader:  OnRFGetReaderInfo error");
      }
      sw.Stop();
      Log.Debug("TORRADORReader:  Exiting OnRFGetReaderInfo, elapsed = {0} ms", sw.ElapsedMilliseconds);
    }
  }
}

/*
 * Handles callbacks from the native reader library and the per-document work that runs on them. RF
 * status, validation-code and open callbacks receive a GCHandle pointer to a managed state object
 * and copy the native result into it. OpenContactlessChip opens the chip, trying ePassport first
 * and eDL second. The polling handler closes the reader once its serial number no longer matches
 * the single connected scanner. The two image routines post-process raw captures for barcode
 * decoding or for image and MRZ output, sharing m_DocumentPosition, m_ReaderSettings and the
 * native image cleanup.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Threading;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace CaldaVel.MiteTia.Devices2
{
  internal sealed partial class TORRADORReader : DocumentReaderImpl
  {
    #region Methods

    /// <summary>
    /// Callback for an RF status query. aParam is the IntPtr of a GCHandle whose target must be an
    /// RFStatus. If fewer than four bytes arrive, BitConverter.ToInt32 throws, the exception is
    /// logged as a warning, and Value keeps its previous contents.
    /// </summary>
    private void OnRFGetStatus(IntPtr aParam, int aSequenceNum, TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnRFGetStatus({0})", aDataType);
      var watch = Stopwatch.StartNew();
      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_BINARYDATA && aDataLen > 0)
        {
          // A handle whose target is not an RFStatus makes this cast throw. The catch below logs
          // it, so no exception reaches the native caller.
          var status = (RFStatus)GCHandle.FromIntPtr(aParam).Target;
          var data = new byte[aDataLen];
          // The native buffer is copied into a managed array before decoding, so nothing here
          // keeps aDataPtr after the callback returns.
          Marshal.Copy(aDataPtr, data, 0, aDataLen);
          status.Value = (TRISTATE)BitConverter.ToInt32(data, 0);
        }
      }
      catch (Exception ex)
      {
        Log.Warning(ex, "TORRADORReader:  OnRFGetStatus error");
      }
      watch.Stop();
      Log.Debug("TORRADORReader:  Exiting OnRFGetStatus, elapsed = {0} ms", watch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Same pattern as OnRFGetStatus. The first four bytes are read as an Int32 and cast to
    /// TORRADORReaderValidationCode on the RFValidationCode behind aParam.
    /// </summary>
    private void OnRFGetValidationCode(IntPtr aParam, int aSequenceNum, TORRADORReaderDataFormat aDataType, int aDataLen, IntPtr aDataPtr)
    {
      Log.Debug("TORRADORReader:  Entering OnRFGetValidationCode({0})", aDataType);
      var watch = Stopwatch.StartNew();
      try
      {
        if (aDataType == TORRADORReaderDataFormat.DF_BINARYDATA && aDataLen > 0)
        {
          var status = (RFValidationCode)GCHandle.FromIntPtr(aParam).Target;
          var data = new byte[aDataLen];
          Marshal.Copy(aDataPtr, data, 0, aDataLen);
          status.Value = (TORRADORReaderValidationCode)BitConverter.ToInt32(data, 0);
        }
      }
      catch (Exception ex)
      {
        Log.Warning(ex, "TORRADORReader:  OnRFGetValidationCode error");
      }
      watch.Stop();
      Log.Debug("TORRADORReader:  Exiting OnRFGetValidationCode, elapsed = {0} ms", watch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Records the event code in the RFOpenParam behind aParam. OpenContactlessChip reads that
    /// Result after RFOpenEx or RFSelectApplication returns and only marks the chip open on
    /// RF_APPLICATION_OPENED_SUCCESSFULLY.
    /// </summary>
    private void OnRFOpen(IntPtr aParam, TORRADORReaderEventCode aEventType)
    {
      Log.Debug("TORRADORReader:  Entering OnRFOpen({0})", aEventType);
      var watch = Stopwatch.StartNew();
      try
      {
        var p = (RFOpenParam)GCHandle.FromIntPtr(aParam).Target;
        p.Result = aEventType;
      }
      catch (Exception ex)
      {
        Log.Warning(ex, "TORRADORReader:  OnRFOpen error");
      }
      watch.Stop();
      Log.Debug("TORRADORReader:  Exiting OnRFOpen, elapsed = {0} ms", watch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Supplies the access key when the chip asks for a password. On the first request it raises
    /// DataAccessKeyRequired and blocks for up to 10 seconds waiting for m_DataAccessKeyEvent. If a
    /// non-empty key arrives, it fills only puFullMRZ, selects PASSWORD_MRZ and returns true. Later
    /// requests return false; while the chip is open they only raise the event again.
    /// </summary>
    private bool OnRFPassword(IntPtr aParam, int aSequenceNum, ref RFAccessControlPasswords aPasswordsInOut,
      AllowedPasswordMethods aAllowedPasswordMethods, ref AccessControlPasswordMethod aPasswordMethodOut,
      ref bool aChipRemovedFromFieldOut)
    {
      Log.Debug("TORRADORReader:  Entering OnRFPassword({0})", aPasswordMethodOut);
      var watch = Stopwatch.StartNew();
      var retVal = false;
      try
      {
        if (!m_DataAccessKeyRequested)
        {
          FireExternalInputRequiredEvent(new ExternalInputRequiredEventArgs(this, ExternalInputType.DataAccessKeyRequired));
          // Returns false here on a timeout or on a null or empty key. In that case the password
          // fields are left untouched and retVal stays false.
          if (m_DataAccessKeyEvent.WaitOne(TimeSpan.FromSeconds(10), false) && !string.IsNullOrEmpty(m_DataAccessKey))
          {
            aPasswordMethodOut = AccessControlPasswordMethod.PASSWORD_MRZ;
            aPasswordsInOut.puCardAccessNumber = string.Empty;
            aPasswordsInOut.puDateOfBirth = string.Empty;
            aPasswordsInOut.puDateOfExpiry = string.Empty;
            aPasswordsInOut.puDocNumber = string.Empty;
            aPasswordsInOut.puFullMRZ = m_DataAccessKey;
            retVal = true;
            // The key is cleared once it has been handed over, so a later open cannot reuse it
            // without a new value being supplied.
            m_DataAccessKey = null;
          }
          // Set whether or not a key arrived, so later password requests never wait the 10 seconds
          // again.
          m_DataAccessKeyRequested = true;
          Log.Debug("TORRADORReader:  OnRFPassword, received = {0}", retVal);
        }
        else if (m_ContactlessChipOpen)
        {
          FireExternalInputRequiredEvent(new ExternalInputRequiredEventArgs(this, ExternalInputType.DataAccessKeyRequired));
        }
      }
      catch (Exception ex)
      {
        Log.Warning(ex, "TORRADORReader:  OnRFPassword error");
      }
      watch.Stop();
      Log.Debug("TORRADORReader:  Exiting OnRFPassword, elapsed = {0} ms", watch.ElapsedMilliseconds);
      return retVal;
    }

    /// <summary>
    /// Opens the contactless chip and sets m_ContactlessChipOpen and _ContactlessChipEncStandard on
    /// success. It first tries the ePassport application with RFOpenEx. After a chip-authentication
    /// or select-application failure it tries eDL with RFSelectApplication. Success needs both a
    /// NO_ERROR_OCCURRED return and the open callback reporting RF_APPLICATION_OPENED_SUCCESSFULLY.
    /// </summary>
    private void OpenContactlessChip()
    {
      if (IsDocumentCanceled)
        return;

      Log.Debug("TORRADORReader:  Entering OpenContactlessChip");
      var watch = Stopwatch.StartNew();
      var rfOpenParam = new RFOpenParam();
      // A normal handle keeps rfOpenParam reachable and gives the IntPtr that the callbacks turn
      // back into the object. It is freed in the finally block, so any callback using it must run
      // before the native calls return.
      var gch = GCHandle.Alloc(rfOpenParam);
      eIDAuxiliaryData aad = new();
      eIDRestrictedIdentificationData rid = new();
      try
      {
        var rfps = m_ReaderSettings.puRFIDSettings.puRFProcessSettings;
        // Passes m_DataAccessKey as well as the antenna mode, APDU retry count, baud rate and LDS
        // selection from the RF process settings. aad and rid are passed by ref into this call and
        // into the eDL retry.
        var err = TORRADORReaderImport.RFOpenEx(true, m_DataAccessKey, rfps.puAntennaMode, rfps.puMaxAPDUAttempts, rfps.puDefaultChipBaudRate,
          rfps.puSelectLDSApplication, m_RFOpenDelegate, GCHandle.ToIntPtr(gch), null, m_ContactlessChipReaderIndex, PASSPORT_APPLICATION.EPASSPORT,
          ref aad, ref rid);
        // A cancelled open skips everything, including the failure logging below.
        if (err != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED)
        {
          if (err == TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
          {
            if (rfOpenParam.Result == TORRADORReaderEventCode.RF_APPLICATION_OPENED_SUCCESSFULLY)
            {
              _ContactlessChipEncStandard = CaldaVel.MiteTia.Common.ChipEncodingStandard.ePassport;
              m_ContactlessChipOpen = true;
            }
            else
              Log.Debug("TORRADORReader:  RFOpen complete, Result = {0}", rfOpenParam.Result);
          }
          else if (err == TORRADORReaderErrorCode.ERROR_RF_CHIP_AUTHENTICATION_FAILED || err == TORRADORReaderErrorCode.ERROR_RF_SELECT_APP_FAILED)
          {
            // The eDL attempt reuses the same rfOpenParam, so its Result is overwritten by this
            // call's callback. If this call returns an error, err keeps that error for the warning
            // at the end.
            err = TORRADORReaderImport.RFSelectApplication(true, m_RFOpenDelegate, GCHandle.ToIntPtr(gch), null, m_ContactlessChipReaderIndex, PASSPORT_APPLICATION.EDL, ref aad, ref rid);
            if (err == TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
            {
              if (rfOpenParam.Result == TORRADORReaderEventCode.RF_APPLICATION_OPENED_SUCCESSFULLY)
              {
                _ContactlessChipEncStandard = CaldaVel.MiteTia.Common.ChipEncodingStandard.eDL;
                m_ContactlessChipOpen = true;
              }
              else
                Log.Debug("TORRADORReader:  RFOpen complete, Result = {0}", rfOpenParam.Result);
            }
          }

          // Chip ID and air baud rate are read only after a successful open. Their failures are
          // logged but do not undo m_ContactlessChipOpen.
          if (m_ContactlessChipOpen)
          {
            // Read Chip ID
            err = TORRADORReaderImport.RFGetChipId(true, m_RFGetChipIdDelegate, GCHandle.ToIntPtr(gch), 0, null);
            if (err != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
              Log.Warning("TORRADORReader:  RFGetChipId, error = {0}", err);

            // Read the baud rate
            err = TORRADORReaderImport.RFGetAirBaudRate(true, m_RFGetAirBaudRateDelegate, GCHandle.ToIntPtr(gch), 0, null);
            if (err != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
              Log.Warning("TORRADORReader:  RFGetAirBaudRate, error = {0}", err);

            // Both values are read from rfOpenParam, the object behind the handle passed to the
            // two calls above.
            Log.Debug("TORRADORReader:  RFOpen complete, ChipId = {0}, AirBaudRate = {1}", rfOpenParam.ChipId, rfOpenParam.AirBaudRate);
          }
          else
          {
            // A NO_ERROR_OCCURRED return without an opened application, such as a non-success
            // Result, is logged at Info level. Actual error codes are logged as warnings.
            if (err == TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
              Log.Info("TORRADORReader:  RFOpen, failed to open RF chip, error = {0}", err);
            else
              Log.Warning("TORRADORReader:  RFOpen, failed to open RF chip, error = {0}", err);
          }
        }
      }
      finally
      {
        watch.Stop();
        Log.Debug("TORRADORReader:  Exiting OpenContactlessChip, elapsed = {0} ms", watch.ElapsedMilliseconds);
        // Freed even if an exception escapes, so the handle never outlives this method.
        gch.Free();
      }
    }

    /// <summary>
    /// Periodic check that the open reader is still the attached device. Monitor.TryEnter skips
    /// this poll instead of blocking while another thread holds the lock on this instance. The
    /// check is also skipped while the device is not Open or the reader is Active.
    /// </summary>
    private void PollingWorker_Poll(object sender, EventArgs e)
    {
      Log.Internal("TORRADORReader:  Entering PollingWorker_Poll");
      if (Monitor.TryEnter(this))
      {
        try
        {
          // The early return still runs the finally block, so the monitor is always released.
          if (DeviceStatus != CaldaVel.Common.Devices2.DeviceStatus.Open || IsReaderState(DocumentReaderState.Active))
            return;

          // found starts false and only becomes true on a full match. A failed query, a thrown
          // exception, zero scanners or two or more scanners therefore all lead to Close.
          bool found = false;
          try
          {
            string[] deviceSNs;
            var err = TORRADORReaderImport.GetConnectedScanners(out deviceSNs);
            if (err == TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
            {
              // Blank entries are ignored when counting. For example, {"A1", "", "B2"} counts as
              // 2, and no serial comparison is made.
              if (deviceSNs.Count(it => !string.IsNullOrWhiteSpace(it)) == 1)
              {
                string deviceSN;
                // The serial number is read from the reader directory rather than taken from
                // deviceSNs. It is compared with DeviceSerialNumber ignoring case.
                err = TORRADORReaderImport.GetSerialNumber(TORRADORReaderImport.GetReaderDir(), out deviceSN);
                if (err == TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
                  found = string.Compare(deviceSN, DeviceSerialNumber, StringComparison.InvariantCultureIgnoreCase) == 0;
                else
                  Log.Warning("TORRADORReader:  GetSerialNumber, error = {0}", err);
              }
            }
            else
            {
              Log.Warning("TORRADORReader:  GetConnectedScanners, error = {0}", err);
            }
          }
          catch { }  // Ignore any errors
          // m_DeviceClosing and IsOpen stop Close from being called again while a close is already
          // under way or after the device has closed.
          if (!found && !m_DeviceClosing && IsOpen)
            Close();
        }
        finally
        {
          Monitor.Exit(this);
        }
      }
      Log.Internal("TORRADORReader:  Exiting PollingWorker_Poll");
    }

    /// <summary>
    /// Post-processes a capture for barcode decoding. It always uses white light, the default
    /// BrightnessSettings and greyscale with contrast, plus debarrel and split when configured. On
    /// success the barcode read and the native image cleanup are queued on m_BarcodeDecoderWorker.
    /// On any failure an empty Barcode DataCaptured event is raised at once.
    /// </summary>
    private void ProcessBarcodeImage(DocumentSide side, TORRADORLight light, IntPtr image)
    {
      if (IsDocumentCanceled)
        return;

      Log.Debug("TORRADORReader:  Entering ProcessBarcodeImage({0}, {1})", side, light);
      var watch = Stopwatch.StartNew();
      var param = new ImagePostProcessImageParam();
      var gch = GCHandle.Alloc(param);

      // err starts as NO_ERROR_OCCURRED. If an exception escapes before a post-process call
      // assigns it, the finally block raises no DataCaptured event.
      TORRADORReaderErrorCode err = TORRADORReaderErrorCode.NO_ERROR_OCCURRED;
      try
      {
        // Initialize image post processing operations
        TORRADORPostProcessingOperation ops = TORRADORPostProcessingOperation.PP_DEMOSAIC |
          TORRADORPostProcessingOperation.PP_FULLGREY |
          TORRADORPostProcessingOperation.PP_CONTRAST;
        if (m_ReaderSettings.puCameraSettings.puNeedsDebarrel)
          ops |= TORRADORPostProcessingOperation.PP_DEBARREL;
        if (m_HardwareConfig.puIsDoubleSidedImage)
          ops |= TORRADORPostProcessingOperation.PP_SPLIT;

        // A fresh BrightnessSettings is used here, unlike ProcessImage, which receives the
        // caller's settings.
        var brightnessSettings = new BrightnessSettings();

        // Not interested in the position of the document on the full image when we are doing our own cropping and want
        // high-res cropping results
        if (m_Settings.UseHRCrop && m_UseHiResDeviceCropping)
        {
          m_DocumentPosition = Box.Empty;
          m_DocumentPositionSide2 = Box.Empty;
        }

        if (m_HardwareConfig.puIsDoubleSidedImage)
        {
          err = TORRADORReaderImport.ImagePostProcessImageTwoSided(true, image, TORRADORLight.LIGHT_WHITE,
            brightnessSettings.puIlluminationBanks, false, ops, TORRADORDemosaicQuality.HIGH,
            brightnessSettings.cmatrix, brightnessSettings.gamma, ref m_ReaderSettings.puCameraSettings, ref m_ReaderSettings.puDocDetectSettings, ref m_DocumentPosition,
            ref m_DocumentPositionSide2, m_ImagePostProcessImageDelegate, GCHandle.ToIntPtr(gch), 0, null, ref m_ReaderSettings.puDocumentPositionSettings, ref m_ReaderSettings.puDocumentPositionSettingsSide2);
        }
        else
        {
          err = TORRADORReaderImport.ImagePostProcessImage(true, image, TORRADORLight.LIGHT_WHITE, brightnessSettings.puIlluminationBanks, false, ops,
            TORRADORDemosaicQuality.HIGH, brightnessSettings.cmatrix, brightnessSettings.gamma, ref m_ReaderSettings.puCameraSettings, ref m_ReaderSettings.puDocDetectSettings, ref m_DocumentPosition,
            m_ImagePostProcessImageDelegate, GCHandle.ToIntPtr(gch), 0, null, ref m_ReaderSettings.puDocumentPositionSettings);
        }

        // A cancelled post-process is not logged, but the finally block still raises the empty
        // Barcode event because err is not NO_ERROR_OCCURRED.
        if (err != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED)
        {
          if (err == TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
          {
            // ReadBarcodes is queued before the DestroyCachedObject tasks, so the cached images
            // are released only after decoding if the worker runs tasks in queue order. All the
            // adds happen under one lock on the task list.
            lock (m_BarcodeDecoderTasks)
            {
              // Read the barcode when the image post processing is done
              m_BarcodeDecoderTasks.Add(
                m_BarcodeDecoderWorker.QueueTask((Action<DocumentSide, IntPtr, IntPtr>)ReadBarcodes, side, param.Image, param.RearImage));

              // Clean up when the barcode has been read
              m_BarcodeDecoderTasks.Add(
                m_BarcodeDecoderWorker.QueueTask((Func<IntPtr, TORRADORReaderErrorCode>)TORRADORReaderImport.DestroyCachedObject, param.Image));
              // RearImage is only non-zero when the post-process produced a second side, as with
              // split double-sided captures.
              if (param.RearImage != IntPtr.Zero)
              {
                m_BarcodeDecoderTasks.Add(
                  m_BarcodeDecoderWorker.QueueTask((Func<IntPtr, TORRADORReaderErrorCode>)TORRADORReaderImport.DestroyCachedObject, param.RearImage));
              }
            }
          }
          else
          {
            if (m_HardwareConfig.puIsDoubleSidedImage)
              Log.Warning("TORRADORReader:  ImagePostProcessImageTwoSided, error = {0}", err);
            else
              Log.Warning("TORRADORReader:  ImagePostProcessImage, error = {0}", err);
          }
        }
      }
      finally
      {
        // Cancellation and post-process errors both end here. They report a Barcode capture with
        // null data and set m_BarcodeDataCaptured so the document does not wait for a barcode
        // result.
        if (err != TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
        {
          // No barcode to decode, notify that barcode data has been captured
          FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.Barcode, "BARCODE", null, DeviceName));
          m_BarcodeDataCaptured = true;
        }
        // The handle is freed here, after the post-process call has returned and param.Image and
        // param.RearImage have been handed to the queued tasks.
        gch.Free();
        watch.Stop();
        Log.Debug("TORRADORReader:  Exiting ProcessBarcodeImage, elapsed = {0} ms", watch.ElapsedMilliseconds);
      }
    }

    /// <summary>
    /// Post-processes one lighting capture into managed bitmaps and raises ImageCaptured.
    /// Calibration is chosen by the AutoCal flag: per-light post-process options when calibrated,
    /// otherwise ApplyCalibration on the raw image for white, IR and UV. Cropping uses either the
    /// device or the m_CropRotateDeskew objects. An IR capture may also feed ReadMrz.
    /// </summary>
    private void ProcessImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings, TORRADORLight light,
      BrightnessSettings brightnessSettings, IntPtr image)
    {
      if (IsDocumentCanceled)
        return;

      Log.Debug("TORRADORReader:  Entering ProcessImage({0}, {1})", side, light);
      var watch = Stopwatch.StartNew();
      var param = new ImagePostProcessImageParam();
      var gch = GCHandle.Alloc(param);

      FastBitmap bmp = null;
      FastBitmap rearBmp = null;
      try
      {
        // Initialize image post processing operations
        TORRADORPostProcessingOperation ops = TORRADORPostProcessingOperation.PP_DEMOSAIC;
        if (m_ReaderSettings.puCameraSettings.puNeedsDebarrel)
          ops |= TORRADORPostProcessingOperation.PP_DEBARREL;

        bool colour;
        if (m_HardwareConfig.puCalibratedByAutoCal)
        {
          TORRADORImageAdjustment ia = m_Settings.ImageAdjustments[light];
          if (ia != null && ia.PostProcess != null)
          {
            if (ia.PostProcess.Normalize)
              ops |= TORRADORPostProcessingOperation.PP_NORMALISE;
            // True colour adds gamma and true-colour processing only when puUseGammaInSnapshot is
            // not set.
            if (ia.PostProcess.TrueColor && !brightnessSettings.puUseGammaInSnapshot)
              ops |= TORRADORPostProcessingOperation.PP_GAMMA | TORRADORPostProcessingOperation.PP_TRUE_COLOUR;
            if (ia.PostProcess.AlignTopBottom)
              ops |= TORRADORPostProcessingOperation.PP_ALIGNTOPBOTTOM;
          }
        }
        else
        {
          // Lights other than white, IR and UV, such as the coaxial ones, get no ApplyCalibration
          // when the device is not AutoCal calibrated.
          switch (light)
          {
            case TORRADORLight.LIGHT_WHITE:
            case TORRADORLight.LIGHT_IR:
            case TORRADORLight.LIGHT_UV:
              ApplyCalibration(lighting, image);
              break;
          }
        }

        if (m_HardwareConfig.puIsDoubleSidedImage)
          ops |= TORRADORPostProcessingOperation.PP_SPLIT;

        if (m_Settings.Cropping.UseDevice)
          ops |= TORRADORPostProcessingOperation.PP_CROP | TORRADORPostProcessingOperation.PP_ROTATE;

        // Colour output is used for white, UV and coaxial visible light. Every other light,
        // including IR and coaxial IR, is processed in grey.
        colour = light switch
        {
          TORRADORLight.LIGHT_WHITE or TORRADORLight.LIGHT_UV or TORRADORLight.LIGHT_COAX_VIS => true,
          _ => false,
        };

        // For example, LIGHT_IR and LIGHT_COAX_IR skip demosaic quality (NONE), while
        // LIGHT_COAX_VIS gets HIGH and colour true.
        var dmq = light switch
        {
          TORRADORLight.LIGHT_IR or TORRADORLight.LIGHT_COAX_IR => TORRADORDemosaicQuality.NONE,
          _ => TORRADORDemosaicQuality.HIGH,
        };
        Log.Debug("TORRADORReader:  Calling {0}", m_HardwareConfig.puIsDoubleSidedImage ? "ImagePostProcessImageTwoSided" : "ImagePostProcessImage");
        Log.Debug("  aColour = {0}", colour);
        Log.Debug("  aCorrectionMatrix = {0}", brightnessSettings.cmatrix);
        Log.Debug("  aDMQuality = {0}", dmq);
        Log.Debug("  aGammaValue = {0:F4}", brightnessSettings.gamma);
        Log.Debug("  aLight = {0}", light);
        Log.Debug("  aOperations = {0}", ops);

        // Not interested in the position of the document on the full image when we are doing our own cropping and want
        // high-res cropping results
        if (m_Settings.UseHRCrop && m_UseHiResDeviceCropping && light == TORRADORLight.LIGHT_IR)
        {
          m_DocumentPosition = Box.Empty;
          m_DocumentPositionSide2 = Box.Empty;
        }

        TORRADORReaderErrorCode err;
        if (m_HardwareConfig.puIsDoubleSidedImage)
        {
          err = TORRADORReaderImport.ImagePostProcessImageTwoSided(true, image, light,
            brightnessSettings.puIlluminationBanks, colour, ops, dmq, brightnessSettings.cmatrix, brightnessSettings.gamma, ref m_ReaderSettings.puCameraSettings,
            ref m_ReaderSettings.puDocDetectSettings, ref m_DocumentPosition, ref m_DocumentPositionSide2, m_ImagePostProcessImageDelegate,
            GCHandle.ToIntPtr(gch), 0, null, ref m_ReaderSettings.puDocumentPositionSettings, ref m_ReaderSettings.puDocumentPositionSettingsSide2);
        }
        else
        {
          err = TORRADORReaderImport.ImagePostProcessImage(true, image, light,
            brightnessSettings.puIlluminationBanks, colour, ops, dmq, brightnessSettings.cmatrix, brightnessSettings.gamma, ref m_ReaderSettings.puCameraSettings,
            ref m_ReaderSettings.puDocDetectSettings, ref m_DocumentPosition, m_ImagePostProcessImageDelegate,
            GCHandle.ToIntPtr(gch), 0, null, ref m_ReaderSettings.puDocumentPositionSettings);
        }

        if (err != TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED)
        {
          if (err == TORRADORReaderErrorCode.NO_ERROR_OCCURRED)
          {
            // Further processing of image
            if (param.Image != IntPtr.Zero)
            {
              FastBitmap rotatedBmp = null;
              if (param.Image != IntPtr.Zero)
                rotatedBmp = GetBitmapFromGdipImage(param.Image, m_Settings.Resolution);

              FastBitmap rearRotatedBmp = null;
              if (param.RearImage != IntPtr.Zero)
                rearRotatedBmp = GetBitmapFromGdipImage(param.RearImage, m_Settings.Resolution);

              // In this branch the post-processed bitmap is not the final one. The using
              // declaration disposes the input bitmap when the block ends, after Execute has
              // produced the cropped, rotated and deskewed result.
              if (!m_Settings.Cropping.UseDevice)
              {
                if (rotatedBmp is not null)
                {
                  using var unrotatedBmp = rotatedBmp;
                  bmp = m_CropRotateDeskew.Execute(rotatedBmp);
                }

                if (rearRotatedBmp is not null)
                {
                  using var unrotatedBmp = rearRotatedBmp;
                  // The rear side uses its own m_RearCropRotateDeskew instance.
                  rearBmp = m_RearCropRotateDeskew.Execute(rearRotatedBmp);
                }
              }
              else
              {
                // With device cropping the converted bitmaps are used unchanged.
                bmp = rotatedBmp;
                rearBmp = rearRotatedBmp;
              }

              // The MRZ is read only from the IR capture, only when it is wanted, and only until
              // it has been captured once.
              if (light == TORRADORLight.LIGHT_IR && m_ReadMrz && !m_MrzDataCaptured)
              {
                if (!m_Settings.Cropping.UseDevice)
                {
                  // The cropped managed bitmaps are wrapped in GdipBitmap to get native handles
                  // for ReadMrz, and the wrappers are disposed when the block ends.
                  using var frontBmp = new GdipBitmap(bmp);
                  if (rearBmp is not null)
                  {
                    using var rearBmp2 = new GdipBitmap(rearBmp);
                    ReadMrz(frontBmp.Handle, rearBmp2.Handle);
                  }
                  else
                  {
                    ReadMrz(frontBmp.Handle, IntPtr.Zero);
                  }
                }
                else
                {
                  // With device cropping the native post-processed images go straight to ReadMrz.
                  // They are still valid here because they are destroyed only in the finally
                  // block.
                  ReadMrz(param.Image, param.RearImage);
                }
              }
            }
          }
          else
          {
            if (m_HardwareConfig.puIsDoubleSidedImage)
              Log.Warning("TORRADORReader:  ImagePostProcessImageTwoSided, error = {0}", err);
            else
              Log.Warning("TORRADORReader:  ImagePostProcessImage, error = {0}", err);
          }
        }
      }
      finally
      {
        // Raised on every path past the cancel check, including errors and cancellation. bmp is
        // null when no image was produced.
        FireImageCapturedEvent(new ImageCapturedEventArgs(this, side, lighting, settings, bmp, DeviceName));
        if (rearBmp is not null)
        {
          lock (m_RearImageCaptures)
          {
            // Rear captures are keyed by lighting spectrum and axis. A repeat capture for the same
            // lighting replaces the Bitmap on the existing entry instead of adding a new one.
            var rearImageCapture = m_RearImageCaptures.FirstOrDefault(it => it.Lighting.Spectrum == lighting.Spectrum && it.Lighting.Axis == lighting.Axis);
            if (rearImageCapture == null)
            {
              rearImageCapture = new TORRADORRearImageCapture(lighting, settings);
              m_RearImageCaptures.Add(rearImageCapture);
            }
            rearImageCapture.Bitmap = rearBmp;
          }
        }
        // The native post-processed images are destroyed after conversion and ReadMrz. Unlike the
        // barcode path, this cleanup runs synchronously.
        if (param.Image != IntPtr.Zero)
          TORRADORReaderImport.DestroyCachedObject(param.Image);
        if (param.RearImage != IntPtr.Zero)
          TORRADORReaderImport.DestroyCachedObject(param.RearImage);
        gch.Free();

        watch.Stop();
        Log.Debug("TORRADORReader:  Exiting ProcessImage, elapsed = {0} ms", watch.ElapsedMilliseconds);
      }
    }
    #endregion Methods 
  }
}

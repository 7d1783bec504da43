/*
 * Identifies which scanner model is attached, maps chip data groups to reader RF items, and
 * handles the capture-side image work of calibration and background capture. Probing enumerates
 * scanners and, only when exactly one non-blank entry exists, selects it, loads settings and
 * initialises the camera. It then reads the serial number and hardware configuration and passes
 * them to a pure mapping overload, shutting the camera down afterwards. ApplyCalibration locks a
 * native GDI+ image and a managed calibration bitmap and hands both to BackNorm.
 * CaptureBackgroundImage feeds IR frames to the crop/rotate/deskew processors, whose location
 * images CaptureComplete later raises as events; these instance methods share m_ReaderSettings,
 * m_HardwareConfig and m_Settings.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using static CaldaVel.Common.Imaging.GDIPlusImport;

namespace CaldaVel.MiteTia.Devices2 {
  internal sealed partial class TORRADORReader : DocumentReaderImpl {
    /// <summary>
    /// Chooses the reader type by comparing the first '-'-separated segment of puLCBPartNum,
    /// case-insensitively, against a fixed set of identifiers. Some identifiers pick a variant from
    /// a second value: puLCBIssue, the numeric revision segment or the serial-number prefix. Any
    /// identifier that is not matched gives Unknown, and so does an empty part number, because
    /// Split then returns a single empty segment.
    /// </summary>
    private static TORRADORReaderType GetReaderType( TORRADORReaderHardwareConfig hardwareConfig, string serialNumber ) {
      // Only the first segment chooses the branch, and only one branch reads parts[1]; any further
      // segments are ignored.
      string[] parts = hardwareConfig.puLCBPartNum.Split( new char[] { '-' } );
      string firmwareId = parts.FirstOrDefault( );
      if ( string.Compare( firmwareId, "74540204", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        // The issue threshold splits one identifier into two types: issue 4 gives ID450Rev1, while
        // issue 5 or higher gives ID450Rev2.
        if ( hardwareConfig.puLCBIssue < 5 ) {
          return TORRADORReaderType.ID450Rev1;
        }
        return TORRADORReaderType.ID450Rev2;
      }
      else if ( string.Compare( firmwareId, "74540205", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.RTE8450;
      }
      else if ( string.Compare( firmwareId, "FW00221", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        // The revision comes from the second segment when there is one. A suffix of 13 gives
        // AT9000Rev2 and a suffix of 12 gives Rev1. A part number with no dash keeps rev at 0 and
        // so gives Rev1. A non-numeric suffix makes Convert.ToInt32 throw FormatException, which
        // the probing overload catches and turns into Unknown.
        int rev = 0;
        if ( parts.Length > 1 ) {
          rev = Convert.ToInt32( parts[ 1 ] );
        }
        if ( rev >= 13 ) {
          return TORRADORReaderType.AT9000Rev2;
        }
        return TORRADORReaderType.AT9000Rev1;
      }
      else if ( string.Compare( firmwareId, "FW00223", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.RTE8450HS;
      }
      else if ( string.Compare( firmwareId, "FW00224", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.Kiosk;
      }
      else if ( string.Compare( firmwareId, "FW00227", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.QS1000Rev1;
      }
      else if ( string.Compare( firmwareId, "FW00258", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.QS1000Rev2;
      }
      else if ( string.Compare( firmwareId, "FW00241", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        // The same firmware identifier is split by serial number: serials beginning with "65" map
        // to KR9000 and all others to AT9000MK2.
        if ( serialNumber.StartsWith( "65" ) ) {
          return TORRADORReaderType.KR9000;
        }
        return TORRADORReaderType.AT9000MK2;
      }
      else if ( string.Compare( firmwareId, "FW00246", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.AT9000MK2HR;
      }
      else if ( string.Compare( firmwareId, "FW00250", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.CR5400;
      }
      else if ( string.Compare( firmwareId, "FW00291", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.CR5400FX3;
      }
      else if ( string.Compare( firmwareId, "FW00272", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.AT10K;
      }
      else if ( string.Compare( firmwareId, "FW00281", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.AT10KHR;
      }
      else if ( string.Compare( firmwareId, "FW00286", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.AT10KHR550;
      }
      else if ( string.Compare( firmwareId, "FW00295", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        // This applies the same serial-prefix split as the branch above, here between the FX3
        // variants.
        if ( serialNumber.StartsWith( "65" ) ) {
          return TORRADORReaderType.KR9000FX3;
        }
        return TORRADORReaderType.AT9000MK2FX3;
      }
      else if ( string.Compare( firmwareId, "FW00289", StringComparison.InvariantCultureIgnoreCase ) == 0 ) {
        return TORRADORReaderType.QS2000;
      }
      // This is reached for any identifier not listed above; the probing overload logs it as
      // unsupported.
      return TORRADORReaderType.Unknown;
    }

    /// <summary>
    /// Probes the hardware and returns the detected type, with the serial number through the out
    /// parameter. Zero scanners or several scanners give Unknown with a null serial number and
    /// never touch the camera. For a single scanner, every exception is swallowed into Unknown.
    /// serialNumber may still hold a value if GetSerialNumber succeeded before a later step failed.
    /// </summary>
    private static TORRADORReaderType GetReaderType( out string serialNumber ) {
      string[] scanners;

      // Get the connected scanners.
      TORRADORReaderErrorCode error = TORRADORReaderImport.GetConnectedScanners( out scanners );
      // A failure to enumerate scanners is thrown to the caller, unlike failures after a scanner
      // has been selected, which end up as Unknown.
      if ( error != TORRADORReaderErrorCode.ERROR_OK ) {
        throw new CaldaVelException( "TORRADORReader:  GetConnectedScanners, error = {0}", error );
      }
      TORRADORReaderType type = TORRADORReaderType.Unknown;
      // This assignment happens before the switch, so the out parameter is definitely assigned on
      // every path, including the zero and multiple cases.
      serialNumber = null;

      // Check how many scanners were found.
      switch ( scanners.Count( it => !string.IsNullOrWhiteSpace( it ) ) ) {
        // The count ignores null, empty and whitespace entries, so a list holding one real name
        // and some blank slots still takes the single-scanner path. The same filter then picks
        // that scanner for SelectScanner.
        case 0:
          // No scanners were found.
          Log.Debug( "TORRADORReader:  No devices found" );
          break;
        case 1:
          // Exactly one scanner was found.
          // Attempt to determine the type.
          try {
            // Get the reader directory.
            string readerDir = TORRADORReaderImport.GetReaderDir( );

            // Select the found scanner.
            error = TORRADORReaderImport.SelectScanner( scanners.First( it => !string.IsNullOrWhiteSpace( it ) ) );
            // Selection and reset failures are only logged. Probing carries on, and a later step
            // that throws decides that the device is unusable.
            if ( error != TORRADORReaderErrorCode.ERROR_OK ) {
              Log.Warning( "TORRADORReader:  SelectScanner, error = {0}", error );
            }
            error = TORRADORReaderImport.ResetSettingsData( );
            if ( error != TORRADORReaderErrorCode.ERROR_OK ) {
              Log.Warning( "TORRADORReader:  ResetSettingsData, error = {0}", error );
            }
            // The settings struct is passed by ref so the native loader can fill it. Its
            // puCameraSettings member is then handed to CameraInitialise.
            TORRADORReaderLowLevel.TORRADORReaderSettings readerSettings = new TORRADORReaderLowLevel.TORRADORReaderSettings( );
            error = TORRADORReaderImport.LoadSettings( ref readerSettings );
            if ( error != TORRADORReaderErrorCode.ERROR_OK ) {
              throw new CaldaVelException( "TORRADORReader:  LoadSettings, error = {0}", error );
            }
            // The camera is initialised before the serial number and hardware configuration are
            // read. If this call fails, the type becomes Unknown through the catch below.
            error = TORRADORReaderImport.CameraInitialise( ref readerSettings.puCameraSettings, readerDir, false );
            if ( error != TORRADORReaderErrorCode.ERROR_OK ) {
              throw new CaldaVelException( "TORRADORReader:  CameraInitialise, error = {0}", error );
            }

            // Get the serial number.
            error = TORRADORReaderImport.GetSerialNumber( readerDir, out serialNumber );
            // GetHardwareConfig below returns a struct with no error code, so only an exception
            // from it reaches the catch.
            if ( error != TORRADORReaderErrorCode.ERROR_OK ) {
              throw new CaldaVelException( "TORRADORReader:  GetSerialNumber, error = {0}", error );
            }

            // Get the hardware configuration.
            TORRADORReaderHardwareConfig hardwareConfig = TORRADORReaderImport.GetHardwareConfig( false );

            // Get the type.
            type = GetReaderType( hardwareConfig, serialNumber );
            // The logged identifier is derived exactly as in the mapping overload, so the log
            // shows the segment that failed to match.
            if ( type == TORRADORReaderType.Unknown ) {
              Log.Warning( "TORRADORReader:  Device firmware [{0}] not supported", hardwareConfig.puLCBPartNum.Split( new char[] { '-' } ).FirstOrDefault( ) );
            }
          }
          catch {
            // The device must not be supported.
            // Set the type to unknown.
            type = TORRADORReaderType.Unknown;
          }
          // Shutdown camera interface.
          if ( TORRADORReaderImport.IsCameraInitialised( ) ) {
            // This runs after both success and failure of the try block, so the probe leaves the
            // camera shut down. It is skipped when initialisation never completed.
            TORRADORReaderImport.CameraShutdown( );
          }

          break;
        // With more than one non-blank scanner, none is selected and the type stays Unknown.
        default:
          // Multiple scanners were found.
          Log.Warning( "TORRADORReader:  Multiple devices connected to the same machine is not supported" );
          break;
      }

      // Exit and return the type.
      return type;
    }

    /// <summary>
    /// Converts a chip data group into the RF item the reader uses. Under ISO_IEC_14443, DG1
    /// through DG14 map to the _EDL items, while DG15, DG16, EF_COM, EF_CARD_ACCESS, EF_CVCAFile
    /// and EF_SOD map to the same items as under any other standard. For example, DG2 gives
    /// RFID_DG2_EDL for 14443 and RFID_DG2 otherwise. A group not listed throws CaldaVelException
    /// in either branch.
    /// </summary>
    private static TORRADORReaderRFItem GetRFItemFromDataGroup( ChipDataGroup dataGroup, ChipEncodingStandard encStandard ) {
      if ( encStandard == ChipEncodingStandard.ISO_IEC_14443 ) {
        switch ( dataGroup ) {
          case ChipDataGroup.EF_COM:
            return TORRADORReaderRFItem.RFID_EF_COM;
          case ChipDataGroup.DG1:
            return TORRADORReaderRFItem.RFID_DG1_EDL;
          case ChipDataGroup.DG2:
            return TORRADORReaderRFItem.RFID_DG2_EDL;
          case ChipDataGroup.DG3:
            return TORRADORReaderRFItem.RFID_DG3_EDL;
          case ChipDataGroup.DG4:
            return TORRADORReaderRFItem.RFID_DG4_EDL;
          case ChipDataGroup.DG5:
            return TORRADORReaderRFItem.RFID_DG5_EDL;
          case ChipDataGroup.DG6:
            return TORRADORReaderRFItem.RFID_DG6_EDL;
          case ChipDataGroup.DG7:
            return TORRADORReaderRFItem.RFID_DG7_EDL;
          case ChipDataGroup.DG8:
            return TORRADORReaderRFItem.RFID_DG8_EDL;
          case ChipDataGroup.DG9:
            return TORRADORReaderRFItem.RFID_DG9_EDL;
          case ChipDataGroup.DG10:
            return TORRADORReaderRFItem.RFID_DG10_EDL;
          case ChipDataGroup.DG11:
            return TORRADORReaderRFItem.RFID_DG11_EDL;
          case ChipDataGroup.DG12:
            return TORRADORReaderRFItem.RFID_DG12_EDL;
          case ChipDataGroup.DG13:
            return TORRADORReaderRFItem.RFID_DG13_EDL;
          case ChipDataGroup.DG14:
            return TORRADORReaderRFItem.RFID_DG14_EDL;
          case ChipDataGroup.DG15:
            return TORRADORReaderRFItem.RFID_DG15;
          case ChipDataGroup.DG16:
            return TORRADORReaderRFItem.RFID_DG16;
          case ChipDataGroup.EF_CARD_ACCESS:
            return TORRADORReaderRFItem.RFID_EF_CARD_ACCESS;
          case ChipDataGroup.EF_CVCAFile:
            return TORRADORReaderRFItem.RFID_EF_CVCA_FILE;
          case ChipDataGroup.EF_SOD:
            return TORRADORReaderRFItem.RFID_EF_SOD;
          default:
            throw new CaldaVelException( "TORRADORReader:  Unexpected data group [{0}]", dataGroup );
        }
      }
      else {
        switch ( dataGroup ) {
          case ChipDataGroup.EF_COM:
            return TORRADORReaderRFItem.RFID_EF_COM;
          case ChipDataGroup.DG1:
            return TORRADORReaderRFItem.RFID_DG1;
          case ChipDataGroup.DG2:
            return TORRADORReaderRFItem.RFID_DG2;
          case ChipDataGroup.DG3:
            return TORRADORReaderRFItem.RFID_DG3;
          case ChipDataGroup.DG4:
            return TORRADORReaderRFItem.RFID_DG4;
          case ChipDataGroup.DG5:
            return TORRADORReaderRFItem.RFID_DG5;
          case ChipDataGroup.DG6:
            return TORRADORReaderRFItem.RFID_DG6;
          case ChipDataGroup.DG7:
            return TORRADORReaderRFItem.RFID_DG7;
          case ChipDataGroup.DG8:
            return TORRADORReaderRFItem.RFID_DG8;
          case ChipDataGroup.DG9:
            return TORRADORReaderRFItem.RFID_DG9;
          case ChipDataGroup.DG10:
            return TORRADORReaderRFItem.RFID_DG10;
          case ChipDataGroup.DG11:
            return TORRADORReaderRFItem.RFID_DG11;
          case ChipDataGroup.DG12:
            return TORRADORReaderRFItem.RFID_DG12;
          case ChipDataGroup.DG13:
            return TORRADORReaderRFItem.RFID_DG13;
          case ChipDataGroup.DG14:
            return TORRADORReaderRFItem.RFID_DG14;
          case ChipDataGroup.DG15:
            return TORRADORReaderRFItem.RFID_DG15;
          case ChipDataGroup.DG16:
            return TORRADORReaderRFItem.RFID_DG16;
          case ChipDataGroup.EF_CARD_ACCESS:
            return TORRADORReaderRFItem.RFID_EF_CARD_ACCESS;
          case ChipDataGroup.EF_CVCAFile:
            return TORRADORReaderRFItem.RFID_EF_CVCA_FILE;
          case ChipDataGroup.EF_SOD:
            return TORRADORReaderRFItem.RFID_EF_SOD;
          default:
            throw new CaldaVelException( "TORRADORReader:  Unexpected data group [{0}]", dataGroup );
        }
      }
    }

    /// <summary>
    /// image points to a native CppBitmap structure. Its contents are copied out with
    /// Marshal.PtrToStructure only to obtain the nativeImage GDI+ handle, which is then locked and
    /// passed with the calibration bitmap to BackNorm. When m_Calibration has no image for the
    /// lighting, no GDI+ call is made and only the entry and exit logs run.
    /// </summary>
    private void ApplyCalibration( DocumentLighting lighting, IntPtr image ) {
      Log.Debug( "TORRADORReader:  Entering ApplyCalibration" );

      Stopwatch sw = Stopwatch.StartNew( );

      // Obtain the gdi plus bitmap struct.
      CppBitmap cppBitmap = (CppBitmap)Marshal.PtrToStructure( image, typeof( CppBitmap ) );

      // This is declared outside the try so that the outer finally can see whether a lock was
      // attempted. While it is null, nothing is unlocked.
      BitmapData cppBitmapData = null;
      try {
        // Obtain the calibration image.
        Bitmap calImage = m_Calibration.GetCalibrationImage( lighting );
        // A null calibration image is a normal case, not an error: the method simply leaves the
        // captured image as it was.
        if ( calImage != null ) {
          // The scan width of the original image is different depending
          // on the lighting used.  To prevent issues while copying the
          // calibration image data, obtain the dimensions and pixel format
          // from gdi+, then lock the bits and call the C++ code to normalize
          // the image.  Note that this is the only place aside from
          // TORRADORReaderImport.ImagePostProcessImage that the native image
          // interface (CppBitmap) is used.

          // If the image is already normalized, then the pixel format of the
          // original image and the calibration image are the same.
          // If the image has not been normalized, then the pixel format of
          // the cleared image is Format24packedRGB and the calibration image
          // is Format32bppARGB.  If data is ever missing from the normalized
          // image, this is probably the cause.

          // Obtain the image parameters of the cleared image.
          Status status = GdipGetImageWidth( cppBitmap.nativeImage, out int clearedImageWidth );
          // Width, height and pixel format are read from GDI+ for each call rather than cached,
          // because the comment above notes that they vary with lighting.
          if ( status != Status.Ok ) {
            throw new CaldaVelException( "TORRADORReader:  GdipGetImageWidth, error = {0}", status );
          }
          // Each GDI+ status other than Ok throws, and the outer finally still runs.
          status = GdipGetImageHeight( cppBitmap.nativeImage, out int clearedImageHeight );
          if ( status != Status.Ok ) {
            throw new CaldaVelException( "TORRADORReader:  GdipGetImageHeight, error = {0}", status );
          }
          // The cleared image is later locked in its own pixel format, so the lock requests no
          // format conversion.
          status = GdipGetImagePixelFormat( cppBitmap.nativeImage, out PixelFormat clearedImagePixelFormat );
          if ( status != Status.Ok ) {
            throw new CaldaVelException( "TORRADORReader:  GdipGetImagePixelFormat, error = {0}", status );
          }

          // Lock the cleared image.
          Rectangle rectangle = new Rectangle( 0, 0, clearedImageWidth, clearedImageHeight );
          cppBitmapData = new BitmapData( );
          // The lock covers the full image, from (0,0) to (width, height), in read-only mode.
          status = GdipBitmapLockBits( cppBitmap.nativeImage, ref rectangle, ImageLockMode.ReadOnly, clearedImagePixelFormat, cppBitmapData );
          if ( status != Status.Ok ) {
            throw new CaldaVelException( "TORRADORReader:  GdipBitmapLockBits, error = {0}", status );
          }

          // The calibration rectangle uses the calibration bitmap's own size, which need not equal
          // the cleared image's size. BackNorm receives each image's full rectangle twice.
          Rectangle calRectangle = new Rectangle( 0, 0, calImage.Width, calImage.Height );

          // Lock the calibration image and call into the
          // C++ code to normalize the image.
          BitmapData calBmpData = null;
          try {
            // The calibration bitmap is locked in its own PixelFormat. The note above says this
            // can differ from the cleared image's format when the image is not yet normalized.
            calBmpData = calImage.LockBits( calRectangle, ImageLockMode.ReadOnly, calImage.PixelFormat );
            CaldaVel.Common.Imaging.ImageOp.BackNorm.Execute( calBmpData, calRectangle, calRectangle, cppBitmapData, rectangle, rectangle );
          }
          finally {
            // The inner finally releases the managed calibration lock even if BackNorm throws.
            // This happens before the outer finally releases the native lock.
            if ( calBmpData != null ) {
              calImage.UnlockBits( calBmpData );
            }
          }
        }
      }
      finally {
        // The native image lock is released whether the calibration step ends normally or by an
        // exception.
        if ( cppBitmapData != null ) {
          GdipBitmapUnlockBits( cppBitmap.nativeImage, cppBitmapData );
        }
      }

      // The elapsed time is logged only on a normal exit; an exception skips the exit log.
      sw.Stop( );

      Log.Debug( "TORRADORReader:  Exiting ApplyCalibration, elapsed = {0} ms", sw.ElapsedMilliseconds );
    }

    /// <summary>
    /// Takes one IR snapshot and gives it to the crop/rotate/deskew processors as their background
    /// image. For double-sided hardware, the snapshot is first demosaiced and split, and the front
    /// and rear processors each get their own side. Cancellation, snapshot errors and
    /// post-processing errors all return early and leave the processors untouched.
    /// </summary>
    private void CaptureBackgroundImage( ) {
      Log.Debug( "TORRADORReader:  Entering CaptureBackgroundImage" );

      Stopwatch sw = Stopwatch.StartNew( );

      // Take an IR snapshot.
      CameraTakeSnapshotParam param = new CameraTakeSnapshotParam( );
      // GCHandle.Alloc with the default type creates a normal, unpinned handle. Cast to IntPtr, it
      // is passed as the context argument alongside the snapshot delegate. After the call, the
      // code reads param.Image from this object.
      GCHandle gchParam = GCHandle.Alloc( param );
      // This second handle plays the same role for the post-processing call, whose results are
      // read from postParam.Image and postParam.RearImage. Both handles are freed in the finally.
      ImagePostProcessImageParam postParam = new ImagePostProcessImageParam( );
      GCHandle gchPostParam = GCHandle.Alloc( postParam );
      try {
        TORRADORReaderErrorCode error = TORRADORReaderImport.CameraTakeSnapshot( true, TORRADORLight.LIGHT_IR, m_ReaderSettings.puCameraSettings.ir.puIlluminationBanks, ref m_ReaderSettings.puCameraSettings.ir, ref m_ReaderSettings.puCameraSettings, m_CameraTakeSnapshotDelegate, (IntPtr)gchParam, 0, null );
        // A cancelled snapshot returns silently, while any other error is logged as a warning. In
        // both cases the finally still frees whatever native images and handles exist.
        if ( error == TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED ) {
          // The operation was cancelled.
          return;
        }
        else if ( error != TORRADORReaderErrorCode.ERROR_OK ) {
          Log.Warning( "TORRADORReader:  CameraTakeSnapshot, error = {0}", error );
          return;
        }
        if ( param.Image != IntPtr.Zero ) {
          // When IsDoubleSidedImage is set, demosaic and split are always requested, and debarrel
          // is added only when the camera settings ask for it.
          if ( m_HardwareConfig.puIsDoubleSidedImage ) {
            // Process the image in post.
            TORRADORPostProcessingOperation ppOps = TORRADORPostProcessingOperation.PP_DEMOSAIC | TORRADORPostProcessingOperation.PP_SPLIT;
            if ( m_ReaderSettings.puCameraSettings.puNeedsDebarrel ) {
              ppOps |= TORRADORPostProcessingOperation.PP_DEBARREL;
            }
            // The front and rear windows are built field by field from the side-specific document
            // position settings. They are passed by ref together with those settings.
            Box frontWindow = Box.Empty;
            frontWindow.top = m_ReaderSettings.puDocumentPositionSettings.bottom;
            frontWindow.left = m_ReaderSettings.puDocumentPositionSettings.left;
            frontWindow.wdt = m_ReaderSettings.puDocumentPositionSettings.width;
            frontWindow.hgt = m_ReaderSettings.puDocumentPositionSettings.height;
            Box rearWindow = Box.Empty;
            rearWindow.top = m_ReaderSettings.puDocumentPositionSettingsSide2.bottom;
            rearWindow.left = m_ReaderSettings.puDocumentPositionSettingsSide2.left;
            rearWindow.wdt = m_ReaderSettings.puDocumentPositionSettingsSide2.width;
            rearWindow.hgt = m_ReaderSettings.puDocumentPositionSettingsSide2.height;
            // The position settings are passed by ref, so the native call can write back into
            // m_ReaderSettings. On error, the method returns before either processor is updated.
            error = TORRADORReaderImport.ImagePostProcessImageTwoSided( true,
                                                                   param.Image,
                                                                   TORRADORLight.LIGHT_IR,
                                                                   m_ReaderSettings.puCameraSettings.ir.puIlluminationBanks,
                                                                   false,
                                                                   ppOps,
                                                                   TORRADORDemosaicQuality.NONE,
                                                                   m_ReaderSettings.puCameraSettings.ir.cmatrix,
                                                                   m_ReaderSettings.puCameraSettings.ir.gamma,
                                                                   ref m_ReaderSettings.puCameraSettings,
                                                                   ref m_ReaderSettings.puDocDetectSettings,
                                                                   ref frontWindow,
                                                                   ref rearWindow,
                                                                   m_ImagePostProcessImageDelegate,
                                                                   (IntPtr)gchPostParam,
                                                                   0,
                                                                   null,
                                                                   ref m_ReaderSettings.puDocumentPositionSettings,
                                                                   ref m_ReaderSettings.puDocumentPositionSettingsSide2
                                                                 );
            if ( error != TORRADORReaderErrorCode.ERROR_OK ) {
              Log.Warning( "TORRADORReader:  ImagePostProcessImageTwoSided, error = {0}", error );
              return;
            }
            // Each FastBitmap is disposed right after its processor call. The native images it was
            // built from are destroyed separately in the finally.
            using ( FastBitmap image = GetBitmapFromGdipImage( postParam.Image, m_Settings.Resolution ) ) {
              m_CropRotateDeskew.ProcessBackgroundImage( image );
            }
            // The rear image goes only to m_RearCropRotateDeskew, which CaptureComplete later
            // reads when the hardware is double-sided.
            using ( FastBitmap rearImage = GetBitmapFromGdipImage( postParam.RearImage, m_Settings.Resolution ) ) {
              m_RearCropRotateDeskew.ProcessBackgroundImage( rearImage );
            }
          }
          else {
            // Single-sided hardware feeds the raw snapshot directly, without any post-processing
            // call.
            using ( FastBitmap image = GetBitmapFromGdipImage( param.Image, m_Settings.Resolution ) ) {
              m_CropRotateDeskew.ProcessBackgroundImage( image );
            }
          }
        }
      }
      finally {
        // Each native image is destroyed independently and only when its pointer is non-zero. This
        // covers paths where post-processing never ran, or produced only some of the images.
        if ( param.Image != IntPtr.Zero ) {
          TORRADORReaderImport.DestroyCachedObject( param.Image );
        }
        if ( postParam.Image != IntPtr.Zero ) {
          TORRADORReaderImport.DestroyCachedObject( postParam.Image );
        }
        if ( postParam.RearImage != IntPtr.Zero ) {
          TORRADORReaderImport.DestroyCachedObject( postParam.RearImage );
        }
        // The handles are freed after the images are destroyed, and this happens on every path,
        // including the early returns.
        gchPostParam.Free( );
        gchParam.Free( );

        sw.Stop( );

        Log.Debug( "TORRADORReader:  Exiting CaptureBackgroundImage, elapsed = {0} ms", sw.ElapsedMilliseconds );
      }
    }

    /// <summary>
    /// Ends a capture by closing the capture tasks and then, unless the document was cancelled,
    /// raising location-image events and the capture-completed event.
    /// </summary>
    private void CaptureComplete( ) {
      Log.Debug( "TORRADORReader:  Entering CaptureComplete" );

      Stopwatch sw = Stopwatch.StartNew( );

      // The capture tasks are closed before the cancellation check, so they are closed whether or
      // not the document was cancelled.
      CloseCaptureTasks( true );

      if ( !IsDocumentCanceled ) {
        // Location images are raised here only when cropping is done in software. With device
        // cropping, only the capture-completed event fires.
        if ( !m_Settings.Cropping.UseDevice ) {
          // Process the cropped image and fire the event.
          FastBitmap image = m_CropRotateDeskew.GetLocationImage( );
          if ( image != null ) {
            // The front image is reported under CurrentSide, and a null result from the processor
            // simply raises no event.
            FireLocationImageCapturedEvent( new LocationImageCapturedEventArgs( this, CurrentSide, image ) );
          }
          if ( m_HardwareConfig.puIsDoubleSidedImage ) {
            // The rear image is reported as DocumentSide.Rear, and only on double-sided hardware,
            // matching where CaptureBackgroundImage fed the rear processor.
            FastBitmap rearImage = m_RearCropRotateDeskew.GetLocationImage( );
            if ( rearImage != null ) {
              FireLocationImageCapturedEvent( new LocationImageCapturedEventArgs( this, DocumentSide.Rear, rearImage ) );
            }
          }
        }

        // Fire event.  Do not call FireDocumentCompleteEvent because some
        // processing may still be occurring, such as reading data from the chip.
        FireCaptureCompletedEvent( );
      }

      sw.Stop( );

      Log.Debug( "TORRADORReader:  Exiting CaptureComplete, elapsed = {0} ms", sw.ElapsedMilliseconds );
    }
  }
}

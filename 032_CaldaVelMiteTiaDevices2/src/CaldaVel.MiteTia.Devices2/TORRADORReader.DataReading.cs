/*
 * Reads the three kinds of per-document data (barcodes, contactless-chip data groups and the MRZ
 * code line) through native TORRADOR calls that return their results via callback delegates, then
 * reports each result with a data-captured event. Each reader method creates a small parameter
 * object, pins it with a GCHandle and passes that handle as the callback context, so the delegate
 * can fill the object during the native call. The handle is freed in a finally block. That same
 * block raises FireDataCapturedEvent, so once the parameter object exists an event goes out even
 * on cancellation, error or exception, often with null data. ReadMrz also publishes
 * m_DataAccessKey and may signal m_DataAccessKeyEvent. ReadBarcodes and ReadMrz set their captured
 * flags unconditionally.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel;

namespace CaldaVel.MiteTia.Devices2
{
    ///////////////////////////////////////////////////////////////////////////
    internal sealed partial class TORRADORReader : DocumentReaderImpl
    {
        /// <summary>
        /// Pairs a decoder's name with the native handle that ReadBarcodes passes to
        /// ImagePluginDecode, once per decoder in m_BarcodeDecoders.
        /// </summary>
        private sealed class BarcodeDecoder
        {
            public string Name;
            public IntPtr Handle;
        }

        private sealed class CameraTakeSnapshotParam
        {
            public IntPtr Image;
        }


        /// <summary>
        /// Callback context for barcode decoding. Side is rewritten before each native call, so
        /// anything reading it during a call sees the side of the image currently being decoded.
        /// </summary>
        private sealed class ImagePluginBarcodeDecodeParam
        {
            public List<BarcodeData> Barcodes;
            public DocumentSide Side;
        }
        private sealed class ImagePostProcessImageParam
        {
            public IntPtr Image;
            public IntPtr RearImage;
        }

        /// <summary>
        /// Callback context for the code-line read; Lines stays null unless filled during the
        /// native call, and ReadMrz checks for that.
        /// </summary>
        private sealed class ImageReadCodeLineParam
        {
            public string[] Lines;
        }

        private sealed class RFGetFileParam
        {
            public byte[] Data;
        }

        private sealed class RFGetReaderInfoParam
        {
            public string Name;
        }

        /// <summary>
        /// Holds an air baud rate, chip id and event code for an RF open.
        /// </summary>
        private sealed class RFOpenParam
        {
            public int AirBaudRate;
            public string ChipId;
            public TORRADORReaderEventCode Result;
        }

        private sealed class RFStatus
        {
            public TRISTATE Value;
        }

        private sealed class RFValidationCode
        {
            public TORRADORReaderValidationCode Value;
        }

        ///////////////////////////////////////////////////////////////////////

        private void ReadBarcodes(DocumentSide side, IntPtr image, IntPtr rearImage)
        {
            // Returning before any allocation means a cancelled document gets no Barcode event at
            // all.
            if (IsDocumentCanceled)
                return;

            Log.Debug("TORRADORReader:  Entering ReadBarcodes");

            Stopwatch stopwatch = Stopwatch.StartNew();

            ImagePluginBarcodeDecodeParam barcodeParam = new ImagePluginBarcodeDecodeParam();
            barcodeParam.Barcodes = new List<BarcodeData>();

            // The GCHandle keeps barcodeParam reachable while native code holds its pointer as
            // callback context. It must be freed in the finally block.
            GCHandle handle = GCHandle.Alloc(barcodeParam);

            try
            {
                // The page id comes from CurrentSide, not the side argument: 0 for Front, 100
                // otherwise. The rear image uses pageId + 1, for example 0 and 1, or 100 and 101.
                int pageId = (CurrentSide == DocumentSide.Front) ? 0 : 100;

                // Every decoder runs over the front image and, if present, the rear image. All
                // results collect in the one shared Barcodes list.
                foreach (BarcodeDecoder decoder in m_BarcodeDecoders)
                {
                    barcodeParam.Side = side;

                    TORRADORReaderErrorCode error = TORRADORReaderImport.ImagePluginDecode(true, decoder.Handle, image, String.Empty,
                        pageId, String.Empty, m_ImagePluginDecodeBarcodeDelegate, (IntPtr)handle, 0, IntPtr.Zero, null);

                    // The first error from any decoder ends the whole loop. Barcodes already
                    // gathered are still reported by the finally block.
                    if (error != TORRADORReaderErrorCode.ERROR_OK)
                        return;

                    if (rearImage != IntPtr.Zero)
                    {
                        // The rear image is tagged as the opposite side: Front becomes Back, and
                        // anything else becomes Front.
                        barcodeParam.Side = (side == DocumentSide.Front) ? DocumentSide.Back : DocumentSide.Front;

                        error = TORRADORReaderImport.ImagePluginDecode(true, decoder.Handle, rearImage, String.Empty, pageId + 1, String.Empty,
                            m_ImagePluginDecodeBarcodeDelegate, (IntPtr)handle, 0, IntPtr.Zero, null);

                        if (error != TORRADORReaderErrorCode.ERROR_OK)
                            return;
                    }
                }
            }
            finally
            {
                // An empty list is reported as null, not as an empty array. The captured flag is
                // set even when decoding stopped on an error.
                FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.Barcode, "BARCODE", (barcodeParam.Barcodes.Count > 0) ?
                    barcodeParam.Barcodes.ToArray() : null, DeviceName));
                m_BarcodeDataCaptured = true;
                handle.Free();
                stopwatch.Stop();

                Log.Debug("TORRADORReader:  Exiting ReadBarcodes, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
            }
        }

        private void ReadContactlessChip(String identifier)
        {
            // A cancelled document returns here, before the event is raised or the handle is
            // allocated.
            if (IsDocumentCanceled)
                return;

            // When the chip is not open, the identifier still gets an event, with null data, so
            // every requested group receives an answer.
            if (!m_ContactlessChipOpen)
            {
                FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.ContactlessCard, identifier, null, DeviceName));
                return;
            }

            Log.Debug("TORRADORReader:  Entering ReadContactlessChip({0})", identifier);

            Stopwatch stopwatch = Stopwatch.StartNew();

            RFGetFileParam fileParam = new RFGetFileParam();

            GCHandle handle = GCHandle.Alloc(fileParam);
            ChipData chipData = null;

            try
            {
                // The identifier must contain exactly one underscore. The part after it must be a
                // ChipDataGroup name, so "x_Security" gives Security. Enum.Parse throws on an
                // unknown name; the finally block then reports null data before the exception
                // propagates.
                string[] split = identifier.Split('_');

                if (split.Length != 2)
                    throw new CaldaVelException("TORRADORReader:  Identifier [{0}] not in expected format", identifier);

                ChipDataGroup dataGroup = (ChipDataGroup)Enum.Parse(typeof(ChipDataGroup), split[1]);

                TORRADORReaderRFItem item = GetRFItemFromDataGroup(dataGroup, _ContactlessChipEncStandard);

                TORRADORReaderErrorCode error = TORRADORReaderImport.RFGetFile(true, item, m_RFGetFileDelegate, (IntPtr)handle, 0, null);

                // On cancellation chipData stays null, and the finally block raises the event with
                // null data.
                if (error == TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED)   // cancelled
                    return;

                // A data group that is absent on the chip is recorded as Unknown rather than
                // Failure.
                if (error == TORRADORReaderErrorCode.ERROR_RF_DG_NOT_PRESENT)     // not found
                {
                    chipData = new ChipData(dataGroup, ChipResult.Unknown);
                    return;
                }

                // Any error other than OK becomes Failure, but whatever Data the callback supplied
                // is still attached.
                chipData = new ChipData(dataGroup, (error == TORRADORReaderErrorCode.ERROR_OK) ? ChipResult.Success : ChipResult.Failure, fileParam.Data, _ContactlessChipEncStandard);

                TRISTATE BACStatus = TRISTATE.TS_NOT_PERFORMED;
                TRISTATE SACStatus = TRISTATE.TS_NOT_PERFORMED;

                // The Security group carries BAC and SAC results. BAC is always queried; SAC is
                // queried only when enabled and otherwise stays TS_NOT_PERFORMED. Single throws
                // unless exactly one matching entry exists.
                if (dataGroup == ChipDataGroup.Security)
                {
                    BACStatus = GetBACStatus();

                    chipData.Authentications
                            .Single(it => it.Type == ChipAuthentication.BAC)
                            .Result = GetChipResultFromTriState(BACStatus);

                    SACStatus = (m_ReaderSettings.puRFIDSettings.puRFProcessSettings.puSACEnabled) ? GetSACStatus() : TRISTATE.TS_NOT_PERFORMED;

                    chipData.Authentications
                            .Single(it => it.Type == ChipAuthentication.SAC)
                            .Result = GetChipResultFromTriState(SACStatus);
                }

                if (error == TORRADORReaderErrorCode.ERROR_OK)
                {
                    Log.Debug("TORRADORReader:  RFGetFile complete, item = {0}, length = {1} byte(s)", item, (fileParam.Data != null) ? fileParam.Data.Length : 0);
                }
                else
                {
                    // A failed read closes the chip only if BAC or SAC failed, so later calls stop
                    // at the open check. For groups other than Security both stay
                    // TS_NOT_PERFORMED, which leaves the flag unchanged.
                    m_ContactlessChipOpen &= !((TRISTATE.TS_FAILURE == BACStatus) || (TRISTATE.TS_FAILURE == SACStatus));

                    // Log level: Debug when neither BAC nor SAC ran, Info for a BAC-failure error,
                    // and Warning otherwise.
                    if ((TRISTATE.TS_NOT_PERFORMED == BACStatus) && (TRISTATE.TS_NOT_PERFORMED == SACStatus))
                        Log.Debug("TORRADORReader:  RFGetFile, item = {0}, error = {1}", item, error);
                    else if (error == TORRADORReaderErrorCode.ERROR_RF_BAC_FAILURE)
                        Log.Info("TORRADORReader:  RFGetFile, item = {0}, error = {1}", item, error);
                    else
                        Log.Warning("TORRADORReader:  RFGetFile, item = {0}, error = {1}", item, error);
                }

                // Each of groups 14 to 17 triggers one extra authentication check after the read.
                // CA (DG14) and TA (DG16) run only when EAC is enabled; AA (DG15) and PA (DG17)
                // always run.
                switch (dataGroup)
                {
                    case ChipDataGroup.DataGroup14:
                        if (!m_ReaderSettings.puRFIDSettings.puRFProcessSettings.puEACEnabled)
                            break;

                        TRISTATE ChipAuthenticationStatus = GetChipAuthenticationStatus();

                        chipData.Authentications
                                .Single(it => it.Type == ChipAuthentication.CA)
                                .Result = GetChipResultFromTriState(ChipAuthenticationStatus);
                        break;
                    case ChipDataGroup.DataGroup15:
                        TRISTATE ActiveVerificationValue = CheckActiveAuthentication();

                        chipData.Authentications
                                .Single(it => it.Type == ChipAuthentication.AA)
                                .Result = GetChipResultFromTriState(ActiveVerificationValue);
                        break;
                    case ChipDataGroup.DataGroup16:
                        if (!m_ReaderSettings.puRFIDSettings.puRFProcessSettings.puEACEnabled)
                            break;

                        TRISTATE TerminalAuthenticationStatus = GetTerminalAuthenticationStatus();

                        chipData.Authentications
                                .Single(it => it.Type == ChipAuthentication.TA)
                                .Result = GetChipResultFromTriState(TerminalAuthenticationStatus);
                        break;
                    case ChipDataGroup.DataGroup17:
                        var PassiveValidationCode = CheckPassiveAuthentication();

                        var PassiveVerificationValue = chipData.Authentications
                                                               .Single(it => it.Type == ChipAuthentication.PA);

                        // Passive validation maps as follows: valid, or valid with a revoked
                        // certificate, gives Success; no DSC or CSC loaded gives Unknown; every
                        // other code gives Failure.
                        if ((TORRADORReaderValidationCode.RFID_VC_VALID == PassiveValidationCode) || (TORRADORReaderValidationCode.RFID_VC_VALID_WITH_REVOKED_CERT == PassiveValidationCode))
                            PassiveVerificationValue.Result = ChipResult.Success;
                        else if ((TORRADORReaderValidationCode.RFID_VC_NO_DSC_LOADED == PassiveValidationCode) || (TORRADORReaderValidationCode.RFID_VC_NO_CSC_LOADED == PassiveValidationCode))
                            PassiveVerificationValue.Result = ChipResult.Unknown;
                        else
                            PassiveVerificationValue.Result = ChipResult.Failure;
                        break;
                }
            }
            finally
            {
                // Runs on every path past the allocation, including early returns and exceptions,
                // so chipData may be null here.
                FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.ContactlessCard, identifier, chipData, DeviceName));
                handle.Free();
                stopwatch.Stop();

                Log.Debug("TORRADORReader:  Exiting ReadContactlessChip, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
            }
        }

        private void ReadMrz(IntPtr image, IntPtr rearImage)
        {
            Log.Debug("TORRADORReader:  Entering ReadMrz");

            Stopwatch stopwatch = Stopwatch.StartNew();

            ImageReadCodeLineParam codeLineParam = new ImageReadCodeLineParam();

            GCHandle handle = GCHandle.Alloc(codeLineParam);
            byte[] mrzBytes = null;

            try
            {
                // These are filled by the native call and used only for logging.
                bool lighting = false;
                bool upsideDown = false;
                int threshold = 0;
                int dirtPosn = 0;
                bool prMrzOnRearSide = false;

                // The rear image decides between the one-sided and two-sided call. Settings and
                // m_DocumentPosition are passed by reference, so the native code may update them.
                TORRADORReaderErrorCode error = (rearImage == IntPtr.Zero) ?
                    TORRADORReaderImport.ImageReadCodeline(true, image, false, ref m_ReaderSettings.puOcrSettings, ref m_ReaderSettings.puOcrUserSettings, ref m_DocumentPosition,
                        ref lighting, ref upsideDown, ref threshold, m_ImageReadCodelineDelegate, (IntPtr)handle, 0, null,
                        ref m_ReaderSettings.puImageSettings, ref m_ReaderSettings.puDocumentPositionSettings, ref dirtPosn) :
                    TORRADORReaderImport.ImageReadCodelineTwoSided(true, image, false, ref m_ReaderSettings.puOcrSettings, ref m_ReaderSettings.puOcrUserSettings, ref m_DocumentPosition,
                        ref lighting, ref upsideDown, ref threshold, m_ImageReadCodelineDelegate, (IntPtr)handle, 0, null,
                        ref m_ReaderSettings.puImageSettings, ref m_ReaderSettings.puDocumentPositionSettings, ref dirtPosn, rearImage, ref prMrzOnRearSide);

                // On cancellation mrzBytes stays null, which the event then carries.
                if (error == TORRADORReaderErrorCode.ERROR_OPERATION_CANCELLED)   // cancelled
                    return;

                if (error == TORRADORReaderErrorCode.ERROR_OK)
                {
                    if (rearImage == IntPtr.Zero)
                        Log.Debug("TORRADORReader:  ImageReadCodeline complete, aTooLight = {0}, aDocUpsideDown = {1}, thresholdUsed = {2}, aDirtPosn = {3}",
                            lighting, upsideDown, threshold, dirtPosn);
                    else
                        Log.Debug("TORRADORReader:  ImageReadCodelineTwoSided complete, aTooLight = {0}, aDocUpsideDown = {1}, thresholdUsed = {2}, aDirtPosn = {3}, prMrzOnRearSide = {4}",
                            lighting, upsideDown, threshold, dirtPosn, prMrzOnRearSide);

                    if (codeLineParam.Lines != null)
                    {
                        for (int i = 0; i < codeLineParam.Lines.Length; i++)
                            Log.Internal("  Line {0} length = {1}", i + 1, (codeLineParam.Lines[i] != null) ? codeLineParam.Lines[i].Length : 0);

                        // Lines are joined with newlines and trimmed; String.Join treats null
                        // entries as empty strings.
                        m_DataAccessKey = String.Join(Environment.NewLine, codeLineParam.Lines).Trim();

                        // The key event is signalled only when the key has at least 5 characters
                        // and contains no '*' or '^'. For example, "P<ABC" signals and "AB*CD"
                        // does not. The MRZ bytes are produced in either case.
                        if (m_DataAccessKey.Length >= 5 && !m_DataAccessKey.ToCharArray().Intersect(new char[] { '*', '^' }).Any())
                            m_DataAccessKeyEvent.Set();

                        // ASCII encoding replaces any non-ASCII character with '?'.
                        mrzBytes = Encoding.ASCII.GetBytes(m_DataAccessKey);
                    }
                }
                else if (rearImage == IntPtr.Zero)
                    Log.Warning("TORRADORReader:  ImageReadCodeline, error = {0}", error);
                else
                    Log.Warning("TORRADORReader:  ImageReadCodelineTwoSided, error = {0}", error);
            }
            finally
            {
                // The MRZ captured flag is set even after an error or cancellation, with null
                // bytes in those cases.
                FireDataCapturedEvent(new DataCapturedEventArgs(this, ReaderDataType.MRZ, "MRZ", mrzBytes, DeviceName));
                m_MrzDataCaptured = true;
                handle.Free();
                stopwatch.Stop();

                Log.Debug("TORRADORReader:  Exiting ReadMrz, elapsed = {0} ms", stopwatch.ElapsedMilliseconds);
            }
        }
    }
}

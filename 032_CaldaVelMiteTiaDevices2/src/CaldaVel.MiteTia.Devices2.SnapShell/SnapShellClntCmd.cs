/*
 * Turns each camera operation into one request sent through a command executor, which talks to a
 * server process over a per-camera mailbox. The simple methods send a bare opcode or a small typed
 * message and return the 4-byte int the server answers, or the executor's communication-timeout
 * code. Methods that need data use Run, which fills the reply fields into the same message object,
 * and then copy them out to the caller. When no reply arrives, Run hands back the request
 * unchanged, so those outputs keep the values the message was built with.
 */
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    using System;
    using System.Text;

    class SnapShellClntCmd : ISnapShellClntCmd
    {
        protected ISnapShellCmdExecutor m_CmdRunner;

        /// <summary>
        /// Builds the default pipeline: a client mailbox named from the camera index, for example
        /// MsgCtrl3 for index 3, wrapped in a SnapShellCmdExecutor.
        /// </summary>
        private SnapShellClntCmd(int camIdx) : this(new SnapShellCmdExecutor(new SnapShellMailBox(string.Format("MsgCtrl{0}", camIdx), SnapShellMailBox.eMailBoxType.eClient, 0x400)))
        {
        }

        /// <summary>
        /// Accepts any executor, so the mailbox transport can be replaced.
        /// </summary>
        internal SnapShellClntCmd(ISnapShellCmdExecutor exec)
        {
            this.m_CmdRunner = exec;
        }

        public int IsNeedCalibration()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.IS_NEED_CALIBRATION);
        }

        public int Calibrate()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.CALIBRATE);
        }

        /// <summary>
        /// This is the only query that passes a caller-supplied timeout; the others use the
        /// executor's default.
        /// </summary>
        public int IsScannerValid(int timeout)
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.IS_READY_TO_SCAN, timeout);
        }

        public int ScanBmpFile()
        {
            CmdCopyFile m_Msg = new CmdCopyFile();
            m_Msg.fileName = new char[0];
            // Preset to -1 so that when no reply is read, the returned grab index is -1.
            m_Msg.grabIndex = -1;
            CmdCopyFile fromClientMsg = this.m_CmdRunner.Run<CmdCopyFile>(m_Msg);
            // A negative opcode in the reply is only logged, and the grab index is still returned.
            if (fromClientMsg.opcode < 0)
            {
                CaldaVel.Common.Log.Warning("SnapShell ScanBmpFile failed with error: {0}", new object[] { fromClientMsg.opcode });
            }
            return fromClientMsg.grabIndex;
        }

        public int IsButtonPressed()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.GET_BUTTON_STATUS);
        }

        public int SetResolution(int resolution)
        {
            CmdSetResolution msg = new CmdSetResolution();
            msg.resolution = resolution;
            return this.m_CmdRunner.Execute(msg);
        }

        public int SetScanSize(int width, int height)
        {
            CmdSetScanSize msg = new CmdSetScanSize();
            msg.width = width;
            msg.height = height;
            return this.m_CmdRunner.Execute(msg);
        }

        public int SetColor(int color)
        {
            CmdSetColor msg = new CmdSetColor();
            msg.color = color;
            return this.m_CmdRunner.Execute(msg);
        }

        public int IsPaperOn()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.IS_PAPER_ON_FOR_SCAN);
        }

        public int SetCamMode(int mode)
        {
            CmdSetGrabMode msg = new CmdSetGrabMode();
            msg.grabMode = mode;
            return this.m_CmdRunner.Execute(msg);
        }

        public int GetCamCfg(out int mode, out int res, out int color, out int height, out int width)
        {
            CmdRspCamCfg resp = new CmdRspCamCfg();
            resp = this.m_CmdRunner.Run<CmdRspCamCfg>(resp);
            mode = resp.m_Mode;
            res = resp.m_Resolution;
            color = resp.m_Color;
            height = resp.m_Height;
            width = resp.m_Width;
            // Always returns 0; a lost reply shows only as the default field values of a fresh
            // CmdRspCamCfg.
            return 0;
        }

        public int SnapImage()
        {
            CmdCopyFile msg = new CmdCopyFile();
            // Reuses the CmdCopyFile layout with its opcode overridden, so the server receives a
            // different command code than ScanBmpFile sends.
            msg.opcode = 0x16;
            return this.m_CmdRunner.Execute(msg);
        }

        public int GetHardwareSerial()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.GET_CAM_SERIAL);
        }

        public int GetCamType()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.GET_CAM_TYPE);
        }

        public int GetAppType()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.GET_APP_TYPE);
        }

        public int GetHwType()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.GET_HW_TYPE);
        }

        public int InitCam()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.INIT_CAM);
        }

        public int BackupTmpImages()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.BACKUP_TMP_IMAGES);
        }

        public int GetTempFileName(out string fName)
        {
            CmdCopyFile msg = new CmdCopyFile();
            msg.opcode = 0x1c;
            msg = this.m_CmdRunner.Run<CmdCopyFile>(msg);
            fName = new string(msg.fileName);
            return 0;
        }

        public int SetSubDevice(int subDevice)
        {
            CmdSetSubDevice msg = new CmdSetSubDevice();
            msg.subDevice = subDevice;
            return this.m_CmdRunner.Execute(msg);
        }

        public int GetMagData(out string trackData)
        {
            CmdGetText msg = new CmdGetText();
            msg = this.m_CmdRunner.Run<CmdGetText>(msg);
            trackData = Encoding.UTF8.GetString(msg.data);
            return 0;
        }

        public int GetCamInfo(out CamInfo frontCamInfo, ref CamInfo backCamInfo)
        {
            CmdGetCamInfo msg = new CmdGetCamInfo();
            msg = this.m_CmdRunner.Run<CmdGetCamInfo>(msg);
            // The front camera always comes from slot 0. Slot 1 is copied only when the caller
            // passes a non-null back object, so passing null leaves it null.
            frontCamInfo = msg.m_Cam[0];
            if (backCamInfo != null)
            {
                backCamInfo = msg.m_Cam[1];
            }
            return 0;
        }

        public int SetExtractIrUv(bool bIr, bool bUv)
        {
            CmdSetIrUv msg = new CmdSetIrUv();
            msg.bExtractIr = bIr;
            msg.bExtractUv = bUv;
            return this.m_CmdRunner.Execute(msg);
        }

        public int LoadSettings()
        {
            CmdSetScanSize msg = new CmdSetScanSize();
            // CmdSetScanSize is reused here for its layout only; with the opcode overridden, its
            // width and height stay at their defaults.
            msg.opcode = 0x22;
            return this.m_CmdRunner.Execute(msg);
        }

        public int ButtonCancel(bool bVal)
        {
            // Sends a SetExternalTriggerMode message carrying bVal, not a dedicated cancel
            // message.
            SetExternalTriggerMode msg = new SetExternalTriggerMode();
            msg.bVal = bVal;
            return this.m_CmdRunner.Execute(msg);
        }

        public byte[] GetSnapSerial()
        {
            CmdGetSnapSerial msg = new CmdGetSnapSerial();
            msg = this.m_CmdRunner.Run<CmdGetSnapSerial>(msg);
            // The reply's opcode field is used as the byte count; for example, a value of 12
            // copies the first 12 bytes of serial.
            byte[] buffer = new byte[msg.opcode];
            Array.Copy(msg.serial, buffer, msg.opcode);
            return buffer;
        }

        public int SetExternalTriggerMode(bool bVal)
        {
            CmdSetExternalTriggerMode msg = new CmdSetExternalTriggerMode();
            msg.bVal = bVal;
            // The server's answer is discarded here and in the next two methods, which always
            // return 0.
            this.m_CmdRunner.Execute(msg);
            return 0;
        }

        public int SetExternalTrigger()
        {
            this.m_CmdRunner.Execute(OpcodesForCamera.SET_EXTERNAL_TRIGGER);
            return 0;
        }

        public int SetExternalOperation()
        {
            this.m_CmdRunner.Execute(OpcodesForCamera.SET_EXTERNAL_OPERATION);
            return 0;
        }

        public CamInfoStruct GetCamSetting(int camIdx)
        {
            CamInfoStruct struct2 = null;
            CmdGetCamSetting respMsg = new CmdGetCamSetting();
            respMsg = this.m_CmdRunner.Run<CmdGetCamSetting>(respMsg);
            // An index at or past the end of the reply's camera array yields null instead of
            // throwing.
            if (camIdx < respMsg.m_Cam.Length)
            {
                struct2 = respMsg.m_Cam[camIdx];
            }
            return struct2;
        }

        public int IsSnapAutoDetectionActive()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.IS_SNAP_AUTO_DETECTION_ACTIVE);
        }

        public int SetRfIdState(bool state)
        {
            CmdSetRfIdState msg = new CmdSetRfIdState();
            msg.bVal = state;
            return this.m_CmdRunner.Execute(msg);
        }

        public int IsPaperOnDirect()
        {
            return this.m_CmdRunner.Execute(OpcodesForCamera.IS_PAPER_ON_FOR_SCAN_DIRECT);
        }

        public int GetPaperOnQueue(short nElementsToGet, out byte[] Elements)
        {
            CmdGetPaperOnQueue fromClientMsg = new CmdGetPaperOnQueue();
            fromClientMsg.nElementsToGet = nElementsToGet;
            fromClientMsg = this.m_CmdRunner.Run<CmdGetPaperOnQueue>(fromClientMsg);
            // Clamps the count to the array size, so Array.Copy cannot overrun; for example, 10
            // reported with an 8-slot array copies 8.
            int count = Math.Min((int)fromClientMsg.nDequeuedElements, fromClientMsg.Elements.Length);
            byte[] dst = new byte[count];
            Array.Copy(fromClientMsg.Elements, dst, count);
            Elements = dst;
            return 0;
        }

        public int SetWaitForStopPosition(short waitForStopPos)
        {
            CmdSetWaitForStopPos msg = new CmdSetWaitForStopPos();
            msg.waitForStopPos = waitForStopPos;
            return this.m_CmdRunner.Execute(msg);
        }
    }
}

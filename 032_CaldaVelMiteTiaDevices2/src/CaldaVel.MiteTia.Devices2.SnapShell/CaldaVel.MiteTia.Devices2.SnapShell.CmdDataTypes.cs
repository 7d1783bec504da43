/*
 * Defines fixed-size binary layouts for camera commands. Each command type holds an int opcode
 * plus typed payload fields. ToBytes serializes them into a zero-filled buffer of exactly Length
 * bytes, and ReadFields parses them back in the same field order. The BinaryReader constructors
 * hand off to the CamCmd base, while the parameterless ones preset the opcode for that command.
 * Many one-value commands derive from CmdSet and expose its val field under their own name, so
 * they share its 8-byte opcode-plus-value layout. Each writer runs over a fixed array, so a
 * payload larger than the declared size makes the write throw instead of growing the buffer.
 */
using System.IO;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    /// <summary>
    /// Fixed 1004-byte message: a 4-byte opcode followed by a 1000-byte text area.
    /// </summary>
    class CmdGetText : CamCmd
    {
        internal int opcode;
        internal byte[] data;
        const int Size = 4 + 1000;
            
        internal CmdGetText()
        {   opcode = (int)OpcodesForCamera.LIBACU_PARAM_TEXT_INFO;
        }
        internal CmdGetText(BinaryReader br) : base(br) { }

        internal override int ReadFields(BinaryReader br)
        {
            opcode = br.ReadInt32();
            // ReadBytes returns fewer than 1000 bytes if the stream ends early, so the length of
            // data is not guaranteed after a read.
            data = br.ReadBytes(1000);
            
            return 0;
        }
        
        internal override byte[] ToBytes()
        {
            byte[] res = new byte[this.Length];

            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));

            bw.Write(opcode);
            // With data null, the 1000-byte area stays zero. Shorter data leaves the tail zero,
            // and data longer than 1000 bytes overruns the fixed stream and throws.
            if(data != null) { bw.Write(data); }
            return res;
        }

        internal override int Length
        {
            get
            {
                return Size;
            }
        }
    }

        
    /// <summary>
    /// Base layout for single-value settings: opcode then val, each written as a little-endian
    /// 4-byte int, 8 bytes in all.
    /// </summary>
    class CmdSet : CamCmd
    {
        internal int opcode;
        internal int val;

        internal const int Size = sizeof(int) + sizeof(int);

        /// <summary>
        /// The enum passes through a short cast, so only its low 16 bits reach opcode,
        /// sign-extended; for example, 65537 becomes 1.
        /// </summary>
        internal CmdSet(OpcodesForCamera op) { this.opcode = (short)op; }

        internal CmdSet(BinaryReader br) : base(br) { }

        internal override int ReadFields(BinaryReader br)
        {
            this.opcode = br.ReadInt32();
            this.val = br.ReadInt32();
            return 0;
        }

        internal override byte[] ToBytes()
        {
            // Uses CmdSet.Size rather than Length, so derived types that override Length still get
            // only these 8 bytes here, and CmdSetScanSize appends height after them.
            byte[] res = new byte[CmdSet.Size];
            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));
            bw.Write(opcode);
            bw.Write(val);
            return res;
        }

        internal override int Length
        {
            get { return CmdSet.Size; }
        }
    }

    /// <summary>
    /// Read request with the same 8-byte layout as CmdSet; val stays 0 when it is built from an
    /// opcode.
    /// </summary>
    class CmdGet : CmdSet
    {
        /// <summary>
        /// The int is narrowed to short before becoming an enum, and CmdSet narrows it again, so
        /// only the low 16 bits survive.
        /// </summary>
        internal CmdGet(int op) : this((OpcodesForCamera)(short)op) { }

        internal CmdGet(OpcodesForCamera op) : base(op) { }

        internal CmdGet(System.IO.BinaryReader br) : base(br) { }
    }

    class CmdSetResolution : CmdSet
    {
        /// <summary>
        /// Alias for val, so the resolution travels as the second int of the message.
        /// </summary>
        internal int resolution { get { return val; } set { val = value; } }

        internal CmdSetResolution(System.IO.BinaryReader br) : base(br) { }

        internal CmdSetResolution() : base(OpcodesForCamera.LIBACU_PARAM_SET_RESOLUTION) { }
    }

    /// <summary>
    /// Extends the CmdSet layout to 12 bytes: opcode, width (held in val), then height.
    /// </summary>
    class CmdSetScanSize : CmdSet
    {
        internal int height;
        const int Size = CmdSet.Size + sizeof(int);

        internal int width { get { return val; } set { val = value; } }

        internal CmdSetScanSize(System.IO.BinaryReader br) : base(br) { }

        internal CmdSetScanSize() : base(OpcodesForCamera.LIBACU_PARAM_SET_IMG_SIZE) { }

        internal override int ReadFields(BinaryReader br)
        {
            // The base reads opcode and width first, matching the order ToBytes writes them, so
            // height must be read last.
            base.ReadFields(br);
            height = br.ReadInt32();
            return 0;
        }

        internal override byte[] ToBytes()
        {
            // base.ToBytes returns exactly 8 bytes. Copying them first keeps opcode and width at
            // offsets 0 and 4, with height at offset 8.
            byte[] baseRes = base.ToBytes();
            byte[] res = new byte[this.Length];
            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));
            bw.Write(baseRes);
            bw.Write(height);
            return res;
        }

        internal override int Length
        {
            get { return CmdSetScanSize.Size; }
        }
    }
        
    class CmdSetColor : CmdSet
    {
        internal int color { get { return val; } set { val = value; } }

        internal CmdSetColor(System.IO.BinaryReader br) : base(br) { }

        internal CmdSetColor() : base(OpcodesForCamera.LIBACU_PARAM_SET_IMG_COLOR_MODE) { }
    }

    class CmdSetGrabMode : CmdSet
    {
        internal int grabMode { get { return val; } set { val = value; } }

        internal CmdSetGrabMode(System.IO.BinaryReader br) : base(br) { }

        internal CmdSetGrabMode() : base(OpcodesForCamera.LIBACU_PARAM_SET_CAMERA_MODE) { }
    }

    /// <summary>
    /// 12-byte message: opcode, color and bActive, each a 4-byte int written in that order.
    /// </summary>
    class CmdActivateLight : CamCmd
    {   
        internal int opcode;
        internal int color;
        internal int bActive;

        const int Size = sizeof(int) + sizeof(int) + sizeof(int);

        internal CmdActivateLight(System.IO.BinaryReader br) : base(br) { }

        internal CmdActivateLight() 
        {   opcode = (int)OpcodesForCamera.LIBACU_PARAM_SET_BULB_STATUS;
        }

        internal override int ReadFields(BinaryReader br)
        {
            opcode = br.ReadInt32();
            color = br.ReadInt32();
            bActive = br.ReadInt32();

            return 0;
        }

        internal override byte[] ToBytes()
        {
            byte[] res = new byte[this.Length];
    
            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));
    
            bw.Write(opcode);
            bw.Write(color);
            bw.Write(bActive);

            return res;
        }
    
        internal override int Length
        {
            get
            {
                return Size;
            }
        }
    }

    class CmdSetSubDevice : CmdSet
    {
        internal int subDevice {get {return val;} set {val = value;} }

        internal CmdSetSubDevice() : base(OpcodesForCamera.LIBACU_PARAM_SET_SUB_DEVICE_TYPE) { }

        internal CmdSetSubDevice(System.IO.BinaryReader br) : base(br) { }
    }
    
    /// <summary>
    /// Reply layout holding an opcode followed by three CamInfo entries.
    /// </summary>
    class CmdGetCamInfo  : CamCmd
    {   
        internal int opcode;
        internal CamInfo[] m_Cam;
        internal const int CamInfoArrSize = 3;

        /// <summary>
        /// A literal 136 rather than a sum over CamInfo. ToBytes throws if the opcode plus the
        /// three entries' bytes exceed it, and leaves zeros after them if they fall short.
        /// </summary>
        const int Size = 136;

        internal CmdGetCamInfo()
        {   opcode = (int)OpcodesForCamera.LIBACU_PARAM_GET_CAMERA_INFO;
        }

        internal CmdGetCamInfo(BinaryReader br) : base(br) { }

        internal override int ReadFields(BinaryReader br)
        {
            opcode = br.ReadInt32();
            // Always allocates exactly CamInfoArrSize entries and reads them back to back from the
            // stream.
            m_Cam = new CamInfo[CamInfoArrSize];
            for (int i = 0; i <  m_Cam.Length; ++i)
            {   m_Cam[i] = new CamInfo(br);
            }
            return 0;
        }

        internal override byte[] ToBytes()
        {
            byte[] res = new byte[this.Length];

            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));

            bw.Write(opcode);
            // With m_Cam null, only the opcode is written and the remaining bytes stay zero.
            if(m_Cam != null)
            {
                foreach(CamInfo arrElem in m_Cam)
                {   bw.Write(arrElem.ToBytes());
                }
            }
            return res;
        }
    
        internal override int Length
        {
            get
            {
                return Size;
            }
        }
    }

    /// <summary>
    /// 402-byte record: eight 50-byte fields followed by two booleans.
    /// </summary>
    class CamInfoStruct
    {   
        internal byte[] mVID;
		internal byte[] mPID;
		internal byte[] mDriver;
		internal byte[] mFirmwareHex;
		internal byte[] mFirmwareBin;
		internal byte[] mMac;
		internal byte[] mApp;
		internal byte[] mSerial_num;
		internal bool mbUvSupport;
		internal bool mbIrSupport;
        /// <summary>
        /// 8 * 50 + 2 = 402, because BinaryWriter and BinaryReader store a bool in one byte.
        /// </summary>
        internal const int Size = 8*50 + 2;

        /// <summary>
        /// Leaves every array null, and each must be set before ToBytes, since BinaryWriter cannot
        /// write a null array.
        /// </summary>
        internal CamInfoStruct()
        {
        }

        internal CamInfoStruct(System.IO.BinaryReader br)
        {
            mVID = br.ReadBytes(50);
            mPID = br.ReadBytes(50);
            mDriver = br.ReadBytes(50);
            mFirmwareHex = br.ReadBytes(50);
            mFirmwareBin = br.ReadBytes(50);
            mMac = br.ReadBytes(50);
            mApp = br.ReadBytes(50);
            mSerial_num = br.ReadBytes(50);
            mbUvSupport = br.ReadBoolean();
            mbIrSupport = br.ReadBoolean();
        }

        /// <summary>
        /// Arrays are written back to back with no padding. Each must be exactly 50 bytes for the
        /// fields to land on their 50-byte offsets and for the total to fit in Size.
        /// </summary>
        internal byte[] ToBytes()
        {
            byte[] res = new byte[CamInfoStruct.Size];
            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));

            bw.Write(mVID);
            bw.Write(mPID);
			bw.Write(mDriver);
			bw.Write(mFirmwareHex);
			bw.Write(mFirmwareBin);
			bw.Write(mMac);
			bw.Write(mApp);
			bw.Write(mSerial_num);
			bw.Write(mbUvSupport);
			bw.Write(mbIrSupport);

            return res;
        }
    }
    
    /// <summary>
    /// Reply layout holding an opcode and two CamInfoStruct records.
    /// </summary>
    class CmdGetCamSetting  : CamCmd
    {   
        internal int opcode;
        internal CamInfoStruct[] m_Cam;
        internal const int CamInfoStructArrSize = 2;

        /// <summary>
        /// 4 + 2 * 402 = 808 bytes.
        /// </summary>
        const int Size = sizeof(int) + CamInfoStructArrSize * CamInfoStruct.Size;

        internal CmdGetCamSetting()
        {   opcode = (int) OpcodesForCamera.LIBACU_PARAM_GET_CAMERA_SETTING;
        }

        internal CmdGetCamSetting(BinaryReader br) : base(br) { }

        internal override int ReadFields(BinaryReader br)
        {
            opcode = br.ReadInt32();
            // Reads exactly two records, 402 bytes each, right after the opcode.
            m_Cam = new CamInfoStruct[CamInfoStructArrSize];
            for (int i = 0;  i < m_Cam.Length; ++i)
            {   m_Cam[i] = new CamInfoStruct(br);
            }
            return 0;
        }

        internal override byte[] ToBytes()
        {
            byte[] res = new byte[this.Length];

            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));

            bw.Write(opcode);
            if(m_Cam != null)
            {
                foreach(CamInfoStruct arrElem in m_Cam)
                {   bw.Write(arrElem.ToBytes());
                }
            }
            return res;
        }
    
        internal override int Length
        {
            get
            {
                return Size;
            }
        }
    }

    /// <summary>
    /// 6-byte message: opcode, then one byte each for the IR and UV extraction flags.
    /// </summary>
    class CmdSetIrUv : CamCmd
    {
        internal int opcode;
        internal bool bExtractIr;
        internal bool bExtractUv;

        const int Size = sizeof(int) + (1 + 1) * sizeof(bool);

        internal CmdSetIrUv()
        {   opcode = (int)OpcodesForCamera.LIBACU_PARAM_SET_IR_UV;
        }

        internal CmdSetIrUv(BinaryReader br) : base(br) { }

        internal override int ReadFields(BinaryReader br)
        {
            opcode = br.ReadInt32();
            bExtractIr = br.ReadBoolean();
            bExtractUv = br.ReadBoolean();

            return 0;
        }

        internal override byte[] ToBytes()
        {
            byte[] res = new byte[CmdSetIrUv.Size];
    
            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));
    
            bw.Write(opcode);
            bw.Write(bExtractIr);
            bw.Write(bExtractUv);

            return res;
        }
    
        internal override int Length
        {
            get
            {
                return CmdSetIrUv.Size;
            }
        }
    }

    /// <summary>
    /// 5-byte message: opcode followed by a single boolean byte.
    /// </summary>
    class SetExternalTriggerMode : CamCmd
    {
        internal int opcode;
        internal bool bVal;

        const int Size = sizeof(int) + sizeof(bool);

        internal SetExternalTriggerMode()
        {   opcode = (int) OpcodesForCamera.LIBACU_PARAM_SET_EXTERNAL_TRIGGER;
        }

        internal SetExternalTriggerMode(BinaryReader br) : base(br) { }

        internal override int ReadFields(BinaryReader br)
        {
            opcode = br.ReadInt32();
            bVal = br.ReadBoolean();

            return 0;
        }

        internal override byte[] ToBytes()
        {
            byte[] res = new byte[this.Length];
    
            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));
    
            bw.Write(opcode);
            bw.Write(bVal);

            return res;
        }
    
        internal override int Length
        {
            get
            {
                return Size;
            }
        }
    }

    /// <summary>
    /// 264-byte message: opcode followed by a 260-byte serial area.
    /// </summary>
    class CmdGetSnapSerial  : CamCmd
    {   
        internal int opcode;
        internal byte[] serial;

        const int Size = sizeof(int) + 260;

        internal CmdGetSnapSerial() 
        {   opcode = (int)OpcodesForCamera.LIBACU_PARAM_ACU_SERIAL_INFO;
        }

        internal CmdGetSnapSerial(BinaryReader br) : base(br) { }

        internal override int ReadFields(BinaryReader br)
        {
            this.opcode = br.ReadInt32();
            this.serial = br.ReadBytes(260);

            return 0;
        }

        internal override byte[] ToBytes()
        {
            byte[] res = new byte[this.Length];

            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));

            bw.Write(opcode);
            // A null serial leaves the area zeroed, and one longer than 260 bytes makes the write
            // throw.
            if(serial != null) { bw.Write(serial); }
            return res;
        }
    
        internal override int Length
        {
            get
            {
                return Size;
            }
        }
    }

    /// <summary>
    /// Same 5-byte opcode-plus-boolean layout as SetExternalTriggerMode, but the parameterless
    /// constructor presets the RFID device-active opcode.
    /// </summary>
    class CmdSetExternalTriggerMode : CamCmd
    {
        internal int opcode;
        internal bool bVal;

        const int Size = sizeof(int) + sizeof(bool);

        internal CmdSetExternalTriggerMode()
        {   opcode = (int)OpcodesForCamera.LIBACU_RFID_IS_DEVICE_ACTIVE;
        }

        internal CmdSetExternalTriggerMode(BinaryReader br) : base(br) { }

        internal override int ReadFields(BinaryReader br)
        {
            opcode = br.ReadInt32();
            bVal = br.ReadBoolean();

            return 0;
        }

        internal override byte[] ToBytes()
        {
            byte[] res = new byte[this.Length];
    
            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));
    
            bw.Write(opcode);
            bw.Write(bVal);

            return res;
        }
    
        internal override int Length
        {
            get
            {
                return Size;
            }
        }
    }

    /// <summary>
    /// Reuses that layout. Its constructor body runs after the base one, so its opcode replaces the
    /// one the base preset.
    /// </summary>
    class CmdSetRfIdState : CmdSetExternalTriggerMode
    {
        internal CmdSetRfIdState() { opcode = (int) OpcodesForCamera.LIBACU_RFID_SET_PASSPORT_DEVICE_ACTIVATION_STATE; }
        
        internal CmdSetRfIdState(BinaryReader br) : base(br) { }
    }

    /// <summary>
    /// 108-byte message: opcode, a 100-byte element area, then two 2-byte counts.
    /// </summary>
    class CmdGetPaperOnQueue  : CamCmd
    {   
        internal int opcode;
        internal byte[] Elements;
        internal short nElementsToGet;
        internal short nDequeuedElements;

        /// <summary>
        /// 4 + 10 * 10 + 2 * 2 = 108.
        /// </summary>
        const int Size = sizeof(int) + 10 * 10 + 2 * sizeof(short);

        internal CmdGetPaperOnQueue() { opcode = (int) OpcodesForCamera.LIBACU_PARAM_GET_PAPER_ON_QUEUE; }

        internal CmdGetPaperOnQueue(BinaryReader br) : base(br) { }

        internal override int ReadFields(BinaryReader br)
        {
            opcode = br.ReadInt32();
            Elements = br.ReadBytes(10 * 10);
            nElementsToGet = br.ReadInt16();
            nDequeuedElements = br.ReadInt16();

            return 0;
        }

        internal override byte[] ToBytes()
        {
            byte[] res = new byte[this.Length];

            BinaryWriter bw = new BinaryWriter(new MemoryStream(res));

            bw.Write(opcode);
            // Elements is not null-checked, so it must be set before ToBytes is called. If it is
            // shorter than 100 bytes, the two counts follow it directly instead of starting at
            // offset 104.
            bw.Write(Elements);
            bw.Write(nElementsToGet);
            bw.Write(nDequeuedElements);
            return res;
        }
    
        internal override int Length
        {
            get
            {
                return Size;
            }
        }
    }

    /// <summary>
    /// Alias of val that carries the wait-for-stop-position setting as the second int.
    /// </summary>
    class CmdSetWaitForStopPos : CmdSet
    {   
        internal int waitForStopPos {get {return val;} set {val = value;} }

        internal CmdSetWaitForStopPos() : base(OpcodesForCamera.LIBACU_PARAM_SET_WAIT_FOR_STOP_POS) { }

        internal CmdSetWaitForStopPos(BinaryReader br) : base(br) { }
    }
}

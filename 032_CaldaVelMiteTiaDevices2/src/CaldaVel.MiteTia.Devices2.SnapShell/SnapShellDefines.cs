/*
 * Defines the fixed binary layouts exchanged with the snap server: a rectangle, camera
 * descriptions, camera info and a family of command records. Every record writes and reads its
 * fields in the same order with BinaryWriter and BinaryReader, little-endian, and its Size
 * constant must equal the byte count of those fields plus any padding. Each command derives from
 * CamCmd: the reader constructor fills fields through ReadFields, and ToBytes writes into a buffer
 * of exactly Length bytes. Changing a field order, type or padding byte changes the wire layout on
 * both the read and write side.
 */
using System;

using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    // Defines for snap server data exchange

    internal class Defines
    {
        internal const short MAX_QUEUE_SIZE = 100;
        internal const int MAX_CAMERAS = 3;
        internal const int MAX_TEXT_SIZE = 1000;
        /// <summary>
        /// Used by CmdCopyFile as a count of characters, so its file-name area takes 260 × 2 = 520
        /// bytes when written as UTF-16.
        /// </summary>
        internal const int MAX_PATH = 260;
        internal const int NAME_SIZE = 50;
    }

    internal class RECT
    {
        internal UInt32 left;
        internal UInt32 top;
        internal UInt32 right;
        internal UInt32 bottom;

        /// <summary>
        /// Four 4-byte UInt32 fields: 4 × 4 = 16 bytes.
        /// </summary>
        internal const int Size = 16;

        internal RECT()
        {
        }

        /// <summary>
        /// The arguments are stored as given, with no arithmetic: x goes to left, y to top, w to
        /// right and h to bottom.
        /// </summary>
        internal RECT(UInt32 x, UInt32 y, UInt32 w, UInt32 h)
        {
            left = x;
            top = y;
            right = w;
            bottom = h;
        }

        /// <summary>
        /// Consumes exactly 16 bytes from the reader, in the same field order that ToBytes writes.
        /// </summary>
        internal RECT(System.IO.BinaryReader br)
        {
            left = br.ReadUInt32();
            top = br.ReadUInt32();
            right = br.ReadUInt32();
            bottom = br.ReadUInt32();
        }

        /// <summary>
        /// The writer wraps a fixed-size MemoryStream over mem and writes through to it, so mem
        /// holds the fields once the writes return; writing more than Size bytes would throw
        /// because that stream cannot grow.
        /// </summary>
        internal byte[] ToBytes()
        {
            var mem = new byte[RECT.Size];
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(mem));

            bw.Write(left);
            bw.Write(top);
            bw.Write(right);
            bw.Write(bottom);
            return mem;
        }
    }

    internal class CamDescription
    {
        internal Int32 camIndex;
        internal Int32 assigned;

        /// <summary>
        /// Two Int32 fields: 4 + 4 = 8 bytes.
        /// </summary>
        internal const int Size = 8;

        internal CamDescription(int i, int a)
        {
            camIndex = i;
            assigned = a;
        }

        internal CamDescription(System.IO.BinaryReader br)
        {
            camIndex = br.ReadInt32();
            assigned = br.ReadInt32();
        }

        internal byte[] ToBytes()
        {
            var mem = new byte[CamDescription.Size];
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(mem));

            bw.Write(camIndex);
            bw.Write(assigned);

            return mem;
        }
    }

    internal class CamInfo
    {
        internal Int16 m_Raw_DeviceType;
        internal Int16 m_Raw_AppType;
        internal bool m_DuplexCamera;
        internal Int16 camType;
        internal Int16 m_FrameTop;
        internal Int16 m_FrameBot;
        internal float m_xScale;
        internal float m_yScale;
        internal RECT m_rGrab;
        internal bool m_bIrSupported;
        internal bool m_bUvSupported;
        internal bool m_bIrGenerated;
        internal bool m_bUvGenerated;
        internal bool m_bDuplexCamera;
        internal Int16 CMOSType;

        /// <summary>
        /// 2+2+1+1(pad)+2+2+2+4+4+16(RECT)+5×1(bools)+1(pad)+2 = 44 bytes; keep this sum in step
        /// with the constructor and ToBytes.
        /// </summary>
        internal const int Size = 44;

        internal CamInfo() { }

        internal CamInfo(System.IO.BinaryReader br)
        {
            m_Raw_DeviceType = br.ReadInt16();
            m_Raw_AppType = br.ReadInt16();
            m_DuplexCamera = br.ReadBoolean();
            // Discards one padding byte so camType starts at offset 6, an even offset.
            br.ReadByte();
            camType = br.ReadInt16();
            m_FrameTop = br.ReadInt16();
            m_FrameBot = br.ReadInt16();
            m_xScale = br.ReadSingle();
            m_yScale = br.ReadSingle();
            m_rGrab = new RECT(br);
            m_bIrSupported = br.ReadBoolean();
            m_bUvSupported = br.ReadBoolean();
            m_bIrGenerated = br.ReadBoolean();
            m_bUvGenerated = br.ReadBoolean();
            m_bDuplexCamera = br.ReadBoolean();
            // Discards a second padding byte so CMOSType starts at offset 42.
            br.ReadByte();
            CMOSType = br.ReadInt16();
        }

        internal byte[] ToBytes()
        {
            var mem = new byte[CamInfo.Size];
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(mem));

            bw.Write(m_Raw_DeviceType);
            bw.Write(m_Raw_AppType);
            bw.Write(m_DuplexCamera);
            // Writes the padding byte that the reader constructor skips, keeping both sides at 44
            // bytes.
            bw.Write((byte)0);
            bw.Write(camType);
            bw.Write(m_FrameTop);
            bw.Write(m_FrameBot);
            bw.Write(m_xScale);
            bw.Write(m_yScale);
            bw.Write(m_rGrab.ToBytes());
            bw.Write(m_bIrSupported);
            bw.Write(m_bUvSupported);
            bw.Write(m_bIrGenerated);
            bw.Write(m_bUvGenerated);
            bw.Write(m_bDuplexCamera);
            bw.Write((byte)0);
            bw.Write(CMOSType);

            return mem;
        }
    }

    // msg between host and snap server

    // base class for a CamCmd
    internal abstract class CamCmd
    {
        internal CamCmd() { }

        // construct from binary
        internal CamCmd(System.IO.BinaryReader br)
        {
            // ReadFields runs from the base constructor, before the derived constructor body,
            // which is why the derived reader constructors have empty bodies.
            ReadFields(br);
        }

        // serialize into binary
        internal abstract byte[] ToBytes();
        /// <summary>
        /// The fixed wire size of the record; ToBytes in each derived class allocates exactly this
        /// many bytes.
        /// </summary>
        internal abstract int Length { get; }

        // read member variables from binary reader
        internal abstract int ReadFields(System.IO.BinaryReader br);
    }

    internal class CmdRspEnumCam : CamCmd
    {
        internal int TotalCam;

        internal CamDescription[] m_CamDescriptionArray;

        internal const int CamDescrArraySize = 3;
        /// <summary>
        /// One Int32 count plus three 8-byte CamDescription entries: 4 + 3 × 8 = 28 bytes.
        /// </summary>
        internal const int Size = 28;

        /// <summary>
        /// The first 4-byte slot doubles as the opcode: this property reads and writes TotalCam.
        /// </summary>
        internal OpcodesForCamMngr opcode
        { get { return (OpcodesForCamMngr)TotalCam; } set { TotalCam = (short)value; } }

        internal CmdRspEnumCam()
        {
            TotalCam = 0;
        }

        internal CmdRspEnumCam(System.IO.BinaryReader br) : base(br) { }

        internal override int ReadFields(System.IO.BinaryReader br)
        {
            // The count is clamped to the three slots the layout holds; for example, a reported 5
            // gives 3 descriptors read. A negative count makes the array allocation below throw
            // OverflowException.
            TotalCam = Math.Min(br.ReadInt32(), CamDescrArraySize);
            m_CamDescriptionArray = new CamDescription[TotalCam];
            for (int idx = 0; idx < m_CamDescriptionArray.Length; ++idx)
            {
                m_CamDescriptionArray[idx] = new CamDescription(br);
            }
            return 0;
        }

        internal override byte[] ToBytes()
        {
            var mem = new byte[Length];
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(mem));

            bw.Write(TotalCam);

            // The buffer is always 28 bytes, so fewer than three descriptors leave the trailing
            // bytes zero; with a null array only the count is written.
            for (int i = 0; m_CamDescriptionArray != null && i < TotalCam; ++i)
            {
                bw.Write(m_CamDescriptionArray[i].ToBytes());
            }

            return mem;
        }

        internal override int Length { get { return Size; } }
    }

    internal class CmdSetupMmfSupport : CamCmd
    {
        internal int opcode;
        internal bool bMmfEna;

        /// <summary>
        /// A 4-byte opcode followed by a 1-byte bool, with no padding: 5 bytes.
        /// </summary>
        internal const int Size = 5;

        internal CmdSetupMmfSupport()
        {
            // A default-built command asks the server to turn memory-mapped-file support on.
            opcode = (int)OpcodesForCamMngr.OPCODE_SET_MMF;
            bMmfEna = true;
        }

        internal CmdSetupMmfSupport(System.IO.BinaryReader br) : base(br) { }

        internal override int ReadFields(System.IO.BinaryReader br)
        {
            opcode = br.ReadInt32();
            bMmfEna = br.ReadBoolean();
            return 0;
        }

        internal override byte[] ToBytes()
        {
            var mem = new byte[Length];
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(mem));

            bw.Write(opcode);
            bw.Write(bMmfEna);
            return mem;
        }

        internal override int Length { get { return Size; } }
    }

    internal class CmdAssignCam : CamCmd
    {
        internal int opcode;
        internal int camIdx;

        /// <summary>
        /// Opcode and camera index, 4 + 4 = 8 bytes.
        /// </summary>
        internal const int Size = 8;

        internal CmdAssignCam()
        {
            opcode = (int)OpcodesForCamMngr.OPCODE_ASSIGN_CAM;
        }

        internal CmdAssignCam(System.IO.BinaryReader br) : base(br) { }

        internal override int ReadFields(System.IO.BinaryReader br)
        {
            opcode = br.ReadInt32();
            camIdx = br.ReadInt32();
            return 0;
        }

        internal override byte[] ToBytes()
        {
            var mem = new byte[Length];
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(mem));

            bw.Write(opcode);
            bw.Write(camIdx);
            return mem;
        }
        internal override int Length { get { return Size; } }
    }

    internal class CmdUnAssignCam : CamCmd
    {
        /// <summary>
        /// Same 8-byte layout as CmdAssignCam; only the opcode set by the default constructor
        /// differs.
        /// </summary>
        internal CmdUnAssignCam(System.IO.BinaryReader br) : base(br) { }

        internal CmdUnAssignCam()
        {
            opcode = (int)OpcodesForCamMngr.OPCODE_UNASSIGN_CAM;
        }

        internal int opcode;
        internal int camIdx;

        internal const int Size = 8;

        internal override int ReadFields(System.IO.BinaryReader br)
        {
            opcode = br.ReadInt32();
            camIdx = br.ReadInt32();
            return 0;
        }

        internal override byte[] ToBytes()
        {
            var mem = new byte[Length];
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(mem));

            bw.Write(opcode);
            bw.Write(camIdx);
            return mem;
        }
        internal override int Length { get { return Size; } }
    }

    internal class CmdRspCamCfg : CamCmd
    {
        internal int opcode;
        internal int m_CamIndex;
        internal int m_Width;
        internal int m_Height;
        internal int m_Color;
        internal int m_Resolution;
        internal bool m_bAssigned;
        internal int m_Mode;

        /// <summary>
        /// Six Int32 fields (24 bytes), a 1-byte bool, 3 padding bytes and a final Int32: 24 + 1 +
        /// 3 + 4 = 32 bytes.
        /// </summary>
        internal const int Size = 32;

        internal CmdRspCamCfg(System.IO.BinaryReader br) : base(br) { }
        internal CmdRspCamCfg()
        {
            opcode = (int)OpcodesForCamMngr.OPCODE_GET_CAMERA_CONFIG;
        }

        internal override int ReadFields(System.IO.BinaryReader br)
        {
            opcode = br.ReadInt32();
            m_CamIndex = br.ReadInt32();
            m_Width = br.ReadInt32();
            m_Height = br.ReadInt32();
            m_Color = br.ReadInt32();
            m_Resolution = br.ReadInt32();

            m_bAssigned = br.ReadBoolean();
            // Skips 1 + 2 = 3 padding bytes so m_Mode is read from offset 28, matching the three
            // zero bytes ToBytes writes.
            br.ReadByte();
            br.ReadInt16();

            m_Mode = br.ReadInt32();

            return 0;
        }

        internal override byte[] ToBytes()
        {
            var mem = new byte[Length];
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(mem));

            bw.Write(opcode);
            bw.Write(m_CamIndex);
            bw.Write(m_Width);
            bw.Write(m_Height);
            bw.Write(m_Color);
            bw.Write(m_Resolution);

            bw.Write(m_bAssigned);
            bw.Write(new byte[3]);  // align

            bw.Write(m_Mode);
            return mem;
        }
        internal override int Length { get { return Size; } }
    }

    internal class CmdCopyFile : CamCmd
    {
        internal int opcode;
        internal int grabIndex;
        internal char[] fileName;

        /// <summary>
        /// A 4-byte opcode, a 4-byte grab index and 260 UTF-16 characters: 8 + 520 = 528 bytes.
        /// </summary>
        internal const int Size = Defines.MAX_PATH * 2 + 8;

        internal CmdCopyFile()
        {
            opcode = (int)OpcodesForCamMngr.OPCODE_COPY_FILE;
        }

        internal CmdCopyFile(System.IO.BinaryReader br) : base(br) { }

        internal override int ReadFields(System.IO.BinaryReader br)
        {
            opcode = br.ReadInt32();
            grabIndex = br.ReadInt32();
            // Reads exactly MAX_PATH characters using the encoding the caller gave the reader.
            fileName = br.ReadChars(Defines.MAX_PATH);
            return 0;
        }

        internal override byte[] ToBytes()
        {
            var mem = new byte[Size];
            // UTF-16 makes each char two bytes, matching the 520-byte name area. A shorter name
            // leaves the remaining bytes zero, and a name longer than 260 chars would overrun the
            // fixed buffer and throw NotSupportedException.
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.MemoryStream(mem), System.Text.Encoding.Unicode);

            bw.Write(opcode);
            bw.Write(grabIndex);
            if (fileName != null)
            {
                bw.Write(fileName);
            }
            return mem;
        }

        internal override int Length { get { return Size; } }
    }
}

/*
 * Passes messages between an SDK client and the snap server through a named memory-mapped file, a
 * named mutex and two named auto-reset events. Write stores a 4-byte length header and the
 * payload, and Read returns payload bytes, each under the mutex through GuardedCall. The Tx
 * methods set the event for the other side, and the Rx methods wait on it. Both processes must use
 * the same name and length, because the file, mutex and event names are all derived from the name.
 * The internal constructor takes injected wrappers and events in place of the named ones.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Linq;
using CaldaVel.Common;
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    // provide a channel between client and server for snap server/sdk usage
    // internally implemented as a wrapper around two auto reset events
    // and a memory mapped file inside a mutex guard
    // all individual instances must be created with the same paramenters

    internal class SnapShellMailBox : IDisposable, ISnapShellMailBox
    {
        // --- defines
        public enum eMailBoxType
        {
            eServer,
            eClient,
        }
        /// <summary>
        /// The header is a 4-byte Int32 at offset 0; the mapped file is this much larger than the
        /// requested length.
        /// </summary>
        public const int InternalHdrSize = 4; // I don't want to see this val anywhere but here

        // --- ISnapShellMailBox members
        public string Name { get { return m_Name; } }
        public string MutexName { get { return m_MutexName; } }

        public SnapShellMailBox(string name, eMailBoxType type, int len)
        {
            Initialize(name, type, len);
        }

        internal SnapShellMailBox(string name, eMailBoxType type, int len, IMemoryMappedFileWrapper memFileWrapper, IMutexWrapper mtxWrapper = null,
                EventWaitHandle signalToClient = null, EventWaitHandle signalToServer = null) // for test
        {
            Initialize(name, type, len, memFileWrapper, mtxWrapper, signalToClient, signalToServer);
        }

        public byte[] Read(int size)
        {
            // The mutex keeps a reader from seeing a message half written by the other side.
            return SnapShellHelper.GuardedCall(m_Mutex, ReadFromMemFile, size);
        }

        public int Write(byte[] buf)
        {
            return SnapShellHelper.GuardedCall(m_Mutex, WriteToMemFile, buf);
        }

        public bool RxMsgForClient(int timeout =  5 * 60 * 1000)
        {
            // Waits up to five minutes by default; the auto-reset event clears as it releases one
            // waiter.
            return m_ToClntAutoSignal.WaitOne(timeout);
        }

        public bool RxMsgForServer(int timeout = 5 * 60 * 1000)
        {
            return m_ToSrvrAutoSignal.WaitOne(timeout);
        }

        public bool TxMsgToClient()
        {
            return SharedEvent.Set(m_ToClntAutoSignal);
        }

        public bool TxMsgToServer()
        {
            return SharedEvent.Set(m_ToSrvrAutoSignal);
        }

        /// <summary>
        /// Drops a pending to-client signal, so a later RxMsgForClient waits for a new one.
        /// </summary>
        public bool ClearClientEvent()
        {
            return SharedEvent.Reset(m_ToClntAutoSignal);
        }

        // --- implements Isystem.IDisposable

        public void Dispose()
        {
            if (m_MemFile != null)
            {
                m_MemFile.Dispose();
            }
            if (m_Mutex != null)
            {
                m_Mutex.Dispose();
            }
        }

        // ---- protected 

        protected void Initialize(string Name, eMailBoxType Type, int len, IMemoryMappedFileWrapper memFileWrapper = null, IMutexWrapper mtxWrapper = null,
                EventWaitHandle signalToClient = null, EventWaitHandle signalToServer = null)
        {
            // input val
            m_Type = Type;
            m_Name = Name;
            // For example, len 100 gives a 104-byte mapped file.
            m_Len = len + InternalHdrSize;

            // external resources
            m_MutexName = string.Format("{0}_mtx", Name);
            // The mutex name is derived from the mailbox name; for example, "SnapMng" gives
            // "SnapMng_mtx".
            m_Mutex = mtxWrapper ?? new MutexWrapperImpl(m_MutexName);


            m_MemFile = memFileWrapper ?? new MemoryMappedFileWrapper();
            // The same name in another process opens the same memory.
            m_MemFile.OpenOrCreate(m_Name, m_Len);

            // The event names follow the same pattern; for example, "SnapMng" gives
            // "SnapMngToClient" and "SnapMngToServer".
            m_ToClntAutoSignal = signalToClient ?? SharedEvent.Create(false, EventResetMode.AutoReset, string.Format("{0}ToClient", Name));
            m_ToSrvrAutoSignal = signalToServer ?? SharedEvent.Create(false, EventResetMode.AutoReset, string.Format("{0}ToServer", Name));
        }

        protected int WriteToMemFile(byte[] msg)
        {
        	// truncate msg if need be
            int saveMsgLen = Math.Min(msg.Length + InternalHdrSize, m_Len);
            // The stored length includes the header. With m_Len 104, a 10-byte message stores 14
            // and writes 10 payload bytes, while a 200-byte message stores 104 and writes only the
            // first 100.
            byte[] msgLenBytes = BitConverter.GetBytes(saveMsgLen);
            // just to make it more deterministic
            saveMsgLen -= InternalHdrSize;

            int written = m_MemFile.Write(msgLenBytes, 0);

            if (written == msgLenBytes.Length)
            {
                // The payload goes right after the header; the return value is the count the
                // wrapper reports written, or 0 if the header write came up short.
                saveMsgLen = m_MemFile.Write(msg.Take(saveMsgLen).ToArray(), written);
            }
            else
            {
            	// whatever happened
                saveMsgLen = 0;
            }

            return saveMsgLen;
        }

        protected byte[] ReadFromMemFile (int size)
        {
            int readLen = InternalHdrSize + size;
            readLen = Math.Min(m_Len, readLen);

            // The header value is not consulted: the caller must know the size it wants; for
            // example, size 10 reads 14 bytes and returns 10.
            byte[] buf = m_MemFile.Read(readLen, 0 /*read the whole thing*/);
            return buf.Skip(InternalHdrSize).ToArray();
        }

        // -- protected data
        protected eMailBoxType m_Type;
        protected string m_Name;
        protected int m_Len;
        protected string m_MutexName;

        protected IMemoryMappedFileWrapper m_MemFile;
        protected IMutexWrapper m_Mutex;

        protected EventWaitHandle m_ToClntAutoSignal;
        protected EventWaitHandle m_ToSrvrAutoSignal;
        // -- protected data
    }
}

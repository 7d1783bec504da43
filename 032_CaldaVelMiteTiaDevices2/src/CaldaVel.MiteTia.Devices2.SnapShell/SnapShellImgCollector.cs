/*
 * Collects a captured image that another process leaves in a named memory-mapped file, and signals
 * a local event once it is available. The producer sets a named cross-process auto-reset event;
 * TryToCollect waits on it and then PickUpImage reads a 4-byte length followed by that many
 * encoded image bytes. A decoded image replaces Image, and Ready is set for whoever waits on it.
 * All public steps lock on the instance, so setting up, cancelling and collecting do not
 * interleave.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.IO;

using CaldaVel.Common.Imaging;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal class SnapShellImgCollector : ISnapShellImgCollector
    {
        #region defines
        /// <summary>
        /// 48 × 1024 × 1024 = 50,331,648 bytes; the mapped file is opened with this size, and a
        /// stored length must be below it.
        /// </summary>
        public const int MaxMemoryFileSize = 48 * 1024 * 1024;
        /// <summary>
        /// Milliseconds: the wait on the capture event lasts up to 30 seconds.
        /// </summary>
        public const int ImgCollectTimeOut = 30000;
        #endregion

        #region ISnapShellImgCollector members
        public FastBitmap Image { get { return m_Image; } }
        public EventWaitHandle Ready { get { return m_Ready; } }
        #endregion

        #region Ctor
        public SnapShellImgCollector(string imgName, string evntName)
        {
            m_CaptureImgName = imgName;
            // Ready is local and auto-reset, so each successful pickup releases one waiter.
            m_Ready = SnapShellFactory.Instance.MakeAutoResetEvent(false);
            SetupCrossProcessEvent(evntName);
        }
        #endregion

        #region public
        public void TryToCollect()
        {
            lock (this)
            {
                // With no cross-process event, for example after Cancel or a null name, the method
                // reads the memory file at once without waiting.
                if (m_CaptureReady != null)
                {
                    // A timeout returns quietly, without setting Ready and without throwing; only
                    // a failed pickup after a signal throws.
                    if (!m_CaptureReady.WaitOne(ImgCollectTimeOut))
                    {
                        return;
                    }
                }
                if (PickUpImage())
                {
                    m_Ready.Set();
                    return;
                }
                throw new CaldaVelException("SnapShell TryToCollect failed to pick {0}", m_CaptureImgName);
            }
        }

        public bool SetupCrossProcessEvent(string name)
        {
            lock (this)
            {
                // Any previous event is closed first, so calling this again switches to the new
                // name, and a null name leaves the collector with no event.
                Cancel();

                if(name == null) 
                {
                    return false;
                }
                m_CaptureReady = SnapShellFactory.Instance.MakeNamedAutoResetEvent(false, name);
                return true;
            }
        }

        public int Cancel()
        {
            lock (this)
            {
                // The field is cleared before the handle is closed, so no later call under the
                // lock sees a closed handle.
                var rcv = m_CaptureReady;
                m_CaptureReady = null;
                if(rcv != null)
                {
                    rcv.Close();
                }
            }
            return 0;
        }
        #endregion

        #region protected
        protected bool PickUpImage()
        {
            bool rv = false;
            lock(this)
            {
                using (var mem = SnapShellFactory.Instance.MakeMemoryMappedFileWrapper())
                {
                    // it will create one if need be
                    mem.OpenOrCreate(m_CaptureImgName, MaxMemoryFileSize);

                    // The first 4 bytes hold the image length, read in the machine's byte order;
                    // the image data starts at offset 4.
                    int size = BitConverter.ToInt32(mem.Read(4, 0), 0);
                    Log.Debug("SnapShell: PickUpImage {0}, size: {1}", m_CaptureImgName, size);

                    // A zero, negative or oversized length drops the capture; for example, 0 means
                    // nothing has been written, and 60,000,000 exceeds 50,331,648.
                    if (size > 0 && size < MaxMemoryFileSize)
                    {
                        using (var bmpLocal = new Bitmap(new MemoryStream(mem.Read(size, 4))))
                        {
                            if (bmpLocal != null)
                            {
                                // FastBitmap is built from the decoded bitmap before that bitmap
                                // is disposed at the end of the using block.
                                m_Image = new FastBitmap(bmpLocal);
                                rv = true;
                            }
                            else
                            {
                                Log.Debug("SnapShell: PickUpImage can't get Bitmap from the stream");
                            }
                        }
                    }
                    else
                    {
                        Log.Debug("SnapShell: PickUpImage dropping {0} because of a bad size: {1}", m_CaptureImgName, size);
                    }
                }
            }
            return rv;
        }
        #endregion

        #region protected members
        protected FastBitmap m_Image;
        protected EventWaitHandle m_Ready;
        protected EventWaitHandle m_CaptureReady;
        protected string m_CaptureImgName;
        #endregion
    }
}

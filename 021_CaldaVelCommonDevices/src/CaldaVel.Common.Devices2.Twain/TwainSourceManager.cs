using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace CaldaVel.Common.Devices2.Twain {
    /// <summary>
    /// The application's connection to the TWAIN data source manager (twaindsm): opens the manager,
    /// lists the installed sources and hands out <see cref="TwainSource"/> objects.
    /// </summary>
    public class TwainSourceManager : IDisposable {
        /// <summary>
        /// The manager writes a nonzero Id into this identity when it opens, and Close puts 0 back;
        /// IsOpen reads nothing else.
        /// </summary>
        private TwIdentity m_AppIdentity = TwIdentity.New();
        private ITwainMessageHook m_MessageHook;
        private IntPtr m_WindowHandle = IntPtr.Zero;

        /// <summary>
        /// Fills the identity the manager sees on every call. Id stays 0 so the manager can assign
        /// it at open. The protocol fields state 1.9, and SupportedGroups is Control | Image, i.e.
        /// 3.
        /// </summary>
        public TwainSourceManager() {
            m_AppIdentity.Version.MajorNum = 1;
            m_AppIdentity.Version.Language = 13;    // TWLG_USA
            m_AppIdentity.Version.Country = 1;      // TWCY_USA
            m_AppIdentity.Version.Info = "MiteTia";
            m_AppIdentity.ProtocolMajor = 1;
            m_AppIdentity.ProtocolMinor = 9;
            m_AppIdentity.SupportedGroups = (int)(TwDG.Control | TwDG.Image);
            m_AppIdentity.Manufacturer = "CaldaVel";
            m_AppIdentity.ProductFamily = "MiteTia";
            m_AppIdentity.ProductName = "MiteTia";
        }

        /// <summary>The identity of the application, given to the manager on every call.</summary>
        public TwIdentity AppIdentity {
            get { return m_AppIdentity; }
        }

        /// <summary>The message loop that relays window messages to an acquiring source.</summary>
        public ITwainMessageHook MessageHook {
            get { return m_MessageHook; }
        }

        /// <summary>The parent window handed to the manager and the sources.</summary>
        public IntPtr WindowHandle {
            get { return m_WindowHandle; }
        }

        public bool IsOpen {
            get { return m_AppIdentity.Id != 0; }
        }

        /// <summary>Opens the data source manager with the window of the given message hook.</summary>
        public void Open(ITwainMessageHook messageHook) {
            // A second Open is ignored, so a different message hook passed later never replaces
            // the first one.
            if (IsOpen)
                return;

            m_MessageHook = messageHook;
            // A null hook is allowed and opens the manager with no parent window.
            m_WindowHandle = messageHook == null ? IntPtr.Zero : messageHook.WindowHandle;

            // The native call takes the handle by reference, so a copy is passed and the field
            // cannot be overwritten.
            IntPtr parent = m_WindowHandle;
            TwRC rc = DSMparent(ref m_AppIdentity, IntPtr.Zero, TwDG.Control, TwDAT.Parent, TwMSG.OpenDSM, ref parent);
            if (rc != TwRC.Success)
                throw new TwainException(string.Format("TwainSourceManager: Error '{0}' opening the data source manager", rc), GetConditionCode());
        }

        /// <summary>Closes the data source manager.</summary>
        public void Close() {
            if (!IsOpen)
                return;

            // The finally block resets the state even if the close call throws. The result code of
            // CloseDSM is not checked, and m_WindowHandle keeps its value until the next Open.
            try {
                IntPtr parent = m_WindowHandle;
                DSMparent(ref m_AppIdentity, IntPtr.Zero, TwDG.Control, TwDAT.Parent, TwMSG.CloseDSM, ref parent);
            } finally {
                m_AppIdentity.Id = 0;
                m_MessageHook = null;
            }
        }

        /// <summary>Returns the product names of the installed sources.</summary>
        public string[] EnumerateSources() {
            if (!IsOpen)
                throw new CaldaVelException("Cannot enumerate Twain sources when the source manager is not open");

            var names = new List<string>();
            // A fresh identity for each call, so no field of the previous source carries into the
            // next request.
            TwIdentity source = TwIdentity.New();
            TwRC rc = DSMident(ref m_AppIdentity, IntPtr.Zero, TwDG.Control, TwDAT.Identity, TwMSG.GetFirst, ref source);
            // Any code other than Success ends the list, whether EndOfList or a failure. With no
            // sources the result is an empty array.
            while (rc == TwRC.Success) {
                names.Add(source.ProductName);
                source = TwIdentity.New();
                rc = DSMident(ref m_AppIdentity, IntPtr.Zero, TwDG.Control, TwDAT.Identity, TwMSG.GetNext, ref source);
            }
            return names.ToArray();
        }

        /// <summary>Returns the (not yet open) source of the given product name.</summary>
        public TwainSource SelectSource(string productName) {
            if (!IsOpen)
                throw new CaldaVelException("Cannot select a Twain source when the source manager is not open");

            TwIdentity source = TwIdentity.New();
            TwRC rc = DSMident(ref m_AppIdentity, IntPtr.Zero, TwDG.Control, TwDAT.Identity, TwMSG.GetFirst, ref source);
            while (rc == TwRC.Success) {
                // Names compare without regard to case, and the first match wins when two sources
                // share a name.
                if (string.Equals(source.ProductName, productName, StringComparison.InvariantCultureIgnoreCase))
                    return new TwainSource(this, source);
                source = TwIdentity.New();
                rc = DSMident(ref m_AppIdentity, IntPtr.Zero, TwDG.Control, TwDAT.Identity, TwMSG.GetNext, ref source);
            }
            throw new CaldaVelException("TwainSourceManager: Twain source '{0}' not found", productName);
        }

        public void Dispose() {
            Close();
            GC.SuppressFinalize(this);
        }

        private TwCC GetConditionCode() {
            TwStatus status = new TwStatus();
            TwIdentity none = TwIdentity.New();
            // The result code is ignored. If the call fails, the status stays zeroed and
            // TwCC.Success is returned.
            DSMstatus(ref m_AppIdentity, ref none, TwDG.Control, TwDAT.Status, TwMSG.Get, ref status);
            return (TwCC)status.ConditionCode;
        }

        #region Data source manager entry (DSM_Entry)

        /// <summary>
        /// Ordinal 1 is DSM_Entry. The three declarations bind the same export, each typing its
        /// last, untyped data parameter differently.
        /// </summary>
        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        private static extern TwRC DSMparent(
            ref TwIdentity pOrigin,
            IntPtr pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref IntPtr refptr
        );

        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        internal static extern TwRC DSMident(
            ref TwIdentity pOrigin,
            IntPtr pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwIdentity idds
        );

        [DllImport("twaindsm.dll", EntryPoint = "#1")]
        internal static extern TwRC DSMstatus(
            ref TwIdentity pOrigin,
            ref TwIdentity pDest,
            TwDG dg,
            TwDAT dat,
            TwMSG msg,
            ref TwStatus dsmstat
        );

        #endregion
    }

    /// <summary>Window creation seen by a <see cref="TwainWindowHook"/>.</summary>
    public class TwainWindowHookEventArgs : EventArgs {
        public TwainWindowHookEventArgs(IntPtr windowHandle, bool isDialog) {
            WindowHandle = windowHandle;
            IsDialog = isDialog;
        }

        public IntPtr WindowHandle { get; private set; }
        public bool IsDialog { get; private set; }
    }

    /// <summary>
    /// Watches the windows a source creates while it opens, so that TwainSource can close the
    /// source's own dialogs.  The sources this platform drives open no native windows, so no
    /// window creation is reported.
    /// </summary>
    public class TwainWindowHook : IDisposable {
        public event EventHandler<TwainWindowHookEventArgs> WindowCreated;

        protected void OnWindowCreated(IntPtr windowHandle, bool isDialog) {
            // The handler is copied first, so a subscriber removed between the null check and the
            // call cannot cause a call through null.
            var handler = WindowCreated;
            if (handler != null)
                handler(this, new TwainWindowHookEventArgs(windowHandle, isDialog));
        }

        public void Dispose() {
            // Dropping every subscriber means a disposed hook raises no further events.
            WindowCreated = null;
        }
    }

    /// <summary>Tells whether a device is attached, from the USB devices the system lists.</summary>
    public class WinDeviceManager {
        private const string UsbDevices = "/sys/bus/usb/devices";

        /// <summary>
        /// Returns true when the product text of a USB device contains either name, compared
        /// without regard to case. A null or empty name is skipped, so two empty names always give
        /// false. Any exception, even from a single device, ends the search with false after a
        /// warning.
        /// </summary>
        public bool IsDeviceConnected(string winDeviceName, string deviceName) {
            try {
                if (!Directory.Exists(UsbDevices))
                    return false;

                foreach (string device in Directory.GetDirectories(UsbDevices)) {
                    string productFile = Path.Combine(device, "product");
                    if (!File.Exists(productFile))
                        continue;

                    string product = File.ReadAllText(productFile).Trim();
                    if ((!string.IsNullOrEmpty(winDeviceName) && product.IndexOf(winDeviceName, StringComparison.InvariantCultureIgnoreCase) >= 0) ||
                        (!string.IsNullOrEmpty(deviceName) && product.IndexOf(deviceName, StringComparison.InvariantCultureIgnoreCase) >= 0))
                        return true;
                }
            } catch (Exception e) {
                Log.Warning(e, "WinDeviceManager:  Cannot list the attached devices");
            }
            return false;
        }
    }
}

using System;
using System.Xml;

namespace CaldaVel.Common.Devices2
{
    /// <summary>Base implementation of <see cref="IDevice"/>: keeps the device identity and status,
    /// guards the open state and raises the device events; drivers implement the On* members.</summary>
    public abstract class DeviceImpl : IDevice
    {
        #region --- Members ---

        /// <summary>
        /// The Set* helpers map null to empty, so these identity properties never return null.
        /// </summary>
        private string m_DeviceName = string.Empty;
        private string m_DeviceModel = string.Empty;
        private string m_DeviceSerialNumber = string.Empty;
        private string m_DeviceVersion = string.Empty;
        private DeviceStatus m_DeviceStatus = DeviceStatus.Closed;
        private bool m_IsOpen;

        #endregion

        #region --- Abstract Methods ---

        /// <summary>
        /// Drivers report their own last error; LastDeviceError forwards here on every read and
        /// keeps no copy.
        /// </summary>
        abstract protected Exception GetLastDeviceError();
        abstract protected void OnOpen(string deviceName, XmlElement deviceSettings);
        abstract protected void OnClose();
        abstract protected string[] OnEnumerateDevices(XmlElement deviceSettings);
        abstract protected bool OnIsLicensed();
        abstract protected void OnSuspend();
        abstract protected void OnResume();

        #endregion

        #region --- Interface IDevice ---

        public string DeviceName { get { return m_DeviceName; } }

        public virtual string DeviceVersion { get { return m_DeviceVersion; } }

        public string DeviceModel { get { return m_DeviceModel; } }

        public string DeviceSerialNumber { get { return m_DeviceSerialNumber; } }

        public DeviceStatus DeviceStatus
        {
            // Status is read by the management thread while the driver sets it, so both sides take
            // the instance lock.
            get { lock (this) return m_DeviceStatus; }
            protected set { lock (this) m_DeviceStatus = value; }
        }

        public Exception LastDeviceError { get { return GetLastDeviceError(); } }

        public bool IsLicensed { get { return OnIsLicensed(); } }

        public bool IsOpen { get { return m_IsOpen; } }

        /// <summary>The kind of image sensor of the device.</summary>
        public SensorType SensorType { get; protected set; }

        /// <summary>True when the device's image resolution is measured (not estimated).</summary>
        public bool MeasuredResolution { get; protected set; }

        public string[] EnumerateDevices(XmlElement deviceSettings)
        {
            return OnEnumerateDevices(deviceSettings);
        }

        /// <summary>
        /// Throws if already open. The open flag is set only after OnOpen returns, so a driver that
        /// throws from OnOpen stays closed and Open can be called again.
        /// </summary>
        public void Open(string deviceName, XmlElement deviceSettings)
        {
            if (m_IsOpen)
                throw new CaldaVelException("Device {0} is already open", DeviceName);

            Log.Debug("DeviceImpl:  Opening device {0}", deviceName);
            OnOpen(deviceName, deviceSettings);
            m_IsOpen = true;
        }

        /// <summary>
        /// Closing a device that is not open does nothing. The flag is cleared before OnClose runs,
        /// so the device counts as closed even if OnClose throws.
        /// </summary>
        public void Close()
        {
            if (!m_IsOpen)
                return;

            Log.Debug("DeviceImpl:  Closing device {0}", DeviceName);
            m_IsOpen = false;
            OnClose();
        }

        /// <summary>
        /// Suspend and Resume need an open device and throw through ValidateOpen otherwise.
        /// </summary>
        public void Suspend()
        {
            ValidateOpen();
            OnSuspend();
        }

        public void Resume()
        {
            ValidateOpen();
            OnResume();
        }

        /// <summary>
        /// Dispose never throws for a failed close; the failure is only logged as a warning.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                Close();
            }
            catch (Exception e)
            {
                Log.Warning(e, "DeviceImpl:  Exception while closing device {0}", DeviceName);
            }
            GC.SuppressFinalize(this);
        }

        public event DeviceEventHandler DeviceSignal;

        public event DeviceEventHandler DeviceError;

        public event DeviceEventHandler DeviceJammed;

        public event DeviceEventHandler DeviceCleared;

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Drivers call these while opening; null becomes an empty string.
        /// </summary>
        protected void SetDeviceName(string deviceName) { m_DeviceName = deviceName ?? string.Empty; }

        protected void SetDeviceModel(string deviceModel) { m_DeviceModel = deviceModel ?? string.Empty; }

        protected void SetDeviceSerialNumber(string serialNumber) { m_DeviceSerialNumber = serialNumber ?? string.Empty; }

        protected void SetDeviceVersion(string version) { m_DeviceVersion = version ?? string.Empty; }

        protected void ValidateOpen()
        {
            if (!m_IsOpen)
                throw new CaldaVelException("Device {0} is not open", DeviceName);
        }

        /// <summary>
        /// The delegate is copied first so a handler removed on another thread cannot turn it null
        /// between the check and the call. Handlers run on the caller's thread.
        /// </summary>
        protected void FireDeviceSignalEvent()
        {
            var handler = DeviceSignal;
            if (handler != null)
                handler(this, new DeviceEventArgs(this));
        }

        protected void FireDeviceErrorEvent(Exception error)
        {
            var handler = DeviceError;
            if (handler != null)
                handler(this, new DeviceErrorEventArgs(this, error));
        }

        protected void FireDeviceJammedEvent()
        {
            var handler = DeviceJammed;
            if (handler != null)
                handler(this, new DeviceEventArgs(this));
        }

        protected void FireDeviceClearedEvent()
        {
            var handler = DeviceCleared;
            if (handler != null)
                handler(this, new DeviceEventArgs(this));
        }

        #endregion
    }
}

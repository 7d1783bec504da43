using System;
using System.Xml;

namespace CaldaVel.Common.Devices2
{
    /// <summary>A device driver managed by the <see cref="DeviceManager"/>: it enumerates the devices 
    /// it can drive, opens one of them and reports the device's status and errors.</summary>
    public interface IDevice : IDisposable
    {
        /// <summary>The name of the opened device, as returned by EnumerateDevices.</summary>
        string DeviceName { get; }

        /// <summary>The firmware or driver version of the device.</summary>
        string DeviceVersion { get; }

        /// <summary>The model of the device.</summary>
        string DeviceModel { get; }

        /// <summary>The serial number of the device.</summary>
        string DeviceSerialNumber { get; }

        /// <summary>The current status of the device.</summary>
        DeviceStatus DeviceStatus { get; }

        /// <summary>The last error the device reported, or null.</summary>
        Exception LastDeviceError { get; }

        /// <summary>True when the software licence allows this driver.</summary>
        bool IsLicensed { get; }

        /// <summary>True while the device is open.</summary>
        bool IsOpen { get; }

        /// <summary>Returns the names of the attached devices this driver can open.</summary>
        string[] EnumerateDevices(XmlElement deviceSettings);

        /// <summary>Opens the named device with its settings.</summary>
        void Open(string deviceName, XmlElement deviceSettings);

        /// <summary>Closes the device.</summary>
        void Close();

        /// <summary>Suspends device activity (e.g. document detection).</summary>
        void Suspend();

        /// <summary>Resumes device activity.</summary>
        void Resume();

        /// <summary>Raised when the device signals (e.g. a document was put on it).</summary>
        event DeviceEventHandler DeviceSignal;

        /// <summary>Raised when the device reports an error.</summary>
        event DeviceEventHandler DeviceError;

        /// <summary>Raised when the device jams.</summary>
        event DeviceEventHandler DeviceJammed;

        /// <summary>Raised when a jam is cleared.</summary>
        event DeviceEventHandler DeviceCleared;
    }

    /// <summary>The status of a device.  The drivers were written against several versions of 
    /// this enumeration; the names of one state in each version share its value.</summary>
    public enum DeviceStatus
    {
        /// <summary>The status is not known; the device manager treats it as off-line.</summary>
        Unknown = 0,
        /// <summary>
        /// Each alias has the same value as its primary name, so a switch over DeviceStatus can
        /// list only one name per value; a second case label with an equal value does not compile.
        /// </summary>
        UnknownDevice = Unknown,

        /// <summary>The device is not open.</summary>
        Closed = 1,
        NotOpened = Closed,

        /// <summary>The device is open and ready for use.</summary>
        Online = 2,
        /// <summary>
        /// Open, Opened, Ready, Available and Arrival all equal Online. Comparing against any of
        /// them gives the same result, but ToString on the value may print any one of these names.
        /// </summary>
        Open = Online,
        Opened = Online,
        Ready = Online,
        Available = Online,
        Arrival = Online,

        /// <summary>The device is open and busy.</summary>
        Busy = 3,

        /// <summary>The device reported an error.</summary>
        Error = 4,

        /// <summary>The device is jammed.</summary>
        Jammed = 5,

        /// <summary>The device went off-line.</summary>
        Offline = 6,

        /// <summary>The device is changing state.</summary>
        Transition = 7
    }

    /// <summary>
    /// The signature shared by DeviceSignal, DeviceError, DeviceJammed and DeviceCleared.
    /// </summary>
    public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);

    /// <summary>
    /// The device manager's own events use these three delegates, each with its own argument type.
    /// </summary>
    public delegate void DeviceManagerEventHandler(object sender, DeviceManagerEventArgs e);

    public delegate void DeviceManagerDeviceFoundHandler(object sender, DeviceManagerDeviceFoundEventArgs e);

    public delegate void DeviceManagerErrorHandler(object sender, DeviceManagerErrorEventArgs e);
}

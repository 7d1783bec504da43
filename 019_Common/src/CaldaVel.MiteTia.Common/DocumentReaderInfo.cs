using System;
using System.Threading;
using CaldaVel.Common.Devices2;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the known properties of a document reader device.
    /// </summary>
    public struct DocumentReaderInfo
    {
        /// <summary>
        /// Indicates if the document reader device is calibrated.
        /// </summary>
        public bool Calibrated;

        /// <summary>
        /// Gets the timestamp of calibration.
        /// </summary>
        public DateTime CalibrationDate;

        /// <summary>
        /// Gets the class of the document reader device.
        /// </summary>
        public String DeviceClass;

        /// <summary>
        /// Gets the model of the document reader device.
        /// </summary>
        public String DeviceModel;

        /// <summary>
        /// Gets the name of the document reader device.
        /// </summary>
        public String DeviceName;

        /// <summary>
        /// Gets the version of the document reader device.
        /// </summary>
        public String DeviceVersion;

        /// <summary>
        /// Gets the source of where documents will be acquired.
        /// </summary>
        public String DocumentSource;

        /// <summary>
        /// Gets the version of the device driver.
        /// </summary>
        public Version DriverVersion;

        /// <summary>
        /// Indicates if the duplex subsystem is enabled.
        /// </summary>
        public bool DuplexEnabled;

        /// <summary>
        /// Indicates if the duplex subsystem is engaged and activated.
        /// </summary>
        public bool DuplexEngaged;

        /// <summary>
        /// Gets the duplex signal.
        /// </summary>
        public WaitHandle DuplexSignal;

        /// <summary>
        /// Indicates if the device has the duplex subsystem
        /// </summary>
        public bool DuplexSupported;

        /// <summary>
        /// Gets the time to wait for a duplex operation to occur.
        /// </summary>
        public TimeSpan DuplexTimeout;

        /// <summary>
        /// Indicates if the device has a contactless chip reader.
        /// </summary>
        public bool HasContactlessChipReader;

        /// <summary>
        /// Indicates if the device has a magnetic stripe reader.
        /// </summary>
        public bool HasMagstripeReader;

        /// <summary>
        /// Indicates the sensor used by the device.
        /// </summary>
        public SensorType SensorType;

        /// <summary>
        /// Indicates if the resolution is measured.
        /// </summary>
        public bool MeasuredResolution;

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        public String SerialNumber;

        /// <summary>
        /// Gets the reader authenticion sensitivity of the device.
        /// </summary>
        public ReaderAuthenticationSensitivity ReaderAuthSensitivity;

        /// <summary>
        /// Gets an instance of an empty document reader info object.
        /// </summary>
        public static DocumentReaderInfo Empty
        {
            // Builds a new value on each call, so changing the returned copy never affects later
            // calls.
            get
            {
                // This differs from default(DocumentReaderInfo): strings are empty rather than
                // null and MeasuredResolution is true, so a test for an empty value must not
                // compare against default. DriverVersion and DuplexSignal are still null and need
                // checks before use.
                return new DocumentReaderInfo()
                {
                    Calibrated = false,
                    CalibrationDate = DateTime.MinValue,
                    DeviceClass = String.Empty,
                    DeviceModel = String.Empty,
                    DeviceName = String.Empty,
                    DeviceVersion = String.Empty,
                    DocumentSource = String.Empty,
                    DriverVersion = null,
                    DuplexEnabled = false,
                    DuplexEngaged = false,
                    DuplexSignal = null,
                    DuplexSupported = false,
                    DuplexTimeout = TimeSpan.Zero,
                    HasContactlessChipReader = false,
                    HasMagstripeReader = false,
                    SensorType = default(SensorType),
                    MeasuredResolution = true,
                    SerialNumber = String.Empty,
                    ReaderAuthSensitivity = ReaderAuthenticationSensitivity.None
                };
            }
        }
    }
}

namespace CaldaVel.Common.Devices2
{
    /// <summary>
    /// Defines the kinds of image sensor a document reader device uses.
    /// </summary>
    public enum SensorType
    {
        /// <summary>
        /// The sensor is not known.
        /// </summary>
        Unknown,

        /// <summary>
        /// Flatbed scanner.
        /// </summary>
        Flatbed,

        /// <summary>
        /// Hand-held device.
        /// </summary>
        HandHeld,

        /// <summary>
        /// Sheet-fed scanner.
        /// </summary>
        Feeder,

        /// <summary>
        /// Line scanner.
        /// </summary>
        Scan,

        /// <summary>
        /// Web camera.
        /// </summary>
        Webcam,

        /// <summary>
        /// Digital still camera.
        /// </summary>
        DigitalCamera,

        /// <summary>
        /// Area scan camera.
        /// </summary>
        AreaScan,

        /// <summary>
        /// Bi-optic camera.
        /// </summary>
        BiOptic,

        /// <summary>
        /// Contact image sensor.
        /// </summary>
        Contact,

        /// <summary>
        /// Digital sensor.
        /// </summary>
        Digital,

        /// <summary>
        /// Document camera.
        /// </summary>
        Document,

        /// <summary>
        /// Infrared sensor.
        /// </summary>
        Infrared,

        /// <summary>
        /// Lumidigm sensor.
        /// </summary>
        Lumidigm,

        /// <summary>
        /// TWAIN device.
        /// </summary>
        Twain
    }
}

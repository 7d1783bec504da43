using System.Collections.Specialized;
using System.Xml;


namespace CaldaVel.Common.Devices2
{
    // Represents the information needed to initialize the device controller.
    //
    internal class DeviceConfiguration
    {
        #region Constructors...

        // Creates a device configuration with the specific device assembly and device settings.
        //
        public DeviceConfiguration(string deviceAssembly, string deviceClass, XmlElement deviceSettings)
        {
            // This form leaves DocumentReaderSettings and DeviceConfigurationSettings null;
            // callers must check which constructor built the instance.
            DeviceAssembly = deviceAssembly;
            DeviceClass = deviceClass;
            DeviceSettings = deviceSettings;
        }

        // Creates a device configuration with the standard document reader assembly 
        // and class name.
        //
        public DeviceConfiguration(DocumentReaderSettings documentReaderSettings, 
                NameValueCollection deviceSettings)
        {
            // Fixed assembly and class names are always used here, and DeviceSettings stays null,
            // so settings come only from DocumentReaderSettings and DeviceConfigurationSettings.
            DeviceAssembly = "CaldaVel.MiteTia.DocumentReader.Impl.dll";
            DeviceClass = "CaldaVel.MiteTia.DocumentReader.Impl.DocumentReaderController";
            DocumentReaderSettings = documentReaderSettings;
            DeviceConfigurationSettings = deviceSettings;
        }

        #endregion

        public string DeviceAssembly { get; set; }
        public string DeviceClass { get; set; }
        public XmlElement DeviceSettings { get; set; }
        public DocumentReaderSettings DocumentReaderSettings { get; set; }
        public NameValueCollection DeviceConfigurationSettings { get; set; }
    }
}

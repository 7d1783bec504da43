using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the base class for all events that are raised when the device lighting is changed.
    /// </summary>
    [DataContractAttribute(Name = "ae", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    public class ReaderLightingChangedEventArgs : MiteTiaSessionEventArgs {
        [DataMemberAttribute(Name="a")] private string m_LightingSpectrum;

        public ReaderLightingChangedEventArgs(MiteTiaSessionEventType type,string lighting) : base(type) {
            // Unlike the key request event, a null lighting value is kept as null, so
            // CurrentDeviceLighting may return null.
            m_LightingSpectrum = lighting;
        }

        public string CurrentDeviceLighting {
            get {
                return m_LightingSpectrum;
            }
        }
    }
}

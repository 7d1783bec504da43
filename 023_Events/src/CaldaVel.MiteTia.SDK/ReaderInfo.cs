using System.Runtime.Serialization;
using CaldaVel.MiteTia.SDK.Events;

namespace CaldaVel.MiteTia.SDK
{
   /// <summary>
   /// Reader information
   /// </summary>
   [DataContract(Name = "ab", Namespace = "http://schemas.caldavel.com/2011/03/MiteTia/SDK")]
   public class ReaderInfo
   {
      /// <summary>
      /// The device class name.
      /// </summary>
      [DataMember(Name = "a")]
      string m_DeviceClass;

      /// <summary>
      /// The device name.
      /// </summary>
      [DataMember(Name = "b")]
      string m_DeviceName;

      /// <summary>
      /// Serial number for the attached device.
      /// </summary>
      [DataMember(Name = "c")]
      string m_SerialNumber;

      /// <summary>
      /// Is the Reader calibrated.
      /// </summary>
      [DataMember(Name = "d")]
      bool m_Calibrated;

      /// <summary>
      /// The date the Reader was calibrated.
      /// </summary>
      [DataMember(Name = "e")]
      System.DateTime m_CalibrationDate;

      /// <summary>
      /// Reader document trigger  mode.
      /// </summary>
      [DataMember(Name = "f")]
      DocumentTriggerType m_DocumentTriggerMode;

      /// <summary>
      /// Reader document detect enabled.
      /// </summary>
      [DataMember(Name = "g")]
      bool m_DocumentDetectEnabled;

      /// <summary>
      /// Reader duplex mode.
      /// </summary>
      [DataMember(Name = "h")]
      DuplexModeType m_DuplexMode;

      /// <summary>
      /// Reader status.
      /// </summary>
      [DataMember(Name = "i")]
      ReaderStatus m_ReaderStatus;

      /// <summary>
      /// If the reader has detected a document.
      /// </summary>
      [DataMember(Name = "j")]
      bool m_DocumentPresent;

      /// <summary>
      /// Serialized as "k"; data written without it leaves this null, because deserialization skips
      /// constructors and initializers, so readers of such data must allow for null.
      /// </summary>
      [DataMember(Name = "k")]
      string m_DeviceVersion;

      /// <summary>
      /// Constructor
      /// </summary>
      public ReaderInfo()
      {
      }

      /// <summary>
      /// The device class
      /// </summary>
      public string DeviceClass
      {
         get
         {
            return m_DeviceClass;
         }
         set
         {
            m_DeviceClass = value;
         }
      }

      /// <summary>
      /// The device name.
      /// </summary>
      public string DeviceName
      {
         get
         {
            return m_DeviceName;
         }
         set
         {
            // ReaderInfoCollection treats this name as the key: Add replaces an entry with an
            // equal name and the string indexer returns the first match. Changing it after the
            // reader is added does not re-check uniqueness.
            m_DeviceName = value;
         }
      }
      
      /// <summary>
      /// Device version.
      /// </summary>
      public string DeviceVersion
      {
         get 
         {
            return m_DeviceVersion;
         }
         set
         {
            m_DeviceVersion = value;
         }
      }
      /// <summary>
      /// The device serial number.
      /// </summary>
      public string SerialNumber
      {
         get
         {
            return m_SerialNumber;
         }
         set
         {
            m_SerialNumber = value;
         }
      }   

      /// <summary>
      /// The reader has been calibrated.
      /// </summary>
      public bool Calibrated
      {
         get
         {
            return m_Calibrated;
         }
         set
         {
            // Not linked to CalibrationDate; setting this to false leaves the previous date in
            // place.
            m_Calibrated = value;
         }
      }

      /// <summary>
      /// The date the reader was calibrated.
      /// </summary>
      public System.DateTime CalibrationDate
      {
         get
         {
            return m_CalibrationDate;
         }
         set
         {
            m_CalibrationDate = value;
         }
      }

      /// <summary>
      /// Reader document trigger  mode.
      /// </summary>
      public DocumentTriggerType DocumentTriggerMode
      {
         get
         {
            return m_DocumentTriggerMode;
         }
         set
         {
            // Written under "f" like the other enum fields; the value is stored as given, with no
            // check that it is a defined member.
            m_DocumentTriggerMode = value;
         }
      }

      /// <summary>
      /// Reader document detect enabled.
      /// </summary>
      public bool DocumentDetectEnabled
      {
         get
         {
            return m_DocumentDetectEnabled;
         }
         set
         {
            m_DocumentDetectEnabled = value;
         }
      }

      /// <summary>
      /// Reader duplex mode.
      /// </summary>
      public DuplexModeType DuplexMode
      {
         get
         {
            return m_DuplexMode;
         }
         set
         {
            m_DuplexMode = value;
         }
      }

      /// <summary>
      /// Reader status.
      /// </summary>
      public ReaderStatus ReaderStatus
      {
         get
         {
            return m_ReaderStatus;
         }
         set
         {
            // Stored as assigned; no order between status values is enforced here.
            m_ReaderStatus = value;
         }
      }

      /// <summary>
      /// Reader document present.
      /// </summary>
      public bool DocumentPresent
      {
         get
         {
            return m_DocumentPresent;
         }
         set
         {
            // Independent of DocumentDetectEnabled; turning detection off does not clear this
            // flag.
            m_DocumentPresent = value;
         }
      }

   }
}

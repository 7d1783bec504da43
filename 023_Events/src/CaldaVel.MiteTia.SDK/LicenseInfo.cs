using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK
{
   /// <summary>
   /// LicenseInfo information
   /// </summary>
   [DataContract(Name = "y", Namespace = "http://schemas.caldavel.com/2011/03/MiteTia/SDK")]
   public class LicenseInfo
   {
      /// <summary>
      /// License key.
      /// </summary>
      [DataMember(Name = "a")]
      string m_LicenseKey;

      /// <summary>
      /// The License is active.
      /// </summary>
      [DataMember(Name = "b")]
      bool m_Activated;

      /// <summary>
      /// Activation Date.
      /// </summary>
      [DataMember(Name = "c")]
      System.DateTime m_ActivationDate;

      /// <summary>
      /// Is an trial license
      /// </summary>
      [DataMember(Name = "d")]
      bool m_EvalLicense;
      
      /// <summary>
      /// Trial license expiration date.
      /// </summary>
      [DataMember(Name = "e")]
      System.DateTime m_EvalExpirationDate;

      /// <summary>
      /// Name of the customer.
      /// </summary>
      [DataMember(Name = "f")]
      string m_CustomerName;

      /// <summary>
      /// Is this a Subscription License.
      /// Deprecated.
      /// </summary>
      [DataMember(Name = "g")]
      bool m_IsSubscription;

      /// <summary>
      /// The number of transactions that started to be processed by the MiteTia system.
      /// </summary>
      [DataMember(Name = "h")]
      int m_TransactionCount;

      /// <summary>
      /// The maximum number of transactions the system can process.
      /// </summary>
      [DataMember(Name = "i")]
      int m_TransactionLimit;

      /// <summary>
      /// Indicates whether the license has support for Authentication capabilities
      /// </summary>
      [DataMember(Name = "j")]
      bool m_HasAuthenticationSupport;

      /// <summary>
      ///  Activation Id.
      /// </summary>
      [DataMember(Name = "k")]
      string m_ActivationId;

      /// <summary>
      /// Like every member here, this is written under its one-letter Name rather than the field
      /// name; renaming the field is harmless, but changing "l" breaks reading data written with
      /// it.
      /// </summary>
      [DataMember(Name = "l")]
      bool m_AnnualLicense;

      /// <summary>
      /// Serialized as "m"; when incoming data lacks it, it stays DateTime.MinValue, because the
      /// serializer runs no constructor or field initializer.
      /// </summary>
      [DataMember(Name = "m")]
      System.DateTime m_AnnualExpirationDate;

      /// <summary>
      /// Serialized as "n"; nothing here ties this date to Activated or AnnualLicense, each is set
      /// and read on its own.
      /// </summary>
      [DataMember(Name = "n")]
      System.DateTime m_MaintenanceExpirationDate;

      /// <summary>
      /// License key
      /// </summary>
      public string LicenseKey
      {
         get
         {
            return m_LicenseKey; 
         }
         set
         { 
            // Stored as given; null and empty keys are not rejected.
            m_LicenseKey = value; 
         }
      }

      /// <summary>
      /// The license has been activated.
      /// </summary>
      public bool Activated
      {
         get
         {
            return m_Activated;
         }
         set
         {
            m_Activated = value;
         }
      }
      
      /// <summary>
      /// The activation date. 
      /// </summary>
      public System.DateTime ActivationDate
      {
         get
         {
            return m_ActivationDate;
         }
         set
         {
            // Kept apart from Activated, so a false flag with a set date, or the reverse, is not
            // prevented here.
            m_ActivationDate = value;
         }
      }
      
      /// <summary>
      /// This is the activation id genrated by the server which holds
      /// customer license and template information.
      /// </summary>
      public string ActivationId
      {
         get
         {
            return m_ActivationId;
         }
         set
         {
            m_ActivationId = value;
         }
      }
      
      /// <summary>
      /// Annual license
      /// </summary>
      public bool AnnualLicense
      {
         get
         {
            return m_AnnualLicense;
         }
         set
         {
            m_AnnualLicense = value;
         }
      }
      
      /// <summary>
      /// Annual license expiration date.
      /// </summary>
      public System.DateTime AnnualExpirationDate
      {
         get
         {
            return m_AnnualExpirationDate;
         }
         set
         {
            m_AnnualExpirationDate = value;
         }
      }
      
      /// <summary>
      /// Is an trial license.
      /// </summary>
      public bool EvalLicense
      {
         get
         {
            return m_EvalLicense;
         }
         set
         {
            m_EvalLicense = value;
         }
      }
      
      /// <summary>
      /// Trial license expiration date.
      /// </summary>
      public System.DateTime EvalExpirationDate
      {
         get
         {
            return m_EvalExpirationDate;
         }
         set
         {
            // Set independently of EvalLicense; no check keeps the two consistent.
            m_EvalExpirationDate = value;
         }
      }
      
      /// <summary>
      /// The customer name associated with the license.
      /// </summary>
      public string CustomerName
      {
         get 
         { 
            return m_CustomerName; 
         } 
         set 
         { 
            m_CustomerName = value; 
         } 
      }

      /// <summary>
      /// This property has been deprecated.  This functionality is no longer supported.
      /// </summary>
      [Obsolete("This property has been deprecated.  This functionality is no longer supported.", true)]
      public bool IsSubscription
      {
         get
         {
            // The obsolete-as-error attribute only blocks compiled callers; the field keeps
            // DataMember "g", so its value still round-trips through serialization.
            return m_IsSubscription;
         }
         set
         {
            m_IsSubscription = value;
         }
      }
      
      /// <summary>
      /// Back maintenance expiration date.
      /// </summary>
      public System.DateTime MaintenanceExpirationDate
      {
         get
         {
            return m_MaintenanceExpirationDate;
         }
         set
         {
            m_MaintenanceExpirationDate = value;
         }
      }

      /// <summary>
      /// This property has been deprecated.  This functionality is no longer supported.
      /// </summary>
      [Obsolete("This property has been deprecated.  This functionality is no longer supported.", true)]
      public int TransactionCount
      {
         get
         {
            // As with IsSubscription, "h" and "i" are still read and written, so those names stay
            // taken even though no code can reach these properties.
            return m_TransactionCount;
         }
         set
         {
            m_TransactionCount = value;
         }
      }

      /// <summary>
      /// This property has been deprecated.  This functionality is no longer supported.
      /// </summary>
      [Obsolete("This property has been deprecated.  This functionality is no longer supported.", true)]
      public int TransactionLimit
      {
         get
         {
            return m_TransactionLimit;
         }
         set
         {
            m_TransactionLimit = value;
         }
      }
      
      /// <summary>
      /// Indicates whether the license has support for Authentication capabilities
      /// </summary>
      public bool HasAuthenticationSupport
      {
         get
         {
            return m_HasAuthenticationSupport;
         }
         // Read-only outside this assembly; the serializer writes the field directly, so a value
         // from incoming data still arrives.
         internal set
         {
            m_HasAuthenticationSupport = value;
         }
      }
   }
}

using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UVTMain
{
   /// <summary>
   /// Transaction history record stored in LiteDB. Surname is stored as LastName and BirthDate as
   /// DateOfBirth, so queries and indexes on the collection must use those stored names. Renaming
   /// the properties leaves already stored data readable.
   /// </summary>
   public class HistoryDocument
    {
        public HistoryDocument()
        {
            // Start with an empty list so a new record can collect alerts without a null check.
            Alerts = new List<string>();
        }
        /// <summary>
        /// LiteDB uses _id as the document key.
        /// </summary>
        public ObjectId _id { get; set; }

        
        /// <summary>
        /// Refer to GUID from Id Inside Enums
        /// </summary>
        public string TransactionInfoId { get; set; } // Refer to GUID from Enums

        /// <summary>
        /// Local DateTime
        /// </summary>
        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// Read-only alias of TransactionDate. BsonIgnore keeps it out of the stored document, so
        /// the same value is not saved twice.
        /// </summary>
        [BsonIgnore]
        public DateTime TransactionTime { get { return TransactionDate; } } // local datetime

        /// <summary>
        /// Current Result Trasnaction
        /// UI has to Refelct perferred result depending on global settings
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// License, Passport, M1Visa, UTVisa.....
        /// </summary>
        public string DocumentClassCode { get; set; }

        /// <summary>
        /// License, Passport, M1Visa, UTVisa.....
        /// </summary>
        public string DocumentClassName { get; set; }
        
        /// <summary>
        /// Self Explanatory.
        /// </summary>
        public string DocumentNumber { get; set; }

        /// <summary>
        /// CA, AA, OH, AB, CD .....
        /// </summary>
        public string IssuingStateName { get; set; }

        /// <summary>
        /// USA, CANADA......
        /// </summary>
        public string IssuingStateCode { get; set; }

        /// <summary>
        /// Cannot exceed current Transaction Date (tolerance +1)
        /// </summary>
        public DateTime? IssueDate { get; set; }

        /// <summary>
        /// Cannot Go less than Current Transaction Date (tolerance -1)
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Self Explanatory.
        /// </summary>
        [BsonField("LastName")]
        public string Surname { get; set; }

        /// <summary>
        /// Self Explanatory.
        /// </summary>
        public string FirstName { get; set; }
        
        /// <summary>
        /// Cannot Be On the feature in terms of dates
        /// Cannot Be Older than 200 years
        /// </summary>
        [BsonField("DateOfBirth")]
        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// Self Explanatory.
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// Self Explanatory.
        /// </summary>
        public string EyeColor { get; set; }

        /// <summary>
        /// Self Explanatory.
        /// </summary>
        public string HairColor { get; set; }

        /// <summary>
        /// Self Explanatory.
        /// </summary>
        public string Height { get; set; }

        /// <summary>
        /// Self Explanatory.
        /// </summary>
        public string Weight { get; set; }

        /// <summary>
        /// Self Explanatory.
        /// </summary>
        public string AddressLine1 { get; set; }

        /// <summary>
        /// Self Explanatory.
        /// </summary>
        public string AddressCity { get; set; }

        /// <summary>
        /// Eg. AR... But Invalid if it does not compute with the state
        /// </summary>
        public string AddressState { get; set; }

        /// <summary>
        /// Self Explanatory. if it has Postalcode presented
        /// </summary>
        public string AddressPostalCode { get; set; }
        
        /// <summary>
        /// List Of Alert Messages
        /// </summary>
        public List<string> Alerts { get; set; }


        /// <summary>
        /// Readable everywhere, but only code in this assembly can assign it.
        /// </summary>
        public bool IsGenericType { get; internal set; }
    }
}

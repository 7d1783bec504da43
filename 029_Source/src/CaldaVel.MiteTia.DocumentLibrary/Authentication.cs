/*
 * Wraps one authentication row as a boxed value array whose positions are fixed by a static column
 * list, and resolves related objects on demand. The related document, processor and authentication
 * type are each fetched once through their managers by the id stored in the row, then kept for
 * later reads. Name and all the display text properties pass straight through to the
 * authentication type. Active and Importance are the only writable values; a change writes back
 * into the row array and raises a modified flag that IsModified reports and ResetModified clears.
 * Export writes the row as an XML element, either in full or as a short reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Authentication data object and acccess.
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    public sealed class Authentication : IEquatable<Authentication>
    {
        #region Private Fields

        /// <summary>
        /// The order here fixes each value's position in _data; every property finds its slot by
        /// name through IndexOf, so a row array must follow exactly this order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<String> _columns;

        /// <summary>
        /// The row values themselves; the Active and Importance setters write into this array in
        /// place.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        /// <summary>
        /// Null until the private AuthenticationType property first runs; Name and every Display
        /// property go through that property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AuthenticationType _authenticationType;

        /// <summary>
        /// Null until the Document property first reads it from DocumentManager.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Document _document;

        /// <summary>
        /// Set only by the Active and Importance setters when a value really changes, and cleared
        /// by ResetModified; every access to it happens under lock(this).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean _modified;

        /// <summary>
        /// Null until the Processor property first reads it from ProcessorManager.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Processor _processor;

        #endregion Private Fields

        #region Static Constructors

        static Authentication()
        {
            _columns = new List<String>();
            _columns.AddRange(new String[]
                {
                    "id",
                    "document_id",
                    "type_id",
                    "processor_id",
                    "custom",
                    "enabled",
                    "active",
                    "confidence",
                    "importance"
                });
        }

        #endregion Static Constructors

        #region Constructors

        /// <summary>
        /// Rejects a null array and any array whose length is not the column count of nine. The
        /// array reference is kept, not copied, so setter writes also show in the caller's array.
        /// </summary>
        private Authentication(Object[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }
            if (_columns.Count != data.Length)
            {
                throw new ArgumentException();
            }
            _data = data;
        }

        #endregion Constructors

        #region IEquatable<Authentication> Members

        /// <summary>
        /// Identity rests on Id alone: two instances loaded separately with the same id are equal
        /// even if their Active or Importance values differ.
        /// </summary>
        public Boolean Equals(Authentication other)
        {
            return other != null && Id == other.Id;
        }

        public static bool operator !=(Authentication obj1, Authentication obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// The reference check covers two nulls, which are equal; after it exactly one null side
        /// gives false, and only then is Equals called.
        /// </summary>
        public static bool operator ==(Authentication obj1, Authentication obj2)
        {
            if (Object.ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            if (Object.ReferenceEquals(obj1, null) || Object.ReferenceEquals(obj2, null))
            {
                return false;
            }
            return obj1.Equals(obj2);
        }

        public override Boolean Equals(Object obj)
        {
            return obj != null && obj is Authentication && Id == ((Authentication)obj).Id;
        }

        /// <summary>
        /// Built from Id alone to agree with Equals; for example Id 7 hashes the string
        /// "Authentication;Id=7".
        /// </summary>
        public override Int32 GetHashCode()
        {
            return String.Format("Authentication;Id={0}", Id).GetHashCode();
        }

        #endregion IEquatable<Authentication> Members

        #region Internal Methods

        /// <summary>
        /// Leaves _data untouched; IsModified then reads false until the next setter call that
        /// changes a value.
        /// </summary>
        internal void ResetModified()
        {
            lock (this)
            {
                _modified = false;
            }
        }

        #endregion Internal Methods

        #region Public Properties

        public Boolean Active
        {
            get
            {
                lock (this)
                {
                    return (Boolean)_data[_columns.IndexOf("active")];
                }
            }
            set
            {
                lock (this)
                {
                    // Reads through the getter, which takes the same lock again; lock(this) is
                    // re-entrant, so this does not block. Storing true over a stored true leaves
                    // _modified as it was.
                    if (Active != value)
                    {
                        _data[_columns.IndexOf("active")] = value;
                        _modified = true;
                    }
                }
            }
        }

        public Double Confidence
        {
            get
            {
                // Unboxing needs a boxed Double exactly; a DBNull or another numeric type in this
                // slot throws InvalidCastException.
                return (Double)_data[_columns.IndexOf("confidence")];
            }
        }

        public Boolean Custom
        {
            get
            {
                return (Boolean)_data[_columns.IndexOf("custom")];
            }
        }

        public String DisplayActions
        {
            get
            {
                return AuthenticationType.DisplayActions;
            }
        }

        public String DisplayDescription
        {
            get
            {
                return AuthenticationType.DisplayDescription;
            }
        }

        public String DisplayDispositionNegative
        {
            get
            {
                return AuthenticationType.DisplayDispositionNegative;
            }
        }

        public String DisplayDispositionPositive
        {
            get
            {
                return AuthenticationType.DisplayDispositionPositive;
            }
        }

        public String DisplayInformation
        {
            get
            {
                return AuthenticationType.DisplayInformation;
            }
        }

        public String DisplayName
        {
            get
            {
                return AuthenticationType.DisplayName;
            }
        }

        public Document Document
        {
            get
            {
                // Holding the lock across the check and the assignment means that concurrent first
                // reads on one instance wait, and only one lookup runs.
                lock (this)
                {
                    if (_document == null)
                    {
                        //Get the authentication document from the database
                        _document = DocumentManager.GetDocumentById((Int32)_data[_columns.IndexOf("document_id")]);
                    }
                    return _document;
                }
            }
        }

        public Boolean Enabled
        {
            get
            {
                return (Boolean)_data[_columns.IndexOf("enabled")];
            }
        }

        public Double Importance
        {
            get
            {
                lock (this)
                {
                    return (Double)_data[_columns.IndexOf("importance")];
                }
            }
            set
            {
                lock (this)
                {
                    // Same rule as Active: only a different value is stored and marks the row
                    // modified.
                    if (Importance != value)
                    {
                        _data[_columns.IndexOf("importance")] = value;
                        _modified = true;
                    }
                }
            }
        }

        public String Name
        {
            get
            {
                return AuthenticationType.Name;
            }
        }

        public Processor Processor
        {
            get
            {
                lock (this)
                {
                    if (_processor == null)
                    {
                        // The (Int32) cast throws InvalidCastException if processor_id holds
                        // DBNull.
                        _processor = ProcessorManager.GetProcessorById((Int32)_data[_columns.IndexOf("processor_id")]);
                    }
                    return _processor;
                }
            }
        }

        #endregion Public Properties

        #region Internal Methods

        internal void Export(XElement element)
        {
            Export(element, false);
        }

        /// <summary>
        /// Always appends an Authentication child carrying the name. With reference set, nothing
        /// else is written except, in some cases, a documentId; otherwise confidence, custom and
        /// enabled are written, followed by the processor.
        /// </summary>
        internal void Export(XElement element, Boolean reference)
        {
            //Create a new XML element and add "Authentication" child subelement with the attributes below
            var authenticationElement = new XElement("Authentication");
            element.Add(authenticationElement);
            authenticationElement.SetAttributeValue("name", Name);
            if (reference)
            {
                var documentId = Document.DocumentId.ToString("B");
                // documentId is written only when this authentication's document differs from the
                // one whose id is on the root. The element must belong to an XDocument whose root
                // has an id attribute; otherwise this line throws NullReferenceException.
                if (element.Document.Root.Attribute("id").Value != documentId)
                {
                    authenticationElement.SetAttributeValue("documentId", documentId);
                }
            }
            else
            {
                authenticationElement.SetAttributeValue("confidence", Confidence);
                authenticationElement.SetAttributeValue("custom", Custom);
                authenticationElement.SetAttributeValue("enabled", Enabled);
                // Passed the new element as parent, so whatever the processor writes sits inside
                // this Authentication element.
                Processor.Export(authenticationElement);
            }
        }

        #endregion Internal Methods

        #region Internal Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Int32 Id
        {
            get { return (Int32)_data[_columns.IndexOf("id")]; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Boolean IsModified
        {
            get
            {
                lock (this)
                {
                    return _modified;
                }
            }
        }

        #endregion Internal Properties

        #region Private Properties

        /// <summary>
        /// Loaded once by type_id through AuthenticationTypeManager and kept for the life of this
        /// instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AuthenticationType AuthenticationType
        {
            get
            {
                lock (this)
                {
                    if (_authenticationType == null)
                    {
                        //Get the AuthenticationType from the database
                        _authenticationType = AuthenticationTypeManager.GetAuthenticationTypeById((Int32)_data[_columns.IndexOf("type_id")]);
                    }
                }
                return _authenticationType;
            }
        }

        #endregion Private Properties
    }
}

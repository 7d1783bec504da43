using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Anchor data object and acccess.
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    public sealed class Anchor : IEquatable<Anchor>
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<String> _columns;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AnchorType _anchorType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Document _document;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object _object;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean _objectLoaded;

        #endregion Private Fields

        #region Static Constructors

        /// <summary>
        /// Every accessor finds its slot with IndexOf on this list. Entry order must match the
        /// value order in the row array given to the constructor, so renaming or reordering an
        /// entry changes which value each property reads.
        /// </summary>
        static Anchor()
        {
            _columns = new List<String>();
            _columns.AddRange(new String[]
            {
                "id",
                "document_id",
                "type_id",
                "field_id",
                "region_id",
                "validation_id",
                "enabled"
            });
        }

        #endregion Static Constructors

        #region Constructors

        /// <summary>
        /// The length check catches a wrong column count but not a wrong column order.
        /// </summary>
        private Anchor(Object[] data)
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

        #region IEquatable<Anchor> Members

        /// <summary>
        /// Identity is the database id alone. Two instances loaded separately for the same row
        /// compare equal and hash alike.
        /// </summary>
        public Boolean Equals(Anchor other)
        {
            return other != null && Id == other.Id;
        }

        public static bool operator !=(Anchor obj1, Anchor obj2)
        {
            return !(obj1 == obj2);
        }

        public static bool operator ==(Anchor obj1, Anchor obj2)
        {
            // Checking references first keeps null == null true and avoids calling Equals on a
            // null operand.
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
            return obj != null && obj is Anchor && Id == ((Anchor)obj).Id;
        }

        public override Int32 GetHashCode()
        {
            // The hash comes from a string of the type name and id, so it agrees with Equals. For
            // example, id 7 hashes "Anchor;Id=7".
            return String.Format("Anchor;Id={0}", Id).GetHashCode();
        }

        #endregion IEquatable<Anchor> Members

        #region Public Properties

        public Document Document
        {
            get
            {
                // The document is loaded lazily under the instance lock, so concurrent readers
                // fetch it once per instance. Once set, it is never refreshed.
                lock (this)
                {
                    if (_document == null)
                    {
                        //Get the anchor document from the database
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

        public String Name
        {
            get
            {
                return AnchorType.Name;
            }
        }

        public Object Object
        {
            get
            {
                lock (this)
                {
                    // A separate loaded flag is needed because null is a valid cached result when
                    // the id column holds DBNull. Testing _object for null would query again on
                    // every read.
                    if (!_objectLoaded)
                    {
                        // Only the id column that matches the anchor type is read. The other two
                        // id columns are ignored even if they hold values.
                        if (Type == typeof(Field))
                        {
                            //Get the anchor field from the database based on the field id
                            var fieldId = _data[_columns.IndexOf("field_id")];
                            _object = !Convert.IsDBNull(fieldId) ? FieldManager.GetFieldById((Int32)fieldId) : null;
                        }
                        else if (Type == typeof(Region))
                        {
                            //Get the anchor region from the database based on the region id
                            var regionId = _data[_columns.IndexOf("region_id")];
                            _object = !Convert.IsDBNull(regionId) ? RegionManager.GetRegionById((Int32)regionId) : null;
                        }
                        else if (Type == typeof(Validation))
                        {
                            //Get the anchor validation from the database based on the validation id
                            var validationId = _data[_columns.IndexOf("validation_id")];
                            _object = !Convert.IsDBNull(validationId) ? ValidationManager.GetValidationById((Int32)validationId) : null;
                        }
                        else
                        {
                            // This throws before _objectLoaded is set, so every later read retries
                            // and throws again.
                            throw new InvalidOperationException("Invalid anchor type");
                        }
                        _objectLoaded = true;
                    }
                    return _object;
                }
            }
        }

        public Type Type
        {
            get
            {
                return AnchorType.TypeOf;
            }
        }

        #endregion Public Properties

        #region Internal Methods

        internal void Export(XElement element)
        {
            Export(element, false);
        }

        internal void Export(XElement element, Boolean reference)
        {
            //Create a new XML element and add "Anchor" child subelement with the attributes below
            var documentElement = new XElement("Anchor");
            element.Add(documentElement);
            documentElement.SetAttributeValue("name", Name);
            // A reference export writes only the name. When the anchor belongs to a different
            // document, it also writes that document's id in braced GUID form ("B").
            if (reference)
            {
                var documentId = Document.DocumentId.ToString("B");
                // The element must be attached to an XDocument whose root has an "id" attribute in
                // the same "B" format.
                if (element.Document.Root.Attribute("id").Value != documentId)
                {
                    documentElement.SetAttributeValue("documentId", documentId);
                }
            }
            else
            {
                // A full export adds the enabled flag and nests the target object's reference
                // export. A null target adds nothing more.
                documentElement.SetAttributeValue("enabled", Enabled);

                //Checks anchor type and exports based on either field, region, or validation
                if (Object is Field)
                {
                    ((Field)Object).Export(documentElement, true);
                }
                else if (Object is Region)
                {
                    ((Region)Object).Export(documentElement, true);
                }
                else if (Object is Validation)
                {
                    ((Validation)Object).Export(documentElement, true);
                }
            }
        }

        #endregion Internal Methods

        #region Internal Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Int32 Id
        {
            // The column must hold a boxed Int32 for this cast to succeed.
            get { return (Int32)_data[_columns.IndexOf("id")]; }
        }

        #endregion Internal Properties

        #region Private Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AnchorType AnchorType
        {
            get
            {
                // Same lazy pattern as Document. Name and Type both resolve through this property.
                lock (this)
                {
                    if (_anchorType == null)
                    {
                        //Get the anchor type from the database based on the id
                        _anchorType = AnchorTypeManager.GetAnchorTypeById((Int32)_data[_columns.IndexOf("type_id")]);
                    }
                    return _anchorType;
                }
            }
        }

        #endregion Private Properties
    }

    /// <summary>
    /// Anchor data access layer.
    /// </summary>
    internal sealed class AnchorManager : EntityManager<Anchor>
    {
        #region Instance Field

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static AnchorManager _this;

        #endregion Instance Field

        #region Static Constructor

        static AnchorManager()
        {
            _this = new AnchorManager();
        }

        #endregion Static Constructor

        #region Private Constructor

        private AnchorManager()
        { }

        #endregion Private Constructor

        #region Public Methods

        /// <summary>
        /// Add a new anchor to the database
        /// </summary>
        /// <param name="document">The <see cref="Document"/> associated with this anchor. Cannot be <see langword="null"/></param>
        /// <param name="type">The <see cref="AnchorType"/> associated with this anchor. Cannot be <see langword="null"/></param>
        /// <param name="anchorObject">The <see cref="object" /> associated with this anchor. Cannot be <see langword="null" /></param>
        /// <param name="enabled">Whether this anchor is enabled</param>
        /// <returns>Returns an <see cref="Anchor" /> object containing the data for the newly added anchor</returns>
        public static Anchor AddAnchor(Document document, AnchorType type, object anchorObject, bool enabled)
        {
            // Exactly one object id column gets a value, chosen by the runtime type of
            // anchorObject. Any other type leaves all three columns null.
            if (document == null || type == null || anchorObject == null)
            {
                throw new ArgumentNullException();
            }

            //Apply parameters to dictionary
            var parameters = new Dictionary<String, Object>();
            parameters.Add("document_id", document.Id);
            parameters.Add("type_id", type.Id);
            parameters.Add("field_id", anchorObject is Field ? ((Field)anchorObject).Id : (Int32?)null);
            parameters.Add("region_id", anchorObject is Region ? ((Region)anchorObject).Id : (Int32?)null);
            parameters.Add("validation_id", anchorObject is Validation ? ((Validation)anchorObject).Id : (Int32?)null);
            parameters.Add("enabled", enabled);

            //Add and return Anchor to database
            return _this.AddObject(parameters, true);
        }

        /// <summary>
        /// Get all the anchors from the database associated with a given document id.
        /// </summary>
        /// <param name="documentId">The id of the document to be matched</param>
        /// <returns>Returns an <see cref="IEnumerable{T}"/> of all the <see cref="Anchor"/> objects that match the parameter</returns>
        public static IEnumerable<Anchor> GetAnchorsByDocumentId(Int32 documentId)
        {
            // This does not consult the cache; each call runs the query.
            return _this.ExecuteCommand("select * from [Anchor] where [document_id] = {0}", documentId);
        }

        /// <summary>
        /// Gets the anchor from the database based on the anchor id
        /// </summary>
        /// <returns>Returns an <see cref="Anchor"/> object from the database that matches the id parameter</returns>
        public static Anchor GetAnchorById(Int32 id)
        {
            // The lookup and the query both run under the cache lock. First throws when no row has
            // this id.
            lock (_this.Cache)
            {
                // Return cached anchor if it exists
                var cached = _this.Cache.FirstOrDefault(it => it.Id == id);
                if (cached != null)
                {
                    return cached;
                }

                //Otherwise execute query and return the Anchor
                return _this.ExecuteCommand("select * from [Anchor] where [id] = {0}", id).First();
            }
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Causes the cache for this entity manager to be cleared
        /// </summary>
        internal static void Unload()
        {
            // Uses the same lock as GetAnchorById, so clearing cannot interleave with a lookup.
            lock (_this.Cache)
            {
                _this.Cache.Clear();
            }
        }
        #endregion Internal Methods

        #region Protected Properties

        /// <summary>
        /// Enables the base-class cache that GetAnchorById and Unload rely on.
        /// </summary>
        protected override Boolean CacheEnabled
        {
            get { return true; }
        }

        #endregion Protected Properties
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Anchor type data model and data access.
    /// </summary>
    internal sealed class AnchorType : IEquatable<AnchorType>
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Type _typeOf;

        #endregion Private Fields

        #region Static Constructors

        /// <summary>
        /// Accessors index the row array by position in this list, so the order must match the row
        /// array the constructor receives.
        /// </summary>
        static AnchorType()
        {
            _columns = new List<string>();
            _columns.AddRange(new string[]
                {
                    "id",
                    "reference_id",
                    "name",
                });
        }

        #endregion Static Constructors

        #region Constructors

        /// <summary>
        /// Only the column count is checked, not the column order.
        /// </summary>
        private AnchorType(Object[] data)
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

        #region IEquatable<AnchorType> Members

        /// <summary>
        /// Equality and hashing use the id only, so separately loaded copies of one row are equal.
        /// </summary>
        public bool Equals(AnchorType other)
        {
            return other != null && Id == other.Id;
        }

        public static bool operator !=(AnchorType obj1, AnchorType obj2)
        {
            return !(obj1 == obj2);
        }

        public static bool operator ==(AnchorType obj1, AnchorType obj2)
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

        public override bool Equals(Object obj)
        {
            return obj != null && obj is AnchorType && Id == ((AnchorType)obj).Id;
        }

        public override int GetHashCode()
        {
            // For example, id 3 hashes the string "AnchorType;Id=3".
            return String.Format("AnchorType;Id={0}", Id).GetHashCode();
        }

        #endregion IEquatable<AnchorType> Members

        #region Internal Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Int32 Id
        {
            get { return (Int32)_data[_columns.IndexOf("id")]; }
        }

        public String Name
        {
            get { return (String)_data[_columns.IndexOf("name")]; }
        }

        public Type TypeOf
        {
            get
            {
                // The type is resolved once through the Reference row and kept for the life of
                // this instance. If Reference.Type returns null, it is resolved again on every
                // call.
                lock (this)
                {
                    if (_typeOf == null)
                    {
                        // reference_id must hold an Int32; a DBNull value fails this cast.
                        var typeReferenceId = (Int32)_data[_columns.IndexOf("reference_id")];
                        var typeReference = ReferenceManager.GetReferenceById(typeReferenceId);
                        _typeOf = typeReference.Type;
                    }
                    return _typeOf;
                }
            }
        }

        #endregion Internal Properties
    }

    /// <summary>
    /// Anchor type data access layer.
    /// </summary>
    internal sealed class AnchorTypeManager : EntityManager<AnchorType>
    {
        #region Instance Field

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static AnchorTypeManager _this;

        #endregion Instance Field

        #region Static Constructor

        static AnchorTypeManager()
        {
            _this = new AnchorTypeManager();
        }

        #endregion Static Constructor

        #region Private Constructor

        private AnchorTypeManager()
        { }

        #endregion Private Constructor

        #region Public Methods

        /// <summary>
        /// Add an AnchorType to the database based on the specified parameters
        /// </summary>
        /// <param name="reference">The <see cref="Reference"/> associated with this anchor type. Cannot be <see langword="null"/></param>
        /// <param name="name">The name of the anchor type. Cannot be <see langword="null"/></param>
        /// <returns>Returns an <see cref="AnchorType"/> object containing the newly added AnchorType data</returns>
        public static AnchorType AddAnchorType(Reference reference, String name)
        {
            // An empty name passes this check; only null is rejected.
            if (reference == null || name == null)
            {
                throw new ArgumentNullException();
            }

            //Apply parameters to dictionary
            var parameters = new Dictionary<String, Object>();
            parameters.Add("reference_id", reference.Id);
            parameters.Add("name", name);

            //Add and return AnchorType to database
            return _this.AddObject(parameters, true);
        }

        /// <summary>
        /// Get an AnchorType from the database based on the supplied id.
        /// </summary>
        /// <param name="id">The id of the AnchorType to be returned</param>
        /// <returns>Returns the desired <see cref="AnchorType"/> as an object</returns>
        public static AnchorType GetAnchorTypeById(Int32 id)
        {
            // The lookup and the query share the cache lock. First throws when no row has this id.
            lock (_this.Cache)
            {
                //Return the cached AnchorType if it exists
                var cached = _this.Cache.FirstOrDefault(it => it.Id == id);
                if (cached != null)
                {
                    return cached;
                }

                //Otherwise execute query and return the AnchorType
                return _this.ExecuteCommand("select * from [AnchorType] where [id] = {0}", id).First();
            }
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Causes the cache for this entity manager to be cleared
        /// </summary>
        internal static void Unload()
        {
            // Takes the same lock as GetAnchorTypeById.
            lock (_this.Cache)
            {
                _this.Cache.Clear();
            }
        }
        #endregion Internal Methods

        #region Protected Properties

        protected override Boolean CacheEnabled
        {
            get { return true; }
        }

        #endregion Protected Properties
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Authentication resource data model and acccess.
    /// </summary>
    internal sealed class AuthenticationResource : IEquatable<AuthenticationResource>
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<String> _columns;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        #endregion Private Fields

        #region Static Constructors

        /// <summary>
        /// "id" holds the authentication type's id and is shared by that type's rows in every
        /// culture. The pair (id, culture_id) identifies one row.
        /// </summary>
        static AuthenticationResource()
        {
            _columns = new List<String>();
            _columns.AddRange(new String[]
                {
                    "id",
                    "culture_id",
                    "name",
                    "description",
                    "information",
                    "actions",
                    "disposition_positive",
                    "disposition_negative"
                });
        }

        #endregion Static Constructors

        #region Constructors

        private AuthenticationResource(Object[] data)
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

        #region IEquatable<AuthenticationResource> Members

        /// <summary>
        /// Equality requires both id and culture, because a single type has one row per culture.
        /// </summary>
        public bool Equals(AuthenticationResource other)
        {
            return other != null && Id == other.Id && CultureId == other.CultureId;
        }

        public static bool operator !=(AuthenticationResource obj1, AuthenticationResource obj2)
        {
            return !(obj1 == obj2);
        }

        public static bool operator ==(AuthenticationResource obj1, AuthenticationResource obj2)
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
            return obj != null && obj is AuthenticationResource && Id == ((AuthenticationResource)obj).Id && CultureId == ((AuthenticationResource)obj).CultureId;
        }

        public override int GetHashCode()
        {
            // For example, type 4 in culture 1033 hashes
            // "AuthenticationResource;Id=4,CultureId=1033".
            return String.Format("AuthenticationResource;Id={0},CultureId={1}", Id, CultureId).GetHashCode();
        }

        #endregion IEquatable<AuthenticationResource> Members

        #region Internal Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Int32 CultureId
        {
            get { return (Int32)_data[_columns.IndexOf("culture_id")]; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Int32 Id
        {
            get { return (Int32)_data[_columns.IndexOf("id")]; }
        }

        #endregion Internal Properties

        #region Public Properties

        public String Actions
        {
            get
            {
                var value = _data[_columns.IndexOf("actions")];
                // The text columns are optional: DBNull becomes null. Name is cast directly, so it
                // must never be DBNull.
                return !Convert.IsDBNull(value) ? (String)value : null;
            }
        }

        public CultureInfo Culture
        {
            get
            {
                // CultureId is an LCID. GetCultureInfo throws for a value that maps to no known
                // culture.
                return CultureInfo.GetCultureInfo(CultureId);
            }
        }

        public String Description
        {
            get
            {
                var value = _data[_columns.IndexOf("description")];
                return !Convert.IsDBNull(value) ? (String)value : null;
            }
        }

        public String DispositionNegative
        {
            get
            {
                var value = _data[_columns.IndexOf("disposition_negative")];
                return !Convert.IsDBNull(value) ? (String)value : null;
            }
        }

        public String DispositionPositive
        {
            get
            {
                var value = _data[_columns.IndexOf("disposition_positive")];
                return !Convert.IsDBNull(value) ? (String)value : null;
            }
        }

        public String Information
        {
            get
            {
                var value = _data[_columns.IndexOf("information")];
                return !Convert.IsDBNull(value) ? (String)value : null;
            }
        }

        public String Name
        {
            get { return (String)_data[_columns.IndexOf("name")]; }
        }

        #endregion Public Properties
    }

    /// <summary>
    /// Authentication resource data access layer.
    /// </summary>
    internal sealed class AuthenticationResourceManager : EntityManager<AuthenticationResource>
    {
        #region Instance Field

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static AuthenticationResourceManager _this;

        #endregion Instance Field

        #region Static Constructor

        static AuthenticationResourceManager()
        {
            _this = new AuthenticationResourceManager();
        }

        #endregion Static Constructor

        #region Private Constructor

        private AuthenticationResourceManager()
        { }

        #endregion Private Constructor

        #region Public Methods

        /// <summary>
        /// Add an AuthenticationResource to the database bssed on the given parameters
        /// </summary>
        /// <param name="type">The <see cref="AuthenticationType"/> associated with this resource. Cannnot be <see langword="null"/></param>
        /// <param name="culture">The <see cref="CultureInfo"/> to be associated with this resource. Cannot be <see langword="null" /></param>
        /// <param name="name">Name the resource. Cannot be <see langword="null" /></param>
        /// <param name="description">Description of the resource</param>
        /// <param name="information">Any information about the resource</param>
        /// <param name="actions">Any actions associated with the resource</param>
        /// <param name="dispositionPositive">The affirmative disposition for the resource</param>
        /// <param name="dispositionNegative">The negative disposition for the resource.</param>
        /// <returns>Returns an <see cref="AuthenticationResource"/> object containing the data for the newly added authentication resource.</returns>
        public static AuthenticationResource AddAuthenticationResource(AuthenticationType type, CultureInfo culture, String name, String description
            , String information, String actions, String dispositionPositive, String dispositionNegative)
        {
            // The text fields other than name may be null.
            if (type == null || culture == null || name == null)
            {
                throw new ArgumentNullException();
            }

            //Apply parameters to dictionary
            var parameters = new Dictionary<String, Object>();
            // This stores the type's own id, not a new key, so the resource is keyed by type and
            // culture together.
            parameters.Add("id", type.Id);
            // Stored as an LCID, for example 1033 for en-US.
            parameters.Add("culture_id", culture.LCID);
            parameters.Add("name", name);
            parameters.Add("description", description);
            parameters.Add("information", information);
            parameters.Add("actions", actions);
            parameters.Add("disposition_positive", dispositionPositive);
            parameters.Add("disposition_negative", dispositionNegative);

            //Add and return AuthenticationResource to database
            return _this.AddObject(parameters);
        }

        /// <summary>
        /// Gets the resources from the database associated with a given authentication type id
        /// </summary>
        /// <param name="id">The id of the desired <see cref="AuthenticationResource"/></param>
        /// <returns>Returns an <see cref="IEnumerable{T}"/> of all the <see cref="AuthenticationResource"/> objects that match the parameter</returns>
        public static IEnumerable<AuthenticationResource> GetAuthenticationResourcesById(Int32 id)
        {
            // Returns the rows for every culture of this type. Each call runs the query.
            return _this.ExecuteCommand("select * from [AuthenticationResource] where [id] = {0}", id);
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Causes the cache for this entity manager to be cleared
        /// </summary>
        internal static void Unload()
        {
            // Uses the cache object as the lock, as the other managers do.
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

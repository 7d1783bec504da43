/*
 * Wraps one authentication type row, an id and a name, and gives it localized display texts. The
 * texts come from the AuthenticationResource rows that share this type's id. The one used has the
 * culture picked from LanguageManager.Lang, or failing that its nearest parent culture, down to
 * the invariant culture. AuthenticationTypeManager supplies instances by id, checking its cache
 * under a lock before it queries, and can add new types or clear the cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Authentication type data model and acccess.
    /// </summary>
    internal sealed class AuthenticationType : IEquatable<AuthenticationType>
    {
        #region Private Fields

        /// <summary>
        /// Column order for _data: position 0 is id and position 1 is name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<String> _columns;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AuthenticationResource _resource;

        #endregion Private Fields

        #region Static Constructors

        static AuthenticationType()
        {
            _columns = new List<String>();
            _columns.AddRange(new String[]
                {
                    "id",
                    "name"
                });
        }

        #endregion Static Constructors

        #region Constructors

        /// <summary>
        /// Only a non-null two-element array matching the column order is accepted.
        /// </summary>
        private AuthenticationType(Object[] data)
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

        #region IEquatable<AuthenticationType> Members

        /// <summary>
        /// Equality and the hash both depend on Id only, so two loads of the same row compare
        /// equal.
        /// </summary>
        public bool Equals(AuthenticationType other)
        {
            return other != null && Id == other.Id;
        }

        public static bool operator !=(AuthenticationType obj1, AuthenticationType obj2)
        {
            return !(obj1 == obj2);
        }

        public static bool operator ==(AuthenticationType obj1, AuthenticationType obj2)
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
            return obj != null && obj is AuthenticationType && Id == ((AuthenticationType)obj).Id;
        }

        public override int GetHashCode()
        {
            return String.Format("AuthenticationType;Id={0}", Id).GetHashCode();
        }

        #endregion IEquatable<AuthenticationType> Members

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

        #endregion Internal Properties

        #region Public Properties

        /// <summary>
        /// Each Display property returns null when no resource matched; the DBNull-to-null mapping
        /// for empty columns happens inside AuthenticationResource.
        /// </summary>
        public String DisplayActions
        {
            get
            {
                return Resource != null ? Resource.Actions : null;
            }
        }

        public String DisplayDescription
        {
            get
            {
                return Resource != null ? Resource.Description : null;
            }
        }

        public String DisplayDispositionNegative
        {
            get
            {
                return Resource != null ? Resource.DispositionNegative : null;
            }
        }

        public String DisplayDispositionPositive
        {
            get
            {
                return Resource != null ? Resource.DispositionPositive : null;
            }
        }

        public String DisplayInformation
        {
            get
            {
                return Resource != null ? Resource.Information : null;
            }
        }

        public String DisplayName
        {
            get
            {
                return Resource != null ? Resource.Name : null;
            }
        }

        /// <summary>
        /// Picks the resource for the current language by walking up the culture tree. For example,
        /// if LanguageManager.Lang gives fr-CA, a fr-CA row is tried first, then fr, then the
        /// invariant culture.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AuthenticationResource Resource
        {
            get
            {
                lock (this)
                {
                    // A null field here means "not loaded", so a type with no matching resource
                    // repeats the query and the walk on every Display read.
                    if (_resource == null)
                    {
                        // This returns every resource row for this type's id, one per culture;
                        // AuthenticationResource identity pairs the id with the culture id.
                        var resources = AuthenticationResourceManager.GetAuthenticationResourcesById(Id);
                        var culture = CultureInfo.GetCultureInfo(LanguageManager.Lang);

                        while (true)
                        {
                            // Cultures are matched on LCID, so a resource row must store the LCID
                            // of the exact culture being tried.
                            _resource = resources.FirstOrDefault(it => it.Culture.LCID == culture.LCID);
                            // The loop stops at the first match or once the invariant culture has
                            // been tried; a miss there leaves _resource null.
                            if (_resource != null || culture == CultureInfo.InvariantCulture)
                            {
                                break;
                            }
                            culture = culture.Parent;
                        }
                    }
                    return _resource;
                }
            }
        }

        #endregion Public Properties
    }

    /// <summary>
    /// Authentication type data access layer.
    /// </summary>
    internal sealed class AuthenticationTypeManager : EntityManager<AuthenticationType>
    {
        #region Instance Field

        /// <summary>
        /// The single instance created by the static constructor; every static method works on its
        /// cache.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static AuthenticationTypeManager _this;

        #endregion Instance Field

        #region Static Constructor

        static AuthenticationTypeManager()
        {
            _this = new AuthenticationTypeManager();
        }

        #endregion Static Constructor

        #region Private Constructor

        private AuthenticationTypeManager()
        { }

        #endregion Private Constructor

        #region Public Methods

        /// <summary>
        /// Add an AuthenticationType to the database bssed on the given parameters
        /// </summary>
        /// <param name="name">The name to be associated with this authentication type. Cannot be <see langword="null" /></param>
        /// <returns>Returns an <see cref="AuthenticationType" /> object containing the data for the newly added authentication type.</returns>
        public static AuthenticationType AddAuthenticationType(String name)
        {
            // Only the name is checked and passed on; the parameters carry no id.
            if (name == null)
            {
                throw new ArgumentNullException();
            }

            //Apply parameters to dictionary
            var parameters = new Dictionary<String, Object>();
            parameters.Add("name", name);

            //Add and return AuthenticationType to database
            return _this.AddObject(parameters, true);
        }

        /// <summary>
        /// Gets the type from the database based on the authentication type id
        /// </summary>
        /// <param name="id">The id of the desired <see cref="AuthenticationType"/></param>
        /// <returns>Returns an <see cref="AuthenticationType"/> object from the database that matches the id parameter</returns>
        public static AuthenticationType GetAuthenticationTypeById(Int32 id)
        {
            // Uses the same lock as Unload, so a cache search is never mixed with a clear. On a
            // cache miss, First() throws InvalidOperationException if no row has the given id.
            lock (_this.Cache)
            {
                // Return cached authentication type if it exists
                var cached = _this.Cache.FirstOrDefault(it => it.Id == id);
                if (cached != null)
                {
                    return cached;
                }

                //Otherwise execute query and return the AuthenticationType
                return _this.ExecuteCommand("select * from [AuthenticationType] where [id] = {0}", id).First();
            }
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Causes the cache for this entity manager to be cleared
        /// </summary>
        internal static void Unload()
        {
            // After this, every GetAuthenticationTypeById call misses the cache and queries again.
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

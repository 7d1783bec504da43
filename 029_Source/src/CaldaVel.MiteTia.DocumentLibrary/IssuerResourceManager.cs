/*
 * Adds and lists localized issuer names through one shared IssuerResourceManager instance. Rows
 * are keyed by issuer id, so a single query returns all cultures of one issuer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class IssuerResourceManager : EntityManager<IssuerResource>
    {
        #region Static Fields

        private static readonly IssuerResourceManager _this;

        #endregion

        #region Static Constructors

        static IssuerResourceManager()
        {
            _this = new IssuerResourceManager();
        }

        #endregion

        #region Constructors

        private IssuerResourceManager()
        {
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Throws ArgumentNullException if the issuer, the culture or the name is null.
        /// </summary>
        public static IssuerResource AddIssuerResource(Issuer issuer, System.Globalization.CultureInfo culture, string name)
        {
            if (issuer == null || culture == null || name == null)
            {
                throw new ArgumentNullException();
            }

            var parameters = new Dictionary<string, object>();
            // The row's id is the issuer's own id, and the culture's LCID tells the rows of one
            // issuer apart.
            parameters.Add("id", issuer.Id);
            parameters.Add("culture_id", culture.LCID);
            parameters.Add("name", name);

            return _this.AddObject(parameters);
        }       

        /// <summary>
        /// Returns every culture's row for the issuer; Issuer.Resource and
        /// IssuerManager.BuildLangList depend on this.
        /// </summary>
        public static IEnumerable<IssuerResource> GetIssuerResourcesById(int id)
        {
            return _this.ExecuteCommand("select * from [IssuerResource] where [id] = {0}", id);
        }

        internal static void Unload()
        {
            lock (_this.Cache)
            {
                _this.Cache.Clear();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reports caching as enabled to the EntityManager base.
        /// </summary>
        protected override bool CacheEnabled
        {
            get { return true; }
        }

        #endregion
    }
}

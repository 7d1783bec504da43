/*
 * Creates and reads Issuer rows through one shared IssuerManager instance. It also builds the
 * language list from the issuer that has the most IssuerResource rows. Id lookups check the Cache
 * under its lock before they query, and Unload empties the Cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class IssuerManager : EntityManager<Issuer>
    {
        #region Static Fields

        private static readonly IssuerManager _this;

        #endregion

        #region Static Constructors

        static IssuerManager()
        {
            _this = new IssuerManager();
        }

        #endregion

        #region Constructors

        private IssuerManager()
        {
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Only code is required. A null alternateCodes is stored as null, which
        /// Issuer.AlternateCodes reads back as an empty array.
        /// </summary>
        public static Issuer AddIssuer(IssuerType issuerType, string code, string[] alternateCodes, GeographicRegion geographicRegion, bool valid)
        {
            if (code == null)
            {
                throw new ArgumentNullException();
            }

            var parameters = new Dictionary<string, object>();
            parameters.Add("type", issuerType);
            parameters.Add("code", code);
            // Joined with commas so that Issuer.AlternateCodes can split them back apart. A code
            // that itself contains a comma would come back as two codes.
            parameters.Add("alt_codes", alternateCodes != null ? String.Join(",", alternateCodes) : null);
            parameters.Add("geographic_region", geographicRegion);
            parameters.Add("valid", valid);

            return _this.AddObject(parameters, true);
        }

        public static IEnumerable<Issuer> GetAllIssuers()
        {
            return _this.ExecuteCommand("select * from [Issuer]");
        }

        /// <summary>
        /// Runs one resource query for each issuer and one more for the winner, then adds each of
        /// the winner's cultures to LanguageManager. It sets selectedLang last.
        /// </summary>
        public static void BuildLangList(SupportedLanguagesEnum configLang)
        {
            IList<Issuer> issuerList = _this.ExecuteCommand("select * from [Issuer]").ToList();
            IList<IssuerResource> issunerResourceList;
            int maxLang = 0;
            int issuerId = 0;
            // Get language list from Issuer with most supported languages
            for(int i = 0; i < issuerList.Count(); i++)
            {
                Issuer currentIssuer= issuerList[i];
                issunerResourceList = IssuerResourceManager.GetIssuerResourcesById(currentIssuer.Id).ToList();
                // The strict comparison keeps the first issuer among those tied for the most
                // resources. For example, counts 2, 3, 3 for issuers 1, 2 and 3 select issuer 2.
                // With no issuers, issuerId stays 0, and the resources for id 0 are used.
                if(issunerResourceList.Count() > maxLang)
                {
                    maxLang = issunerResourceList.Count();
                    issuerId = currentIssuer.Id;
                }

            }
            issunerResourceList = IssuerResourceManager.GetIssuerResourcesById(issuerId).ToList();
           
            foreach(IssuerResource issuerResource in issunerResourceList)
            {
                LanguageManager.AddLangItem(issuerResource.Culture.Name, issuerResource.Culture.LCID, issuerResource.Culture.DisplayName);
            }
            LanguageManager.selectedLang = configLang;
        }

        public static Issuer GetIssuerById(int id)
        {
            lock (_this.Cache)
            {
                var value = _this.Cache.FirstOrDefault(it => it.Id == id);

                if (value != null)
                {
                    return value;
                }

                // First throws InvalidOperationException when no Issuer row has this id.
                return _this.ExecuteCommand("select * from [Issuer] where [id] = {0}", id).First();
            }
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

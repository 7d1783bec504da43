/*
 * Checks chip files against the hashes held in the security object. One method rehashes a data
 * group's raw bytes and compares the result with the stored hash. The other compares the data
 * group numbers listed in EF.COM with the ones the security object covers.
 */
using Ozone.MRTD.ChipData.LDS;
using Ozone.MRTD.ChipData.LDS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.Common;

namespace Ozone.MRTD.ChipData.PKI.LDSSecurityObject
{
    class LDSVerifier
    {
        LDSSecurityObject _ldsSecurityObject;
        
        public byte[] LDS;
        public List<int> _dataGroupsInLDS = new List<int>();

        public LDSVerifier(byte[] LDS)
        {
            this.LDS = LDS;
            DecodeLDSSecurityObject(LDS);
        }

        private void DecodeLDSSecurityObject(byte[] data)
        {
            if (data == null) return;

            _ldsSecurityObject = new LDSSecurityObject(data);
        }

        /// <summary>
        /// Performs hash verification of the LDS entries. 
        /// </summary>
        /// <param name="datagroup"></param>
        /// <returns></returns>
        public bool VerifyDataGroupIntegrity(Ozone.MRTD.ChipData.LDS.ElementaryFile datagroup, ChipEncodingStandard chipEncoding)
        {
            int dgNumber;

            // The encoding standard picks the tag table, so tag 0x6B is looked up as DG2 for EU
            // chips and as DG11 otherwise.
            if(chipEncoding.Equals(ChipEncodingStandard.EU))
            {
                dgNumber = LDSFile.LookupEUDLDataGroupNumberByTag(datagroup.ElementaryFileTag);
            }
            else
            {
                dgNumber = LDSFile.LookupDataGroupNumberByTag(datagroup.ElementaryFileTag);
            }
            

            // is this datagroup's hash stored in the SOD?
            byte[] computedHash = _ldsSecurityObject.GetDataGroupHash(dgNumber);
            // If no hash is stored for this number, the group cannot be vouched for, so the check
            // fails.
            if (computedHash == null) return false;

            // compute the hash ourselves
            var hash = Hash.Digest(datagroup.FileData, _ldsSecurityObject.DigestAlgorithm);

            // if they don't match, return false
            return hash.SequenceEqual(computedHash);
        }

        public bool CrossCheckComSod(COMFile EF_COM)
        {
            List<int> datagroupsInLDS = _ldsSecurityObject.DataGroups();
            List<int> datagroupsInCOM = EF_COM.DataGroupsPresent;

            // check if there are any differences
            List<int> differencesA = datagroupsInLDS.Except(datagroupsInCOM).ToList(); 
            List<int> differencesB = datagroupsInCOM.Except(datagroupsInLDS).ToList();
            // Takes the symmetric difference of the two lists and drops 96 and 119, the values the
            // ICAO lookup leaves for the COM and SOD tags. For example, SOD {1,2,14} against COM
            // {1,2} leaves {14}, so the cross check fails.
            bool differences = differencesA.Union(differencesB).Where(  g => 
                                                                        g != LDSFile.EF_COM_TAG && 
                                                                        g != LDSFile.EF_SOD_TAG  
                                                                      ).ToList().Any();

            return !differences;
        }
    }
}

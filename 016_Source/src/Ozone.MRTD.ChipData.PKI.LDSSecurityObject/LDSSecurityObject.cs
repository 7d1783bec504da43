/*
 * Decodes the LDS security object into a digest algorithm name and a map from data group number to
 * stored hash. Each top-level ASN.1 object is read as a sequence of version, algorithm identifier
 * and a list of number–hash pairs, and the lookups then read the map.
 */
using Org.BouncyCastle.Asn1;
using System.Collections.Generic;

namespace Ozone.MRTD.ChipData.PKI.LDSSecurityObject
{
    public class LDSSecurityObject
    {
        public string DigestAlgorithm { get; private set; }
        Dictionary<int, byte[]> _dataGroupHashes = new Dictionary<int,byte[]>();

        public LDSSecurityObject(byte[] LDS)
        {
            LDSDecoder(LDS);
        }

        public byte[] GetDataGroupHash(int dataGroup)
        {
            // A data group absent from the security object yields null rather than an exception.
            if (!_dataGroupHashes.ContainsKey(dataGroup)) return null;
            return _dataGroupHashes[dataGroup];
        }

        /// <summary>
        /// Returns a list of all data groups present in the LDS
        /// </summary>
        public List<int> DataGroups()
        {
            // Returns a copy of the keys, so callers can change the list without affecting the
            // map.
            return new List<int>(_dataGroupHashes.Keys);
        }

        private void LDSDecoder(byte[] LDS)
        {
            Asn1InputStream asn1InputStream = new Asn1InputStream(LDS);
            for (Asn1Object asn1Object; (asn1Object = asn1InputStream.ReadObject()) != null; )
            {
                Asn1Sequence values = Asn1Sequence.GetInstance(asn1Object);
                DerInteger version = DerInteger.GetInstance(values[0]);
                Asn1Sequence hashAlg = Asn1Sequence.GetInstance(values[1]);
                DerObjectIdentifier oid = DerObjectIdentifier.GetInstance(hashAlg[0]);

                // The algorithm OID is resolved to BouncyCastle's digest name. A later top-level
                // object would overwrite this value.
                DigestAlgorithm = OIDS.GetAlgorithmName(oid.Id);

                Asn1Sequence dataGroupHash = Asn1Sequence.GetInstance(values[2]);
                for (int i = 0; i < dataGroupHash.Count; i++)
                {
                    Asn1Sequence hash = Asn1Sequence.GetInstance(dataGroupHash[i]);
                    DerInteger dataGroupNumber = DerInteger.GetInstance(hash[0]);
                    DerOctetString hashValue = (DerOctetString)Asn1OctetString.GetInstance(hash[1]);

                    // Dictionary.Add throws ArgumentException if the same data group number
                    // appears twice.
                    _dataGroupHashes.Add(dataGroupNumber.Value.IntValue, hashValue.GetOctets());
                }
            }
        }
    }
}

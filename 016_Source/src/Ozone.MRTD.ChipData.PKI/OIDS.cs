/*
 * Turns a digest algorithm OID into the name that BouncyCastle's CMS code uses, by reading an
 * internal static table through reflection.
 */
using System.Reflection;
using System.Text;
using Org.BouncyCastle.Cms;

namespace Ozone.MRTD.ChipData.PKI
{
    class OIDS
    {
        public static string GetAlgorithmName (int[] OID)
        {
            StringBuilder sb = new StringBuilder();
            // The last component is appended without a trailing dot, so {1,2,3} becomes "1.2.3".
            // At least one element is required.
            int length = OID.Length - 1;
            for (int i = 0; i < length; ++i)
            {
                sb.Append(OID[i]).Append(".");
            }
            sb.Append(OID[length]);

            return GetAlgorithmName(sb.ToString());
        }

        public static string GetAlgorithmName(string OID)
        {
            // This depends on the internal CmsSignedHelper type and its private digestAlgs field
            // existing in the loaded BouncyCastle assembly.
            System.Type cmsConstantType = typeof(CmsSignedData).Assembly.GetType("Org.BouncyCastle.Cms.CmsSignedHelper");
            FieldInfo fiDigestAlgs = cmsConstantType.GetField("digestAlgs", BindingFlags.Static | BindingFlags.NonPublic);
            var digestAlgs = (System.Collections.IDictionary)fiDigestAlgs.GetValue(null);
            return (string)digestAlgs[OID];
        }
    }
}

/*
 * Reports whether a sequence yields no element by asking a fresh enumerator for its first item.
 */
using System.Collections.Generic;

namespace Ozone.MRTD.ChipData.LDS.Utils
{
    public static class EnumerableUtil
    {
        public static bool IsEmpty<T>(this IEnumerable<T> seq)
        {
            return !seq.GetEnumerator().MoveNext();
        }
    }
}

/*
 * Throws CaldaVelException for a path that is not rooted or that contains invalid path characters;
 * an empty string passes unchecked.
 */
using System;
using System.IO;

namespace CaldaVel.Common.Security
{
	public static class PathValidity
	{
        public static void Validate(string path)
		{
            // Only the empty string is exempt. A null path is not rooted, so it is rejected by the
            // next check.
            if (path == String.Empty ) //allows configuration to leave file name empty
            {
                return;
            }

            if (!Path.IsPathRooted(path))
			{
				throw new CaldaVelException("Trying to use non rooted path : {0}", path);
			}

            if (!String.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                throw new CaldaVelException("Trying to use invalid path chars : {0}", path);
            }
		}
	}
}

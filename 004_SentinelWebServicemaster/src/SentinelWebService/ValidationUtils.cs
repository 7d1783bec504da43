using System;
using System.IO;
using System.Linq;

namespace SentinelWebService
{
    /// <summary>
    /// Validation of the values that arrive with the requests of the REST API
    /// </summary>
    public static class ValidationUtils
    {
        /// <summary>
        /// Returns the string without control characters and markup characters, so that it can be handed
        /// on and logged safely. The reader name wildcards (* and ?) stay.
        /// </summary>
        /// <param name="value">the value received from the client</param>
        /// <returns>the cleaned value; an empty string for null</returns>
        public static string GetSafeString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Removes control characters and < > " ' & ; % ` but keeps * and ?, then trims. The
            // trim runs after the removal, so " <a*b> " becomes "a*b".
            return new string(value.Where(c => !char.IsControl(c) && "<>\"'&;%`".IndexOf(c) < 0).ToArray()).Trim();
        }

        /// <summary>
        /// Checks the name of a sample file that a document is to be triggered from.
        /// </summary>
        /// <param name="fileName">the complete file name</param>
        /// <returns>the full path of the file</returns>
        /// <exception cref="ArgumentException">the name is empty or malformed, or no such file exists</exception>
        public static string CleanupSampleFileName(string fileName)
        {
            // Empty and whitespace names fail here, as do names with characters the platform never
            // allows in a path.
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                throw new ArgumentException("Illegal sample file name", nameof(fileName));
            }

            string fullPath;
            try
            {
                // A relative name resolves against the current directory of the service process.
                fullPath = Path.GetFullPath(fileName);
            }
            catch (Exception e) when (e is NotSupportedException || e is PathTooLongException || e is System.Security.SecurityException)
            {
                throw new ArgumentException("Illegal sample file name", nameof(fileName), e);
            }

            // The check runs on the resolved path. A name that points to a directory fails as
            // well, because File.Exists is false for directories.
            if (!File.Exists(fullPath))
            {
                throw new ArgumentException(String.Format("Sample file {0} does not exist", fileName), nameof(fileName));
            }
            return fullPath;
        }
    }
}

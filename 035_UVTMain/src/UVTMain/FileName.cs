/*
 * Picks where an output file goes. PrepareDirectoryAndFilename makes sure the folder exists and,
 * unless told not to, passes the path to NextFileName, which adds a counter so that an existing
 * file is not overwritten.
 */
using System.IO;

namespace UVTMain
{
    public static class FileName
    {
        /// <summary>
        /// Tries "name.ext", then "name(1).ext", "name(2).ext" and so on, until no file has that
        /// path; e.g. if report.csv and report(1).csv exist, the result is report(2).csv.
        /// </summary>
        public static FileInfo NextFileName(string filename)
        {
            int count = 1;
            string directory = Path.GetDirectoryName(filename);
            string pattern = Path.GetFileNameWithoutExtension(filename) + "({0})";
            string extension = Path.GetExtension(filename);

            while (File.Exists(filename))
            {
                filename = Path.Combine(directory, string.Format(pattern, count++) + extension);
            }

            return new FileInfo(filename);
        }

        public static FileInfo PrepareDirectoryAndFilename(string filePath, string fileName, bool doNotSuffix = false)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                // With no file name the call only creates the folder and returns null, so callers
                // must handle a null result.
                return null;
            }

            string fullPath = Path.Combine(filePath, fileName);

            if (Directory.Exists(filePath))
            {
                if (doNotSuffix)
                {
                    return new FileInfo(fullPath);
                }
                return NextFileName(fullPath);
            }

            // A folder that did not exist holds no clashing file, so the counter search is
            // skipped.
            Directory.CreateDirectory(filePath);
            return new FileInfo(fullPath);
        }
    }
}

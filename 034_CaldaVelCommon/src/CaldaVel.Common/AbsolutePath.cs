using System;
using System.IO;
using System.Reflection;
using System.Text;

using Microsoft.Win32;

namespace CaldaVel.Common
{
	/// <summary>
	/// Utility class providing support for resolving paths to absolute paths.
	/// </summary>
	public class AbsolutePath
	{
        private const char environmentVariableDelimiter = '%';
        private const char specialFolderStartDelimiter = '[';
        private const char specialFolderEndDelimiter = ']';
        /// <summary>
        /// ']' is included so a closing bracket without an opening one is found and rejected.
        /// </summary>
        private static char[] delimiters = { environmentVariableDelimiter, specialFolderStartDelimiter, specialFolderEndDelimiter };

        /// <summary>
        /// Resolves a relative path to an absolute path within the context of an absolute path base.
        /// </summary>
        /// <remarks>
        /// This method resolves a relative path to an absolute path using an algorithm similar to how the URI class
        /// resolves a relative URI to an absolute URI.
        /// 
        /// In addition the the relativePath is returned if it is already an absolute path.
        /// For example, if the basePath is "c:\fooBar\Whatever.dll" and the relativePath is "..\MyOtherDll.dll" the
        /// resulting absolute path would be "c:\MyOtherDll.dll".  However, if the relativePath were absolute, say "ZZ:\TestDir\Blah.txt" the
        /// result would still be "ZZ:\TestDir\Blah.txt".
        /// 
        /// If an absolute path is desired (for example an entirely relative pathName to a file being resolved according
        /// to the application folder), use the GetAbsolutePath(string) overload.
        /// </remarks>
        public static string GetAbsolutePath(string basePath, string relativePath)
        {
            // A rooted path is returned unchanged and the base is ignored. On Windows, a path
            // starting with a separator counts as rooted.
            if (!Path.IsPathRooted(relativePath))
            {
                if (basePath == null)
                {
                    throw new CaldaVelException("AbsolutePath:  Cannot resolve relative path '{0}' with no base path", relativePath);
                }
                string path = relativePath;

                // Only leading "..\" segments are consumed, each dropping the last '\' component
                // of the base. Example: base "c:\app\bin" with "..\cfg\x.xml" gives
                // "c:\app\cfg\x.xml".
                while (path.StartsWith(@"..\"))
                {
                    // When the base has no '\' left, LastIndexOf returns -1 and Substring throws
                    // ArgumentOutOfRangeException.
                    basePath = basePath.Substring(0, basePath.LastIndexOf('\\'));
                    path = path.Substring(3);
                }

                path = Path.Combine(basePath, path);
                return path;
            }
            else
            {
                return relativePath;
            }
        }




		/// <summary>
		/// Returns the absolute path for an entirely relative path pathname based on the location of the entry assembly of the current AppDomain.
		/// </summary>
		/// <remarks>
		/// This method should only be used if you are relatively certain that the target path is a pathname.  This method will return relative directory names as-is.
		/// Relative directory names should be resolved using one of the other methods.
		/// </remarks>
		public static string GetAbsolutePath(string relativePath)
        {
            Assembly tempAssy = Assembly.GetEntryAssembly();
            // The entry assembly can be null, for example under a host without a managed entry
            // point. This library's own assembly is used instead.
            if (tempAssy == null)
            {
                tempAssy = Assembly.GetExecutingAssembly();
            }
            string basePath = tempAssy != null ?  Path.GetDirectoryName(tempAssy.Location) : null;

			// Variables are expanded before the rooted check. A path like "%X%\file", whose
			// variable expands to an absolute path, is therefore returned without a base.
			relativePath = ResolvePathVariables(relativePath);

            return GetAbsolutePath(basePath, relativePath);
        }

		/// <summary>
		/// Indicates whether the supplied path represents an absolute path
		/// </summary>
		/// <param name="path"> The path strip to evaluate as relative or absolute </param>
		/// <remarks> Currently, this method simply determines if the path is a root, so UNC paths (which are not rooted) will register as relative paths.  This
		/// method will eventually need to be expanded to handle UNC paths and possible environment variables in the root. </remarks>
		public static bool IsAbsolutePath(string path)
		{
			return Path.IsPathRooted(path);
		}

		private static string ResolvePathVariables(string path)
		{
			StringBuilder sb = new StringBuilder();
			int start = 0;
			while (true)
			{
				int delim = path.IndexOfAny(delimiters, start);
				if (delim < 0)
				{
					sb.Append(path.Substring(start));
					break;
				}
				else
				{
					if (delim > start)
					{
						sb.Append(path.Substring(start, delim - start));
					}
					char endChar = '\0';
					switch(path[delim])
					{
						case environmentVariableDelimiter:
							endChar = environmentVariableDelimiter;
							break;
						case specialFolderStartDelimiter:
							endChar = specialFolderEndDelimiter;
							break;
						// A ']' met before any '[' is rejected here.
						default:
							throw new CaldaVelException("AbsolutePath:  Unexpected character found at position {0} in path '{1}'", delim, path);
					}

					// Tokens do not nest. The first matching end character closes the token.
					int end = path.IndexOf(endChar, delim + 1);
					if (end < 0)
					{
						throw new CaldaVelException("AbsolutePath:  No end delimiter found for starting delimiter at position {0} in path '{1}'", delim, path);
					}
					string key = path.Substring(delim + 1, end - delim - 1);
					string val = null;
					switch(path[delim])
					{
						case environmentVariableDelimiter:
							val = Environment.GetEnvironmentVariable(key);
							if (val == null)
							{
								throw new CaldaVelException("AbsolutePath:  Environment variable '{0}' not found in path '{1}'", key, path);
							}
							break;
						case specialFolderStartDelimiter:
							try
							{
								int registrySlash = key.LastIndexOf('\\');	// registry paths use '\' on every system
								// A key with a '\' is read as a registry key path plus a value
								// name after the last '\'. Example:
								// "[HKEY_LOCAL_MACHINE\SOFTWARE\X\Dir]" reads value "Dir" of key
								// "HKEY_LOCAL_MACHINE\SOFTWARE\X". Missing or non-string values
								// give null and are rejected.
								if (registrySlash >= 0)
								{
									string registryKeyPath = key.Substring(0, registrySlash);
									string registryValueName = key.Substring(registrySlash + 1);
									val = Registry.GetValue(registryKeyPath, registryValueName, null) as string;
									if (val == null)
									{
										throw new CaldaVelException("AbsolutePath:  Registry value '{0}' not found in '{1}'", registryValueName, registryKeyPath);
									}
								}
								else
								{
									// Otherwise the key must be an Environment.SpecialFolder
									// member name, such as "[ProgramFiles]". Enum.Parse throws for
									// unknown names.
									val = Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), key));
									if (val == null)
									{
										throw new CaldaVelException("AbsolutePath:  Special folder '{0}' not found in path '{1}'", key, path);
									}
								}
							}
							catch(Exception ex)
							{
								// Every failure in this block, including the exceptions thrown
								// inside it, is rewrapped with the key and the path.
								throw new CaldaVelException(ex, "AbsolutePath:  Cannot resolve special folder '{0}' in path '{1}'", key, path);
							}
							break;
						default:
							throw new CaldaVelException("AbsolutePath:  Unexpected character found at position {0} in path '{1}'", delim, path);
					}
					sb.Append(val);
					// Exactly one separator is kept between the value and the rest of the path.
					// Example: "C:\Data" before "x" gives "C:\Data\x", and "C:\Data\" before "\x"
					// gives "C:\Data\x". Nothing is added when the token ends the path.
					if (val.Length > 0)
					{
						if (val[val.Length - 1] != Path.DirectorySeparatorChar)
						{
							// add a trailing slash if there is not one already and one was
							// not put in manually
							if (path.Length > end + 1
								&& path[end + 1] != Path.DirectorySeparatorChar)
							{
								sb.Append(Path.DirectorySeparatorChar);
							}
						}
						else
						{
							// remove a slash if one is already there since the next
							// part of the path starts with a slash (will still leave
							// one slash remaining)
							if (path.Length > end + 1
								&& path[end + 1] == Path.DirectorySeparatorChar)
							{
								// This drops the value's own trailing separator. The separator in
								// the path is copied on the next pass.
								sb.Remove(sb.Length - 1, 1);
							}
						}
					}
					start = end + 1;
				}
			}
			
			return sb.ToString();
		}
	}
}

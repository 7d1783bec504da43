using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Reflection;
using System.Diagnostics;
using System.IO;

namespace Calrefen.EPass
{
   /// <summary>
   /// Contains code and defines to preload the dlls for ePassApi2Native.dll
   /// </summary>
   class EPassNativeResources
   {
      #region DLL Import wrappers
      /// <summary>
      /// Loading a dll by full path makes its module part of the process, so a later import by the
      /// bare name resolves to it.
      /// </summary>
      [DllImport("kernel32", CharSet = CharSet.Unicode)]
      private static extern IntPtr LoadLibrary(String lpLibFileName);
      #endregion

      #region Constants
      public const string __NATIVE_DLL_NAME__ = "ePassApi2Native.dll";
      /// <summary>
      /// Used as the prefix of the extraction directory name.
      /// </summary>
      public const string __NATIVE_MODULE_NAME__ = "ePassApi2";
      #endregion
      #region Private Helper Classes
      /// <summary>
      /// None marks lines that are skipped.
      /// </summary>
      private enum LoadingType { None = 0, Load, Save }
      /// <summary>
      /// x86 and x64 are compared to the platform string through ToString, so these names must
      /// match "x86" and "x64" exactly.
      /// </summary>
      private enum Platform { All = 0, x86, x64 }

      /// <summary>
      /// One line of the loading index, with the fields file name;platform;subdir;load or
      /// other;unpacked name.
      /// </summary>
      private class LoadingItem
      {
         /// <summary>
         /// Constructs a LoadingItem from the csv file entry.
         /// </summary>
         /// <param name="line"></param>
         public LoadingItem(string line)
         {
            this.Type = LoadingType.None;
            string[] param = line.Split(';');

            // Lines with fewer than five fields, including empty lines, keep the None type and are
            // skipped.
            if (param.Length > 4)
            {
               this.Filename = param[0];
               // Any value other than "x86" or "x64", including an empty one, applies to every
               // platform.
               if (param[1] == "x86")
                  this.Platform = Platform.x86;
               else if (param[1] == "x64")
                  this.Platform = Platform.x64;
               else
                  this.Platform = Platform.All;

               this.SubDir = param[2];
               this.unpackedName = param[4];
               // Any value other than "load" only extracts the file.
               if (param[3] == "load")
                  this.Type = LoadingType.Load;
               else
                  this.Type = LoadingType.Save;
            }
         }

         public string Filename { get; private set; }
         public LoadingType Type { get; private set; }
         public Platform Platform { get; private set; }
         public string SubDir { get; private set; }
         /// <summary>
         /// This is the file name of the file after unpacking. This can be different from 
         /// the original filename.
         /// </summary>
         public string unpackedName { get; private set; }

         public bool checkPlatform(string platform)
         {
            if (this.Platform == Platform.All)
               return true;
            else
               return this.Platform.ToString() == platform;
         }
      }
      #endregion

      #region Public Methods
      /// <summary>
      /// Uncompresses the ePassApi2Native.dll and all required dlls and preloads them in the
      /// correct order.
      /// </summary>
      internal static void LoadDll()
      {
         // Errors are written to the event log and not rethrown. Loading stops at the failing
         // entry, and the entries after it are neither extracted nor loaded.
         try
         {
            // We will store the dlls in the user tmp folder. This should be safe and should
            // already exist.
            string tempPath = Path.GetTempPath();
            // A pointer size of 8 means a 64-bit process. The folder is named
            // ePassApi2.<platform>.<assembly version>, so different bitnesses and versions never
            // share extracted files.
            string platform;
            // check the bitness
            if (IntPtr.Size == 8)
               platform = "x64";
            else
               platform = "x86";

            // extract the assembly version
            string assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Create the directory name we'll store the dlls in
            string dirName = String.Format(__NATIVE_MODULE_NAME__ + ".{0}.{1}", platform, assemblyVersion);

            // and build the full path name
            string dirPath = Path.Combine(tempPath, dirName);

            // create the directory if it doesn't exist
            if (!Directory.Exists(dirPath))
               Directory.CreateDirectory(dirPath);

            // Entries are handled in file order, so a dll must be listed after the dlls it depends
            // on.
            parseLoadingIndex(platform, dirPath);
         }
         catch (Exception ex)
         {
            EventLog.WriteEntry("ePassApi2Net", "Error while loading native dlls: " + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace, EventLogEntryType.Error);
         }
      }

      #endregion
      #region Private Methods
      private static void parseLoadingIndex(string platform, string dirName)
      {
         // read in the loading index
         string resourceName = "Calrefen.EPass.Resources.LoadingIndex.csv";
          // The resource name must match the embedded index exactly. A null stream makes the
          // reader throw, and the error ends up in the log.
          using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
          {
              StreamReader reader = new StreamReader(stream);
              // Save entries are extracted but never loaded. A Load entry is loaded right after
              // its extraction.
              while (!reader.EndOfStream)
              {
                  // parse the line
                  LoadingItem item = new LoadingItem(reader.ReadLine());
                  // check if we use this file on this platform
                  if (item.Type != LoadingType.None && item.checkPlatform(platform))
                  {
                      // if so, save the file in the temp folder
                      string path = unpackEmbeddedFile(platform, dirName, item.Filename, item.SubDir, item.unpackedName);
                      // preload the dll
                      if (item.Type == LoadingType.Load && !String.IsNullOrEmpty(path))
                          preLoadLibrary(path);
                  }
              }
          }
      }

      /// <summary>
      /// Preloads a unmanaged dll.
      /// </summary>
      /// <param name="dllPath">Absolute path to the dll.</param>
      private static void preLoadLibrary(string dllPath)
      {
         // Loads a module from an absolute path.
         LoadLibrary(dllPath);
      }

      /// <summary>
      /// Extracts an embedded file to the disk and performs integrity checks on the dll.
      /// </summary>
      /// <param name="platform">Platform that the target machine uses. This defines the subdirectory where the dll is taken from in the package.</param>
      /// <param name="path">Target path, absolute.</param>
      /// <param name="filename">Source filename.</param>
      /// <param name="subDir">Sub dir in the package runtimes folder where the dll is taken from.</param>
      /// <param name="unpackedFileName">File name for the newly created dll in the target path.</param>
      /// <returns></returns>
      private static string unpackEmbeddedFile(string platform, string path, string filename, string subDir = null, string unpackedFileName = null)
      {
         // if no unpackedFileName is set, use the original file name
         if (String.IsNullOrEmpty(unpackedFileName))
            unpackedFileName = filename;

         // start building the resource name
         string resourcename = "Calrefen.EPass.Resources." + platform + ".";

         // subDir becomes a folder on disk and a dot-separated part of the resource name. For
         // example, subDir "a" and file "b.dll" on x64 read resource
         // Calrefen.EPass.Resources.x64.a.b.dll and write <path>\a\b.dll.
         if (!String.IsNullOrEmpty(subDir))
         {
            // points into a subdirectory
            unpackedFileName = subDir + '\\' + unpackedFileName;
            resourcename += subDir + ".";
         }

         // resource names are *.* instead of *\*, so fix that
         resourcename += filename;

         // determine target path
         string targetPath = System.IO.Path.Combine(path, unpackedFileName);

         // make sure the target directory exists
         Directory.CreateDirectory(Path.GetDirectoryName(targetPath));

         // hash string
         string hashCheck = "";

         // First we calculate the hash of the embedded file. Later we compare it to the hash
         // of our unpacked file
         using (Stream fileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcename))
         {
            // A missing resource aborts the whole loading loop through the catch in LoadDll.
            if (fileStream == null)
               throw new Exception("Internal Resources Error");
            // The hash is kept as uppercase hex without dashes, 64 characters for SHA-256, so it
            // compares directly with the hash of the file on disk.
            using (var bs = new BufferedStream(fileStream, 120000))
            {
               SHA256Managed sha = new SHA256Managed();
               hashCheck = BitConverter.ToString(sha.ComputeHash(bs)).Replace("-", string.Empty);
            }
         }

         // Opened a second time because hashing consumed the first stream.
         using (Stream fileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcename))
         {
            // File.Create overwrites an existing file. It fails when the file is in use, for
            // example when another process has it loaded, and then the copy on disk must hash the
            // same as the resource.
            try
            {
               // Open the target path and create the file
               using (var file = System.IO.File.Create(targetPath))
               {
                  byte[] buffer = new byte[4096];
                  while (true)
                  {
                     int read = fileStream.Read(buffer, 0, 4096);
                     // Read returns zero only at the end of the stream.
                     if (read < 1)
                        break;
                     file.Write(buffer, 0, read);
                  }
               }
            }
            catch
            {
               // an exception is caught if the file is already saved on the disk. In this
               // case we check if it's unchanged and checks the hash sum
               using (var fs = File.OpenRead(targetPath))
               {
                  using (var bs = new BufferedStream(fs, 1200000))
                  {
                     SHA256Managed shaOnDisk = new SHA256Managed();
                     // calculate the hash. if it matches the "correct" hash calculated above
                     // then we are okay
                     string hashOnDisk = BitConverter.ToString(shaOnDisk.ComputeHash(bs)).Replace("-", string.Empty);
                     // A mismatch throws, which stops loading of this and every later entry.
                     if (!hashOnDisk.Equals(hashCheck))
                        throw new IOException("Failed loading library " + targetPath + ". Consistency check failed.");
                  }
               }
            }
         }
         // The path is also returned when an existing, matching file was kept.
         return targetPath;
      }
      #endregion
   }
}

using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;

using CaldaVel.Common.Threading;
using CaldaVel.Common.Diagnostics;

namespace CaldaVel.Common
{
	/// <summary>
	/// Class that supports MiteTia logging
	/// </summary>
	/// <remarks>
	/// This class supports logging and is intended for use by MiteTia Client applications.
	/// </remarks>
	public class Log
	{
		#region Data Members
		
		static private DebugLogFile m_LogFile = new DebugLogFile();
		static private string m_LogFilenameBase = string.Empty;
		static private DateTime m_LogFilenameDate = DateTime.MinValue;
		/// <summary>
		/// Debug and Internal are off by default until Filter is changed.
		/// </summary>
		static private Category m_EnabledCategoryFilter = defaultEnabledCategoryFilter;
		static	private Type m_LogType = typeof(Log);
		static private Type m_CaldaVelExceptionType = typeof(CaldaVelException);
		static private Type m_CaldaVelLibraryExceptionType = typeof(CaldaVelLibraryException);
		/// <summary>
		/// AssemblyQualifiedName has the form "Type, Assembly, Version=..., ...". Splitting on ", "
		/// puts the simple assembly name at index 1.
		/// </summary>
		static private string[] m_StringSeparators = new string[] {", "};
		static private readonly string m_RegistryKey = @"SOFTWARE\CaldaVel\MiteTia Professional";
		static private readonly string m_InternalLogging = "InternalLoggingEnabled";
		static private Hashtable m_SuppressedThreads = new Hashtable();
		/// <summary>
		/// This holds the product of the suppressed thread IDs, and 1 means none. It only filters
		/// lookups, while m_SuppressedThreads decides. Example: threads 3 and 5 give 15. Thread 7
		/// skips the lock (15 % 7 != 0); thread 5 and also thread 15 go to the table.
		/// </summary>
		static private long m_SuppressedThreadHash = 1;
		static private object m_RolloverLock = new object();
		static private bool? m_IsInternalEnabled = null;

		#endregion Data Members


		#region Data Members - Log Maintenance
		
		// Log maintenance settings
		public delegate void LogEventHandler(object sender, LogEventArgs e);
		public static event LogEventHandler LogEvent;

		[Flags]
		public enum Category
		{
			/// <summary>
			/// These are flag bits. The aliases share the bits of their targets, and All (-1) sets
			/// every bit.
			/// </summary>
			None		= 0,
			Error		= 1,
			Warning		= 2,
			Info		= 4,
			Information	= Info,
			Debug		= 8,
			Device		= 16,
			Internal	= 32,
			Critical	= Error,
			CallError	= Error,
			CallWarning	= Warning,
			CallInfo	= Info,
			CallDebug	= Debug,
			CallInternal	= Internal,
            All         = -1,
		}

		// Enabled categories defaults
		const Category defaultEnabledCategoryFilter = (Category.Error |
														Category.Warning |
														Category.Info);
		/// <summary>
		/// With a retention of 0 days, PurgeLogs deletes nothing.
		/// </summary>
		const int defaultRetentionDays = 0;

		static int m_RetentionDays = defaultRetentionDays;
		static int m_MaxLength = 0; // default 0 ==> no rollover based on file size
		static bool	m_WriteErrorsToSystemEventLog = false;

		#endregion Data Members - Log Maintenance


		#region Constructor

		private Log()
		{
		}

		#endregion Constructor


		#region Public Properties - Log Maintenance

		/// <summary>
		/// Categories to be logged
		/// </summary>
		static public Category Filter
		{
			get { return m_EnabledCategoryFilter; }
			set { m_EnabledCategoryFilter = value; }
		}


		/// <summary>
		/// Number of days to retain old logs
		/// </summary>
		static public int RetentionDays
		{
			get { return m_RetentionDays; }
			set { m_RetentionDays = value; }
		}

		/// <summary>
		/// The name of the current log file
		/// </summary>
		static public string Filename
		{
			get { return m_LogFile.Filename; }
		}


		/// <summary>
		/// Whether the log output should be encrypted.
		/// </summary>
		static public bool Encrypted
		{
			get { return m_LogFile.Encrypted; }
			set {  m_LogFile.Encrypted = value; }
		}

		/// <remarks>
		/// The maximum log file size in Megabytes (1,048,576 bytes each).  If this value is
		/// greater than zero, log rollover based on file size is enabled.
		/// The default value is zero (0).
		/// </remarks>
		static public int MaxLength
		{
			get { return m_MaxLength; }
			set
			{
				// The range 0 through 2000 is inclusive. 2000 MB is 2,097,152,000 bytes, which
				// still fits the int product used for the rollover check.
				if (value < 0 || value > 2000)
				{
					throw new ArgumentException("The value specified must be greater than or equal to zero and less than 2000.");
				}
				m_MaxLength = value;
			}
		}

		/// <summary>
		/// Whether calls to the Error method should also log the event to the Windows Application event log
		/// </summary>
		static public bool WriteErrorsToSystemEventLog
		{
			get { return m_WriteErrorsToSystemEventLog; }
			set { m_WriteErrorsToSystemEventLog = value; }
		}

		#endregion Public Properties - Log Maintenance


		#region Methods - Log Maintenance

		/// <summary>
		/// Opens and truncates (clears) the log file.
		/// </summary>
		/// <param name="filename">
		/// The name for the log file.  May be a fully qualified path or a simple name.  When this path
		/// contains a token in braces {} it is interpreted as a format template for string generation.
		/// 
		/// Examples:
		/// "D:\Logs\Debug Log.txt" - opens a log file at the specified absolute path
		/// "Debug Log {0:yyyyMMdd}.txt" - generates a log name in the current directory based on the current date
		/// "Debug Log {1}.txt" - generates a log name in the current directory based on the current machine name
		/// </param>
		/// <seealso cref="Filename"/>
		/// <seealso cref="Close"/>
		static public void Open(string filename)
		{
			Open(filename, true);
		}


		/// <summary>
		/// Opens a log file.
		/// </summary>
		/// <param name="filename">
		/// The name for the log file.  May be a fully qualified path or a simple name.  When this path
		/// contains a token in braces {} it is interpreted as a format template for string generation.
		/// 
		/// Examples:
		/// "D:\Logs\Debug Log.txt" - opens a log file at the specified absolute path
		/// "Debug Log {0:yyyyMMdd}.txt" - generates a log name in the current directory based on the current date
		/// "Debug Log {1}.txt" - generates a log name in the current directory based on the current machine name
		/// </param>
		/// <param name="truncate">
		/// True indicates whether the log should be truncated (cleared) upon opening.
		/// </param>
		/// <seealso cref="Filename"/>
		/// <seealso cref="Close"/>
		static public void Open(string filename, bool truncate)
		{
			if (m_LogFile.IsOpen)
			{
				throw new CaldaVelException("Log [{0}] is already open", m_LogFile.Filename);
			}

            // Set the filename base
            filename = AbsolutePath.GetAbsolutePath(filename);

            // The base keeps its {…} templates so each rollover can build a new name from it. '%'
            // and '[' tokens have already been resolved by AbsolutePath.
            string filenameBase = filename;
			filename = GenerateFilename(filenameBase);

			// If the directory does not exist, create it.
			string folder = Path.GetDirectoryName(filename);
			if (null != folder && folder.Length > 0 && !Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}

			// The mask turns each {…} into '*', so old dated or per-machine logs match. Purging
			// runs before the open and may delete the file about to be opened when it is older
			// than the cutoff.
			PurgeLogs(GenerateFilenameMask(filenameBase));

			// If we fail to create the file then we tack on the
			// index of trying to create it.
			string origFilename = filename;
			// There are up to 100 attempts. Attempt 1 uses the generated name, and attempts 2 to
			// 100 use suffixes _1 to _99. The 100th failure rethrows.
			for (int index = 1; index <= 100; index++)
			{
				try
				{
					m_LogFile.Open(filename, truncate);
				}
				catch(Exception)
				{
					if (index == 100)
					{
						throw;
					}
					// Suffixes are built from origFilename so they do not stack. Example: "Debug
					// Log.txt" becomes "Debug Log_3.txt", not "Debug Log_1_2_3.txt".
					filename = string.Format( CultureInfo.InvariantCulture,
											  "{0}_{1}{2}",
											  Path.Combine(Path.GetDirectoryName(origFilename), Path.GetFileNameWithoutExtension(origFilename)),
											  index,
											  Path.GetExtension(origFilename) );
					continue;
				}

				break;
			}

			// The base and date are set only after a successful open. LogMessage uses them to
			// decide and name rollovers.
			m_LogFilenameBase = filenameBase;
			m_LogFilenameDate = DateTime.Now;
		}


		/// <summary>
		/// Appends a trailer to the log file and closes the file.
		/// </summary>
		/// <seealso cref="Open(string)"/>
		/// <seealso cref="Open(string, bool)"/>
		static public void Close()
		{
			m_LogFile.Close();
			m_LogFilenameBase = string.Empty;
			m_LogFilenameDate = DateTime.Now;
		}


		/// <summary>
		/// Clears the current log file.
		/// </summary>
		/// <remarks>
		/// The log file must already be open when this method is called.
		/// </remarks>
		static public void Truncate()
		{
			m_LogFile.Truncate();
		}

		/// <summary>
		/// Ignores log entries originating from the current thread, except for the enabled categories.
		/// </summary>
		/// <remarks>
		/// This method stops handling of log entries which originate from the current thread, other than
		/// those in <paramref name="enabledFilter"/>, until <see cref="ResumeAllCategories"/> is called.
		/// 
		/// This may be useful to suppress log entries which are known to block or produce excessive log entries
		/// on certain threads.
		/// </remarks>
		static public void SuppressAllCategoriesExcept(Category enabledFilter)
		{
			int threadID = ThreadWrapper.ThreadID;
			// This line is written before the thread's mask is set, so the new mask does not
			// filter it.
			Debug("Logging supressed for current thread [{0}] [{1}].  Categories still enabled=[{2}])", threadID, Thread.CurrentThread.Name, enabledFilter );

			lock (m_SuppressedThreads)
			{
				// Add the thread ID to the fast-access hash once; zero means every thread is looked up
				if (!m_SuppressedThreads.Contains(threadID))
				{
					try
					{
						// After an overflow the hash is 0 and stays 0, because multiplying or
						// dividing 0 keeps it 0. From then on every check goes to the table.
						m_SuppressedThreadHash = checked(m_SuppressedThreadHash * threadID);
					}
					catch (OverflowException)
					{
						m_SuppressedThreadHash = 0;
					}
				}

				// Add the thread to the suppression hashtable (whether or not it is actually there)
				m_SuppressedThreads[threadID] = enabledFilter;
			}
		}


		/// <summary>
		/// Resumes all logging on the current thread if logging has been suppressed using <see cref="SuppressAllCategoriesExcept "/>.
		/// </summary>
		/// <remarks>
		/// It is not necessary to call this method after any particular number of calls to <see cref="SuppressAllCategoriesExcept"/>.
		/// </remarks>
		static public void ResumeAllCategories()
		{
			int threadID = ThreadWrapper.ThreadID;

			lock (m_SuppressedThreads)
			{
				// Remove the thread from the suppression hashtable and fast-access hash
				if (m_SuppressedThreads.Contains(threadID))
				{
					m_SuppressedThreads.Remove(threadID);
					// The division removes this thread's factor exactly. Example: 15 / 5 = 3.
					m_SuppressedThreadHash /= threadID;
				}
			}

			// This is written after removal, so only the global filter applies to it.
			Debug("Logging resumed for thread {0} [{1}]", threadID, Thread.CurrentThread.Name);
		}

		/// <summary>
		/// Indicates whether the current thread has logging suppressed.
		/// </summary>
		static public bool IsSupressed
		{
			get
			{
				bool result = false;

				int threadID = ThreadWrapper.ThreadID;

				// This fast access hash is used in the rare case where only one of the threads has been suppressed,
				// that way we can avoid locking the Hashtable at all times
				if (m_SuppressedThreadHash % threadID == 0)
				{
					lock (m_SuppressedThreads)
					{
						// Divisibility can give false positives, so the table is the authority. A
						// missing thread yields null, not a Category.
						object o = m_SuppressedThreads[threadID];
                        if ( o is Category)
                        {
                            result = true;
                        }
                    }
				}

				return result;
			}
		}

		#endregion Methods - Log Maintenance



		#region Methods - Internal Logging

		static private bool DevInternalLoggingEnabled
		{
			get
			{
				try
				{
					int enabled = 0;

					// The key/value exist is in the registry.
					using(RegistryKey key = Registry.LocalMachine.OpenSubKey(m_RegistryKey))
					{
						if (null != key)
						{
							object val = key.GetValue(m_InternalLogging);
							// Convert.ToInt32(null) is 0, so a missing value counts as off.
							enabled = Convert.ToInt32(val);
						}
					}
					// Both the registry value and the license feature must be on. Any exception,
					// including one from the license check, yields false.
					return 0 != enabled && SoftwareLicense.GetIsFeatureOptionEnabled("Dev_InternalLoggingEnabled");
				}
				catch
				{
				}
				return false;
			}
		}

		#endregion Methods - Internal Logging

		#region Methods - Log Entries

		/// <summary>
		/// Adds an exception to the log.
		/// </summary>
		/// <param name="e">The exception which should be appended to the log.  The exception's stack trace is also included in the log output.</param>
		/// <remarks>
		/// This method is used to log Errors (category = Error).
		/// Error events are logged to both the System Event Log (<see cref="WriteErrorsToSystemEventLog"/>) and to the
		/// MiteTia log file (<see cref="Filename"/>)
		/// </remarks>
		static public void Error(Exception e)
		{
			if (IsCategoryEnabled(Category.Error))
			{
				LogException(Category.Error, e);
			}
		}


		/// <summary>
		/// Adds an error to the log.
		/// </summary>
		/// <param name="e">The exception which should be appended to the log.  The exception's stack trace is also included in the log output.</param>
		/// <param name="message">Additional information to include in the output.</param>
		/// <remarks>
		/// This method is used to log Errors (category = Error).
		/// Error events are logged to both the System Event Log (<see cref="WriteErrorsToSystemEventLog"/>) and to the
		/// MiteTia log file (<see cref="Filename"/>)
		/// </remarks>
		static public void Error(Exception e, string message)
		{
			if (IsCategoryEnabled(Category.Error))
			{
				LogExceptionMessage(Category.Error, e, message);
			}
		}


		/// <summary>
		/// Adds a formatted error message to the log.
		/// </summary>
		/// <param name="e">The exception which should be appended to the log.  The exception's stack trace is also included in the log output.</param>
		/// <param name="format">The format of the message.</param>
		/// <param name="o">One or more objects required by the format string.</param>
		/// <remarks>
		/// This method is used to log Errors (category = Error).
		/// </remarks>
		/// <example>
		/// Log.Error(e, "Processing failed for input file name [{0}]", fileName);
		/// </example>
		static public void Error(Exception e, string format, params Object[] o)
		{
			if (IsCategoryEnabled(Category.Error))
			{
				LogExceptionFormattedMessage(Category.Error, e, format, o);
			}
		}


		/// <summary>
		/// Adds an error message to the log.
		/// </summary>
		/// <param name="message">The message text to add.</param>
		/// <remarks>
		/// This method is used to log Errors (category = Error).
		/// </remarks>
		static public void Error(string message)
		{
			if (IsCategoryEnabled(Category.Error))
			{
				LogMessage(Category.Error, message);
			}
		}


		/// <summary>
		/// Adds a formatted error message to the log.
		/// </summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="o">One or more objects required by the format string.</param>
		/// <remarks>
		/// This method is used to log Errors (category = Error).
		/// </remarks>
		/// <example>
		/// Log.Error("Processing failed for input file name [{0}]", fileName);
		/// </example>
		static public void Error(string format, params Object[] o)
		{
			if (IsCategoryEnabled(Category.Error))
			{
				LogFormattedMessage(Category.Error, format, o);
			}
		}


		/// <summary>
		/// Adds an exception to the log.
		/// </summary>
		/// <param name="e">The exception which should be appended to the log.  The exception's stack trace is also included in the log output.</param>
		/// <remarks>
		/// This method is used to log Warnings (category = Warning).
		/// </remarks>
		static public void Warning(Exception e)
		{
			if (IsCategoryEnabled(Category.Warning))
			{
				LogException(Category.Warning, e);
			}
		}


		/// <summary>
		/// Adds an exception message to the log.
		/// </summary>
		/// <param name="e">The exception which should be appended to the log.  The exception's stack trace is also included in the log output.</param>
		/// <param name="message">Additional information to include in the output.</param>
		/// <remarks>
		/// This method is used to log Warnings (category = Warning).
		/// </remarks>
		static public void Warning(Exception e, string message)
		{
			if (IsCategoryEnabled(Category.Warning))
			{
				LogExceptionMessage(Category.Warning, e, message);
			}
		}


		/// <summary>
		/// Adds a formatted message to the log.
		/// </summary>
		/// <param name="e">The exception which should be appended to the log.  The exception's stack trace is also included in the log output.</param>
		/// <param name="format">The format of the message.</param>
		/// <param name="o">One or more objects required by the format string.</param>
		/// <remarks>
		/// This method is used to log Warnings (category = Warning).
		/// </remarks>
		/// <example>
		/// Log.Warning(e, "Failed to connect to [{0}:{1}]", server, port);
		/// </example>
		static public void Warning(Exception e, string format, params Object[] o)
		{
			if (IsCategoryEnabled(Category.Warning))
			{
				LogExceptionFormattedMessage(Category.Warning, e, format, o);
			}
		}

		/// <summary>
		/// Adds a warning message to the log.
		/// </summary>
		/// <param name="message">The message text to add.</param>
		/// <remarks>
		/// This method is used to log Warnings (category = Warning).
		/// </remarks>
		static public void Warning(string message)
		{
			if (IsCategoryEnabled(Category.Warning))
			{
				LogMessage(Category.Warning, message);
			}
		}


		/// <summary>
		/// Adds a formatted warning message to the log.
		/// </summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="o">One or more objects required by the format string.</param>
		/// <remarks>
		/// This method is used to log Warnings (category = Warning).
		/// </remarks>
		/// <example>
		/// Log.Warning("Failed to process [{0}] [{1}]", fileName, reviewDate);
		/// </example>
		static public void Warning(string format, params Object[] o)
		{
			if (IsCategoryEnabled(Category.Warning))
			{
				LogFormattedMessage(Category.Warning, format, o);
			}
		}


		/// <summary>
		/// Adds an information message to the log.
		/// </summary>
		/// <param name="message">The message text to add.</param>
		/// <remarks>
		/// This method is used to log general information messages (category = Info).
		/// </remarks>
		static public void Info(string message)
		{
			if (IsCategoryEnabled(Category.Info))
			{
				LogMessage(Category.Info, message);
			}
		}


		/// <summary>
		/// Adds a formatted information message to the log.
		/// </summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="o">One or more objects required by the format string.</param>
		/// <remarks>
		/// This method is used to log general information messages (category = Info).
		/// </remarks>
		/// <example>
		/// Log.Info("Processing [{0}]", fileName, reviewDate);
		/// </example>
		static public void Info(string format, params Object[] o)
		{
			if (IsCategoryEnabled(Category.Info))
			{
				LogFormattedMessage(Category.Info, format, o);
			}
		}


		/// <summary>
		/// Adds an exception to the log.
		/// </summary>
		/// <param name="e">The exception which should be appended to the log.  The exception's stack trace is also included in the log output.</param>
		/// <remarks>
		/// This method is used to log debugging information (category = Debug).
		/// </remarks>
		static public void Debug(Exception e)
		{
			if (IsCategoryEnabled(Category.Debug))
			{
				LogException(Category.Debug, e);
			}
		}


		/// <summary>
		/// Adds an exception message to the log.
		/// </summary>
		/// <param name="e">The exception which should be appended to the log.  The exception's stack trace is also included in the log output.</param>
		/// <param name="message">Additional information to include in the output.</param>
		/// <remarks>
		/// This method is used to log debugging information (category = Debug).
		/// </remarks>
		static public void Debug(Exception e, string message)
		{
			if (IsCategoryEnabled(Category.Debug))
			{
				LogExceptionMessage(Category.Debug, e, message);
			}
		}


		/// <summary>
		/// Adds a formatted message to the log.
		/// </summary>
		/// <param name="e">The exception which should be appended to the log.  The exception's stack trace is also included in the log output.</param>
		/// <param name="format">The format of the message.</param>
		/// <param name="o">One or more objects required by the format string.</param>
		/// <remarks>
		/// This method is used to log debugging information (category = Debug).
		/// </remarks>
		/// <example>
		/// Log.Debug(e, "Processing failed for input file name [{0}]", fileName);
		/// </example>
		static public void Debug(Exception e, string format, params Object[] o)
		{
			if (IsCategoryEnabled(Category.Debug))
			{
				LogExceptionFormattedMessage(Category.Debug, e, format, o);
			}
		}


		/// <summary>
		/// Adds a message to the log.
		/// </summary>
		/// <param name="message">The message text to add.</param>
		/// <remarks>
		/// This method is used to log debugging information (category = Debug).
		/// </remarks>
		static public void Debug(string message)
		{
			if (IsCategoryEnabled(Category.Debug))
			{
				LogMessage(Category.Debug, message);
			}
		}


		/// <summary>
		/// Adds a formatted message to the log.
		/// </summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="o">One or more objects required by the format string.</param>
		/// <remarks>
		/// This method is used to log debugging information (category = Debug).
		/// </remarks>
		/// <example>
		/// Log.Debug("Processed [{0}] [{1}]", resultCount, fileName);
		/// </example>
		static public void Debug(string format, params Object[] o)
		{
			if (IsCategoryEnabled(Category.Debug))
			{
				LogFormattedMessage(Category.Debug, format, o);
			}
		}

		static public void Internal(string message)
		{
			// Internal entries skip Filter and thread suppression. They are gated only by
			// IsInternalEnabled.
			if (IsInternalEnabled)
			{
				LogMessage(Category.Internal, message);
			}
		}

		static public void Internal(string format, params Object[] o)
		{
			if (IsInternalEnabled)
			{
				LogFormattedMessage(Category.Internal, format, o);
			}
		}

		static public void Internal(Exception e)
		{
			if (IsInternalEnabled)
			{
				LogException(Category.Internal, e);
			}
		}

		static public void Internal(Exception e, string message)
		{
			if (IsInternalEnabled)
			{
				LogExceptionMessage(Category.Internal, e, message);
			}
		}

		static public void Internal(Exception e, string format, params Object[] o)
		{
			if (IsInternalEnabled)
			{
				LogExceptionFormattedMessage(Category.Internal, e, format, o);
			}
		}

		static public bool IsInternalEnabled
		{
			get
			{
				// Once set, the result is cached for the process. While the license is not active
				// it stays unset and is checked again on the next call.
				if (!m_IsInternalEnabled.HasValue)
				{
					if (!IsProductionBuild && IsCategoryEnabled(Category.Internal))
					{
						m_IsInternalEnabled = true;
					}
					else if (SoftwareLicense.Status == LicenseStatus.Active) 
					{
						m_IsInternalEnabled = DevInternalLoggingEnabled;
					}
				}
				if (! m_IsInternalEnabled.HasValue)
				{
					return false;
				}
				return m_IsInternalEnabled.Value;
			}
		}

		static public bool IsProductionBuild
		{
			get
			{
				return true;
			}
		}

		static private bool IsCategoryEnabled(Category category)
		{
			bool isEnabled = ((m_EnabledCategoryFilter & category) != 0);

			if (isEnabled)
			{
				// A thread's mask can only narrow logging. A category must be in the global Filter
				// and also in the thread's mask.
				isEnabled = IsSuppressedThreadCategoryEnabled(category);
			}

			return isEnabled;
		}

		static private bool IsSuppressedThreadCategoryEnabled(Category category)
		{
			// This function determines whether the supplied category logging is enabled for the current thread only.
			// That is we may have a single thread with category logging suppressed, while all other threads have logging enabled.
			//
			// First look at the default logging mask, do not change it if we do not find the current thread.
			Category enabledCategories = m_EnabledCategoryFilter;

			// Fast-access ThreadHash will allow us to determine that no threads are suppressed, so we don't
			// have to go into the HashTable at all.
			int threadId = ThreadWrapper.ThreadID;
			// Threads whose ID does not divide the hash skip the lock entirely.
			if ( m_SuppressedThreadHash % threadId == 0 )
			{
				lock (m_SuppressedThreads)
				{
					object o = m_SuppressedThreads[threadId];
					if ( o is Category)
					{
						enabledCategories = (Category)o;
					}
				}
			}

			return ((enabledCategories & category) != 0);
		}
		#endregion Methods - Log Entries


		#region Methods - Log Entries - Helpers

		static private void LogException(Category category, Exception e)
		{
			// e.ToString() carries the exception's own stack. Environment.StackTrace adds the
			// stack of the logging call.
			string message = String.Format(
				CultureInfo.InvariantCulture,
				"{0} [{1}]",
				e.ToString(),
				Environment.StackTrace );

			LogMessage(category, message);
		}

		static private void LogExceptionMessage(
			Category category,
			Exception e,
			string message )
		{
			message = String.Format(
				CultureInfo.InvariantCulture,
				"{0} {1} [{2}]",
				message,
				e.ToString(),
				Environment.StackTrace );

			LogMessage(category, message);
		}

		static private void LogFormattedMessage(
			Category category,
			string format,
			Object[] o )
		{
			// A format string that does not fit its arguments throws FormatException here. This is
			// outside LogMessage's catch, so it reaches the caller.
			string message = String.Format(
				CultureInfo.InvariantCulture,
				format,
				o );

			LogMessage(category, message);
		}

		static private void LogExceptionFormattedMessage(
			Category category,
			Exception e,
			string format,
			Object[] o )
		{
			string message = String.Format(
				CultureInfo.InvariantCulture,
				format,
				o );

			LogExceptionMessage(category, e, message);
		}

		static private void LogMessage(Category category, string message)
		{
			// Failures inside never reach the caller. They go to the OS event log, and a failure
			// there is swallowed too.
			try
			{
				// Add information about the entry to the log
				if (m_LogFile.IsOpen)
				{
					DateTime now = DateTime.Now;

					// Rollover log if necessary
					bool hasFileSizeRollover = false;
					// Megabytes are converted to bytes with an int multiply. Example: 10 gives
					// 10,485,760 bytes.
					if (m_MaxLength > 0 && m_LogFile.Length > m_MaxLength * 1048576)
					{
						hasFileSizeRollover = true;
					}

					// The unlocked check keeps the common path free of the lock. The condition is
					// tested again under the lock.
					if ((m_LogFilenameDate.Date != now.Date)
						|| hasFileSizeRollover)
					{
						lock (m_RolloverLock)
						{
							// Another thread may already have rolled the log over
							if ((m_LogFilenameDate.Date != now.Date)
								|| (m_MaxLength > 0 && m_LogFile.Length > m_MaxLength * 1048576))
							{
								// The file is closed first so it can be renamed.
								m_LogFile.Close();

								string filename = GenerateFilename(m_LogFilenameBase);

								// If the log file already exists we need to shuffle things
								// a bit.  The existing log needs to be moved and we need
								// to create a new one.
								string[] filenameGen = System.IO.Directory.GetFiles(
									Path.GetDirectoryName(filename),
									String.Format(CultureInfo.InvariantCulture,
										"{0}*",
										Path.GetFileNameWithoutExtension(filename)
									)
								);

								// The count of files starting with the new name becomes the
								// generation number. Example: with 2 matches, "Debug Log.txt"
								// moves to "Debug Log.2.txt".
								if (filenameGen.Length > 0)
								{
									// There is an existing log file that we will move before we open another log file
									string n = Path.Combine(Path.GetDirectoryName(filename), string.Format(CultureInfo.InvariantCulture, "{0}.{1}{2}",
										Path.GetFileNameWithoutExtension(filename),
										filenameGen.Length,
										Path.GetExtension(filename) ) );

									try
									{
										System.IO.File.Move(filename, n);
									}
									catch (Exception)
									{
										// The file could not be moved; keep appending to the log that was open
										filename = m_LogFile.Filename;
									}
								}

								// The file is reopened without truncation, so entries are appended
								// before its end tag.
								m_LogFile.Open(filename, false);
								// The date is updated even when the old file is kept. The rollover
								// check then waits for the next day or the size limit.
								m_LogFilenameDate = now;
							}
						}
					}
				}

				string sAssembly = string.Empty, sClass = string.Empty, sFunction = string.Empty;
			
				// pull information from the stack frame
				if (category == Category.Error)
				{
					// The stack walk and event log write run only for Error entries. Any failure
					// is written as a Warning straight to the file, bypassing filters and
					// rollover.
					try
					{
						GetAssemblyClassAndFunction(ref sAssembly, ref sClass, ref sFunction);

						if (m_WriteErrorsToSystemEventLog)
						{
							OSAppEventLog.WriteErrorEvent(message, sAssembly, sClass, sFunction);
						}
					}
					catch(Exception e)
					{
						// Something failed when writing to the OS application event log, log a warning
						m_LogFile.LogMessage(Category.Warning.ToString(), string.Format(CultureInfo.InvariantCulture, "Failed to write to the operating system application event log: {0}", e.Message), string.Empty, string.Empty, string.Empty);
					}
				}

				string level = String.Empty;
				// The switch matches exact values, so a combined flag value maps to "Unknown".
				switch (category)
				{
					case Category.Error:
						level = "Error";
						break;
					case Category.Warning:
						level = "Warning";
						break;
					case Category.Info:
						level = "Info";
						break;
					case Category.Debug:
						level = "Debug";
						break;
					case Category.Internal:
						level = "Internal";
						break;
					default:
						level = "Unknown";
						break;
				}
			
				string lastLogMessage = m_LogFile.LogMessage(level, message, sAssembly, sClass, sFunction);

				// The sender is typeof(Log), since the class is static. An exception from a
				// handler is caught below.
				if (LogEvent != null)
				{
					LogEvent(m_LogType, new LogEventArgs(lastLogMessage));
				}
			}
			catch(Exception e)
			{
				try
				{
					OSAppEventLog.WriteErrorEvent(e.Message, string.Empty, string.Empty, string.Empty);
				}
				catch
				{
					// Do nothing with this exception, just ensure we can keep logging
				}
			}
		}

		static private void GetAssemblyClassAndFunction(ref string sAssembly, ref string sClass, ref string sFunction)
		{
			// get the stack frame
			int iFrame = 1;
			// Frame 1 skips this method itself. The loop below then skips Log and the self-logging
			// exception types.
			StackFrame stackFrame = new StackFrame(iFrame);
			Type reflectedType = stackFrame.GetMethod().DeclaringType;

			// Skip frames belonging to the Log class as well as to CaldaVelException and
			// CaldaVelLibraryException, since those exceptions log themselves when they are constructed.
			while (reflectedType == m_LogType ||
				reflectedType == m_CaldaVelExceptionType ||
				reflectedType == m_CaldaVelLibraryExceptionType)
			{
				stackFrame = new StackFrame(++iFrame);
				reflectedType = stackFrame.GetMethod().DeclaringType;
			}

			// derive the information
			// remove 'Version...' from the assembly qualified name
			string[] sa = stackFrame.GetMethod().ReflectedType.AssemblyQualifiedName.Split(m_StringSeparators, StringSplitOptions.None);
			// Example: "Ns.Type, MyAsm, Version=..., ..." gives "MyAsm".
			sAssembly = sa[1];
			sClass = stackFrame.GetMethod().DeclaringType.Name;
			sFunction = stackFrame.GetMethod().Name;
		}

		static private string GenerateFilename(string filenameBase)
		{
			string logFilename = filenameBase;

			DateTime now = DateTime.Now;
			string machineName = Environment.MachineName;
			string userName = Environment.UserName;

			// {0} is the current time, {1} the machine name and {2} the user name. A lone brace
			// that is not a placeholder makes string.Format throw.
			logFilename = string.Format(CultureInfo.InvariantCulture,  filenameBase, now, machineName, userName);

			return logFilename;
		}


		static private string GenerateFilenameMask(string filenameBase)
		{
			string logFilenameMask = filenameBase;
			// Example: "C:\Logs\Debug Log {0:yyyyMMdd}.txt" becomes "C:\Logs\Debug Log *.txt".
			int startIndex = logFilenameMask.IndexOf('{');

			while (startIndex >= 0)
			{
				int endIndex = logFilenameMask.IndexOf('}', startIndex);

				// Without a closing '}', only the '{' itself is replaced by '*'.
				if (endIndex < startIndex)
				{
					endIndex = startIndex;
				}

				logFilenameMask = logFilenameMask.Remove(startIndex, endIndex - startIndex + 1);
				logFilenameMask = logFilenameMask.Insert(startIndex, @"*");

				startIndex = logFilenameMask.IndexOf('{');
			}

			return logFilenameMask;
		}

		static private void PurgeLogs(string filenameMask)
		{
			int removed = 0;
			// Any failure ends the purge silently, and the remaining files stay.
			try
			{
				// remove old logs
				if (RetentionDays > 0)
				{
					// The age is taken from the last write time. Example: 3 days deletes files not
					// written in the past 72 hours.
					DateTime cutoff = DateTime.Now.Subtract(new TimeSpan(RetentionDays, 0, 0, 0));

					// locate any previously purged files and remove them
					string logPath = Path.GetDirectoryName(filenameMask);
					string logFilter = Path.GetFileName(filenameMask);
					string[] purgFiles = Directory.GetFiles(logPath, logFilter);

					foreach(string purgFile in purgFiles)
					{
						if (File.GetLastWriteTime(purgFile) < cutoff)
						{

							File.Delete(purgFile);

							removed++;
						}
					}

				}
			}
			catch (Exception)
			{
			}
		}

		#endregion Methods - Log Entries - Helpers
	}

	/// <summary>
	/// Event argument class containing the log message associated with the logged event.
	/// </summary>
	public class LogEventArgs
	{
		String m_LogMessage;

		public LogEventArgs( String logMessage )
		{
			m_LogMessage = logMessage;
		}

		public String LogMessage
		{
			get { return m_LogMessage; }
		}

	}
}

using System;
using System.Runtime.Serialization;
using CaldaVel.Common;

namespace CaldaVel.Common
{
	/// <summary>
	/// Base exception for all MiteTia exceptions
	/// </summary>
	/// <remarks>
	/// MiteTia exceptions automatically write themselves out to the MiteTia log if logging is enabled for exceptions.
	/// </remarks>
	[Serializable()]
	public class CaldaVelException : System.ApplicationException
	{
		/// <summary>
		/// Creates a new instance of the CaldaVelException exception.
		/// </summary>
		/// <remarks>
		/// The exception is written to the log.
		/// </remarks>
		public CaldaVelException() : base()
		{
			// Logging happens when the exception is constructed, not when it is thrown, so an
			// instance that is created but never thrown is still logged.
			LogException();
		}

		/// <summary>
		/// Creates a new instance of the CaldaVelException exception for the specified message.
		/// </summary>
		/// <param name="message">The exception message</param>
		/// <remarks>
		/// The exception is written to the log.
		/// </remarks>
		public CaldaVelException(string message) : base(message)
		{
			LogException();
		}

		/// <summary>
		/// Creates a new instance of the CaldaVelException exception with a formatted exception message.
		/// </summary>
		/// <param name="format">A message format that may contain String.Format style format items (see http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpguide/html/cpconcompositeformatting.asp).</param>
		/// <param name="o">One or more objects to be formatted into the exception message (see the <paramref name="format"/> parameter).</param>
		/// <remarks>
		/// The exception is written to the log.
		/// </remarks>
		public CaldaVelException(string format, params object[] o) : base(String.Format(format, o))
		{
			// String.Format runs in the base initializer. A null format throws
			// ArgumentNullException and a malformed one throws FormatException, both before this
			// body, so nothing is logged.
			LogException();
		}

		
		#region Implementation
			
		/// <summary>
		/// Creates a new instance of the CaldaVelException for serialization purposes.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		/// <remarks>
		/// The exception is written to the log.
		/// </remarks>
		protected CaldaVelException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// This also runs when the exception is deserialized, so an instance that crosses a
			// serialization boundary is logged again on the receiving side.
			LogException();
		}
		
		/// <summary>
		/// Creates a new instance of the CaldaVelException exception with a specific message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The exception message</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		/// <remarks>
		/// The exception is written to the log.
		/// </remarks>
		public CaldaVelException(string message, Exception innerException) : base(message, innerException)
		{
			// The inner exception is already attached when this logs.
			LogException();
		}

		/// <summary>
		/// Creates a new instance of the CaldaVelException exception with a formatted exception message with a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		/// <param name="format">A message format that may contain String.Format style format items (see http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpguide/html/cpconcompositeformatting.asp).</param>
		/// <param name="o">One or more objects to be formatted into the exception message (see the <paramref name="format"/> parameter).</param>
		/// <remarks>
		/// The exception is written to the log.
		/// </remarks>
		public CaldaVelException(Exception innerException, string format, params object[] o) : base(String.Format(format, o), innerException)
		{
			// As with the format-only constructor, a bad format throws before this line and the
			// exception is never logged.
			LogException();
		}

		
		private void LogException()
		{
			// This runs from the base constructors. The message and inner exception set by the
			// base class are already in place, but fields of a derived exception are not yet
			// assigned when it is logged.
			Log.Debug(this);
		}
		
		#endregion Implementation

	}

	/// <summary>
	/// Exception for MiteTia library exceptions.
	/// </summary>
	[Serializable()]
	public class CaldaVelLibraryException : CaldaVelException
	{
		/// <summary>
		/// Creates a new instance of the CaldaVelLibraryException exception.
		/// </summary>
		/// <remarks>
		/// The exception is written to the log.
		/// </remarks>
		public CaldaVelLibraryException() : base()
		{
		}

		/// <summary>
		/// Creates a new instance of the CaldaVelLibraryException exception for the specified message.
		/// </summary>
		/// <param name="message">The exception message</param>
		/// <remarks>
		/// The exception is written to the log.
		/// </remarks>
		public CaldaVelLibraryException(string message) : base(message)
		{
		}
	}

}

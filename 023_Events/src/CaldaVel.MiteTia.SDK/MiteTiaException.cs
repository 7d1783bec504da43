using System;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// MiteTiaException
	/// </summary>
	[Serializable()] 
	public class MiteTiaException : ApplicationException
	{
		/// <summary>
		/// MiteTiaException Constructor
		/// </summary>
		public MiteTiaException() : base()
		{
			LogException();
		}

		/// <summary>
		/// MiteTiaException Constructor
		/// </summary>
		/// <param name="message">MiteTiaException message</param>
		public MiteTiaException(string message) : base(message) 
		{
            LogException();
		}

		/// <summary>
		/// MiteTiaException Constructor
		/// </summary>
		/// <param name="format">MiteTiaException format message</param>
		/// <param name="o">Format arugments</param>
		public MiteTiaException(string format, params object[] o ) : base(string.Format(format, o))
		{
            LogException();
		}
    
		/// <summary>
		/// MiteTiaException Constructor
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Serialization context info</param>
		protected MiteTiaException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
            // Runs on deserialization too, so an exception rebuilt from a stream is traced a
            // second time.
            LogException();
		}

		/// <summary>
		/// MiteTiaException Constructor
		/// </summary>
		/// <param name="message">MiteTiaException message</param>
		/// <param name="innerException">Inner exception to wrap</param>
		public MiteTiaException (string message, Exception innerException) : base (message, innerException)
		{
            LogException();
		}
   
		/// <summary>
		/// MiteTiaException Constructor
		/// </summary>
		/// <param name="innerException">Inner exception to wrap</param>
		/// <param name="format">MiteTiaException format message</param>
		/// <param name="o">Format arguments</param>
		public MiteTiaException(Exception innerException, string format, params object[] o) : base(string.Format(format, o), innerException)
		{
            LogException();
		}
    

        /// <summary>
        /// Every constructor calls this, so each instance is traced once when it is built, before
        /// it is thrown. The output from ToString then has no stack trace unless the exception was
        /// deserialized.
        /// </summary>
        private void LogException()
        {
            Trace.WriteLine(this);
        }

	}
}

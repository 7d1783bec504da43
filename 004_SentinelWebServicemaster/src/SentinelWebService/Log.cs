/*
 * Wraps one NLog logger behind static Info, Debug, Error and Warn methods, each with an overload
 * that takes an exception. Before writing, BuildMessage or BuildExceptionMessage reads the stack
 * to find the calling class and method. It puts them and an IL offset in front of the message
 * text, applies String.Format and XML-encodes the result with AntiXssEncoder. Each public method
 * holds a static lock while building and writing, and each builder takes a further lock of its
 * own.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web.Security.AntiXss;

namespace SentinelWebService
{
    /// <summary>
    /// Log for web service
    /// </summary>
    public class Log
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These lock objects are named by level and overload. A public method or builder locks one
        /// of them, so calls on different locks run at the same time while calls on the same lock
        /// are serialized.
        /// </summary>
        [DataMember]
        static readonly object debugLock = new object();

        [DataMember]
        static readonly object debugExLock = new object();

        [DataMember]
        static readonly object infoLock = new object();

        [DataMember]
        static readonly object infoExLock = new object();

        [DataMember]
        static readonly object errorLock = new object();

        [DataMember]
        static readonly object errorExLock = new object();

        [DataMember]
        static readonly object warnLock = new object();

        [DataMember]
        static readonly object warnExLock = new object();

        [DataMember]
        static readonly object buildMessageLock = new object();

        [DataMember]
        static readonly object buildExMessageLock = new object();

        /// <summary>
        /// The single instance is created eagerly. The constructor is private and every other
        /// member is static, so Instance gives callers an object reference but carries no state.
        /// </summary>
        [DataMember]
        static readonly Log instance = new Log();

        private Log()
        {
        }

        public static Log Instance
        {
            get
            {
                return instance;
            }
        }

        public static void Info(string message, params object[] list)
        {
            lock (infoLock)
            {
                string finalMessage = BuildMessage(message, list);
                Logger.Info(finalMessage);
            }
        }

        /// <summary>
        /// The exception overloads pass ex to BuildExceptionMessage, which reads ex.Message and
        /// ex.InnerException, so ex must not be null.
        /// </summary>
        public static void Info(Exception ex, string message, params object[] list)
        {
            lock (infoExLock)
            {
                string finalMessage = BuildExceptionMessage(ex, message, list);
                Logger.Info(finalMessage);
            }
        }

        public static void Debug(string message, params object[] list)
        {
            lock (debugLock)
            {
                string finalMessage = BuildMessage(message, list);
                Logger.Debug(finalMessage);
            }
        }

        public static void Debug(Exception ex, string message, params object[] list)
        {
            lock (debugExLock)
            {
                string finalMessage = BuildExceptionMessage(ex, message, list);
                Logger.Debug(finalMessage);
            }
        }

        public static void Error(string message, params object[] list)
        {
            lock (errorLock)
            {
                string finalMessage = BuildMessage(message, list);
                Logger.Error(finalMessage);
            }
        }

        public static void Error(Exception ex, string message, params object[] list)
        {
            lock (errorExLock)
            {
                string finalMessage = BuildExceptionMessage(ex, message, list);
                Logger.Error(finalMessage);
            }
        }

        public static void Warn(string message, params object[] list)
        {
            lock (warnLock)
            {
                string finalMessage = BuildMessage(message, list);
                Logger.Warn(finalMessage);
            }
        }

        public static void Warn(Exception ex, string message, params object[] list)
        {
            lock (warnLock)
            {
                string finalMessage = BuildExceptionMessage(ex, message, list);
                Logger.Warn(finalMessage);
            }
        }

        /// <summary>
        /// Helper to flush manually
        /// </summary>
        public static void Flush()
        {
            // Flush asks NLog to write out any buffered messages, and Close calls
            // LogManager.Shutdown, which flushes and closes NLog's targets.
            NLog.LogManager.Flush();
        }

        public static void Close()
        {
            NLog.LogManager.Shutdown();
        }

        private static string BuildMessage(string message, params object[] list)
        {
            string className = "";
            string methodName = "";
            Int32 lineNumber = 0;
            lock (buildMessageLock)
            {
                try
                {
                    // Frame 0 is BuildMessage itself and frame 1 is the public
                    // Info/Debug/Error/Warn method, so frame 2 is the code that called Log.
                    // Calling BuildMessage from any other depth would name the wrong method.
                    StackTrace st = new StackTrace();
                    StackFrame sf = st.GetFrames()[2];
                    MethodBase mb = sf.GetMethod();
                    methodName = mb.Name;
                    className = mb.DeclaringType.Name;
                    // GetILOffset returns the offset within the caller's IL method body, so the
                    // value printed after "Line:" is that offset, not a source line number.
                    lineNumber = sf.GetILOffset();
                    // The caller's text is joined into the format string, so braces in it act as
                    // placeholders. For example, "got {0}" with list ["x"] ends in "got x".
                    return AntiXssEncoder.XmlEncode(String.Format(className + "::" + methodName + " Line: " + lineNumber.ToString() + " " + message, list));
                }
                catch (FormatException fe)
                {
                    string exceptionMessage = "";
                    if (fe.InnerException != null)
                    {
                        exceptionMessage = " Inner-Exception: ";
                        exceptionMessage += fe.InnerException.Message;
                        exceptionMessage += " ";
                    }

                    return AntiXssEncoder.XmlEncode(className + "::" + methodName + " Line: " + lineNumber.ToString() + " Message: " + fe.Message + " StackTrace: " + fe.StackTrace + exceptionMessage);
                }
            }
        }

        private static string BuildExceptionMessage(Exception ex, string message, params object[] list)
        {
            lock (buildExMessageLock)
            {
                string exceptionMessage = "";
                StackTrace st = new StackTrace();
                // This is the same frame-2 lookup as in BuildMessage, so it names the method that
                // called the public logging method.
                StackFrame sf = st.GetFrames()[2];
                MethodBase mb = sf.GetMethod();
                string methodName = mb.Name;
                string className = mb.DeclaringType.Name;
                int lineNumber = sf.GetILOffset();
                if (ex.InnerException != null)
                {
                    exceptionMessage = " Inner-Exception: ";
                    exceptionMessage += ex.InnerException.Message;
                    exceptionMessage += " ";
                }
                // The entry holds the caller location, the IL offset, the exception message and
                // stack trace, any inner exception message and then the formatted message. A
                // FormatException from String.Format is not caught here and reaches the code that
                // called Log.
                return AntiXssEncoder.XmlEncode(className + "::" + methodName + " Line: " + lineNumber.ToString() + " Message: " + ex.Message + " StackTrace: " + ex.StackTrace + exceptionMessage + " " + String.Format(message, list));
            }
        }
    }
}

/*
 * Defines serializable exception types for module loading and a single per-domain stack of cleanup
 * handlers. ModuleLoadExceptionHandlerException keeps the primary failure as InnerException and a
 * later failure as NestedException. It carries both through serialization and ToString.
 * DomainCleanupStack creates its one instance in the static constructor and subscribes to the
 * current AppDomain's DomainUnload and ProcessExit events. On either event it invokes every
 * handler registered through RegisterHandler, under a shared lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Security;

#pragma warning disable 1591

namespace ModuleSupport
{
    #region Exceptions

    /// <summary>
    /// Inside the ModuleSupport namespace an unqualified Exception names this class, so the file
    /// writes System.Exception wherever the framework base type is meant.
    /// </summary>
    [Serializable]
    class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }

        protected Exception(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public Exception(string s, System.Exception e) : base(s, e) { }
    }

    [Serializable]
    class OpenMPWithMultipleAppdomainsException : System.Exception
    {
        public OpenMPWithMultipleAppdomainsException() { }

        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    class ModuleLoadException : System.Exception
    {
        public ModuleLoadException(string message) : base(message) { }

        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
        public ModuleLoadException(string s, System.Exception e) : base(s, e) { }
    }

    [Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Second failure, kept beside the primary one that base(s, primary) stores as
        /// InnerException.
        /// </summary>
        private System.Exception nestedException;

        [SecurityCritical()]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The key must match the one read back in the serialization constructor below, or the
            // nested exception is lost on deserialization.
            info.AddValue("NestedException", this.NestedException, typeof(System.Exception));
        }

        public override string ToString()
        {
            // A null message, inner exception or nested exception each becomes an empty string, so
            // the primary and nested sections always print, even when empty.
            return string.Format("\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n", new object[] { base.GetType(), this.Message ?? string.Empty, this.InnerException == null ? string.Empty : this.InnerException.ToString(), this.NestedException == null ? string.Empty : this.NestedException.ToString() });
        }

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.nestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
        }

        public ModuleLoadExceptionHandlerException(string s, System.Exception primary, System.Exception nested) : base(s, primary)
        {
            this.nestedException = nested;
        }

        public System.Exception NestedException
        {
            get
            {
                return this.nestedException;
            }
            set
            {
                this.nestedException = value;
            }
        }
    }
    #endregion


    #region Cleanup

    class DomainCleanupStack : Stack
    {
        internal static DomainCleanupStack instance;
        private static object syncRoot;

        [SecurityCritical]
        static DomainCleanupStack()
        {
            syncRoot = new Object();
            instance = new DomainCleanupStack();
        }

        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        [SecurityCritical]
        private void Cleanup(object sender, EventArgs e)
        {
            lock (syncRoot)
            {
                // Stack enumerates from the top, so handlers run in reverse order of registration
                // and the handler pushed last runs first.
                IEnumerator __enu = this.GetEnumerator();
                while (__enu.MoveNext())
                {
                    EventHandler current = (EventHandler)__enu.Current;
                    // A handler that throws ends the loop, and the handlers below it on the stack
                    // are not invoked.
                    current(sender, e);
                }
            }
        }

        [SecuritySafeCritical]
        private DomainCleanupStack()
        {
            EventHandler handler = new EventHandler(Cleanup);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [SecuritySafeCritical]
        internal void RegisterHandler(EventHandler handler)
        {
            lock (syncRoot)
            {
                // Prepares the delegate ahead of time for constrained execution, under the same
                // lock that Cleanup takes, so registration and invocation never overlap.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
        }
    }
    #endregion
}

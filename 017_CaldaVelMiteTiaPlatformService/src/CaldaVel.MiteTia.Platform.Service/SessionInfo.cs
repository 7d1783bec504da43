/*
 * Keeps one session's application name, linked process and callback channel, plus a set of event
 * types. The constructor rejects null for each of the three references and sets the event types to
 * None. Only Types has a setter, so the other three values stay fixed for the object's lifetime.
 */
using CaldaVel.MiteTia.SDK.Events;
using System.Diagnostics;

namespace CaldaVel.MiteTia.Platform.Service
{
    /// <summary>
    /// Provides information about specific session started through WCF
    /// </summary>
    internal class SessionInfo
    {
        private string m_Application;
        private Process m_Process;
        /// <summary>
        /// Starts as None and changes only through the Types setter.
        /// </summary>
        private MiteTiaSessionEventType m_Types;
        private IMiteTiaSessionEvents m_CallbackChannel;

        /// <summary>
        /// Constructs and instance
        /// </summary>
        public SessionInfo(string application, Process process, IMiteTiaSessionEvents callbackChannel)
        {
            // Checks run in order application, process, callbackChannel, so if several are null
            // the exception names the first one.
            if (application == null)
            {
                throw new System.ArgumentNullException("application");
            }
            if (process == null)
            {
                throw new System.ArgumentNullException("process");
            }
            if (callbackChannel == null)
            {
                throw new System.ArgumentNullException("callbackChannel");
            }

            this.m_Application = application;
            this.m_Types = MiteTiaSessionEventType.None;
            this.m_Process = process;
            this.m_CallbackChannel = callbackChannel;
        }

        /// <summary>
        /// Application name
        /// </summary>
        public string Application
        {
            get
            {
                return this.m_Application;
            }
        }

        /// <summary>
        /// Event types
        /// </summary>
        public MiteTiaSessionEventType Types
        {
            get
            {
                return this.m_Types;
            }
            set
            {
                // Replaces the whole stored value without any check rather than merging it with
                // the earlier types.
                this.m_Types = value;
            }
        }

        /// <summary>
        /// Linked process
        /// </summary>
        public Process Process
        {
            get
            {
                return this.m_Process;
            }
        }

        /// <summary>
        /// Linked callback channel
        /// </summary>
        public IMiteTiaSessionEvents CallbackChannel
        {
            get
            {
                return this.m_CallbackChannel;
            }
        }
    }
}

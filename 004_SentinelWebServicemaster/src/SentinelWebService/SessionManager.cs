using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Microsoft.Owin;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Web;

namespace SentinelWebService
{
    /// <summary>
    /// This class manages the interaction with the DAPService using the  
    /// SDK and registers call-back events from the DAPService.
    /// It received capture request from the caller of the WEB API adn then activates the API 
    /// that should be run from the DAPService.
    /// </summary>
    public sealed class SessionManager
    {
        /// <summary>
        /// The singleton SessionManager instance
        /// </summary>
        [DataMember]
        static readonly SessionManager instance = new SessionManager();

        /// <summary>
        /// We maintain a Concurrent dictionary in the REST API
        /// It is initiated to one value of the session that will be used to talk to the DAPService.
        /// These dictionary entries stores an instance of the DAPSession object for each session instance that is run in the REST API 
        /// The DAPSession manages the access to the DAPSerivce using the SDK. 
        /// </summary>
        [DataMember]
        static ConcurrentDictionary<Guid, MiteTiaSession> sessionMap = new ConcurrentDictionary<Guid, MiteTiaSession>();

        /// <summary>
        /// Lock object used for starting new sessions, so that every thread that attempts to start a new session, will
        /// wait until this lock is released
        /// </summary>
        [DataMember]
        static readonly object startSessionLock = new object();

        /// <summary>
        /// Lock object to be used in Start(), to ensure the client has not closed the session.
        /// </summary>
        [DataMember]
        static readonly object owinContextLock = new object();

        /// <summary>
        /// The session Guid that is currently running the capturing session.
        /// If this thread is completed, we free this session from any further use. 
        /// after the post completes and if there is no WEB SOCKET listening on the Guid.
        /// </summary>
        [DataMember]
        static Guid currSessionGuid;

        /// <summary>
        /// The remote port of the request that started the current session.
        /// </summary>
        public static int? RequestRemotePort { get => requestRemotePort; }

        /// <summary>
        /// The IOwinContext for the current session
        /// Ensures the session wasn't closed by the client.
        /// </summary>
        [DataMember]
        static IOwinContext currSessionOwinContext;

        /// <summary>
        /// Lock object used when the current session Guid is updated.
        /// </summary>
        [DataMember]
        private static readonly object currSessionGuidLock = new object();

        /// <summary>
        /// The port number of the request - required for debugging purposes.
        /// </summary>
        [DataMember]
        static int? requestRemotePort = 0;

        /// <summary>
        /// This method starts the capturing session with the DAPSerivce using the SDK.
        /// </summary>
        /// <param name="guid">The GUID of the client request - each capturing is associated with a GUID</param>
        public static void Start(Guid guid, IOwinContext owinContext)
        {
            // The previous client's cancellation is checked before taking startSessionLock,
            // because a caller waiting inside that lock can hold it for up to 40 seconds.
            // currSessionOwinContext is read only when the map is non-empty, since it is assigned
            // only after a session has been added.
            lock (owinContextLock)
            {
                if (sessionMap.Count > 0)
                {
                    if (currSessionOwinContext.Request.CallCancelled.IsCancellationRequested == true)
                    {
                        Log.Debug("SessionManager::Start(GUID) - owinContextLock - session {0} was closed in the browser, " +
                            "it will be removed and new session GUID {1} will be started ",
                        currSessionGuid, guid);
                        // Passing false leaves the websocket running. Only the SDK session is
                        // closed and the message queue stopped, so a listener on the socket stays
                        // attached across the switch to the new GUID.
                        Stop(false);
                    }
                }
            }

            // Holding this lock makes the wait, the checks and the registration a single step per
            // caller. Concurrent Start calls are served one at a time.
            lock (startSessionLock)
            {
                Log.Info("Enter SessionManager::Start(GUID) - start new session with GUID {0}", guid);

                if (sessionMap.Count > 0)
                {
                    if (currSessionOwinContext.Request.CallCancelled.IsCancellationRequested == true)
                    {
                        Log.Debug("SessionManager::Start(GUID) - session {0} was closed in the browser, " +
                            "it will be removed and new session GUID {1} will be started ",
                        currSessionGuid, guid);
                        Stop(false);
                    }

                    // This re-checks the count because the Stop(false) just above may already have
                    // emptied the map.
                    if (sessionMap.Count > 0)
                    {
                        // thread that started a session that is different from this one, should wait.
                        Log.Debug("SessionManager::Start(GUID) - Current session {0} exists. " +
                            "Waiting for the former thread to finish before starting a new session GUID {1} ",
                            currSessionGuid, guid);
                    }

                    // This polls 40 times at 500 ms, a 20-second budget. Stop does not take
                    // startSessionLock, so another thread can remove the session while this thread
                    // holds the lock and sleeps.
                    for (int i = 0; i < 40 && sessionMap.Count > 0; i++)
                    {
                        Thread.Sleep(500);
                    }

                    if (sessionMap.Count > 0)
                    {
                        Log.Debug("SessionManager::Start(GUID) - After 20 sec. of wait, session {0} still exists. " +
                            "New session GUID {1} cannot be started ",
                            currSessionGuid, guid);

                        // The map was still non-empty after 20 seconds. The caller gets
                        // InvalidOperationException and can retry.
                        throw new InvalidOperationException("Session already exists. MiteTia Sentinel REST API supports " +
                            "only one session at a time. Try again later");
                    }
                    else
                    {
                        // Reaching here means the map emptied within the wait budget. The log
                        // still shows the old GUID, because it is cleared only on a successful
                        // Stop.
                        Log.Info("SessionManager::Start(GUID) - Former session {0} was removed. Starting a new session GUID {1} ",
                            currSessionGuid, guid);
                    }
                }
                Log.Flush();

                // The map can be empty while the websocket teardown is still running. That gets
                // its own 20-second budget, so one Start call can block for about 40 seconds
                // before it either proceeds or throws.
                if (WebScktHandler.Stopping == true)
                {
                    Log.Debug("SessionManager::Start(GUID) - Websocket is closing, wait until it is closed. session {0} still exists. " +
                                                        "New session GUID {1} ",
                                                        currSessionGuid, guid);

                    for (int i = 0; i < 40 && WebScktHandler.Stopping == true; i++)
                    {
                        Thread.Sleep(500);
                    }

                    if (WebScktHandler.Stopping == true)
                    {
                        Log.Debug("SessionManager::Start(GUID) - After 20 sec. of wait, the websocket for session {0} still exists. " +
                            "New session GUID {1} cannot be started ",
                            currSessionGuid, guid);
                        // Same outcome as the session wait: a websocket still stopping after 20
                        // seconds rejects the new start.
                        throw new InvalidOperationException("Session already exists. MiteTia Sentinel REST API supports " +
                                "only one session at a time. Try again later");
                    }
                    else
                    {
                        // The websocket finished stopping within its budget, so the start
                        // proceeds.
                        Log.Info("SessionManager::Start(GUID) - Former session was stopped. Starting a new session GUID {0} ", guid);
                    }
                }

                Log.Flush();

                // The new request is re-checked only after both waits, because its client may have
                // disconnected during them. An ArgumentException here lets callers tell a
                // cancelled request apart from the busy case, which throws
                // InvalidOperationException.
                if (owinContext.Request.CallCancelled.IsCancellationRequested == true)
                {
                    Log.Debug("Enter SessionManager::Start(GUID) - Session was already closed by the client id: {0}. " +
                        "Cancellation Status: {1} Request Local Port: {2} Request Remote Port {3}",
                        guid, owinContext.Request.CallCancelled.IsCancellationRequested,
                        owinContext.Request.LocalPort, owinContext.Request.RemotePort);

                    throw new ArgumentException("Request was canceled");

                }
                MiteTiaSession session = new MiteTiaSession();

                // The message queue is started before the session is added to the map. If TryAdd
                // fails, the queue stays started and the new session object is never opened.
                MessageQueue.Instance.Start();

                // TryAdd fails only when this GUID is already a key in the map.
                if (sessionMap.TryAdd(guid, session) == false)
                {
                    throw new ArgumentException(String.Format("A session with GUID {0} already exists", guid));
                }

                Log.Debug("Enter SessionManager::Start(GUID) - Create a new session with the DAPService. " +
                            "Session Id in the MiteTia Sentinel REST API is: {0}", guid);

                // The GUID is published only after the session is in the map. CheckInput compares
                // the GUID first and then looks up the map, so a matching GUID always finds its
                // session here.
                lock (currSessionGuidLock)
                {
                    currSessionGuid = guid;
                }

                // Later Start calls poll this context's CallCancelled to decide whether the
                // current session's client is gone.
                currSessionOwinContext = owinContext;

                // This value is exposed through RequestRemotePort and is reset to 0 by Stop after
                // a successful removal.
                requestRemotePort = owinContext.Request.RemotePort;

                Log.Debug("Enter SessionManager::Start(GUID) - Create a new session with the DAPSErvice id: {0}. " +
                        "Cancellation Status: {1} Request Local Port: {2} Request Remote Port {3}",
                        guid, owinContext.Request.CallCancelled.IsCancellationRequested,
                        owinContext.Request.LocalPort, owinContext.Request.RemotePort);

                // Threading model, disposal and orientation correction are set before Open, and
                // all handlers below are attached before Open. That way the settings and
                // subscriptions are in place when the session opens.
                session.ThreadingModel = ThreadModel.FreeThreaded;
                session.AutoDispose = true;
                session.OrientationCorrection = true;

                session.DocumentAlertAdded += OnDocumentAlertAdded;
                session.DocumentClassified += OnDocumentClassified;
                session.DocumentComplete += OnDocumentComplete;
                session.DocumentError += OnDocumentError;
                session.DocumentFieldChanged += OnDocumentFieldChanged;
                session.DocumentFinalize += OnDocumentFinalize;
                session.DocumentFirstSideClassified += OnDocumentFirstSideClassified;
                session.DocumentFlip += OnDocumentFlip;
                session.DocumentImageAdded += OnDocumentImageAdded;
                session.DocumentNew += OnDocumentNew;
                session.DocumentRegionAdded += OnDocumentRegionAdded;
                session.PlatformError += OnPlatformError;
                session.PlatformStatusChanged += OnPlatformStatusChanged;
                session.ReaderDocumentInserted += OnReaderDocumentInserted;
                session.ReaderDocumentMayBeRemoved += OnReaderDocumentMayBeRemoved;
                session.ReaderDocumentRemoved += OnReaderDocumentRemoved;
                session.ReaderKeyRequest += OnReaderKeyRequest;
                session.ReaderStatusChanged += OnReaderStatusChanged;
                session.TransactionComplete += OnSessionTransactionComplete;
                session.TransactionNew += OnTransactionNew;

                // Open runs last, after the GUID and map entry are set. If it throws, the session
                // stays registered, and Stop is needed to clear it.
                session.Open();
                Log.Debug("Enter SessionManager::Start(GUID) - Session with the DAPSErvice was created. " +
                    "Session Id in the MiteTia Sentinel REST API: {0}",
                    guid);
            }
        }

        /// <summary>
        /// This method stops the current session.
        /// </summary>
        /// <param name="bCloseWebSocket">Indicates whether the web socket should be stopped as well</param>
        public static void Stop(bool bCloseWebSocket = true)
        {
            Log.Info("Enter SessionManager::Stop() - Stop session for GUID: {0}", currSessionGuid);

            try
            {
                // Guid.Empty marks "no session". Calling Stop again after a completed Stop returns
                // here without error.
                if (currSessionGuid == Guid.Empty)
                {
                    Log.Debug("SessionManager::Stop() - There is currently no active session");
                    return;
                }

                // The websocket is stopped before the map is inspected, so it is closed even when
                // the map turns out to be empty.
                if(bCloseWebSocket == true)
                {
                    WebScktHandler.Stop(false);
                }

                // An empty map returns without resetting currSessionGuid or requestRemotePort.
                if (sessionMap.IsEmpty)
                {
                    Log.Debug("SessionManager::Stop() - Session for Guid: {0} was already removed from the table", currSessionGuid);
                    return;
                }
                if (sessionMap.TryRemove(currSessionGuid, out MiteTiaSession session))
                {
                    Log.Info("SessionManager::Stop() - Stop the DAPSession for Guid: {0} is stopped", currSessionGuid);
                    // The queue is stopped only after Close returns, so it keeps running until the
                    // SDK session is closed.
                    session.Close();

                    MessageQueue.Instance.Stop();

                    Log.Info("SessionManager::Stop() - Guid id set to be empty");
                    // Clearing the GUID after removal is what makes CheckInput reject the old GUID
                    // from now on.
                    lock (currSessionGuidLock)
                    {
                        currSessionGuid = Guid.Empty;
                    }

                    requestRemotePort = 0;
                }
                else
                {
                    Log.Error("SessionManager::Stop() - Failed to remove the GUID: {0} from the list", currSessionGuid);
                    // TryRemove failed even though the map was not empty, meaning the entry is
                    // keyed by a different GUID. The GUID and port are left unchanged.
                    throw new InvalidOperationException("Failed to stop MiteTia Sentinel REST API session");
                }
            }
            catch (ArgumentNullException exc)
            {
                // Only ArgumentNullException is rewrapped here. The InvalidOperationException
                // thrown above passes through unchanged.
                Log.Error(exc, "Exception - while stopping the session.");
                throw new InvalidOperationException("Failed to stop MiteTia Sentinel REST API session ", exc);
            }
        }

        /// <summary>
        /// This method is to stop the session with the specified Id.
        /// </summary>
        /// <param name="id">The Id of the session to stop</param>
        public static void Stop(Guid id)
        {
            Log.Info("Enter SessionManager::Stop(GUID) - GUID {0}", id);

            // Only the current session can be stopped by id. This path always closes the websocket
            // as well.
            if (id != currSessionGuid)
            {
                Log.Error("Enter SessionManager::Stop() - GUID {0} is different from the currSessionGuid", id);
                throw new ArgumentException(string.Format("The specified Guid {0} is not handled by the MiteTia Sentinel REST API", id));
            }

            Stop(true);
        }

        /// <summary>
        /// This methods queries the list of readers that the DAPService is aware of 
        /// for the specific session.
        /// </summary>
        /// <param name="guid">The session Id</param>
        /// <param name="info">The ReaderInfo struct contain the reader information</param>
        public static void GetReaders(Guid guid, string readerName, out ReaderInfo info)
        {
            // The reader name is URL-encoded only for the log line. The SDK receives the result of
            // ValidationUtils.GetSafeString.
            Log.Info("Enter SessionManager::GetReaders(GUID) - GUID {0} readerName {1}", guid,
                                    HttpUtility.UrlEncode(readerName));
            // An unknown or non-current GUID throws here, before any SDK call is made.
            CheckInput(guid, out MiteTiaSession session);

            string safeName = ValidationUtils.GetSafeString(readerName);

            // info can be null when the SDK has no reader by that name. Both cases are logged, and
            // null is handed back to the caller.
            info = session.GetReaderInfo(safeName);

            if (info != null)
            {
                Log.Info("SessionManager::GetReaders() - GUID {0}, Reader Name {1}, ReaderInfo {2}",
                                        guid, HttpUtility.UrlEncode(readerName), info.ToString()); 
            }
            else
            {
                Log.Info("SessionManager::GetReaders() - GUID {0}, Reader Name {1} No ReaderInfo",
                                        guid, HttpUtility.UrlEncode(readerName));
            }
        }
        /// <summary>
        /// This method scans an unknown document.
        /// The type of the document should be automatically determined by the DAPSerivce.
        /// </summary>
        /// <param name="guid">The session Id</param>
        public static void ScanUnknownDocument(Guid guid)
        {
            Log.Info("Enter ScanUnknownDocument::GetReaders(GUID) - GUID {0}", guid);
            // As in the other per-session operations, CheckInput runs before the SDK is touched.
            CheckInput(guid, out MiteTiaSession session);

            session.ScanUnknownDocument();
        }

        /// <summary>
        /// This method triggers the document capturing process.
        /// </summary>
        /// <param name="guid">The session Id</param>
        public static void TriggerNewDocument(Guid guid)
        {
            Log.Info("Enter SessionManager::TriggerNewDocument() - GUID {0}", guid);
            CheckInput(guid, out MiteTiaSession session);

            session.TriggerNewDocument();
        }

        /// <summary>
        /// This method scans an unknown document on a device.
        /// The type of the document should be discovered by the DAPSerivce.
        /// The reader name can be retrieved from the session.
        /// </summary>
        /// <param name="guid">the session Id</param>
        /// <param name="readerName">the name of the reader to scan the document</param>
        public static void ScanUnknownDocumentOnDevice(Guid guid, string readerName)
        {
            Log.Info("Enter SessionManager::ScanUnknownDocumentOnDevice() - GUID {0}, Reader Name {1}",
                   guid, HttpUtility.UrlEncode(readerName));

            CheckInput(guid, out MiteTiaSession session);

            // The sanitized name is what reaches the SDK, while the raw name appears only in
            // URL-encoded form in the log.
            string safeName = ValidationUtils.GetSafeString(readerName);

            session.ScanUnknownDocumentOnDevice(safeName);
        }

        /// <summary>
        /// This method starts the DAPService, this is used in cases where the DAPService 
        /// should not be active all the time. 
        /// </summary>
        /// <param name="guid">the session Id</param>
        public static void StartService(Guid guid)
        {
            Log.Info("Enter SessionManager::StartService() - GUID {0} ", guid);
            CheckInput(guid, out MiteTiaSession session);

            session.StartService();
        }
        
        /// <summary>
        /// This method triggers capturing a new document from a specific reader.
        /// </summary>
        /// <param name="guid">the session Id</param>
        /// <param name="readerName">the name of the reader</param>
        public static void TriggerNewDocumentOnDevice(Guid guid, string readerName)
        {
            Log.Info("Enter SessionManager::TriggerNewDocumentOnDevice() - GUID: {0} Reader: {1}",
                 guid, HttpUtility.UrlEncode(readerName));

            CheckInput(guid, out MiteTiaSession session);

            // The same sanitizing is applied to the reader name before the trigger call.
            string safeName = ValidationUtils.GetSafeString(readerName);

            session.TriggerNewDocumentOnDevice(safeName);
        }

        /// <summary>
        /// This method stops the DAPService, this is used in cases where the DAPService 
        /// should not be active all the time. 
        /// </summary>
        /// <param name="guid">the session Id</param>
        public static void StopService(Guid guid)
        {
            Log.Info("Enter SessionManager::StartService() - GUID {0} ", guid);
            CheckInput(guid, out MiteTiaSession session);

            session.StopService();
        }

        /// <summary>
        /// This method triggers retrieving information of the current document.
        /// </summary>
        /// <param name="guid">the session Id</param>
        /// <param name="doc">the current Document</param>
        public static void CurrentDocument(Guid guid, out Document doc)
        {
            Log.Info("Enter SessionManager::CurrentDocument() - GUID {0} ", guid);

            // doc is assigned before CheckInput so the out parameter has a value on every path,
            // including when an exception propagates.
            doc = null;

            CheckInput(guid, out MiteTiaSession session);

            try
            {
                // The document is read only in the WaitForRemove state; every other state is
                // reported as busy. A null CurrentDocument is returned as null without an error.
                if (session.PlatformStatus == PlatformState.WaitForRemove)
                {
                    doc = session.CurrentDocument;

                    if (doc != null)
                    {
                        if (doc.DocumentInfo.CompletionStatus != DocumentCompletionStatus.Complete)
                        {
                            Log.Error("SessionManager::CurrentDocument() - GUID {0} Document is not completed. DocumentCompletionStatus is: {1} ", guid, doc.DocumentInfo.CompletionStatus);
                            throw new InvalidOperationException(String.Format("Document is not completed. DocumentCompletionStatus is: {0}", doc.DocumentInfo.CompletionStatus));
                        }
                    }
                }
                else
                {
                    Log.Error("SessionManager::CurrentDocument() - GUID {0} DAPService is busy. Platform Status is: {1} ", guid, session.PlatformStatus);
                    throw new InvalidOperationException(String.Format("DAPService is busy {0}. Please try later: ", session.PlatformStatus));
                }
            }
            catch (Exception exc) when (!(exc is InvalidOperationException))
            {
                // Exceptions other than InvalidOperationException are logged and swallowed, and
                // the caller receives doc as it stood at that point. CheckInput runs outside the
                // try, so its exceptions still propagate.
                Log.Error(exc, "Exception occured");
            }
        }

        /// <summary>
        /// This method triggers  a new document creation from a bitmap image file.
        /// It is indented for test and DEBUG purposes.
        /// </summary>
        /// <param name="guid"> the session id</param>
        /// <param name="fileName">the complete file name</param>
        public static void TriggerNewDocumentFromSample(Guid guid, string fileName)
        {
            Log.Info("Enter SessionManager::TriggerNewDocumentFromSample() - GUID {0} filename {1}", guid, fileName);

            CheckInput(guid, out MiteTiaSession session);

            ValidationUtils.CleanupSampleFileName(fileName);

            // The file is opened read-only and shared for reading, then handed to the session. It
            // is not disposed in this method.
            FileStream sampleImage = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

            session.TriggerNewDocumentFromSample(sampleImage);
        }

        /// <summary>
        /// This method updates the session with the new PresentationCorrection
        /// value.
        /// </summary>
        /// <param name="guid">Session GUID</param>
        /// <param name="presentationCorrection">Desired presentation correction value</param>
        public static void SetPresentationCorrectionSessionProperty(Guid guid, bool presentationCorrection)
        {
            // Every exception is swallowed here, including an unknown GUID from CheckInput, so the
            // caller cannot tell whether the value was applied.
            try
            {
                CheckInput(guid, out MiteTiaSession session);

                session.PresentationCorrection = presentationCorrection;

                Log.Debug("SessionManager::SetCorrection() - PresentationCorrection for session: {0} was set to: {1}",
                    guid, presentationCorrection);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Exception occured");
            }
        }

        /// <summary>
        /// This method updates the session with the new OrientationCorrection
        /// value.
        /// </summary>
        /// <param name="guid">Session GUID</param>
        /// <param name="orientationCorrection">Desired orienteation correction value</param>
        public static void SetOrienteationCorrectionSessionProperty(Guid guid, bool orientationCorrection)
        {
            // As with the presentation setter, failures, including a rejected GUID, are only
            // logged and never reach the caller.
            try
            {
                CheckInput(guid, out MiteTiaSession session);

                session.OrientationCorrection = orientationCorrection;
                Log.Debug("SessionManager::SetOrienteationCorrectionSessionProperty() - OrientationCorrection for session: {0} was set to: {1}",
                   guid, orientationCorrection);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Exception occured");
            }
        }

        /// <summary>
        /// This method returns the presentation correction property of the session.
        /// </summary>
        /// <param name="guid">Session GUID</param>
        public static bool GetPresentationCorrectionSessionProperty(Guid guid)
        {
            // Unlike the setters, CheckInput failures propagate to the caller here.
            CheckInput(guid, out MiteTiaSession session);

            bool presentationCorrection = session.PresentationCorrection;

            Log.Debug("SessionManager::GetPresentationCorrectionSessionProperty() - PresentationCorrection for session: {0} is: {1}",
                guid, presentationCorrection);

            return presentationCorrection;
        }

        /// <summary>
        /// This method returns the orientation correction property of the session.
        /// </summary>
        /// <param name="guid">Session GUID</param>
        public static bool GetOrienteationCorrectionSessionProperty(Guid guid)
        {
            // A GUID that does not match the current session propagates as an exception rather
            // than returning false.
            CheckInput(guid, out MiteTiaSession session);

            bool rienteationCorrection = session.OrientationCorrection;

            Log.Debug("SessionManager::GetOrienteationCorrectionSessionProperty() - OrientationCorrection for session: {0} is: {1}",
                guid, rienteationCorrection);

            return rienteationCorrection;
        }

        /// <summary>
        /// This method verifies that the inputs are valid
        /// </summary>
        /// <param name="guid">the session ID</param>
        /// <param name="dapSession">out parameter the retrieved DAP session</param>
        private static void CheckInput(Guid guid, out MiteTiaSession dapSession)
        {
            // This method has two failure types. A GUID other than the current one gives
            // ArgumentException. A matching GUID with no map entry gives ArgumentNullException.
            // When no session exists, currSessionGuid is Guid.Empty, so passing Guid.Empty gets
            // past the first check and fails at the lookup. The same ArgumentNullException occurs
            // in the window inside Stop between TryRemove and the GUID reset.
            if (guid != currSessionGuid)
            {
                Log.Error("GUID is different from the currSessionGuid");
                throw new ArgumentException(string.Format("The specified Guid {0} is not handled by the MiteTia Sentinel REST API", guid.ToString()));
            }

            if (sessionMap.TryGetValue(guid, out dapSession) == false)
            {
                throw new ArgumentNullException(string.Format("Failed to get session for GUID {0}", guid.ToString()));
            }
        }

        /// <summary>
        /// This method restarts the specific session without removing it from the session
        /// list.  This is applied in cases where the consumer would like to restart the session, e.g. 
        /// applying new configurations.
        /// Note that we assume that the client stops the session after each capturing.
        /// </summary>
        /// <param name="guid">the session</param>
        public void RestartService(Guid guid)
        {
            try
            {
                // Passing null is a no-op because the handler returns on a null argument. Nothing
                // is queued.
                OnSessionTransactionComplete(null);

                // The map is queried directly without CheckInput, so any GUID present in the map
                // is accepted, not only the current one.
                if (sessionMap.TryGetValue(guid, out MiteTiaSession session))
                {
                    Log.Debug("SessionManager::RestartService() - session {0} is restarted", guid);
                    // The session stays in the map across the restart, so the current GUID stays
                    // valid.
                    session.RestartService();
                }
                else
                {
                    Log.Debug("SessionManager::RestartService() - session {0} does not exist. MiteTiaSession is NOT restarted", guid);
                }
            }
            catch (Exception exc)
            {
                // All exceptions from the restart are logged and swallowed.
                Log.Error(exc, "Exception - SessionManager::RestartService() - Exception occuerd while restaring the DAPService");
            }
        }

        /// <summary>
        /// Reader Status Changed event received from the DAPService
        /// </summary>
        /// <param name="e">The args of the event, including the new reader status.</param>
        private static void OnReaderStatusChanged(ReaderStatusEventArgs e)
        {
            Log.Debug("Received event of ReaderStatusChanged, new Reader status is: {0}",
                      e.ReaderStatus.ToString());

            // Like every handler in this class, this one logs and then forwards the event
            // unchanged to MessageQueue.Instance. That queue is started in Start and stopped in
            // Stop.
            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// The Platform statue changed event received from the DAPService
        /// </summary>
        /// <param name="e">The args of the event, including the new Platform state.</param>

        private static void OnPlatformStatusChanged(PlatformStatusEventArgs e)
        {
            Log.Debug("Received event of PlatformStatusChanged, new Platform status is: {0}",
                     e.NewPlatformStatus.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// The Platform error  occured. Note that not all errors calling this event are 
        /// fatal, and can be recovered.
        /// </summary>
        /// <param name="e"></param>
        private static void OnPlatformError(PlatformErrorEventArgs e)
        {
            Log.Debug("Received event of PlatformError: {0}", e.ErrorInfo.Data);
            // Platform errors are forwarded like any other event. Whether one is fatal is left to
            // the receiver of the queue.
            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This method is related to the IPD and may be tested with some IPD devices that support
        /// this mechanism. 
        /// </summary>
        /// <param name="e"></param>
        private static void OnReaderDocumentMayBeRemoved(MiteTiaSessionEventArgs e)
        {
            Log.Debug("Received event in OnReaderDocumentMayBeRemoved, event type is: {0}",
                            e.EventType.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This event indicates that a new document was inserted. It is similar to the 
        /// TransactionNew event, but without the callback that indicaes exactly which document is obtained. 
        /// </summary>
        /// <param name="e">The args of the event</param>
        private static void OnReaderDocumentInserted(MiteTiaSessionEventArgs e)
        {
            Log.Debug("Received event in OnReaderDocumentInserted: {0}",
                       e.EventType.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// The flip event is calle on the IPD when the document may be flipped, it 
        /// is similar to the TransactionNew event, but without the callback object that indicates exactly which document is obtained.
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentFlip(MiteTiaSessionEventArgs e)
        {
            Log.Debug("Received event in OnDocumentFlip: {0}",
                       e.EventType.ToString());
            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This is hour main event - it indicates that all sides of the document asre captured and 
        /// the DAPService is read to deliver the data. This is the expected event in mose cases. 
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentComplete(DocumentEventArgs e)
        {
            Log.Debug("Received event in OnDocumentComplete: {0}",
                        e.Document.Properties.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This event happens when the session is finished. Note that no data is set due to this event
        /// all the data related with the document capture should already be sent with the OnDocumentComplete.
        /// </summary>
        /// <param name="e"></param>
        private static void OnSessionTransactionComplete(TransactionEventArgs e)
        {
            // A null argument is accepted only so RestartService can call this directly.
            // SDK-raised events always go through to the queue.
            if (e == null)
            {
                return;
            }
            Log.Debug("Received event in OnSessionTransactionComplete: {0} ",
                      e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// The alert message can be indicated by the reader and not only from the DAPService algorithm.
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentAlertAdded(DocumentAlertEventArgs e)
        {
            Log.Debug("Received event in OnDocumentAlertAdded: {0}",
                        e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This method indicates that the document was classified - this means that we recognized 
        /// the document/passport/ ID and was able to obtain all details in the document
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentClassified(DocumentEventArgs e)
        {
            Log.Debug("Received event in OnDocumentClassified: {0}",
               e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This method indicates on errors that occured during the session
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentError(DocumentEventArgs e)
        {
            Log.Debug("Received event in OnDocumentError: {0}",
               e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This event indicates that a field was changed - this can be used when you have a capturing policy 
        /// that enables to change some fields that are not well identified - we must tell the DAPService on any changes 
        /// that we applied.
        /// This can be used to update/modify a specific field (key-value) in the document.
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentFieldChanged(DocumentFieldEventArgs e)
        {
            Log.Debug("Received event in OnSessionTransactionComplete: {0}",
               e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// The document is finalized - this event happens after the document is Complete and was sent to 
        /// the DAPService after the data that was passed from the user was verified
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentFinalize(DocumentEventArgs e)
        {
            Log.Debug("Received event in OnDocumentFinalize: {0}",
                e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// We have a capturing process with multiple ROIS (SIDES) - e.g. ID Card (both sides) - 
        /// this event indicates that the first side was processed by the Validation Algorithm and classified.
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentFirstSideClassified(DocumentEventArgs e)
        {
            Log.Debug("Received event in OnDocumentFirstSideClassified: {0}",
                 e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This event is called when a new IMAGE is identified, the IMAGE is the presentation of the document
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentImageAdded(DocumentImageEventArgs e)
        {
            Log.Debug("Received event in OnDocumentImageAdded: {0} ",
                 e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// Indicates that new document was detected in the reader.
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentNew(DocumentEventArgs e)
        {
            Log.Debug("Received event in OnDocumentNew: {0}",
               e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This event is called when a new document region is added.
        /// </summary>
        /// <param name="e"></param>
        private static void OnDocumentRegionAdded(DocumentRegionEventArgs e)
        {
            Log.Debug("Received event in OnDocumentRegionAdded: {0} ",
                e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// The document is removed from the reader, this may indicate that we can request for starting
        /// a new session/capturing
        /// </summary>
        /// <param name="e"></param>
        private static void OnReaderDocumentRemoved(MiteTiaSessionEventArgs e)
        {
            Log.Debug("Received event in OnReaderDocumentRemoved: {0}",
                        e.EventType.ToString());
            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This event request the application to return a key to access the reader - 
        /// currently, we do not create any keys, the event is only forwarded.
        /// </summary>
        /// <param name="e"></param>
        private static void OnReaderKeyRequest(ReaderKeyRequestEventArgs e)
        {
            Log.Debug("Received event in OnReaderKeyRequest: {0}",
               e.EventType.ToString());
            // No key is produced here; the request is only forwarded to the queue.
            MessageQueue.Instance.AddMessage(e);
        }

        /// <summary>
        /// This event indicates that a new transaction was started - new transaction is created 
        /// whenever the document should be captured or movred.
        /// </summary>
        /// <param name="e"></param>
        private static void OnTransactionNew(TransactionEventArgs e)
        {
            Log.Debug("Received event in OnTransactionNew: {0} ",
               e.TransactionInfo.ToString());

            MessageQueue.Instance.AddMessage(e);
        }
    }
}

/*
 * Starts and stops the service's REST API through one shared instance. Start gets the host URI
 * from Config, starts the web socket handler, then hosts the OWIN Startup pipeline on that URI and
 * keeps the returned handle. Stop undoes this in reverse: it asks the web socket handler to stop,
 * waits for it to close, disposes the hosted app, and finally flushes and closes the log. Neither
 * method lets an exception escape; failures are only logged.
 */
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Owin.Hosting;

namespace SentinelWebService
{
    /// <summary>
    /// Public class ApplicationManagement - Start-Stop REST API for the Sentinel Web Server  
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)] 
    public sealed class ApplicationManagement
    {
        /// <summary>
        /// Handle returned by WebApp.Start. It stays null if Start failed or was never called,
        /// which is why Stop checks it before disposing.
        /// </summary>
        private System.IDisposable app = null;
        /// <summary>
        /// Created when the type is first used. Because the constructor is private, Instance always
        /// hands out this one object.
        /// </summary>
        [DataMember] private static readonly ApplicationManagement instance = new ApplicationManagement();

        private string name { get; }

        #region constructions
        static ApplicationManagement() { }

        #endregion constructions
        
        private ApplicationManagement()
        {
        }

        #region properties
        public static ApplicationManagement Instance
        {
            get { return instance; }
        }
        #endregion properties 
        /// <summary>
        /// This method starts the REST API of the Sentinel Web Server
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public void Start()
        {
            string uriHost = "";
            try
            {
                uriHost = Config.Instance.HostUri;
                Log.Debug("ApplicationManagement::Start() - HostURI is: {0}", uriHost);
               WebScktHandler.Start();
               // The web socket handler is started first, so if hosting fails here the handler
               // keeps running while app stays null.
               app = WebApp.Start<Startup>(uriHost);
            }
            catch (System.Exception e) when (e.InnerException is System.Net.HttpListenerException hlExc)
            {
                // The filter above only catches listener errors that arrive as the inner
                // exception. Native code 183 is logged as a busy port; any other code logs the
                // full exception.
                if (hlExc.NativeErrorCode == 183)
                {
                    Log.Error("ApplicationManagement::Start() - The listening port is occupied. Please start the MiteTia Sentinel REST API with a different listening port");
                }
                else
                {
                    Log.Error(e, "Exception - ApplicationManagement::Start()");
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Exception - ApplicationManagement::Start()");
            }
        }

        /// <summary>
        /// This method stop all session of the this instance of the service
        /// It stops the REST API of the service
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public void Stop()
        {
            try {
                Log.Debug("ApplicationManagement::Stop() - enter");

                WebScktHandler.Stop(true);

                if (WebScktHandler.Stopping) {
                    Log.Debug("ApplicationManagement::Stop() - Websocket is closing, wait until it is closed.");
                    // Polls every 500 ms for at most 40 rounds, so Stop waits up to 20 seconds for
                    // the web socket to close and then carries on regardless.
                    for (int cnt = 0; WebScktHandler.Stopping && cnt < 40; cnt++) {
                        System.Threading.Thread.Sleep(500);
                    }

                    if( WebScktHandler.Stopping)
                    {
                        Log.Debug("ApplicationManagement::Stop() - After 20 sec. of wait the websocket still exists.");
                    }
                    else
                    {
                        Log.Info("ApplicationManagement::Stop() - Clear to exist");
                    }
                }

                if (app != null) app.Dispose();

                Log.Debug("Stop() - exit");
                // The log is flushed and closed only when every earlier step succeeds. If one
                // throws, the catch logs the error and the log stays open.
                Log.Flush();
                Log.Close();
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Exception - ApplicationManagement::Stop()");
            }
        }
    }
}

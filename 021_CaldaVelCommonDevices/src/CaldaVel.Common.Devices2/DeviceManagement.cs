using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml;

using CaldaVel.Common.Resources;
using CaldaVel.Common.Threading;
using CaldaVel.Common.Security;

namespace CaldaVel.Common.Devices2
{
    //
    // class NativeMethods
    //
    internal class NativeMethods
    {
        [DllImport("msi.dll", SetLastError=true)]
        public static extern int MsiEnumProducts(int iProductIndex, StringBuilder lpProductBuf);
        [DllImport("msi.dll", CharSet=CharSet.Unicode)]
        public static extern int MsiGetProductInfo(string szProduct, string szProperty, [Out] StringBuilder lpValueBuf, ref int pcchValueBuf);
        /// <summary>
        /// Declared here but not called from the code in this file.
        /// </summary>
        [DllImport("user32.dll", SetLastError=true)]
        public static extern bool PostMessage(IntPtr hWnd, WindowMessageType msg, IntPtr wParam, IntPtr lParam);
    }

    //
    // enum WindowMessageType
    //
    internal enum WindowMessageType
    {
        WM_NCDESTROY = 0x0082
    }

    //
    // class DeviceManagementThread
    //
    /// <summary>Runs background management of devices registered with the device manager.  This 
    /// background thread operates on a polling model to interrogate all of the registered managed 
    /// devices or to detect error conditions and off-line devices.  Optionally, it can also 
    /// operate in auto-discovery mode, which causes it to attempt to discover unregistered 
    /// devices.  If any devices are discovered, or any registered devices become off-line or 
    /// have error conditions, they are announced via the DeviceFound, DeviceOffline, and 
    /// DeviceError events.</summary>
    internal class DeviceManagementThread : IDisposable
    {
        #region Constructor

        /// <summary>Constructs a new instance of the DeviceManagementThread class with an optional 
        /// XmlElement instance containing device configurations.</summary>
        /// <param name="deviceManager">The parent DeviceManager that created this instance 
        /// of the DeviceManagementThread class; its devices are the ones being managed.</param>
        /// <param name="deviceConfiguration">An optional XmlElement containing the device 
        /// configurations.</param>
        public DeviceManagementThread(DeviceManager deviceManager, XmlElement deviceConfiguration)
        {
            // A null configuration is allowed and leaves m_DeviceConfiguration null.
            if (deviceManager == null)
                throw new CaldaVelException("Cannot initialize DeviceManagementThread with a null DeviceManager instance");

            m_DeviceManager = deviceManager;
            if(deviceConfiguration != null)
                m_DeviceConfiguration = new ConfigurationNode(deviceConfiguration);

            //Create the device management worker and assign it to the DeviceManagementThread instance
            m_Worker.Name = "Device Management Worker";
            m_Worker.Poll += new EventHandler(Worker_Poll);
            m_Worker.PollingModifierChanged += new EventHandler(Worker_PollingModifierChanged);
            // Both multipliers are set to 1.0.
            m_Worker.AcceleratedModeMultiplier = 1.0f;
            m_Worker.PassiveModeMultiplier = 1.0f;
            m_Worker.AcceleratedModeTimeout = acceleratedModeTimeout;
            m_Worker.NormalModeTimeout = normalModeTimeout;
            m_Thread.Name = "Device Management Thread";
            m_Thread.Add(m_Worker);
        }

        #endregion Constructor

        #region Public Methods and Properties

        //
        // IDisposable.Dispose() method
        //
        public void Dispose()
        {
            Stop();
            GC.SuppressFinalize(this);
        }

        // Start processing on the device management thread
        // 
        public void Start()
        {
            // An instance can be started only while its thread is not running; a second Start
            // throws.
            if (m_Thread.IsAlive == true)
                throw new ApplicationException("Device management thread has already been started");

            Log.Debug("DeviceManagementThread starting");

            // Every run begins in Normal mode, where discovery runs on every poll.
            m_Worker.PollingModifier = DynamicPollingWorker.PollingModifierEnum.Normal;
            m_Thread.Start();
        }

        // Stop processing on the device management thread.
        //
        public void Stop()
        {
            // Waits up to threadTerminateTimeout (10 s) for the thread to end.
            m_Thread.Stop(threadTerminateTimeout, true);
        }

        // Suspend device management updates performed by this instance
        public void Suspend()
        {
            // Throws when the thread is not running. Suspending twice is not an error: it logs a
            // warning and returns.
            if (m_Thread.IsAlive == false)
                throw new ApplicationException("DeviceManagementThread cannot " +
                    "be suspended when not started");

            if (m_Worker.IsSuspended == true)
            {
                Log.Warning("DeviceManagementThread: " +
                    "DeviceManagementThread is already suspended");
                return;
            }

            Log.Debug("DeviceManager:  Suspending the device management thread");

            //  Enables client applications to suspend device management (polling) when not
            //  concerned with device state so that device communication does not interfere  
            //  with device operation.  For instance, capture is currently active whereby the 
            //  application has a blocking call into the device and does not need to continuously
            //  poll the device to determine its state.  In this case, polling must be suspended
            //  since all responses from the device would be (timedout, unknown or device busy)
            //  leading to false conclusions about the device's state.

            m_Worker.Suspend();

            Log.Debug("DeviceManager:  Device management thread suspended");
        }

        // Resume device management updates performed by this instance
        public void Resume()
        {
            // Resuming a worker that is not suspended logs a warning and returns.
            if (m_Thread.IsAlive == false)
                throw new ApplicationException("DeviceManagementThread cannot " +
                    "be suspended when not started");

            if (m_Worker.IsSuspended == false)
            {
                Log.Warning("DeviceManagementThread: " +
                    "DeviceManagementThread is not currently suspended");
                return;
            }

            Log.Debug("DeviceManager:  Resuming the device management thread");

            m_Worker.Resume();

            Log.Debug("DeviceManager:  Device management thread resumed");
        }

        // True if the thread is currently suspended, false otherwise
        public bool IsSuspended
        {
            get { return m_Worker.IsSuspended; }
        }

        // Get/Set the polling interval in milliseconds for this instance
        public int PollingInterval
        {
            get { return m_Worker.PollingInterval; }
            set
            {
                m_Worker.PollingInterval = value;
                Log.Debug("DeviceManagementThread.PollingInterval = {0} ms", m_Worker.PollingInterval);
            }
        }

        // Get/Set whether this instance of DeviceManagementThread will automatically 
        // attempt to discover "new" (unregistered) devices and announce them via the
        // DeviceFound event.
        public bool AutoDiscoverNewDevices
        {
            get { return m_AutoDiscoverNewDevices; }
            set
            {
                m_AutoDiscoverNewDevices = value;
                Log.Debug("DeviceManagementThread.AutoDiscoverNewDevices = {0}", m_AutoDiscoverNewDevices);
            }
        }

        //
        // event DeviceFound
        //
        public event DeviceManagerDeviceFoundHandler DeviceFound;

        //
        // event DeviceError
        //
        public event DeviceManagerErrorHandler DeviceError;

        //
        // event DeviceOffline
        //
        public event DeviceManagerEventHandler DeviceOffline;

        #endregion Public Methods and Properties

        #region Private Methods and Properties

        //
        // Worker_Poll
        //
        private void Worker_Poll(object sender, EventArgs e)
        {
            // Runs on the worker thread once per polling interval. Nothing may escape this method
            // (see the catch below).
            try
            {
                if (IsSuspended == true)
                {
                    Log.Debug("DeviceManagementThread:  Worker_Poll, suspended = true");
                }
                else
                {
                    #region Poll...
                    Log.Debug("DeviceManagementThread:  Beginning poll");

                    //
                    // Handle suppression of log messages
                    //
                    if (m_Worker.PollingModifier == DynamicPollingWorker.PollingModifierEnum.Normal)
                    {
                        if (Log.IsSupressed == true)
                            Log.ResumeAllCategories();
                    }
                    else
                    {
                        if (Log.IsSupressed == false)
                            Log.SuppressAllCategoriesExcept(Log.Category.Device);
                    }

                    // Holds the instance lock so that the error/offline check and discovery never
                    // overlap.
                    lock (this)
                    {
                        CheckForErrorAndOfflineDevices();

                        if (m_AutoDiscoverNewDevices == true)
                        {   // automatically search for new devices at a lower frequency
                            //
                            bool bDiscoverDevices;  
                            if (m_Worker.PollingModifier == DynamicPollingWorker.PollingModifierEnum.Normal ||
                                    (m_Worker.PollingModifier == DynamicPollingWorker.PollingModifierEnum.Accelerated && 
                                        (m_PollSequence % 2) == 0) ||
                                    (m_Worker.PollingModifier == DynamicPollingWorker.PollingModifierEnum.Passive && 
                                        (m_PollSequence % 4) == 0))
                                bDiscoverDevices = true;
                            else
                                bDiscoverDevices = false;

                            // The counter is advanced whether or not discovery runs. It is a uint,
                            // so wrapping around does not throw.
                            m_PollSequence++;

                            if (bDiscoverDevices)
                                DiscoverNewDevices();
                        }
                    }

                    Log.Debug("DeviceManagementThread:  Exiting poll");
                    #endregion Poll...
                }
            }
            catch (Exception exception)
            {		//must catch all exceptions to prevent background worker thread from dying
                Log.Error(exception,
                    "An unexpected error occurred in the DeviceManagementThread.  Resuming.");
            }
        }

        /// <summary>
        /// Mode changes are acted on only when raised on the worker thread itself. Outside Normal
        /// mode the counter is reset to 0, so the first poll in Accelerated or Passive mode
        /// discovers.
        /// </summary>
        void Worker_PollingModifierChanged(object sender, EventArgs e)
        {
            if (m_Thread.IsCurrentlyRunningOnWorkerThread == true)
            {
                // Handle suppression of log messages
                //
                if (m_Worker.PollingModifier == DynamicPollingWorker.PollingModifierEnum.Normal)
                {
                    if (Log.IsSupressed == true)
                        Log.ResumeAllCategories();
                }
                else
                {
                    if (Log.IsSupressed == false)
                        Log.SuppressAllCategoriesExcept(Log.Category.Device);
                    m_PollSequence = 0;
                }
            }
        }

        //
        // CheckForErrorAndOfflineDevices
        //
        private void CheckForErrorAndOfflineDevices()
        {   //automatically fire DeviceError and DeviceOffline events as needed
            //
            for (int i = 0; i < m_DeviceManager.GetDeviceCount(); i++)
            {
                // Checked for each device so that a Suspend issued mid-poll takes effect before
                // the next device is touched.
                if (IsSuspended == true)
                    break;

                ManagedDevice device = m_DeviceManager.GetDevice(i);
                DeviceStatus status = device.DeviceStatus;

                if (status == DeviceStatus.Error && DeviceError != null)
                {
                    // A faulty device forces Normal mode and unmutes logging so the event and its
                    // diagnostics are visible.
                    m_Worker.PollingModifier = DynamicPollingWorker.PollingModifierEnum.Normal;
                    if (Log.IsSupressed == true)
                        Log.ResumeAllCategories();

                    Log.Debug( "DeviceManagement Error/Offline Check: Name = {0}, Status = {1}, Allocated = {2}", 
                        new object[] { device.DeviceName, status, device.IsAllocated } );

                    // A throwing subscriber is logged, and the loop goes on to the next device.
                    try
                    {
                        DeviceError(this,
                            new DeviceManagerErrorEventArgs(device, device.LastDeviceError));
                    }
                    catch (Exception e)
                    {
                        Log.Error(e,
                            "An error occurred firing the DeviceError event while checking for errors and off-line devices");
                    }
                }
                else if (status == DeviceStatus.Offline || status == DeviceStatus.Unknown)
                {
                    if (DeviceOffline != null)
                    {
                        m_Worker.PollingModifier = DynamicPollingWorker.PollingModifierEnum.Normal;
                        if (Log.IsSupressed == true)
                            Log.ResumeAllCategories();

                        Log.Debug( "DeviceManagement Error/Offline Check: Name = {0}, Status = {1}, Allocated = {2}", 
                            new object[] { device.DeviceName, status, device.IsAllocated } );

                        try
                        {
                            DeviceOffline(this, new DeviceManagerEventArgs(device));
                        }
                        catch (Exception e)
                        {
                            Log.Error(e,
                                "An error occurred firing the DeviceOffline event while checking for errors and off-line devices");
                        }
                    }
                }
            }
        }

        //
        // DiscoverNewDevices
        //	
        private void DiscoverNewDevices()
        {
            foreach (DeviceManager.DeviceTuple tuple in m_DeviceManager.DeviceTuples)
            {
                if (IsSuspended == true)
                    return;

                // Each driver is isolated, so one failing enumeration does not stop discovery for
                // the others.
                try
                {
                    string[] deviceIDs = tuple.Device.EnumerateDevices(tuple.DeviceConfiguration.DeviceSettings);

                    if (deviceIDs != null)
                    {
                        if (IsSuspended == true)
                            return;

                        foreach (string id in deviceIDs)
                        {
                            // GetDevice(string) returns null for unmanaged ids. A previously
                            // unseen id switches back to Normal mode even when nothing subscribes
                            // to DeviceFound.
                            if (m_DeviceManager.GetDevice(id) == null)
                            {   // This is a device we are not currently
                                // managing.  It may be new or it may not
                                // even belong to us.  Announce it in
                                // case somebody wants to do something
                                // with it.
                                m_Worker.PollingModifier = DynamicPollingWorker.PollingModifierEnum.Normal;

                                if (DeviceFound != null)
                                {
                                    try
                                    {
                                        DeviceManagerDeviceFoundEventArgs args =
                                            new DeviceManagerDeviceFoundEventArgs(id, tuple.DeviceConfiguration);
                                        DeviceFound(this, args);
                                    }
                                    catch (Exception e)
                                    {
                                        Log.Error(e,
                                            "An error occurred firing the DeviceFound while discovering devices");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    string deviceClass = ((tuple != null) && (tuple.DeviceConfiguration != null)) ? 
                        tuple.DeviceConfiguration.DeviceClass : "unknown";

                    Log.Error(e,
                        "An unexpected error occurred trying to discover devices of type {0}", deviceClass);
                }
            }
        }

        #endregion Private Methods and Properties

        #region Fields

        /// <summary>
        /// 10 000 ms = 10 s to wait for the thread when stopping.
        /// </summary>
        const int threadTerminateTimeout = 10000; //thread terminate timeout in msec
        /// <summary>
        /// 30 000 ms = 30 s.
        /// </summary>
        const int acceleratedModeTimeout = 30000; //accel mode timeout in msec
        /// <summary>
        /// 600 000 ms = 10 minutes.
        /// </summary>
        const int normalModeTimeout = 600000; //normal mode timeout in msec

        DeviceManager m_DeviceManager;
        ConfigurationNode m_DeviceConfiguration = null;
        AssignableWorkerThread m_Thread = new AssignableWorkerThread();
        DynamicPollingWorker m_Worker = new DynamicPollingWorker();
        bool m_AutoDiscoverNewDevices = true;
        /// <summary>
        /// Counts polls for discovery throttling and is reset when leaving Normal mode.
        /// </summary>
        uint m_PollSequence;

        #endregion Fields
    }

}

/*
 * Loads device driver classes from assemblies named in XML configuration and keeps the devices
 * that are open in a locked list of ManagedDevice wrappers. Open reads the settings, builds one
 * instance per configured driver, and starts a DeviceManagementThread that reports devices found,
 * in error or offline; the handlers here open or close devices in response. Callers allocate a
 * device for exclusive use and release it again. Device events are passed on as manager events.
 * Open must succeed before almost every other member is used, and Close or Dispose shuts the
 * thread down before the devices are closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;

namespace CaldaVel.Common.Devices2
{
    public class DeviceManager : IDisposable
    {
        /// <summary>
        /// Pairs a configuration entry with the driver instance built from it in Open; entries are
        /// only added when the driver was created and reports itself licensed.
        /// </summary>
        internal class DeviceTuple
        {
            public DeviceTuple(DeviceConfiguration deviceConfiguration, IDevice device)
            {
                DeviceConfiguration = deviceConfiguration;
                Device = device;
            }

            public DeviceConfiguration DeviceConfiguration { get; set; }
            public IDevice Device { get; set; }

        }

        #region Static members

        /// <summary>
        /// Stateless parser reused by GetNameValueConfig to turn a raw configuration section into a
        /// NameValueCollection.
        /// </summary>
        private static readonly NameValueSectionHandler nameValueHandler = new NameValueSectionHandler();

        #endregion

        #region Private data

        /// <summary>
        /// Set true only at the very end of a successful Open and cleared at the end of Close;
        /// ValidateOpen reads it through IsOpen.
        /// </summary>
        private bool m_IsOpen = false;
        /// <summary>
        /// Exists only while the manager is open; the settings properties and Suspend/Resume go
        /// straight to it, so ValidateOpen must run first.
        /// </summary>
        private DeviceManagementThread m_ManagementThread = null;

        /// <summary>
        /// Open devices in the order they were added; also used as the lock object for every read
        /// or change of the list.
        /// </summary>
        private readonly IList<ManagedDevice> m_Devices = new List<ManagedDevice>();
        /// <summary>
        /// These three flags default to true and may be overridden by the settings section in Open;
        /// the event handlers read them each time an event arrives.
        /// </summary>
        private bool m_AutoOpenOnDiscovery = true;
        private bool m_AutoCloseOnError = true;
        private bool m_AutoCloseOnOffline = true;
        /// <summary>
        /// Filled by Open with the licensed drivers from the configuration; Dispose disposes each
        /// of them.
        /// </summary>
        internal readonly ICollection<DeviceTuple> DeviceTuples = new List<DeviceTuple>();

        #endregion

        #region Construction

        public DeviceManager()
        {
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Close runs first so the management thread is stopped and the managed devices are
        /// disposed before the configured driver instances are disposed.
        /// </summary>
        public void Dispose()
        {
            Close();

            foreach (var t in DeviceTuples)
                t.Device.Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Device manager operations

        /// <summary>
        /// Throws if already open; a null element is allowed and gives an open manager with default
        /// settings and no configured devices.
        /// </summary>
        public void Open(XmlElement configuration)
        {
            if (m_IsOpen)
            {
                throw new CaldaVelException("Device manager is already open");
            }

            Log.Info("Opening device manager");

            // Wraps the raw XML so values can be read by path with a fallback default.
            ConfigurationNode config = configuration == null ? null : new ConfigurationNode(configuration);

            if (config != null)
            {
                // The current property value is passed as the default, so a missing setting keeps
                // whatever the caller assigned before Open.
                AutoOpenOnDiscovery = config.GetBoolean("settings/autoOpenOnDiscovery", AutoOpenOnDiscovery);
                AutoCloseOnError = config.GetBoolean("settings/autoCloseOnError", AutoCloseOnError);
                AutoCloseOnOffline = config.GetBoolean("settings/autoCloseOnOffline", AutoCloseOnOffline);
            }

            // The second argument is false here and the result is checked for null, so a missing
            // devices section is treated as no devices.
            ConfigurationNode devices = config == null ? null : config["devices", false];

            Log.Info("Configured managed devices:");

            var deviceNodes = devices == null ? null : devices.GetNodes("device");
            if (deviceNodes == null || deviceNodes.Count == 0)
            {
                Log.Info("     No devices configured");
            }

            else
            {
                foreach (ConfigurationNode device in deviceNodes)
                {
                    // Each device entry names the assembly file and the full class name of its
                    // driver; these become the DeviceConfiguration used to build it.
                    string assembly = device.GetString("assembly");

                    string clss = device.GetString("class");

                    string source;
                    // Only for this one class name is the settings/source value read, and it is
                    // used only for the log line.
                    if (clss == "CaldaVel.MiteTia.Devices2.TwainReader")
                    {
                        source = device.GetString("settings/source", string.Empty);

                        Log.Info("     Assembly=[{0}], Class=[{1}], Source=[{2}]", assembly, clss, source);
                    }
                    else
                    {
                        Log.Info("     Assembly=[{0}], Class=[{1}]", assembly, clss);
                    }
                    
                    // May be null when the entry has no settings child; it is passed on to
                    // DeviceConfiguration as it is.
                    XmlElement settings = device.Xml["settings"];

                    DeviceConfiguration deviceConfig = new DeviceConfiguration(assembly, clss, settings);

                    // CreateDevice logs and returns null rather than throwing, so a bad entry is
                    // skipped and the rest still load.
                    IDevice driver = CreateDevice(deviceConfig);

                    if (driver != null)
                    {
                        // Unlicensed drivers are disposed at once and never kept, so only licensed
                        // ones reach DeviceTuples.
                        if (driver.IsLicensed)
                        {
                            var driverTuple = new DeviceTuple(deviceConfig, driver);
                            DeviceTuples.Add(driverTuple);
                        }
                        else
                        {
                            driver.Dispose();

                        }
                    }
                }   
            }

            // Never throws; the result is null when the driver package is not found or its version
            // cannot be read.
            DriverVersion = LogIdentifyDriversInfo();

            // The thread gets the raw devices XML, or null when there is none, and its events must
            // be hooked before Start so nothing it raises is missed.
            m_ManagementThread = new DeviceManagementThread(this, devices == null ? null : devices.Xml);
            m_ManagementThread.DeviceFound += new DeviceManagerDeviceFoundHandler(ManagementThread_DeviceFound);
            m_ManagementThread.DeviceError += new DeviceManagerErrorHandler(ManagementThread_DeviceError);
            m_ManagementThread.DeviceOffline += new DeviceManagerEventHandler(ManagementThread_DeviceOffline);
            // The polling and discovery defaults come from the thread itself, so only values
            // present in the configuration change them.
            if (config != null)
            {
                m_ManagementThread.PollingInterval = config.GetInt32("settings/pollingInterval", m_ManagementThread.PollingInterval);
                m_ManagementThread.AutoDiscoverNewDevices = config.GetBoolean("settings/autoDiscoverNewDevices", m_ManagementThread.AutoDiscoverNewDevices);
            }
            m_ManagementThread.Start();

            // Set only after the thread has started; an exception anywhere above leaves the
            // manager closed.
            m_IsOpen = true;

            Log.Info("Device manager opened");
        }

        /// <summary>
        /// Resolves the path to absolute form, loads the file, and passes its root element to the
        /// XML overload; the open check is repeated here so the file is not loaded needlessly.
        /// </summary>
        public void Open(string configurationFile)
        {
            if (m_IsOpen)
            {
                throw new CaldaVelException("Device manager is already open");
            }

            configurationFile = AbsolutePath.GetAbsolutePath(configurationFile);

            Configuration config = Configuration.LoadFile(configurationFile);

            Open(config.RootNode.Xml);
        }

        /// <summary>
        /// Does nothing when the manager is not open, so calling it twice, or Dispose after Close,
        /// is harmless.
        /// </summary>
        public void Close()
        {
            if (m_IsOpen)
            {
                // Shut down the management thread
                m_ManagementThread.Dispose();
                m_ManagementThread = null;

                // Must run while m_IsOpen is still true, because CloseDevice calls ValidateOpen
                // and would throw once the flag is cleared.
                CloseAllDevices();

                m_IsOpen = false;
            }
        }

        public bool IsOpen
        {
            get { return m_IsOpen; }
        }

        #endregion

        #region Device manager settings

        /// <summary>
        /// Passed straight through to the management thread; reading or writing it throws when the
        /// manager is not open.
        /// </summary>
        public int PollingInterval
        {
            get
            {
                ValidateOpen();
                return m_ManagementThread.PollingInterval;
            }
            set
            {
                ValidateOpen();
                m_ManagementThread.PollingInterval = value;
            }
        }

        /// <summary>
        /// Passed through to the management thread in the same way as PollingInterval, and likewise
        /// throws when closed.
        /// </summary>
        public bool AutoDiscoverNewDevices
        {
            get
            {
                ValidateOpen();
                return m_ManagementThread.AutoDiscoverNewDevices;
            }
            set
            {
                ValidateOpen();
                m_ManagementThread.AutoDiscoverNewDevices = value;
            }
        }

        /// <summary>
        /// When true, a device reported as found is opened at once by ManagementThread_DeviceFound.
        /// </summary>
        public bool AutoOpenOnDiscovery
        {
            get { return m_AutoOpenOnDiscovery; }
            set { m_AutoOpenOnDiscovery = value; }
        }

        /// <summary>
        /// When true, a device error reported by the management thread closes that device after
        /// DeviceError has been raised.
        /// </summary>
        public bool AutoCloseOnError
        {
            get { return m_AutoCloseOnError; }
            set { m_AutoCloseOnError = value; }
        }

        /// <summary>
        /// When true, a device reported offline is closed after DeviceOffline has been raised.
        /// </summary>
        public bool AutoCloseOnOffline
        {
            get { return m_AutoCloseOnOffline; }
            set { m_AutoCloseOnOffline = value; }
        }

        #endregion

        #region Device retrieval

        public int GetDeviceCount()
        {
            ValidateOpen();

            int count;
            lock (m_Devices) count = m_Devices.Count;
            return count;
        }

        /// <summary>
        /// Matches on ManagedDevice.DeviceClass, which is the short type name, so a driver class
        /// A.B.Reader is counted under "Reader", not under its full name.
        /// </summary>
        public int GetDeviceCount(string deviceClass)
        {
            ValidateOpen();

            int count;
            lock (m_Devices) count = m_Devices.Where(d => d.DeviceClass == deviceClass).Count();
            return count;
        }

        /// <summary>
        /// Counts devices whose runtime type is deviceType or derives from it or implements it, so
        /// passing an interface counts every implementer.
        /// </summary>
        public int GetDeviceCount(Type deviceType)
        {
            ValidateOpen();

            int count;
            lock (m_Devices) count = m_Devices.Where(d => deviceType.IsAssignableFrom(d.Device.GetType())).Count();
            return count;
        }

        public ManagedDevice GetDevice(int index)
        {
            ValidateOpen();

            ManagedDevice device;
            // ElementAtOrDefault gives null for a negative index or one past the end, which then
            // becomes the exception below.
            lock (m_Devices) device = m_Devices.ElementAtOrDefault(index);
            if (device == null)
            {
                throw new CaldaVelException("DeviceManager.GetDevice:  Null or incorrect type found at index '{0}'", index);
            }
            return device;
        }

        /// <summary>
        /// Unlike the index overloads, returns null instead of throwing when no device has that
        /// name; with duplicate names the first added wins.
        /// </summary>
        public ManagedDevice GetDevice(string deviceName)
        {
            ValidateOpen();

            ManagedDevice device;
            lock (m_Devices) device = m_Devices.FirstOrDefault(d => d.DeviceName == deviceName);
            return device;
        }

        /// <summary>
        /// The index counts only among devices of that short class name, in list order; for example
        /// index 1 is the second such device even if others lie between.
        /// </summary>
        public ManagedDevice GetDevice(string deviceClass, int index)
        {
            ValidateOpen();

            ManagedDevice device;
            lock (m_Devices) device = m_Devices.Where(d => d.DeviceClass == deviceClass).ElementAtOrDefault(index);
            if (device == null)
            {
                throw new CaldaVelException("DeviceManager.GetDevice:  Index '{0}' out of range for device class '{1}'", index, deviceClass);
            }
            return device;
        }

        /// <summary>
        /// Same as the class overload but filtered by IsAssignableFrom, so base types and
        /// interfaces match as well.
        /// </summary>
        public ManagedDevice GetDevice(Type deviceType, int index)
        {
            ValidateOpen();

            ManagedDevice device;
            lock (m_Devices) device = m_Devices.Where(d => deviceType.IsAssignableFrom(d.Device.GetType())).ElementAtOrDefault(index);
            if (device == null)
            {
                throw new CaldaVelException("DeviceManager.GetDevice:  Index '{0}' out of range for device type '{1}'", index, deviceType);
            }
            return device;
        }

        #endregion

        #region Device allocation

        /// <summary>
        /// Throws through GetDevice for a bad index, and through Allocate if the device is already
        /// allocated.
        /// </summary>
        public IDevice AllocateDevice(int index)
        {
            ValidateOpen();

            return GetDevice(index).Allocate();
        }

        /// <summary>
        /// The only allocation overload that returns null, which it does when the name is unknown.
        /// </summary>
        public IDevice AllocateDevice(string deviceName)
        {
            ValidateOpen();

            var mDevice = GetDevice(deviceName);

            if (mDevice == null)
                return null;

            return mDevice.Allocate();
        }

        public IDevice AllocateDevice(string deviceClass, int index)
        {
            ValidateOpen();

            return GetDevice(deviceClass, index).Allocate();
        }

        public IDevice AllocateDevice(Type deviceType, int index)
        {
            ValidateOpen();

            return GetDevice(deviceType, index).Allocate();
        }

        /// <summary>
        /// The device must be the same object that AllocateDevice returned; anything else throws
        /// here or in ManagedDevice.Release.
        /// </summary>
        public void ReleaseDevice(IDevice device)
        {
            ValidateOpen();

            if (device == null)
            {
                throw new CaldaVelException("DeviceManager.Release:  Cannot release null device");
            }

            ManagedDevice managedDevice = null;
            // The cast to object forces reference comparison, so only the very same driver
            // instance matches.
            lock (m_Devices) managedDevice = m_Devices.FirstOrDefault(d => d.Device == (object)device);
            if (managedDevice == null)
            {
                throw new CaldaVelException("DeviceManager.Release:  Managed device not found for device '{0}'", device.DeviceName);
            }
            managedDevice.Release(device);
        }

        #endregion

        #region Device management

        /// <summary>
        /// Wraps the device, appends it to the list, hooks its signal, jam and clear events, and
        /// raises DeviceAdded; the event runs outside the lock.
        /// </summary>
        public ManagedDevice AddDevice(IDevice device)
        {
            ValidateOpen();

            Log.Debug("DeviceManager:  Adding device {0} to device manager", device.DeviceName);

            ManagedDevice managedDevice = new ManagedDevice(device);

            lock (m_Devices) m_Devices.Add(managedDevice);

            // These handlers look the sender up in m_Devices again, so events from a device
            // already removed are dropped.
            device.DeviceSignal += Device_DeviceSignal;
            device.DeviceJammed += Device_DeviceJammed;
            device.DeviceCleared += Device_DeviceCleared;

            if (DeviceAdded != null)
            {
                DeviceAdded(this, new DeviceManagerEventArgs(managedDevice));
            }

            return managedDevice;
        }

        /// <summary>
        /// Releases any allocation first so the device can be closed without the still-allocated
        /// warning, then closes each device in turn.
        /// </summary>
        public void CloseAllDevices()
        {
            Log.Info("DeviceManager: Close all devices");

            lock (m_Devices)
            {
                // Always takes index 0, because each successful CloseDevice removes that entry
                // from the list.
                while (m_Devices.Count > 0)
                {
                    var managedDevice = m_Devices[0];
                    try
                    {
                        if (managedDevice.IsAllocated)
                        {
                            try
                            {
                                // A failed release is ignored so the close below is still tried.
                                managedDevice.Release(managedDevice.Device);
                            }
                            catch
                            {
                                // Do our best...
                            }
                        }
                        // CloseDevice takes the same lock again, which is allowed since Monitor
                        // locks are reentrant on the same thread.
                        CloseDevice(managedDevice);
                    }
                    catch (Exception exception)
                    {
                        Log.Warning(exception, "Exception thrown while attempting to close device {0}",
                                    managedDevice == null ? "(Unknown)" : managedDevice.DeviceName);
                        // Removing the entry after a failed close keeps the loop from retrying the
                        // same device forever.
                        m_Devices.Remove(managedDevice);
                    }
                }
            }

            Log.Info("DeviceManager: All devices closed");
        }


        #endregion

        #region Internal members
        /// <summary>
        /// Builds a throwaway driver only to ask it for device names matching the settings; it is
        /// disposed in the finally block whether or not the query throws.
        /// </summary>
        internal string[] EnumerateDevices(string deviceAssembly, string deviceClass, XmlElement deviceSettings)
        {
            ValidateOpen();

            // LoadDevice throws on any failure, unlike CreateDevice, so errors reach the caller.
            IDevice device = LoadDevice(deviceAssembly, deviceClass);

            string[] retVal = null;
            try
            {
                retVal = device.EnumerateDevices(deviceSettings);
            }
            finally
            {
                device.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Creates a fresh driver for the configuration, opens it under the given name, and adds it
        /// to the managed list; DeviceOpened is raised after DeviceAdded.
        /// </summary>
        internal ManagedDevice OpenDevice(string deviceName, DeviceConfiguration deviceConfiguration)
        {
            ValidateOpen();

            Log.Info("DeviceManager:  Opening device {0}, class=[{1}], assembly=[{2}]", deviceName, deviceConfiguration.DeviceClass, deviceConfiguration.DeviceAssembly);

            // CreateDevice returns null on failure, and the next line calls Open on that result
            // without a check.
            IDevice device = CreateDevice(deviceConfiguration);
            device.Open(deviceName, deviceConfiguration.DeviceSettings);
            ManagedDevice retVal = AddDevice(device);

            Log.Info("DeviceManager:  Device {0} opened", deviceName);

            if (DeviceOpened != null)
            {
                DeviceOpened(this, new DeviceManagerEventArgs(retVal));
            }
            return retVal;
        }

        /// <summary>
        /// Throws if the device is not in this manager's list; otherwise raises DeviceClosed,
        /// removes it, unhooks its events and disposes the driver.
        /// </summary>
        public void CloseDevice(ManagedDevice device)
        {
            ValidateOpen();

            Log.Debug("DeviceManager:  Closing device {0}", device.DeviceName);

            lock (m_Devices)
            {
                if (!m_Devices.Contains(device))
                {
                    throw new CaldaVelException("DeviceManager:  Cannot close managed device '{0}' that is not managed by this DeviceManager", device.DeviceName);
                }

                // DeviceClosed runs with the list lock released, so handlers may call back into
                // the manager; the lock is taken again before the removal.
                if (DeviceClosed != null)
                {
                    // Unlock before raising the event to prevent lock-ordering deadlock.
                    Monitor.Exit(m_Devices);
        
                    try
                    {
                        DeviceClosed(this, new DeviceManagerEventArgs(device));
                    }
                    finally
                    {
                        // Re-lock to continue removal handling...
                        Monitor.Enter(m_Devices);
                    }
                }
                
                // The device is still in the list while DeviceClosed runs, so handlers can still
                // find it.
                m_Devices.Remove(device);
            }

            // Unhooked before Dispose so the manager stops receiving events from a driver that is
            // being torn down.
            device.Device.DeviceSignal -= Device_DeviceSignal;
            device.Device.DeviceJammed -= Device_DeviceJammed;
            device.Device.DeviceCleared -= Device_DeviceCleared;

            // Closing an allocated device is allowed; it is only logged, and the caller's
            // reference then points to a disposed driver.
            if (device.IsAllocated)
            {
                Log.Warning("DeviceManager.CloseDevice:  Managed device '{0}' is still allocated, closing device anyhow.", device.DeviceName);
            }
            device.Device.Dispose();

            Log.Info("DeviceManager:  Device {0} closed", device.DeviceName);
        }

        #region Suspend/resume

        /// <summary>
        /// Does nothing if already suspended. Otherwise it stops the management thread first, then
        /// suspends each device, all under the list lock so no device is added or removed
        /// meanwhile.
        /// </summary>
        public void Suspend()
        {
            ValidateOpen();

            lock (m_Devices)
            {
                if (m_ManagementThread.IsSuspended)
                {
                    Log.Debug("DeviceManager:  DeviceManager is already suspended");
                    return;
                }

                Log.Debug("DeviceManager:  Suspending the device manager");

                m_ManagementThread.Suspend();

                // A device that fails to suspend is logged and skipped; the manager still counts
                // as suspended afterwards.
                foreach (ManagedDevice device in m_Devices)
                {
                    try
                    {
                        device.Device.Suspend();
                    }
                    catch (Exception exception)
                    {
                        Log.Warning(exception, "Exception thrown while attempting to suspend device {0}", device==null ? "(Unknown)" : device.DeviceName);
                    }
                }
            }

            Log.Debug("DeviceManager:  DeviceManager suspended");

        }

        /// <summary>
        /// Mirrors Suspend in reverse: devices are resumed first and the management thread last, so
        /// polling only restarts once the devices are running again.
        /// </summary>
        public void Resume()
        {
            ValidateOpen();

            lock (m_Devices)
            {
                if (!m_ManagementThread.IsSuspended)
                {
                    Log.Debug("DeviceManager:  DeviceManager is not suspended");
                    return;
                }

                Log.Debug("DeviceManager:  Resuming the device manager");

                foreach (ManagedDevice device in m_Devices)
                {
                    try
                    {
                        device.Device.Resume();
                    }
                    catch (Exception exception)
                    {
                        Log.Warning(exception, "Exception thrown while attempting to resume device {0}", device == null ? "(Unknown)" : device.DeviceName);
                    }
                }

                m_ManagementThread.Resume();
            }

            Log.Debug("DeviceManager:  DeviceManager resumed");
        }

        /// <summary>
        /// Unlike most members this does not throw when closed; it returns false instead.
        /// </summary>
        public bool IsSuspended
        {
            get
            {
                return IsOpen && m_ManagementThread.IsSuspended;
            }
        }

        #endregion

        #region Internal implementation

        /// <summary>
        /// Resolves the assembly path, loads the assembly and the named type, and creates an
        /// instance; any failure, including a type that is not an IDevice, is logged and gives
        /// null.
        /// </summary>
        internal IDevice CreateDevice(DeviceConfiguration dc)
        {
            IDevice retVal = null;
            try
            {
                string assemblyName = AbsolutePath.GetAbsolutePath(dc.DeviceAssembly);

                // LoadFrom throws on a missing or bad file rather than returning null; either way
                // the catch below turns that into a null result.
                Assembly assembly = Assembly.LoadFrom(assemblyName);
                if (assembly == null)
                {
                    throw new CaldaVelException("DeviceManager:  Cannot load device assembly {0}", assemblyName);
                }

                Type type = assembly.GetType(dc.DeviceClass);
                if (type == null)
                {
                    throw new CaldaVelException("DeviceManager:  Cannot find device class {0} in assembly {1}", dc.DeviceClass, dc.DeviceAssembly);
                }

                // With no document reader settings the argument array is null, and Activator then
                // uses the parameterless constructor; otherwise a constructor taking both settings
                // objects is needed.
                object[] parameters = dc.DocumentReaderSettings == null ? null : new object[] { dc.DocumentReaderSettings, dc.DeviceConfigurationSettings };
                retVal = Activator.CreateInstance(type, parameters) as IDevice;

                if (retVal == null)
                {
                    throw new CaldaVelException("DeviceManager:  Device class {0} from assembly {1} does not support the IDevice interface.", dc.DeviceClass, dc.DeviceAssembly);
                }   
            }
            catch (Exception exception)
            {
                // The exception is not rethrown; callers must check for null.
                Log.Warning(exception, "DeviceManager.CreateDevice: Exception while attempting to create device '{0}' from assembly '{1}'.", dc.DeviceClass, dc.DeviceAssembly);
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// Same loading steps as CreateDevice, but always uses the parameterless constructor and
        /// throws a CaldaVelException, or lets the loader's exception through, instead of returning
        /// null.
        /// </summary>
        internal IDevice LoadDevice(string deviceAssembly, string deviceClass)
        {
            string assemblyName = AbsolutePath.GetAbsolutePath(deviceAssembly);

            Assembly assembly = Assembly.LoadFrom(assemblyName);
            if (assembly == null)
            {
                throw new CaldaVelException("DeviceManager:  Cannot load device assembly {0}", assemblyName);
            }

            Type type = assembly.GetType(deviceClass);
            if (type == null)
            {
                throw new CaldaVelException("DeviceManager:  Cannot find device class {0} in assembly {1}", deviceClass, deviceAssembly);
            }

            // An empty member name with CreateInstance calls the type's constructor with no
            // arguments.
            object retVal = type.InvokeMember("", BindingFlags.CreateInstance, null, null, null);
            if (retVal == null)
            {
                throw new CaldaVelException("DeviceManager:  Cannot create instance of device class {0} from assembly {1}", deviceClass, deviceAssembly);
            }

            IDevice device = retVal as IDevice;
            if (device == null)
            {
                throw new CaldaVelException("DeviceManager:  Device class {0} from assembly {1} does not support the IDevice interface", deviceClass, deviceAssembly);
            }
            return device;
        }
    
        #endregion


        #endregion

        #region Device management events

        /// <summary>
        /// Raised by AddDevice, OpenDevice and CloseDevice with the ManagedDevice involved;
        /// DeviceClosed fires while the device is still listed.
        /// </summary>
        public event DeviceManagerEventHandler DeviceAdded;
        public event DeviceManagerEventHandler DeviceOpened;
        public event DeviceManagerEventHandler DeviceClosed;

        /// <summary>
        /// Forwarded from the management thread or from individual devices, with this manager as
        /// the sender.
        /// </summary>
        public event DeviceManagerDeviceFoundHandler DeviceFound;
        public event DeviceManagerErrorHandler DeviceError;
        public event DeviceManagerEventHandler DeviceJammed;
        public event DeviceManagerEventHandler DeviceCleared;
        public event DeviceManagerEventHandler DeviceOffline;
        public event DeviceManagerEventHandler DeviceSignal;

        /// <summary>
        /// DeviceFound is raised before the automatic open, so subscribers see the discovery even
        /// if opening then fails.
        /// </summary>
        private void ManagementThread_DeviceFound(object sender, DeviceManagerDeviceFoundEventArgs e)
        {
            Log.Debug("DeviceManager:  Device {0} found, class={1}, assembly={2}", e.DeviceName, e.DeviceConfiguration.DeviceClass, e.DeviceConfiguration.DeviceAssembly);

            if (DeviceFound != null)
            {
                DeviceFound(this, e);
            }

            if (AutoOpenOnDiscovery)
            {
                OpenDevice(e.DeviceName, e.DeviceConfiguration);
            }
        }

        /// <summary>
        /// The error is reported before any automatic close, so handlers still see the device in
        /// the list.
        /// </summary>
        private void ManagementThread_DeviceError(object sender, DeviceManagerErrorEventArgs e)
        {
            Log.Debug("DeviceManager:  Device error on device {0}, error='{1}'", e.Device.DeviceName, e.Error);

            if (DeviceError != null)
            {
                DeviceError(this, e);
            }

            if (AutoCloseOnError)
            {
                CloseDevice(e.Device);
            }
        }

        /// <summary>
        /// The offline event comes before the automatic close, matching the order used for errors.
        /// </summary>
        private void ManagementThread_DeviceOffline(object sender, DeviceManagerEventArgs e)
        {
            Log.Debug("DeviceManager:  Device {0} is offline", e.Device.DeviceName);

            if (DeviceOffline != null)
            {
                DeviceOffline(this, e);
            }

            if (AutoCloseOnOffline)
            {
                CloseDevice(e.Device);
            }
        }

        /// <summary>
        /// Translates a driver's jam event into a manager event carrying its ManagedDevice; the
        /// lookup runs under the lock but the event is raised outside it.
        /// </summary>
        private void Device_DeviceJammed(object sender, DeviceEventArgs e)
        {
            Log.Info("DeviceManager:  Device {0} has jammed", e.Device.DeviceName);

            ManagedDevice device = null;
            lock (m_Devices)
            {
                // Reference comparison on the driver instance; if the device is no longer managed
                // nothing is raised.
                foreach (ManagedDevice d in m_Devices)
                {
                    if (d.Device == e.Device)
                    {
                        device = d;
                        break;
                    }
                }
            }

            if (device != null)
            {
                if (DeviceJammed != null)
                {
                    DeviceJammed(this, new DeviceManagerEventArgs(device));
                }
            }
        }

        /// <summary>
        /// Same lookup-then-raise pattern as Device_DeviceJammed, for the cleared event.
        /// </summary>
        private void Device_DeviceCleared(object sender, DeviceEventArgs e)
        {
            Log.Info("DeviceManager:  Device {0} has cleared", e.Device.DeviceName);

            ManagedDevice device = null;
            lock (m_Devices)
            {
                foreach (ManagedDevice d in m_Devices)
                {
                    if (d.Device == e.Device)
                    {
                        device = d;
                        break;
                    }
                }
            }

            if (device != null)
            {
                if (DeviceCleared != null)
                {
                    DeviceCleared(this, new DeviceManagerEventArgs(device));
                }
            }
        }

        /// <summary>
        /// Same pattern again for the device signal event; signals from devices already removed are
        /// dropped.
        /// </summary>
        private void Device_DeviceSignal(object sender, DeviceEventArgs e)
        {
            Log.Info("DeviceManager:  Device {0} has signaled", e.Device.DeviceName);

            ManagedDevice device = null;
            lock (m_Devices)
            {
                foreach (ManagedDevice d in m_Devices)
                {
                    if (d.Device == e.Device)
                    {
                        device = d;
                        break;
                    }
                }
            }

            if (device != null)
            {
                if (DeviceSignal != null)
                {
                    DeviceSignal(this, new DeviceManagerEventArgs(device));
                }
            }
        }

        #endregion

        #region Private members

        #region Configuration file property retreival

        /// <summary>
        /// The guard called at the start of nearly every public operation; it throws
        /// CaldaVelException when the manager is closed.
        /// </summary>
        private void ValidateOpen()
        {
            if (!IsOpen)
            {
                throw new CaldaVelException("DeviceManager is not open");
            }
        }

        /// <summary>
        /// Reads the raw XML of a named section from a loaded configuration and parses it with the
        /// shared handler into name/value pairs.
        /// </summary>
        private NameValueCollection GetNameValueConfig(System.Configuration.Configuration c, string name)
        {
            string xml = c.Sections[name].SectionInformation.GetRawXml();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            return nameValueHandler.Create(null, null, doc.DocumentElement) as NameValueCollection;
        }

        #endregion

        /// <summary>
        /// Set once by Open from LogIdentifyDriversInfo; it is null when the driver package was not
        /// found.
        /// </summary>
        public System.Version DriverVersion { get; private set; }

        /// <summary>
        /// Walks the Windows Installer product list looking for a product whose name starts with a
        /// fixed prefix, and returns its version string parsed as a Version.
        /// </summary>
        private static System.Version LogIdentifyDriversInfo()
        {
            System.Version retVal = null;
            try
            {
                StringBuilder productBuf = new StringBuilder(64);
                int index = 0;
                // MsiEnumProducts returns 0 while products remain; index++ steps to the next
                // product, so the loop ends at the first nonzero result.
                while (NativeMethods.MsiEnumProducts(index++, productBuf) == 0)
                {
                    const int PROPERTY_MAX_LENGTH = 512;
                    StringBuilder propBuf = new StringBuilder(PROPERTY_MAX_LENGTH);
                    int propLen = PROPERTY_MAX_LENGTH;
                    // propLen passes the buffer capacity in and receives the length written; only
                    // a zero return means the name was read.
                    if (NativeMethods.MsiGetProductInfo(productBuf.ToString(), "ProductName", propBuf, ref propLen) == 0)
                    {
                        // The prefix test ignores case, and the loop keeps going, so if several
                        // products match, the last one enumerated sets the version.
                        if (propBuf.ToString().StartsWith("i-Dentify Document Reader Drivers", StringComparison.InvariantCultureIgnoreCase))
                        {
                            const int MAX_PRODUCT=32;
                            StringBuilder ver = new StringBuilder(MAX_PRODUCT);
                            int len = MAX_PRODUCT;
                            if (NativeMethods.MsiGetProductInfo(productBuf.ToString(), "VersionString", ver, ref len) == 0)
                            {
                                // The Version constructor throws on a string it cannot parse; the
                                // catch below then leaves whatever value was set before.
                                retVal = new System.Version(ver.ToString());
                            }
                        }
                    }
                }
            }
            catch 
            {
                // Do not fail the device manager if we fail here...
            }
            // ToString(3) prints only the first three parts, for example 4.2.1 for version
            // 4.2.1.7.
            Log.Info("i-Dentify Document Reader Drivers, Version={0}", retVal != null ? retVal.ToString(3) : "not installed or unknown");
            return retVal;
        }

        #endregion
    }

    /// <summary>
    /// Copies the assembly, class and settings out of the configuration when it is built, so a null
    /// configuration gives null for all three.
    /// </summary>
    public class DeviceManagerDeviceFoundEventArgs
    {
        private string m_DeviceAssembly=null;
        private string m_DeviceClass=null;
        private string m_DeviceName=null;
        private XmlElement m_DeviceSettings=null;

        internal DeviceManagerDeviceFoundEventArgs(string deviceName, DeviceConfiguration deviceConfiguration)
        {
            DeviceConfiguration = deviceConfiguration;
            m_DeviceAssembly = deviceConfiguration == null ? null : deviceConfiguration.DeviceAssembly;
            m_DeviceClass = deviceConfiguration == null ? null : deviceConfiguration.DeviceClass;
            m_DeviceName = deviceName;
            m_DeviceSettings = deviceConfiguration == null ? null : deviceConfiguration.DeviceSettings;
        }

        internal DeviceConfiguration DeviceConfiguration { get; private set; }

        public string DeviceAssembly
        {
            get { return m_DeviceAssembly; }
        }

        public string DeviceClass
        {
            get { return m_DeviceClass; }
        }

        public string DeviceName
        {
            get { return m_DeviceName; }
        }

        public XmlElement DeviceSettings
        {
            get { return m_DeviceSettings; }
        }
    }

    /// <summary>
    /// Adds the exception the management thread reported to the usual managed-device arguments.
    /// </summary>
    public class DeviceManagerErrorEventArgs : DeviceManagerEventArgs
    {
        private Exception m_Error=null;

        internal DeviceManagerErrorEventArgs(ManagedDevice device, Exception error)
            : base(device)
        {
            m_Error = error;
        }

        public Exception Error
        {
            get { return m_Error; }
        }
    }

    /// <summary>
    /// Carries the ManagedDevice that a manager event concerns; the device is fixed at
    /// construction.
    /// </summary>
    public class DeviceManagerEventArgs
    {
        private ManagedDevice m_Device=null;
        
        internal DeviceManagerEventArgs(ManagedDevice device)
        {
            m_Device = device;
        }

        public ManagedDevice Device
        {
            get { return m_Device; }
        }
    }


    /// <summary>
    /// Wraps one open driver with an allocation flag so that only one caller holds it at a time;
    /// the other properties read straight through to the driver.
    /// </summary>
    public class ManagedDevice
    {
        private IDevice m_Device;
        /// <summary>
        /// Changed only under lock(this) in Allocate and Release; IsAllocated reads it without
        /// locking.
        /// </summary>
        private bool m_IsAllocated = false;
        private object m_Tag;

        internal ManagedDevice(IDevice device)
        {
            if (device == null)
            {
                throw new ApplicationException("Cannot create ManagedDevice with null IDevice");
            }
            m_Device = device;
        }

        /// <summary>
        /// Test and set happen inside one lock, so when two threads race only one gets the device
        /// and the other throws.
        /// </summary>
        internal IDevice Allocate()
        {
            lock (this)
            {
                if (m_IsAllocated)
                {
                    throw new ApplicationException(string.Format("ManagedDevice '{0}' is already allocated", m_Device.DeviceName));
                }
                m_IsAllocated = true;
            }

            return m_Device;
        }

        /// <summary>
        /// Throws if the device is not allocated or if a different instance is passed, so a release
        /// never clears another caller's allocation by mistake.
        /// </summary>
        internal void Release(IDevice device)
        {
            lock (this)
            {
                if (!m_IsAllocated)
                {
                    throw new ApplicationException(string.Format("Cannot release unallocated ManagedDevice '{0}'", m_Device.DeviceName));
                }
                if (device != m_Device)
                {
                    throw new ApplicationException("Incorrect or null device passed to ManagedDevice.Release");
                }
                m_IsAllocated = false;
            }
        }

        public IDevice Device
        {
            get { return m_Device; }
        }

        public bool IsAllocated
        {
            get { return m_IsAllocated; }
        }

        public string DeviceName
        {
            get { return m_Device.DeviceName; }
        }

        public string DeviceVersion
        {
            get { return m_Device.DeviceVersion; }
        }

        /// <summary>
        /// The short runtime type name without its namespace; the manager's class-based lookups
        /// compare against this value.
        /// </summary>
        public string DeviceClass
        {
            get { return m_Device.GetType().Name; }
        }

        public string DeviceModel
        {
            get { return m_Device.DeviceModel; }
        }

        public string DeviceSerialNumber
        {
            get { return m_Device.DeviceSerialNumber; }
        }

        public DeviceStatus DeviceStatus
        {
            get { return m_Device.DeviceStatus; }
        }

        public Exception LastDeviceError
        {
            get { return m_Device.LastDeviceError; }
        }

        /// <summary>
        /// Free slot for the caller's own data; the manager never reads or sets it.
        /// </summary>
        public object Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }


    }

    /// <summary>
    /// Device-level event arguments that add the exception a driver reports.
    /// </summary>
    public class DeviceErrorEventArgs : DeviceEventArgs
    {
        private Exception m_Error=null;

        public DeviceErrorEventArgs(IDevice device, Exception error)
            : base(device)
        {
            m_Error = error;
        }

        public Exception Error
        {
            get { return m_Error; }
        }
    }

    /// <summary>
    /// Carries the driver that raised a device-level event; the manager's handlers use it to find
    /// the matching ManagedDevice.
    /// </summary>
    public class DeviceEventArgs : EventArgs
    {
        private IDevice m_Device=null;

        public DeviceEventArgs(IDevice device)
        {
            m_Device = device;
        }

        public IDevice Device
        {
            get { return m_Device; }
        }
    }
}

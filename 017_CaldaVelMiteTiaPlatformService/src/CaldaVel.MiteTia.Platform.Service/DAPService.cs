using System;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

using CaldaVel.MiteTia.Platform;
using CaldaVel.Common;
using CaldaVel.Common.Security;
using CaldaVel.Common.Imaging.Intel;


namespace CaldaVel.MiteTia.Platform.Service
{
	/// <summary>Windows service for the MiteTia Document Authentication Platform.</summary>
	internal class DAPService : ServiceBase
	{
		private Thread m_StartUpThread;
		private MiteTiaService m_Platform;
		private ServiceHost m_ServiceHost;

		private const string configurationName = "DAPService";
		private const string serviceNodeName = "service";
		private const string dapNodeName = "documentAuthenticationPlatform";
		private const string logFilenameTag = "logFilename";
		private const string listenerPortTag = "listenerPort";
		private const int defaultListenerPort = 8765;
		private const string balloonMessagesTag = "balloonMessages";
		private const string balloonErrorsTag = "balloonErrors";
		private const Boolean defaultBalloonMessages = true;
		private const Boolean defaultBalloonErrors = true;
		private readonly Object m_PowerSyncObject = new Object();

		// Required designer variable.
		private System.ComponentModel.IContainer components = null;


		/// <summary>Initializes a new instance of the DAPService class.</summary>
		public DAPService()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>The main entry point for the process.</summary>
		[STAThread]
		private static void Main()
		{
			Log.Internal("DAPService:  Entered Main");
			ServiceBase.Run(new DAPService());
			Log.Internal("DAPService:  Exited Main");
		}

		/// <summary>Called when service is started, i.e. passing control to DAPService.</summary>
		/// <param name="args">Command line arguments from the service controller.</param>
		protected override void OnStart(string[] args)
		{
			try
			{
				//Upgrade the settings
				SystemSettings.Default.Upgrade();


				//Get the configuration
				Configuration appConfig = Configuration.Load(configurationName);

				//Get the log file path
				String logFilename = appConfig.RootNode[serviceNodeName, false].GetString(logFilenameTag);
				Log.Category logFilter = SystemSettings.Default.LogFilter;
				int retentionDays = SystemSettings.Default.LogRetentionDays;
				int maxLogLength = SystemSettings.Default.LogMaxFileSize;

                logFilename = AbsolutePath.GetAbsolutePath(logFilename);

                //Log setttings
                CaldaVel.Common.Log.WriteErrorsToSystemEventLog = SystemSettings.Default.WriteErrorsToSystemEventLog;
				CaldaVel.Common.Log.Filter = logFilter;
				CaldaVel.Common.Log.RetentionDays = retentionDays;
				CaldaVel.Common.Log.MaxLength = maxLogLength;

				//Open the log
				Log.Open(logFilename, true);

				Log.Info("MiteTia service starting ({0})", Assembly.GetExecutingAssembly().FullName);
                Log.Info("DAPService: Configuration settings:");
				Log.Info("     Log filename = {0}", logFilename);
				Log.Info("     Log filter = {0}", logFilter);
				Log.Info("     Log retention days = {0}", retentionDays);
                Log.Info("     Service Language = {0}", SystemSettings.Default.ServiceLanguage.ToString());
                Log.Info("     Demo mode = {0}", SystemSettings.Default.DemoMode);

                //Initialise libraries allowing usage of streamlined dlls
				Ipp.ippInit();


				//Get config for DAP node
				ConfigurationNode dapNode = appConfig.RootNode[dapNodeName, false];

				//Create an instance of our Document Authentication Platform
				Log.Debug("DAPService: Creating DAP instance");
				m_Platform = new MiteTiaService(dapNode);

				//Create our service host (TCP on this machine: named pipes do not work under Mono)
				int listenerPort = appConfig.RootNode[serviceNodeName, false].GetInt32(listenerPortTag, defaultListenerPort);
				m_ServiceHost = new ServiceHost(m_Platform, new Uri[] { new Uri(String.Format("net.tcp://127.0.0.1:{0}/CaldaVel", listenerPort)) });

				NetTcpBinding tcpBinding = new NetTcpBinding(SecurityMode.None);
				tcpBinding.MaxReceivedMessageSize = 4 * 1024 * 1024 * 16; // 64MB
				tcpBinding.MaxBufferSize = 4 * 1024 * 1024 * 16;
				tcpBinding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
				tcpBinding.ReceiveTimeout = TimeSpan.MaxValue; // 10675199.02:48:05.4775807 ~= about 29243 years

				//Allow us to connect to the pipe
				m_ServiceHost.AddServiceEndpoint(typeof (SDK.IDocumentAuthenticationPlatform), tcpBinding, "MiteTiaService");

				//Take the sessions and calls that .NET 4 takes: Mono's host keeps .NET 3.0's 10 sessions and accepts no channel past them
				m_ServiceHost.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceThrottlingBehavior { MaxConcurrentSessions = 100 * Environment.ProcessorCount, MaxConcurrentCalls = 16 * Environment.ProcessorCount });
				//Answer requests that arrive side by side at a host that just opened, which Mono's host does not by itself
				m_ServiceHost.Description.Behaviors.Add(new PlatformOpenedWithHost());
				foreach (OperationDescription operation in m_ServiceHost.Description.Endpoints[0].Contract.Operations)
				{
					operation.Behaviors.Add(new MessagesFormattedInTurn());
				}

				//Open the host to connections
				m_ServiceHost.Open();

				//Try and start the service via a thread
				StartUpThread();

				Log.Info("MiteTia service started");
			}
			catch (Exception e)
			{
				Log.Error(e, "MiteTia service cannot be started");
				throw;
			}
		}

		/// <summary>When implemented in a derived class, executes when a Power Management event is received by the service.</summary>
		/// <param name="powerStatus">A PowerBroadcastStatus that indicates the event received by the service. Possible values are as follows:-
		///		<list type="table">
		///			<listheader><term>Item</term><description>Value</description></listheader>
		///			<item><term>BatteryLow</term><description>A PBT_APMBATTERYLOW event has been received, indicating that the battery power is low.</description></item>
		///			<item><term>OemEvent</term><description>A PBT_APMOEMEVENT event has been received, indicating that the OEMs apm driver has reported an apm event that is not supported on the target platform.</description></item>
		///			<item><term>PowerStatusChange</term><description>A PBT_APMPOWERSTATUSCHANGE event has been received, indicating that there is a change in the power status of the computer, such as a switch from battery power to A/C.</description></item>
		///			<item><term>QuerySuspend</term><description>A PBT_APMQUERYSUSPEND event has been received, indicating that the request for permission to suspend the computer has been approved.</description></item>
		///			<item><term>QuerySuspendFailed</term><description>A PBT_APMQUERYSUSPENDFAILED event has been received, indicating that suspension of the computer was denied.</description></item>
		///			<item><term>ResumeAutomatic</term><description>A PBT_APMRESUMEAUTOMATIC event has been received, indicating that the computer is resuming from a suspended state. This event is delivered without prior notification and indicates that normal user presence is not assured.</description></item>
		///			<item><term>ResumeCritical</term><description>A PBT_APMRESUMECRITICAL event has been received, indicating that the system has resumed operation after a critical suspension caused by a failing battery.</description></item>
		///			<item><term>ResumeSuspend</term><description>A PBT_APMRESUMESUSPEND event has been received, indicating that the system has resumed operation after being suspended.</description></item>
		///			<item><term>Suspend</term><description>A PBT_APMSUSPEND event has been received, indicating that the computer is suspending operation because of a low-battery condition.</description></item>
		///		</list>
		/// </param>
		/// <returns>When overridden in a derived class, true to grant the request; otherwise, false.</returns>
		/// <remarks>Only essential cleanup should be done in this thread (flushing of files, etc). The process is killed after this function exits if it does not return within the event handler timeout.</remarks>
		protected override Boolean OnPowerEvent(PowerBroadcastStatus powerStatus)
		{
			Log.Debug("DAPService:  OnPowerEvent called, status = {0}", powerStatus);

			lock (m_PowerSyncObject)
			{
				if (m_Platform != null)
				{
					try
					{
						switch (powerStatus)
						{
							case PowerBroadcastStatus.Suspend:
								m_Platform.Suspend();
								break;

							case PowerBroadcastStatus.ResumeSuspend:
								m_Platform.Resume();
								break;
						}
					}
					catch (Exception e)
					{
						Log.Warning(e, "DAPService:  OnPowerEvent error");
					}
				}
			}

			return true;
		}

		/// <summary>When implemented in a derived class, executes when a session change event is received by the service.
		///  <para>Service controllers request for this method by setting the CanHandleSessionChangeEvent field to true.</para>
		/// </summary>
		/// <param name="changeDescription">Enumerates the state changes of a session.
		///  <para>Possible values are as follows:-</para>
		///  <list type="table">
		///   <listheader><term>Item</term><description>Value</description></listheader>
		///   <item><term>ConsoleConnect</term><description>The session identified in SessionId was connected to the console session.</description></item>
		///   <item><term>ConsoleDisconnect</term><description>The session identified in SessionId was disconnected from the console session.</description></item>
		///   <item><term>RemoteConnect</term><description>The session identified in SessionId was connected to the remote session.</description></item>
		///   <item><term>RemoteDisconnect</term><description>The session identified in SessionId was disconnected from the remote session.</description></item>
		///   <item><term>SessionLock</term><description>The session identified in SessionId was locked.</description></item>
		///   <item><term>SessionLogoff</term><description>The session identified in SessionId was logged off.</description></item>
		///   <item><term>SessionLogon</term><description>The session identified in SessionId was logged on.</description></item>
		///   <item><term>SessionRemoteControl</term><description>The session identified in SessionId changed its remote control status.</description></item>
		///   <item><term>SessionUnlock</term><description>The session identified in SessionId was unlocked.</description></item>
		///  </list>
		/// </param>
		protected override void OnSessionChange(SessionChangeDescription changeDescription)
		{
			Log.Debug("DAPService:  OnSessionChange called, id = {0}, reason = {1}", changeDescription.SessionId, changeDescription.Reason);
		}

		/// <summary>When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM).
		/// <para>Specifies actions to take when a service stops running.</para>
		/// </summary>
		protected override void OnStop()
		{
			try
			{
				//Shutting down MiteTia service
				Log.Info("MiteTia service shutting down");

				//Stop the engine and release the instance
				Log.Debug("DAPService: Shutting down DAP engine");
				if (m_StartUpThread.IsAlive)
				{
					m_StartUpThread.Abort();
				}

				Log.Debug("DAPService: Releasing DAP instance");
				//Free the instance
				m_Platform.Dispose();

				//Shutdown the service host
				m_ServiceHost.Close();
			}
			catch (Exception e)
			{
				Log.Error(e, "Error occurred during DAPService shutdown");
			}
			Log.Info("MiteTia service has been shutdown");
		}

		/// <summary>When implemented in a derived class, executes when the system is shutting down. Specifies what should occur immediately prior to the system shutting down, unless a longer interval is requested.</summary>
		protected override void OnShutdown()
		{
			Log.Debug("DAPService:  OnShutdown called");
			try
			{
				this.Stop();
			}
			catch (Exception e)
			{
				Log.Error(e, "DAPService:  OnShutdown error");
			}
		}

		private void StartUpThread()
		{
			lock (this)
			{
				//Create a thread to run the service
				Log.Debug("DAPService: Starting DAP engine startup thread");
				m_StartUpThread = new Thread(new ThreadStart(StartServiceEntry));
				m_StartUpThread.Name = "DAPService Startup Thread";

				//Start the thread
				m_StartUpThread.Start();
			}
		}

		private void StartServiceEntry()
		{
			//Ping the engine so its database and busses are established
			try
			{
				Log.Debug("DAPService: Performing platform service startup initialization");

				//Start up the engine
				m_Platform.Start();

				Log.Debug("DAPService: MiteTia service has been initialized");
			}
			catch (Exception e)
			{
				Log.Error(e, "DAPService: Error occurred during DAPService startup");
			}
		}

		/// <summary>
		/// Opens the platform's one instance context as the host opens, before it takes requests, as .NET does: Mono's host opened it on
		/// the first request without a lock, and another first request beside it failed and was never answered.
		/// </summary>
		private sealed class PlatformOpenedWithHost : IServiceBehavior
		{
			public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
			{
				foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
				{
					foreach (EndpointDispatcher endpoint in dispatcher.Endpoints)
					{
						InstanceContext platform = endpoint.DispatchRuntime.SingletonInstanceContext;
						if (platform != null && platform.State == CommunicationState.Created)
						{
							platform.Open();
						}
					}
				}
			}

			public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints,
				BindingParameterCollection parameters)
			{
			}

			public void Validate(ServiceDescription description, ServiceHostBase host)
			{
			}
		}

		/// <summary>
		/// Formats an operation's requests and replies one at a time: Mono's formatter fills its cache of serializers without a lock, and
		/// the first replies of an operation written side by side failed ("Object reference not set" in its cache) and were never sent.
		/// </summary>
		private sealed class MessagesFormattedInTurn : IOperationBehavior, IDispatchMessageFormatter
		{
			private IDispatchMessageFormatter m_Formatter;

			public void ApplyDispatchBehavior(OperationDescription description, DispatchOperation dispatch)
			{
				m_Formatter = dispatch.Formatter;
				dispatch.Formatter = this;
			}

			public void DeserializeRequest(Message message, object[] parameters)
			{
				lock (m_Formatter)
				{
					m_Formatter.DeserializeRequest(message, parameters);
				}
			}

			public Message SerializeReply(MessageVersion version, object[] parameters, object result)
			{
				lock (m_Formatter)
				{
					return new ReplyWrittenInTurn(m_Formatter.SerializeReply(version, parameters, result), m_Formatter);
				}
			}

			public void AddBindingParameters(OperationDescription description, BindingParameterCollection parameters)
			{
			}

			public void ApplyClientBehavior(OperationDescription description, ClientOperation proxy)
			{
			}

			public void Validate(OperationDescription description)
			{
			}
		}

		/// <summary>A reply whose body is written (and serialized by its formatter) in turn with the other messages of its operation.</summary>
		private sealed class ReplyWrittenInTurn : Message
		{
			private readonly Message m_Reply;
			private readonly object m_Formatter;

			public ReplyWrittenInTurn(Message reply, object formatter)
			{
				m_Reply = reply;
				m_Formatter = formatter;
			}

			public override MessageHeaders Headers
			{
				get { return m_Reply.Headers; }
			}

			public override MessageProperties Properties
			{
				get { return m_Reply.Properties; }
			}

			public override MessageVersion Version
			{
				get { return m_Reply.Version; }
			}

			protected override void OnWriteBodyContents(System.Xml.XmlDictionaryWriter writer)
			{
				lock (m_Formatter)
				{
					m_Reply.WriteBodyContents(writer);
				}
			}
		}

		#region Component Designer generated code
		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
		private void InitializeComponent()
		{
			//
			// State that this service should receive power event messages
			//
			this.CanHandlePowerEvent = true;
            this.CanHandleSessionChangeEvent = true;
			this.CanShutdown = true;

			//
			// Set the display name of the service
			//
			this.ServiceName = "MiteTia DAP Service";
			
		}
		#endregion
	}


	/// <summary>Summary description for ProjectInstaller.</summary>
	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		public const string serviceName = "MiteTia DAP Service";
		private const string displayName = "MiteTia Document Authentication Platform Service";
		private const string serviceDescription = "Provides base document reader and authentication runtime support.";

		// These are for setting the service description
		private const Int32 ServiceNoChange = -1;

		[Flags]
		private enum ServiceControlType
		{
			KernelDriver = 0x00000001,
			FileSystemDriver = 0x00000002,
			OwnProcess = 0x00000010,
			ShareProcess = 0x00000020,
			InteractiveProcess = 0x00000100
		}

		[Flags]
		private enum ServiceControlAccessRights
		{
			StandardRightsRequired = 0x000F0000,
			Connect = 0x0001,
			CreateService = 0x0002,
			EnumerateService = 0x0004,
			Lock = 0x0008,
			QueryLockStatus = 0x0010,
			ModifyBootConfig = 0x0020,
			AllAccess = (StandardRightsRequired | Connect | CreateService | EnumerateService | Lock | QueryLockStatus | ModifyBootConfig)
		}

		[Flags]
		private enum ServiceConfig2InfoLevel
		{
			Description = 1,
			FailureActions = 2
		}

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		private struct ServiceConfigDescriptionInfo
		{
			public String lpDescription;
		}

		[DllImport("kernel32.dll")]
		public static extern Int32 GetLastError();

		[DllImport("advapi32.dll", CharSet=CharSet.Auto)]
		private static extern IntPtr OpenSCManager(String machineName, String databaseName, ServiceControlAccessRights desiredAccess);

		[DllImport("advapi32.dll")]
		private static extern Boolean CloseServiceHandle(IntPtr hSCObject);

		[DllImport("advapi32.dll", CharSet=CharSet.Auto)]
		private static extern IntPtr OpenService(IntPtr hSCManager, String serviceName, ServiceControlAccessRights desiredAccess);

		[DllImport("advapi32.dll", CharSet=CharSet.Auto)]
		private static extern Boolean ChangeServiceConfig(IntPtr hService, ServiceControlType dwServiceType, Int32 dwStartType, Int32 dwErrorControl, String lpBinaryPathName, String lpLoadOrderGroup, IntPtr lpdwTagId, String lpDependencies, String lpServiceStartName, String lpPassword, String lpDisplayName);

		[DllImport("advapi32.dll", CharSet=CharSet.Auto)]
		private static extern Boolean ChangeServiceConfig2(IntPtr hService, ServiceConfig2InfoLevel dwInfoLevel, ref ServiceConfigDescriptionInfo lpInfo);

		private System.ServiceProcess.ServiceInstaller m_ServiceInstaller;
		private System.ServiceProcess.ServiceProcessInstaller m_ProcessInstaller;

		/// <summary>Initializes a new instance of the ProjectInstaller class.</summary>
		public ProjectInstaller()
		{
			m_ProcessInstaller = new ServiceProcessInstaller();
			m_ServiceInstaller = new ServiceInstaller();

			// Setup our installer
			m_ProcessInstaller.Account = ServiceAccount.LocalSystem;
			m_ServiceInstaller.StartType = ServiceStartMode.Automatic;
			m_ServiceInstaller.ServiceName = serviceName;
			m_ServiceInstaller.DisplayName = displayName;
			m_ServiceInstaller.ServicesDependedOn = new String[] { "Winmgmt" };

			Installers.Add(m_ServiceInstaller);
			Installers.Add(m_ProcessInstaller);
		}

		public override void Install(IDictionary mySavedState)
		{
			base.Install(mySavedState);

			// Change to its own process and set the description
			ChangeServiceTypeAndDescription(m_ServiceInstaller.ServiceName, ServiceControlType.OwnProcess, serviceDescription);
		}

		protected override void OnAfterInstall(IDictionary savedState)
		{
			base.OnAfterInstall(savedState);

			// Need to grant users permission to query and stop the service for fast user switching!
			ServiceSecurity security = new ServiceSecurity(ProjectInstaller.serviceName, AccessControlSections.Access);
			ServiceAccessRule readStopPauseResume = new ServiceAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), ServiceRights.QueryStatus | ServiceRights.StartService | ServiceRights.StopService, AccessControlType.Allow);

			security.AddAccessRule(readStopPauseResume);
			security.Persist();
		}

		/// <summary>Change a service's process type and description after it has been installed.</summary>
		private static void ChangeServiceTypeAndDescription(String serviceName, ServiceControlType flags, String description)
		{
			IntPtr scmHandle = OpenSCManager(null, null, ServiceControlAccessRights.AllAccess);
			if (scmHandle == IntPtr.Zero)
			{
				throw new Win32Exception(GetLastError(), "Error calling OpenSCManager");
			}

			IntPtr serviceHandle = OpenService(scmHandle, serviceName, ServiceControlAccessRights.AllAccess);
			if (serviceHandle == IntPtr.Zero)
			{
				throw new Win32Exception(GetLastError(), "Error calling OpenService");
			}

			Boolean result = ChangeServiceConfig(serviceHandle, flags, ServiceNoChange, ServiceNoChange, null, null, IntPtr.Zero, null, null, null, null);
			if (result == false)
			{
				throw new Win32Exception(GetLastError(), "Error calling ChangeServiceConfig");
			}

			ServiceConfigDescriptionInfo info = new ServiceConfigDescriptionInfo();
			info.lpDescription = description;

			result = ChangeServiceConfig2(serviceHandle, ServiceConfig2InfoLevel.Description, ref info);
			if (result == false)
			{
				throw new Win32Exception(GetLastError(), "Error calling ChangeServiceConfig2");
			}

			CloseServiceHandle(serviceHandle);
			CloseServiceHandle(scmHandle);
		}
	}
}

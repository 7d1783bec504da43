using System;
using System.Configuration;
using System.Runtime.Serialization;
using System.IO;

namespace SentinelWebService
{
    /// <summary>
    /// Singleton for covering the service configurations
    /// </summary>
    public sealed class Config
    {
        #region Private Class Members

        /// <summary>
        /// Singleton object instance
        /// </summary>
        [DataMember] private static readonly Config instance = new Config();

        /// <summary>
        /// Static constructor to specify creation by first access
        /// </summary>
        static Config()
        {
            configFileIsRead = false;
        }

        /// <summary>
        /// Checking whether a configuration file was read already
        /// </summary>
        [DataMember] 
        private static Boolean configFileIsRead = false;
        
        #endregion

        #region Instance private data

        /// <summary>
        /// Only a prefix until Read completes it. The port and slash are appended to it, so it must
        /// hold just the prefix when Read runs.
        /// </summary>
        [DataMember]
        private string hostUri = "http://*:"; 
        [DataMember]
        private string hostPort;
        [DataMember]
        private string webSocketUri = "http://*:";      
        [DataMember]
        private string webSocketPort;
        #endregion

        /// <summary>
        /// Private constructor for singleton creation
        /// </summary>
        private Config()
        {
        }

        /// <summary>
        /// Public instance property
        /// </summary>
        public static Config Instance
        {
            get
            {
                return instance;
            }
        }

        private void Read()
        {
            try
            {
                string pathConfigFile = "";
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ExampleVendor\Settings\SentinelWebService.config");
                if (File.Exists(path))
                    pathConfigFile = path;
                else
                {
                    if (File.Exists(@"SentinelWebService.config"))
                        pathConfigFile = @"SentinelWebService.config";
                }

                if (!String.IsNullOrWhiteSpace(pathConfigFile))
                {
                    Log.Debug("Config::Read() - Settings File was found: {0} ", pathConfigFile);
                    var configFile = new ExeConfigurationFileMap { ExeConfigFilename = pathConfigFile };
                    var config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
                    var appSettings = (AppSettingsSection)config.GetSection("appSettings");

                    // A missing key gives a null setting, so reading Value throws. The general
                    // catch below then resets both addresses, even if the host port was already
                    // applied.
                    var setting = appSettings.Settings["Host-Port"];
                    hostPort = setting.Value;
                    try
                    {
                         Convert.ToUInt32(hostPort);
                    }
                    catch (OverflowException e1)
                    {
                        hostPort = "10300";
                        Log.Error(e1, "Exception - Read configuration file - Host port is configured with an ilegal port number. It is set to its default value {0}. ", hostPort);
                    }
					catch (FormatException e2)
                    {
                        hostPort = "10300";
                        Log.Error(e2, "Exception - Read configuration file - Host port is configured with an ilegal port number. It is set to its default value {0}. ", hostPort);
                    }
                    hostUri += hostPort;
                    hostUri += "/";
                    

                    setting = appSettings.Settings["WebSocket-Port"];
                    webSocketPort = setting.Value;
                    try
                    {
                        // Same check as for the host port, with 10301 as the fallback.
                        Convert.ToUInt32(webSocketPort);
                    }
                    catch (OverflowException e1)
                    {
                        webSocketPort = "10301";
                        Log.Error(e1, "Exception - Read configuration file - Web Socket port is configured with an ilegal port number. It is set to its default value {0}. ", webSocketPort);
                    }
                    catch (FormatException e2)
                    {
                        webSocketPort = "10301";
                        Log.Error(e2, "Exception - Read configuration file - Web Socket port is configured with an ilegal port number. It is set to its default value {0}. ", webSocketPort);
                    }
                    webSocketUri += webSocketPort;
                    webSocketUri += "/";
                    
                }
                else
                {
                    SetConfigToDefaultValues();
                }
            }
            catch (ConfigurationErrorsException e)
            {
                Log.Error(e, "Exception - Read configuration file");
                SetConfigToDefaultValues();
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception - Read configuration file");
                SetConfigToDefaultValues();
            }
            finally
            {
                // Set in finally so a failed read is not retried on every property access; the
                // defaults chosen in the catch blocks stay in place.
                configFileIsRead = true;
            }
        }

        /// <summary>
        /// Replaces both complete addresses, not just the ports, so it also discards a host address
        /// Read built before a later failure.
        /// </summary>
        private void SetConfigToDefaultValues()
        {
            hostUri = "http://*:10300/";
            webSocketUri = "http://*:10301/";
            Log.Debug("Settings file cannot be found. Parameters are set to their default value - hostUri: {0} webSocketUri: {1}", hostUri, webSocketUri);
        }

        /// <summary>
        /// Instance driven property for the host address
        /// </summary>
        public string HostUri
        {
            get {
                    // Both properties share the one flag, so the first read of either one fills
                    // both addresses.
                    if (!configFileIsRead) Read();
                    return hostUri;
                }
        }
        /// <summary>
        /// Instance driven property for the web socket address
        /// </summary>
        public string WebSocketUri {
            get
            {
                if (!configFileIsRead) Read();
                return webSocketUri;
            }
        }
    }


}

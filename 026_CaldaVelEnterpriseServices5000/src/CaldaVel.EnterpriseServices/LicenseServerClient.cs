namespace CaldaVel.EnterpriseServices {
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;

    /// <summary>
    /// Client for working with the license server
    /// </summary>
    public class LicenseServerClient : ServiceClient<ILicenseServer>, ILicenseServer {
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="endpointConfigurationName">The configuration name for client endpoint</param>
        public LicenseServerClient(string endpointConfigurationName)
            : base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="endpointConfigurationName">The configuration name for client endpoint</param>
        /// <param name="remoteAddress">The address for the remote endpoint</param>
        public LicenseServerClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="binding">The binding to use for the client</param>
        /// <param name="remoteAddress">The address for the remote endpoint</param>
        public LicenseServerClient(Binding binding, string remoteAddress)
            : base(binding, remoteAddress) {
        }

        /// <summary>
        /// ActivateLicense operation
        /// </summary>
        /// <param name="licenseServiceUri">The value for the licenseServiceUri parameter</param>
        /// <param name="licenseXml">The value for the licenseXml parameter</param>
        /// <exception cref="ArgumentNullException">WebFaultArgument</exception>
        public string ActivateLicense(Uri licenseServiceUri, string licenseXml) {
            // Arguments are checked before any channel is built, so a null input never reaches the
            // network.
            if(licenseServiceUri == null)
                throw new ArgumentNullException("licenseServiceUri");
            if(licenseXml == null)
                throw new ArgumentNullException("licenseXml");
            // Each call builds its own factory with a WebHttpBinding aimed at Endpoint.Address.
            // Whatever binding the client was configured with, only the address is reused here.
            // Disposing the factory on return also closes the channel it created.
            using(var cf = new ChannelFactory<ILicenseServer>(new WebHttpBinding(), Endpoint.Address)) {
                cf.Endpoint.Behaviors.Add(new WebHttpClientBehavior());
                var channel = cf.CreateChannel();
                // The scopes unwind in reverse order, so the operation context ends before the
                // factory is disposed. The OperationContextScope gives this channel the current
                // OperationContext for the duration of the call.
                using(new NoSynchronizationContextScope())
                using(new OperationContextScope((IContextChannel)channel)) {
                    var result = channel.ActivateLicense(licenseServiceUri, licenseXml);
                    return result;
                } // using
            } // using
        }

        /// <summary>
        /// DeactivateLicense operation
        /// </summary>
        /// <param name="licenseServiceUri">The value for the licenseServiceUri parameter</param>
        /// <param name="licenseXml">The value for the licenseXml parameter</param>
        /// <exception cref="ArgumentNullException">WebFaultArgument</exception>
        public void DeactivateLicense(Uri licenseServiceUri, string licenseXml) {
            if(licenseServiceUri == null)
                throw new ArgumentNullException("licenseServiceUri");
            if(licenseXml == null)
                throw new ArgumentNullException("licenseXml");
            // Same per-call factory and scope pattern as ActivateLicense, with no result to
            // return.
            using(var cf = new ChannelFactory<ILicenseServer>(new WebHttpBinding(), Endpoint.Address)) {
                cf.Endpoint.Behaviors.Add(new WebHttpClientBehavior());
                var channel = cf.CreateChannel();
                using(new NoSynchronizationContextScope())
                using(new OperationContextScope((IContextChannel)channel)) {
                    channel.DeactivateLicense(licenseServiceUri, licenseXml);
                } // using
            } // using
        }

        /// <summary>
        /// GetActivities operation
        /// </summary>
        /// <param name="startDate">The value for the startDate parameter</param>
        /// <exception cref="ArgumentNullException">WebFaultArgument</exception>
        public LicenseActivity[] GetActivities(DateTime startDate) {
            // DateTime is a value type, so there is no argument to check before the call.
            using(var cf = new ChannelFactory<ILicenseServer>(new WebHttpBinding(), Endpoint.Address)) {
                cf.Endpoint.Behaviors.Add(new WebHttpClientBehavior());
                var channel = cf.CreateChannel();
                using(new NoSynchronizationContextScope())
                using(new OperationContextScope((IContextChannel)channel)) {
                    var result = channel.GetActivities(startDate);
                    return result;
                } // using
            } // using
        }

        /// <summary>
        /// GetProductUpdate operation
        /// </summary>
        /// <param name="licenseServiceUri">The value for the licenseServiceUri parameter</param>
        /// <param name="installKey">The value for the installKey parameter</param>
        /// <param name="version">The value for the version parameter</param>
        /// <param name="productUpdate">The value for the productUpdate parameter</param>
        /// <exception cref="ArgumentNullException">WebFaultArgument</exception>
        public bool GetProductUpdate(Uri licenseServiceUri, Guid installKey, string version, out ProductUpdate productUpdate) {
            // installKey is a Guid value type and cannot be null. Only the reference-type inputs
            // are checked.
            if(licenseServiceUri == null)
                throw new ArgumentNullException("licenseServiceUri");
            if(version == null)
                throw new ArgumentNullException("version");
            using(var cf = new ChannelFactory<ILicenseServer>(new WebHttpBinding(), Endpoint.Address)) {
                cf.Endpoint.Behaviors.Add(new WebHttpClientBehavior());
                var channel = cf.CreateChannel();
                using(new NoSynchronizationContextScope())
                using(new OperationContextScope((IContextChannel)channel)) {
                    var result = channel.GetProductUpdate(licenseServiceUri, installKey, version, out productUpdate);
                    // When the service reports no update, productUpdate is forced to null, so
                    // callers never see a value sent alongside a false result.
                    productUpdate = result ? productUpdate : null;
                    return result;
                } // using
            } // using
        }

        /// <summary>
        /// GetProductUpdateLibrary operation
        /// </summary>
        /// <param name="licenseServiceUri">The value for the licenseServiceUri parameter</param>
        /// <param name="installKey">The value for the installKey parameter</param>
        /// <param name="version">The value for the version parameter</param>
        /// <param name="licenseApplication">The value for the licenseApplication parameter</param>
        /// <param name="productUpdate">The value for the productUpdate parameter</param>
        /// <exception cref="ArgumentNullException">WebFaultArgument</exception>
        public bool GetProductUpdateLibrary(Uri licenseServiceUri, Guid installKey, string version, string licenseApplication, out ProductUpdate productUpdate) {
            if(licenseServiceUri == null)
                throw new ArgumentNullException("licenseServiceUri");
            if(version == null)
                throw new ArgumentNullException("version");
            using(var cf = new ChannelFactory<ILicenseServer>(new WebHttpBinding(), Endpoint.Address)) {
                cf.Endpoint.Behaviors.Add(new WebHttpClientBehavior());
                var channel = cf.CreateChannel();
                using(new NoSynchronizationContextScope())
                using(new OperationContextScope((IContextChannel)channel)) {
                    var result = channel.GetProductUpdateLibrary(licenseServiceUri, installKey, version, licenseApplication, out productUpdate);
                    // Same rule as GetProductUpdate: a false result always yields a null
                    // productUpdate.
                    productUpdate = result ? productUpdate : null;
                    return result;
                } // using
            } // using
        }

        /// <summary>
        /// Ping operation
        /// </summary>
        public bool Ping() {
            // A new factory and channel per call, so every Ping is a full round trip with no
            // reused connection.
            using(var cf = new ChannelFactory<ILicenseServer>(new WebHttpBinding(), Endpoint.Address)) {
                cf.Endpoint.Behaviors.Add(new WebHttpClientBehavior());
                var channel = cf.CreateChannel();
                using(new NoSynchronizationContextScope())
                using(new OperationContextScope((IContextChannel)channel)) {
                    var result = channel.Ping();
                    return result;
                } // using
            } // using
        }

        /// <summary>
        /// UpdateLicense operation
        /// </summary>
        /// <param name="licenseServiceUri">The value for the licenseServiceUri parameter</param>
        /// <param name="licenseXml">The value for the licenseXml parameter</param>
        /// <exception cref="ArgumentNullException">WebFaultArgument</exception>
        public string UpdateLicense(Uri licenseServiceUri, string licenseXml) {
            if(licenseServiceUri == null)
                throw new ArgumentNullException("licenseServiceUri");
            if(licenseXml == null)
                throw new ArgumentNullException("licenseXml");
            // Same checks and per-call channel as ActivateLicense.
            using(var cf = new ChannelFactory<ILicenseServer>(new WebHttpBinding(), Endpoint.Address)) {
                cf.Endpoint.Behaviors.Add(new WebHttpClientBehavior());
                var channel = cf.CreateChannel();
                using(new NoSynchronizationContextScope())
                using(new OperationContextScope((IContextChannel)channel)) {
                    var result = channel.UpdateLicense(licenseServiceUri, licenseXml);
                    return result;
                } // using
            } // using
        }
    }
}

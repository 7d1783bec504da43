namespace CaldaVel.EnterpriseServices {

    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;

    /// <summary>
    /// Client for working with Lic services
    /// </summary>
    public class LicenseServiceClient : ServiceClient<ILicenseService>, ILicenseService, IServiceBase {
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="endpointConfigurationName">The configuration name for client endpoint</param>
        public LicenseServiceClient(string endpointConfigurationName)
            : base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="endpointConfigurationName">The configuration name for client endpoint</param>
        /// <param name="remoteAddress">The address for the remote endpoint</param>
        public LicenseServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="binding">The binding to use for the client</param>
        /// <param name="remoteAddress">The address for the remote endpoint</param>
        public LicenseServiceClient(Binding binding, string remoteAddress)
            : base(binding, remoteAddress) {
        }

        /// <summary>
        /// DeleteActivation operation
        /// </summary>
        /// <param name="licenseXml">The value for the licenseXml parameter</param>
        /// <exception cref="ArgumentNullException">WebFaultArgument</exception>
        public void DeleteActivation(string licenseXml) {
            // Checked here so a null argument fails locally instead of after a round trip.
            if(licenseXml == null)
                throw new ArgumentNullException("licenseXml");
            InvokeOperation("DeleteActivation", licenseXml);
        }

        /// <summary>
        /// GetCurrentTime operation
        /// </summary>
        public DateTime GetCurrentTime() {
            var result = InvokeOperation<DateTime>("GetCurrentTime");
            return result;
        }

        /// <summary>
        /// GetProductUpdate operation
        /// </summary>
        /// <param name="installKey">The value for the installKey parameter</param>
        /// <param name="version">The value for the version parameter</param>
        /// <param name="productUpdate">The value for the productUpdate parameter</param>
        public bool GetProductUpdate(Guid installKey, string version, out ProductUpdate productUpdate) {
            // The trailing null is the slot for the out parameter. MethodInfo.Invoke writes out
            // values back into this array, which is why it is read with Last() after the call.
            object[] args = { installKey, version, null };
            var result = InvokeOperation<bool>("GetProductUpdate", args);
            // The update is taken only when the service reports true; otherwise null is returned
            // even if the slot was filled.
            productUpdate = result ? args.Last() as ProductUpdate : null;
            return result;
        }

        /// <summary>
        /// GetProductUpdateLibrary operation
        /// </summary>
        /// <param name="installKey">The value for the installKey parameter</param>
        /// <param name="version">The value for the version parameter</param>
        /// <param name="licenseApplication">The value for the licenseApplication parameter</param>
        /// <param name="productUpdate">The value for the productUpdate parameter</param>
        public bool GetProductUpdateLibrary(Guid installKey, string version, string licenseApplication, out ProductUpdate productUpdate) {
            // Starts false so the catch path reports no update.
            var result = false;
            try {
                object[] args = { installKey, version, licenseApplication, null };
                result = InvokeOperation<bool>("GetProductUpdateLibrary", args);
                productUpdate = result ? args.Last() as ProductUpdate : null;
                return result;
            }
            catch(Exception ex) {
                var message = ex.Message;
                // Any failure is swallowed here, including ObjectDisposedException and service
                // faults, so false with a null update cannot be told apart from "no update
                // available".
                productUpdate = null;
                return result;
            }
        }

        /// <summary>
        /// PostActivation operation
        /// </summary>
        /// <param name="licenseXml">The value for the licenseXml parameter</param>
        /// <param name="result">The value for the result parameter</param>
        /// <exception cref="ArgumentNullException">WebFaultArgument</exception>
        public string PostActivation(string licenseXml, out string result) {
            if(licenseXml == null)
                throw new ArgumentNullException("licenseXml");
            // The null slot receives the out value after the call.
            object[] args = { licenseXml, null };
            var res = InvokeOperation<string>("PostActivation", args);
            // The cast keeps a null reply as null but throws InvalidCastException on a non-string
            // value.
            result = (string)args.Last();
            return res;
        }

        /// <summary>
        /// PutActivation operation
        /// </summary>
        /// <param name="licenseXml">The value for the licenseXml parameter</param>
        /// <param name="result">The value for the result parameter</param>
        /// <exception cref="ArgumentNullException">WebFaultArgument</exception>
        public string PutActivation(string licenseXml, out string result) {
            if(licenseXml == null)
                throw new ArgumentNullException("licenseXml");
            object[] args = { licenseXml, null };
            // Same shape as PostActivation: the second slot receives the out value.
            var res = InvokeOperation<string>("PutActivation", args);
            result = (string)args.Last();
            return res;
        }

        /// <summary>
        /// GetVersion operation
        /// </summary>
        public string GetVersion() {
            var result = InvokeOperation<string>("GetVersion");
            return result;
        }

        /// <summary>
        /// Ping operation
        /// </summary>
        public bool Ping() {
            var result = InvokeOperation<bool>("Ping");
            return result;
        }
    }
}

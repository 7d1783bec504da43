namespace CaldaVel.EnterpriseServices {
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// Client for working with the customer experience service
    /// </summary>
    public class CustomerExperienceServiceClient : ServiceClient<ICustomerExperienceService>, ICustomerExperienceService, IServiceBase {
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="endpointConfigurationName">The configuration name for client endpoint</param>
        public CustomerExperienceServiceClient(string endpointConfigurationName)
            : base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="endpointConfigurationName">The configuration name for client endpoint</param>
        /// <param name="remoteAddress">The address for the remote endpoint</param>
        public CustomerExperienceServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="binding">The binding to use for the client</param>
        /// <param name="remoteAddress">The address for the remote endpoint</param>
        public CustomerExperienceServiceClient(Binding binding, string remoteAddress)
            : base(binding, remoteAddress) {
        }

        /// <summary>
        /// GetUploadAddress operation
        /// </summary>
        /// <param name="sandbox">The value for the sandbox parameter</param>
        public string GetUploadAddress(bool sandbox) {
            // Operations are named by string here, so renaming a member of
            // ICustomerExperienceService is not caught by the compiler.
            return InvokeOperation<string>("GetUploadAddress", sandbox);
        }

        /// <summary>
        /// GetWorkingDirectory operation
        /// </summary>
        /// <param name="sandbox">The value for the sandbox parameter</param>
        public string GetWorkingDirectory(bool sandbox) {
            // sandbox is passed through unchanged. The same flag selects between the two working
            // directories the service reports.
            return InvokeOperation<string>("GetWorkingDirectory", sandbox);
        }

        /// <summary>
        /// GetVersion operation
        /// </summary>
        public string GetVersion() {
            // Takes no arguments, so only the operation name reaches InvokeOperation.
            return InvokeOperation<string>("GetVersion");
        }

        /// <summary>
        /// Ping operation
        /// </summary>
        public bool Ping() {
            // Same pattern as the other operations. The bool comes back from InvokeOperation, and
            // this method has no fallback value of its own.
            return InvokeOperation<bool>("Ping");
        }
    }
}

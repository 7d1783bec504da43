namespace CaldaVel.EnterpriseServices {

    using System.ServiceModel;
    using System.ServiceModel.Web;

    /// <summary>
    /// Defines operations of the CustomerExperienceService
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/services/2010/04", Name = "CustomerExperienceService", SessionMode = SessionMode.NotAllowed)]
    public interface ICustomerExperienceService : IServiceBase {

        /// <summary>
        /// Gets the address to upload information to
        /// </summary>
        /// <param name="sandbox">A value indicating whether or not the sandbox instance should be targeted</param>
        /// <returns>The address to upload to</returns>
        [OperationContract, WebGet(UriTemplate = "/UploadAddress?sandbox={sandbox}")]
        string GetUploadAddress(bool sandbox);

        /// <summary>
        /// Gets the active working directory
        /// </summary>
        /// <param name="sandbox">A value indicating whether or not the sandbox instance should be targeted</param>
        /// <returns>The active working directory</returns>
        [OperationContract, WebGet(UriTemplate = "/WorkingDirectory?sandbox={sandbox}")]
        string GetWorkingDirectory(bool sandbox);
    }
}

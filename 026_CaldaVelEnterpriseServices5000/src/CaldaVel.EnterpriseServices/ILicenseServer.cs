namespace CaldaVel.EnterpriseServices {

    using System;
    using System.ServiceModel;
    using System.ServiceModel.Web;

    /// <summary>
    /// Defines operations offered by a license server
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/services/2015/09", Name = "LicenseServer")]
    public interface ILicenseServer {
        /// <summary>
        /// Activates a license on a server
        /// </summary>
        /// <param name="licenseServiceUri">The uri of the license service</param>
        /// <param name="licenseXml">The license xml to activate</param>
        [OperationContract, WebGet(UriTemplate = "ActivateLicense?licenseServiceUri={licenseServiceUri}&licenseXml={licenseXml}")]
        string ActivateLicense(Uri licenseServiceUri, string licenseXml);

        /// <summary>
        /// Deactivates a license from a server
        /// </summary>
        /// <param name="licenseServiceUri">The uri of the license service</param>
        /// <param name="licenseXml">The license xml to deactivate</param>
        [OperationContract, WebGet(UriTemplate = "DeactivateLicense?licenseServiceUri={licenseServiceUri}&licenseXml={licenseXml}")]
        void DeactivateLicense(Uri licenseServiceUri, string licenseXml);

        /// <summary>
        /// Gets a list of activities
        /// </summary>
        /// <param name="startDate">The date to start ordering activity from</param>
        [OperationContract, WebGet(UriTemplate = "Activities?startDate={startDate}")]
        LicenseActivity[] GetActivities(DateTime startDate);

        /// <summary>
        /// Gets available updates for a specific install key
        /// </summary>
        /// <param name="licenseServiceUri">The license service uri for the instance</param>
        /// <param name="installKey">The installation key of an activation</param>
        /// <param name="version">The version of the product currently installed</param>
        /// <param name="productUpdate">The available product update</param>
        [OperationContract, WebGet(UriTemplate = "ProductUpdate?licenseServiceUri={licenseServiceUri}&installKey={installKey}&version={version}", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool GetProductUpdate(Uri licenseServiceUri, Guid installKey, string version, out ProductUpdate productUpdate);

        /// <summary>
        /// Gets available updates for a specific install key
        /// </summary>
        /// <param name="licenseServiceUri">The license service uri for the instance</param>
        /// <param name="installKey">The installation key of an activation</param>
        /// <param name="version">The version of the product currently installed</param>
        /// <param name="licenseApplication">The license application name</param>
        /// <param name="productUpdate">The available product update</param>
        [OperationContract, WebGet(UriTemplate = "ProductUpdateLibrary?licenseServiceUri={licenseServiceUri}&installKey={installKey}&version={version}&licenseApplication={licenseApplication}", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool GetProductUpdateLibrary(Uri licenseServiceUri, Guid installKey, string version, string licenseApplication, out ProductUpdate productUpdate);

        /// <summary>
        /// Pings the license service
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "Ping")]
        bool Ping();

        /// <summary>
        /// Updates a license
        /// </summary>
        /// <param name="licenseServiceUri">The uri of the license service</param>
        /// <param name="licenseXml">The license xml to update</param>
        [OperationContract, WebGet(UriTemplate = "UpdateLicense?licenseServiceUri={licenseServiceUri}&licenseXml={licenseXml}")]
        string UpdateLicense(Uri licenseServiceUri, string licenseXml);
    }
}

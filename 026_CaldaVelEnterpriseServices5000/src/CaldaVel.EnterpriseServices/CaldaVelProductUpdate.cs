using System.ServiceModel;
using System.ServiceModel.Web;

namespace CaldaVel.EnterpriseServices
{
    /// <summary>
    /// License Service
    /// </summary>
    [ServiceContract(Namespace = "http://licensing.example/services/2010/04", Name = "LicenseService", SessionMode = System.ServiceModel.SessionMode.NotAllowed)]
    public interface ILicenseService : IServiceBase
    {
        ///<summary>
        /// Gets the current time.
        ///</summary>
        [OperationContract, WebGet(UriTemplate = "CurrentTime")]
        System.DateTime GetCurrentTime();

        ///<summary>
        /// Gets the product update.
        ///</summary>
        ///<param name="installKey">The install key.</param>
        ///<param name="version">The version.</param>
        ///<param name="productUpdate">The product update.</param>
        [OperationContract, WebGet(UriTemplate = "ProductUpdate?installKey={installKey}&version={version}", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool GetProductUpdate(System.Guid installKey
            , [System.ServiceModel.MessageParameter(Name = "version")]string version
            , [System.ServiceModel.MessageParameter(Name = "productUpdate")]out CaldaVel.EnterpriseServices.ProductUpdate productUpdate);

        ///<summary>
        /// Gets the product update library.
        ///</summary>
        ///<param name="installKey">The install key.</param>
        ///<param name="version">The version.</param>
        ///<param name="licenseApplication">The license application.</param>
        ///<param name="productUpdate">The product update.</param>
        [OperationContract, WebGet(UriTemplate = "ProductUpdateLibrary?installKey={installKey}&version={version}&licenseApplication={licenseApplication}", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool GetProductUpdateLibrary(System.Guid installKey
            , [System.ServiceModel.MessageParameter(Name = "version")]string version
            , [System.ServiceModel.MessageParameter(Name = "licenseApplication")]string licenseApplication
            , [System.ServiceModel.MessageParameter(Name = "productUpdate")]out CaldaVel.EnterpriseServices.ProductUpdate productUpdate);

        ///<summary>
        /// Posts the activation.
        ///</summary>
        ///<param name="licenseXml">The license XML.</param>
        ///<param name="result">The result.</param>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "Activation", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string PostActivation(string licenseXml, out string result);

        ///<summary>
        /// Puts the activation.
        ///</summary>
        ///<param name="licenseXml">The license XML.</param>
        ///<param name="result">The result.</param>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "Activation", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string PutActivation(string licenseXml, out string result);

        ///<summary>
        /// Deletes the activation.
        ///</summary>
        ///<param name="licenseXml">The license XML.</param>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "Activation")]
        void DeleteActivation(string licenseXml);
    }

    /// <summary>
    /// Service Base API
    /// </summary>
    [ServiceContract(Namespace = "http://licensing.example/services/2010/04", Name = "ServiceBase", SessionMode = System.ServiceModel.SessionMode.NotAllowed)]
    public interface IServiceBase
    {
        ///<summary>
        /// Gets the version.
        ///</summary>
        [OperationContract(Name = "GetVersion"), WebGet(UriTemplate = "/Version")]
        string GetVersion();

        ///<summary>
        /// Pings this instance.
        ///</summary>
        [OperationContract(Name = "Ping"), WebGet(UriTemplate = "/Ping")]
        bool Ping();
    }

    /// <summary>
    /// Period length for a transfer limit. The members have no explicit values, so each one's
    /// number comes from its position in the list.
    /// </summary>
    public enum TransferLimitInterval
    {
        /// <summary>
        /// Day is 0, the default of this enum, so a field of this type that is never assigned reads
        /// as Day.
        /// </summary>
        Day,
        /// <summary>
        /// Month is 1. Inserting a member before it or reordering the list changes that number, and
        /// with it the meaning of any value stored or passed as an integer.
        /// </summary>
        Month
    }
}

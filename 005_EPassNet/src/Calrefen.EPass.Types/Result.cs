using System.Text;

namespace Calrefen.EPass.Types
{
    /// <summary>
    /// function result
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Undefined Error
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Success/No Error
        /// </summary>
        Success = 0,
        /// <summary>
        /// Function failed
        /// </summary>
        FunctionFailed = 1,
        /// <summary>
        /// The function called is not supported
        /// </summary>
        NotSupported,
        /// <summary>
        /// No valid license found
        /// </summary>
        NoValidLicense,
        /// <summary>
        /// device is not initilized
        /// </summary>
        NotInitialized,
        /// <summary>
        /// The passed parameter is invalid
        /// </summary>
        InvalidParameter,
        /// <summary>
        /// The passed reference is invalid
        /// </summary>
        InvalidReference,
        /// <summary>
        /// The specified file was not found
        /// </summary>
        FileNotFound = 10,
        /// <summary>
        /// File open/write failed
        /// </summary>
        WriteFailed,
        /// <summary>
        /// Decoding of the supplied data failed
        /// </summary>
        DecodingFailed,
        /// <summary>
        /// Encoding of the supplied data failed
        /// </summary>
        EncodingFailed,
        /// <summary>
        /// The item to be saved already exists
        /// </summary>
        ItemExists,
        /// <summary>
        /// An error occured on the smart card
        /// </summary>
        CardError = 20,
        /// <summary>
        /// Communication error
        /// </summary>
        CardErrorCommunicationFailure,
        /// <summary>
        /// Invalid command
        /// </summary>
        CardErrorInvalidCommand,
        /// <summary>
        /// Invalid parameter
        /// </summary>
        CardErrorInvalidParameter,
        /// <summary>
        /// the card recognized the parameter, but the referenced data does not exist
        /// </summary>
        CardErrorInvalidReference,
        /// <summary>
        /// card returned no data
        /// </summary>
        CardErrorFileNotFound,
        /// <summary>
        /// Access denied
        /// </summary>
        CardErrorAccessDenied,
        /// <summary>
        /// The referenced CVCA certificate does not exist on the card. If you are using a chain build a new one using SetCertificates()
        /// </summary>
        UnknownCertificateHolderReference = 30,
        /// <summary>
        /// Certificate authority not found. Check your certificate store for missing certificates
        /// </summary>
        UnknownCertificateAuthorityReference,
        /// <summary>
        /// Failure to build a certificate chain to a self signed root CA
        /// </summary>
        BuildCertificateChainFailed,
        /// <summary>
        /// The key reference is invalid
        /// </summary>
        InvalidKeyReference,
        /// <summary>
        /// Invalid certificate
        /// </summary>
        InvalidCertificate,
        /// <summary>
        /// Application selection failed, MRTD Application not supported
        /// </summary>
        SelectApplicationFailed,
        /// <summary>
        /// No response from remote service
        /// </summary>
        RemoteServiceNoResponse = 40,
        /// <summary>
        /// Authentication at remote service failed
        /// </summary>
        RemoteServiceAuthenticationError,

        /// <summary>
        /// Communication to remote service failed
        /// </summary>
        RemoteServiceCommunicationError,
        /// <summary>
        /// No supported reader was found
        /// </summary>
        NoSupportedDevice = 201
    }
}

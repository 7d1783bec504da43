using Calrefen.EPass.Types;

namespace Calrefen.EPass
{
   /// <summary>
   /// This is the return type of the CheckFileSignature function. It contains the results
   /// of the file signature check.
   /// </summary>
   public class FileAuthenticationResults
   {
      /// <summary>
      /// These fields are set only by the constructor and exposed without setters, so a result
      /// cannot change after it is created.
      /// </summary>
      private AuthenticationResult documentSignerTrustStatus;
      private AuthenticationResult documenttSignerCertificateSignatureCheck;
      private AuthenticationResult fileSignatureCheck;
      private AuthenticationResult fileMessageDigestCheck;
      private CertificateValidity documentSignerCertificateValidity;
      private CertificateValidity countrySignerCertificateValidity;

      /// <summary>
      /// Parameters follow the order of the out values of EPassCheckFileSignature. The first four
      /// share one type and the last two share another, so swapping two of them still compiles and
      /// silently mislabels results.
      /// </summary>
      internal FileAuthenticationResults(AuthenticationResult documentSignerTrustStatus,
                                         AuthenticationResult documenttSignerCertificateSignatureCheck,
                                         AuthenticationResult fileSignatureCheck,
                                         AuthenticationResult fileMessageDigestCheck,
                                         CertificateValidity documentSignerCertificateValidity,
                                         CertificateValidity countrySignerCertificateValidity)
      {
         this.documentSignerTrustStatus = documentSignerTrustStatus;
         this.documenttSignerCertificateSignatureCheck = documenttSignerCertificateSignatureCheck;
         this.fileSignatureCheck = fileSignatureCheck;
         this.fileMessageDigestCheck = fileMessageDigestCheck;
         this.documentSignerCertificateValidity = documentSignerCertificateValidity;
         this.countrySignerCertificateValidity = countrySignerCertificateValidity;
      }

      /// <summary>
      /// Checks if all checks passed.
      /// </summary>
      /// <returns></returns>
      public bool AllValid()
      {
         // check all properties one by one
         if (this.documentSignerTrustStatus != AuthenticationResult.Valid)
            return false;
         if (this.documenttSignerCertificateSignatureCheck != AuthenticationResult.Valid)
            return false;
         if (this.fileSignatureCheck != AuthenticationResult.Valid)
            return false;
         if (this.fileMessageDigestCheck != AuthenticationResult.Valid)
            return false;
         if (this.documentSignerCertificateValidity != CertificateValidity.Valid)
            return false;
         if (this.countrySignerCertificateValidity != CertificateValidity.Valid)
            return false;

         // Reached only when all six fields equal Valid. Any other value in any one of them makes
         // the whole result false.
         return true;
      }

      /// <summary>
      /// Contains the result of the document signer certificate trust status check.
      /// </summary>
      public AuthenticationResult DocumentSignerTrustStatus
      {
         get { return this.documentSignerTrustStatus; }
      }
	  /// <summary>
	  /// Contains the result of file authentication purpose signature check
	  /// </summary>
	  public AuthenticationResult DocumenttSignerCertificateSignatureCheck
	  {
		  get { return this.documenttSignerCertificateSignatureCheck; }
	  }
      /// <summary>
      /// Contains the result of the file signature check on the source file.
      /// </summary>
      public AuthenticationResult FileSignatureCheck
      {
         get { return this.fileSignatureCheck; }
      }

      /// <summary>
      /// Contains the result of the message digest check on the source file
      /// </summary>
      public AuthenticationResult FileMessageDigestCheck
      {
         get { return this.fileMessageDigestCheck; }
      }

      /// <summary>
      /// Contains the validity of the document signer certificate.
      /// </summary>
      public CertificateValidity DocumentSignerCertificateValidity
      {
         get { return this.documentSignerCertificateValidity; }
      }

      /// <summary>
      /// Contains the validity of the country signer certificate.
      /// </summary>
      public CertificateValidity CountrySignerCertificateValidity
      {
         get { return this.countrySignerCertificateValidity; }
      }
   }
}

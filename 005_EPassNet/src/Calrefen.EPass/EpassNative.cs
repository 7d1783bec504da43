/*
 * Declares the managed entry points into ePassApi2Native.dll and a helper that turns native status
 * codes into exceptions. Each extern method binds by its own name to an export of that DLL, and
 * most return an Int32 status that Assert converts into an EPassException when it is nonzero.
 * Before any member of the class is used, the static constructor runs
 * EPassNativeResources.LoadDll. That method writes the embedded native files for the current
 * bitness into a versioned folder under the temp path and calls LoadLibrary on the entries marked
 * for loading, so the bare file name in the attributes can resolve to a module already in the
 * process. Handles and results travel between calls as IntPtr values, which the marshaler neither
 * copies nor frees.
 */
using System;
using System.Runtime.InteropServices;
using Calrefen.EPass.Types;

namespace Calrefen.EPass
{
   /// <summary>
   /// With no access modifier the class is internal, so these public members are reachable only
   /// from inside this assembly. No EntryPoint is set on any import, so renaming a method changes
   /// the export it looks for and the call fails at runtime.
   /// </summary>
   class EpassNative
   {
      #region Type Declarations
      /// <summary>
      /// Signature that native code calls back with a log message, marshaled as an ANSI C string.
      /// The delegate instance handed to EPassFrameworkInit must stay referenced from managed code
      /// for as long as native code may call it; otherwise the garbage collector can reclaim it and
      /// its thunk. No calling convention is given, so the default Winapi convention applies and
      /// the native callback type must match it.
      /// </summary>
      public delegate void TLoggingCallback([MarshalAs(UnmanagedType.LPStr)] string message);
      #endregion
      #region Native Functions
      // Framework Functions

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassFrameworkInit(TLoggingCallback loggingCallback, int loggingOptions, int settings);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassFrameworkDestroy();

      /// <summary>
      /// The native side writes readersCount, a raw address in readers and a separate dataHandle.
      /// The marshaler does not interpret the readers address, so its entries must be read with
      /// Marshal methods.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetPassportReaders(out Int32 readersCount, out IntPtr readers, out IntPtr dataHandle);

      /// <summary>
      /// The reader name is marshaled as an ANSI string. shareMode and useShortFieldIdentifiers are
      /// plain ints, and the marshaler does not check their values.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetPassports([MarshalAs(UnmanagedType.LPStr)] string reader, int shareMode, int useShortFieldIdentifiers, out Int32 passportIDsCount, out IntPtr passportIDs, out IntPtr dataHandle);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassFree(IntPtr ptr);

      /// <summary>
      /// disconnectMode is passed through as a raw int, so its meaning is defined entirely on the
      /// native side.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassFreePassport(IntPtr ptr, int disconnectMode);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassFreeSAMCard(IntPtr ptr);

      /// <summary>
      /// This function returns void, so it has no status code for Assert. The error text comes back
      /// as a native pointer and must be read with a Marshal method.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern void EPassGetErrorString(Int32 errorCode, out IntPtr errorString);

      /// <summary>
      /// Like EPassGetErrorString, this returns nothing to check, and the message arrives only as a
      /// native address.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern void EPassGetLastErrorDescription(out IntPtr errorMessage);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassActivateAntenna([MarshalAs(UnmanagedType.LPStr)] string reader);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassDeactivateAntenna([MarshalAs(UnmanagedType.LPStr)] string reader);

      /// <summary>
      /// The apdu array is pinned and passed as a pointer to its first element only for the
      /// duration of the call, so size must not exceed apdu.Length. description has no MarshalAs
      /// attribute, but the DllImport default CharSet.Ansi still marshals it as an ANSI string.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassSendAPDU([MarshalAs(UnmanagedType.LPStr)] string reader, byte[] apdu, int size, string description);

      // Passport Functions

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassInitPassport([MarshalAs(UnmanagedType.LPStr)] string passportID, int shareMode, int useShortFieldIdentifiers, out IntPtr passport);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassInitSAMCard([MarshalAs(UnmanagedType.LPStr)] string reader, out IntPtr samcard);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassPerformBac(IntPtr passport, [MarshalAs(UnmanagedType.LPStr)] string mrz);

      /// <summary>
      /// secret has no MarshalAs attribute and is still marshaled as ANSI through the default
      /// CharSet. secretType is a raw int that no managed code checks here.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassPerformPace(IntPtr passport, string secret, int secretType);

	  /// <summary>
	  /// By default a bool parameter is marshaled as a 4-byte Win32 BOOL, so the native parameter
	  /// must be 4 bytes wide, not a 1-byte bool.
	  /// </summary>
	  [DllImport("ePassApi2Native.dll")]
	  public static extern Int32 EPassPerformBap(IntPtr passport, [MarshalAs(UnmanagedType.LPStr)] string mrz, bool euIdl);

	  /// <summary>
	  /// Both handles are plain IntPtr values, so swapping the SAM card and passport arguments
	  /// compiles and marshals without any error.
	  /// </summary>
	  [DllImport("ePassApi2Native.dll")]
	  public static extern Int32 EPassPerformEIDSAM(IntPtr samcard, IntPtr passport);

      /// <summary>
      /// All four outputs are written by the native side; on a nonzero status they should not be
      /// relied on.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetPassportInfo(IntPtr passport, out Int32 flags, out Int32 eacVersion, out Int32 accessProtocol, out IntPtr dataHandle);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetATR(IntPtr passport, out IntPtr ATR);

      /// <summary>
      /// EPassSetMaxAPDUSize and EPassGetMaxAPDUSize work on the same passport handle, with the
      /// getter writing its value through an out parameter.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassSetMaxAPDUSize(IntPtr passport, int size);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetMaxAPDUSize(IntPtr passport, out Int32 size);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassPerformActiveAuthentication(IntPtr passport);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassPerformChipAuthentication(IntPtr passport);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetDatagroups(IntPtr passport, Int32 source, out Int32 datagroupMask);

      /// <summary>
      /// The bool return is marshaled from a 4-byte Win32 BOOL. There is no Int32 status code, so
      /// Assert cannot be used with this call.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern bool EPassCompareEFIndex(IntPtr passport);

      /// <summary>
      /// The data pointer refers to bufferSize bytes of native memory; copy them out with
      /// Marshal.Copy into a byte[] of that length. type is passed as a raw Int32.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetFile(IntPtr passport, Int32 type, out Int32 bufferSize, out IntPtr data, out IntPtr dataHandle);

      /// <summary>
      /// This follows the same size, pointer and handle output pattern as EPassGetFile, with a
      /// datagroup number in place of a file type.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetDatagroup(IntPtr passport, Int32 datagroup, out Int32 bufferSize, out IntPtr data, out IntPtr dataHandle);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassInitPassiveAuthenticationLocalStorage();

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassClearPassiveAuthenticationInterface();

      /// <summary>
      /// The six out values line up in order with the parameters of the FileAuthenticationResults
      /// constructor. The first four map to its AuthenticationResult arguments and the last two to
      /// its CertificateValidity arguments, so the order must be kept when converting them.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassCheckFileSignature(IntPtr passport, Int32 file, Int32 fetchCSCACertificate, out Int32 documentSignerTrustStatus, out Int32 documentSignerCertificateSignatureCheck, out Int32 fileSignatureCheck, out Int32 fileMessageDigestCheck, out Int32 documentSignerCertificateValidity, out Int32 countrySignerCertificateValidity);

      /// <summary>
      /// dataBuffers is a raw pointer that the caller must build and keep valid for the whole call.
      /// bufferSizes is copied in only ([In]), and the marshaler passes certificateCount as given
      /// without relating it to bufferSizes.Length.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassCheckFileSignatureWithCSCACertificates(IntPtr passport, Int32 fileType, Int32 certificateCount, IntPtr dataBuffers, [In] Int32[] bufferSizes, out Int32 documentSignerTrustStatus, out Int32 documentSignerCertificateSignatureCheck, out Int32 fileSignatureCheck, out Int32 fileMessageDigestCheck, out Int32 documentSignerCertificateValidity, out Int32 countrySignerCertificateValidity);

      /// <summary>
      /// This returns two separate size and pointer pairs, one for the certificate and one for the
      /// signer ID, each read from native memory by its own size.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetDocumentSignerCertificate(IntPtr passport, Int32 fileType, out Int32 certificateBufferSize, out IntPtr certificate, out Int32 certificateSignerIDSize, out IntPtr certificateSignerID);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassCheckDatagroupHash(IntPtr passport, Int32 datagroup, out Int32 result);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassInitTerminalAuthenticationLocalStorage();

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassClearTerminalAuthenticationInterface();

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassPerformTerminalAuthentication(IntPtr passport);

      /// <summary>
      /// bufferSize tells the native side how many bytes of buffer to read; the array itself is
      /// pinned only for the call.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetMRZ(Int32 bufferSize, byte[] buffer, out IntPtr mrz, out IntPtr dataHandle);

      /// <summary>
      /// This writes imagesCount together with the data of a single image. The dataHandle it writes
      /// has the same type as the input handle of EPassGetAdditionalImage.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetImage(Int32 rawDataSize, byte[] rawDataBuffer, out Int32 imagesCount, out IntPtr imageData, out Int32 imageDataSize, out Int32 imageFormat, out Int32 subtype, out IntPtr timestamp, out IntPtr dataHandle);

      /// <summary>
      /// Unlike most functions here, dataHandle is an input parameter, followed by an image number.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetAdditionalImage(IntPtr dataHandle, Int32 imageNumber, out IntPtr imageData, out Int32 imageDataSize, out Int32 imageFormat, out Int32 subtype, out IntPtr timestamp);

      /// <summary>
      /// Parameters are matched by position, not by name, so this long list of size and pointer
      /// pairs must keep the exact native order. One misplaced out parameter shifts every later
      /// value.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetAdditionalPersonalDetails(Int32 rawDataSize, byte[] rawData, out Int32 fullNameSize, out IntPtr fullName, out Int32 otherNamesCount, out IntPtr otherNames, out Int32 otherNamesMaxSize, out Int32 personalNumberSize, out IntPtr personalNumber, out Int32 dateOfBirthSize, out IntPtr dateOfBirth, out Int32 placeOfBirthSize, out IntPtr placeOfBirth, out Int32 permanentAddressSize, out IntPtr permanentAddress, out Int32 telephoneNumberSize, out IntPtr telephoneNumber, out Int32 professionSize, out IntPtr profession, out Int32 titleSize, out IntPtr title, out Int32 personalSummarySize, out IntPtr personalSummary, out Int32 docNumbersSize, out IntPtr docNumber, out Int32 custodyInfoSize, out IntPtr custodyInfo, out Int32 tdNumbersSize, out IntPtr tdNumbers, out Int32 proofOfCitizenshipSize, out IntPtr proofOfCitizenship, out IntPtr dataHandle);

      /// <summary>
      /// This uses the same positional pairing as EPassGetAdditionalPersonalDetails;
      /// otherPeopleNames comes with a count and a maximum string size instead of a single size.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetAdditionalDocumentDetails(Int32 rawDataSize, byte[] rawData, out Int32 issuingAuthoritySize, out IntPtr issuingAuthority, out Int32 dateOfIssueSize, out IntPtr dateOfIssue, out Int32 otherPeopleNamesCount, out IntPtr otherPeopleNames, out Int32 otherNamesMaxStringSize, out Int32 endorsementsSize, out IntPtr endorsements, out Int32 taxExitRequirementsSize, out IntPtr taxExitRequirements, out Int32 frontImageSize, out IntPtr frontImage, out Int32 rearImageSize, out IntPtr rearImage, out Int32 personalizationTimeSize, out IntPtr personalizationTime, out Int32 serialNumberOfPersonalizationSystemSize, out IntPtr serialNumberOfPersonalizationSystem, out IntPtr dataHandle);

      /// <summary>
      /// categories comes with categoriesCount and categoriesMaxSize, in the same style as the name
      /// lists in the two functions above.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetIDLMandatoryTextElements(Int32 rawDataSize, byte[] rawData, out Int32 familyNameSize, out IntPtr familyName, out Int32 givenNamesSize, out IntPtr givenNames, out Int32 dateOfBirthSize, out IntPtr dateOfBirth, out Int32 dateOfIssueSize, out IntPtr dateOfIssue, out Int32 dateOfExpirySize, out IntPtr dateOfExpiry, out Int32 issuingCountrySize, out IntPtr issuingCountry, out Int32 issuingAuthoritySize, out IntPtr issuingAuthority, out Int32 licenseNumberSize, out IntPtr licenseNumber, out Int32 categoriesCount, out IntPtr categories, out Int32 categoriesMaxSize, out IntPtr dataHandle);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetEUIdlTextElements(Int32 rawDataSize, byte[] rawData, out Int32 typeApprovalNumberSize, out IntPtr typeApprovalNumber, out Int32 issuingMemberStateSize, out IntPtr issuingMemberState, out Int32 surnameSize, out IntPtr surname, out Int32 otherNamesSize, out IntPtr otherNames, out Int32 dateOfBirthSize, out IntPtr dateOfBirth, out Int32 placeOfBirthSize, out IntPtr placeOfBirth, out Int32 nationalitySize, out IntPtr nationality, out Int32 genderSize, out IntPtr gender, out Int32 dateOfIssueSize, out IntPtr dateOfIssue, out Int32 dateOfExpirySize, out IntPtr dateOfExpiry, out Int32 issuingAuthoritySize, out IntPtr issuingAuthority, out Int32 administrativeNumberSize, out IntPtr administrativeNumber, out Int32 documentNumberSize, out IntPtr documentNumber, out Int32 placeOfResidenceSize, out IntPtr placeOfResidence, out Int32 categoriesCount, out IntPtr categories, out Int32 categoriesMaxSize, out IntPtr dataHandle);

      /// <summary>
      /// gender, height and weight come back as plain Int32 values, not as pointer and size pairs.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetIDLOptionalLicenseHolderDetails(Int32 rawDataSize, byte[] rawData, out Int32 gender, out Int32 height, out Int32 weight, out Int32 eyeColorSize, out IntPtr eyeColor, out Int32 hairColorSize, out IntPtr hairColor, out Int32 placeOfBirthSize, out IntPtr placeOfBirth, out Int32 normalPlaceOfResidenceSize, out IntPtr normalPlaceOfResidence, out IntPtr dataHandle);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetIDLOptionalIssuingAuthorityDetails(Int32 rawDataSize, byte[] rawData, out Int32 administrativeNumberSize, out IntPtr administrativeNumber, out Int32 documentDiscriminator, out Int32 dataDiscriminator, out Int32 issuerIDNumber, out IntPtr dataHandle);

	  /// <summary>
	  /// This follows the same positional size and pointer pattern, with a single dataHandle
	  /// written last.
	  /// </summary>
	  [DllImport("ePassApi2Native.dll")]
	  public static extern Int32 EPassGetEIDSAMPersonalDetails(Int32 rawDataSize, byte[] rawData, out Int32 NameSize, out IntPtr Name, out Int32 sexCodeSize, out IntPtr sexCode, out Int32 ethnicCodeSize, out IntPtr ethnicCode, out Int32 birthDateSize, out IntPtr birthDate, out Int32 addressSize, out IntPtr address, out Int32 idNumberSize, out IntPtr idNumber, out Int32 issuerSize, out IntPtr issuer, out Int32 effectDateSize, out IntPtr effectDate, out Int32 expiryDateSize, out IntPtr expiryDate, out IntPtr dataHandle);

	  /// <summary>
	  /// This mirrors EPassGetImage and has an identical parameter list.
	  /// </summary>
	  [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetIDLImages(Int32 rawDataSize, byte[] rawDataBuffer, out Int32 imagesCount, out IntPtr imageData, out Int32 imageDataSize, out Int32 imageFormat, out Int32 subtype, out IntPtr timestamp, out IntPtr dataHandle);

      /// <summary>
      /// This mirrors EPassGetAdditionalImage; dataHandle is again an input.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetAdditionalIDLImage(IntPtr dataHandle, Int32 imageNumber, out IntPtr imageData, out Int32 imageDataSize, out Int32 imageFormat, out Int32 subtype, out IntPtr timestamp);

      // Image Functions
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassConvertImage(Int32 sourceFormat, Int32 sourceDataSize, byte[] sourceData, Int32 targetFormat, out Int32 targetBufferSize, out IntPtr targetBuffer, out IntPtr dataHandle);

      // Certificate Management
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassLoadCertificateDatabase([MarshalAs(UnmanagedType.LPStr)] string filename);

      /// <summary>
      /// The file name is converted to the system ANSI code page, so path characters outside that
      /// code page cannot pass through unchanged.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassSaveCertificateDatabase([MarshalAs(UnmanagedType.LPStr)] string filename);

      // CV Certificate functions
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassAddCVCertificate(byte[] certificateDataBuffer, Int32 certificateDataBufferSize, out IntPtr certificateReference);

      /// <summary>
      /// keyDataSize must not exceed keyDataBuffer.Length, because only the pinned array memory is
      /// valid during the call.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassSetCVCertificateKey(IntPtr certificateReference, byte[] keyDataBuffer, Int32 keyDataSize);

      /// <summary>
      /// The count is written through an out parameter. EPassGetCVCertificate below takes the same
      /// parent handle plus an index.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetCVCertificateCount(IntPtr parent, out Int32 count);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetCVCertificate(IntPtr parent, Int32 index, out IntPtr certificate);

      // X509 Certificate functions
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassAddX509Certificate(byte[] certificateDataBuffer, Int32 certificateDataBufferSize, out IntPtr certificate);

      /// <summary>
      /// This has the same count and parent-handle shape as the CV certificate pair above.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetX509CertificateCount(IntPtr parent, out Int32 count);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetX509Certificate(IntPtr parent, Int32 index, out IntPtr certificate);


      // generic functions
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassRemoveCertificate(IntPtr certificate);

      /// <summary>
      /// Here data comes before dataSize, which is the reverse of EPassGetFile. Keep this order
      /// when calling, since both are out parameters of different types.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetRawCertificate(IntPtr certificate, out IntPtr data, out Int32 dataSize, out IntPtr dataHandle);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetPrivateKey(IntPtr certificate, out IntPtr data, out Int32 dataSize, out IntPtr dataHandle);

      /// <summary>
      /// The out pointers here are raw native addresses; keyLengt and the two role and type values
      /// come back as plain Int32.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetCVCertificateInfo(byte[] certificateDataBuffer, Int32 certificateDataBufferSize, out IntPtr authorityReference, out IntPtr holderReference, out IntPtr countryCode, out IntPtr effectiveDate, out IntPtr expirationDate, out Int32 terminalType, out Int32 holderRole, out IntPtr hashAlgorithm, out Int32 keyLengt, out IntPtr dataHandle);

      /// <summary>
      /// Unlike EPassGetCVCertificateInfo, this writes no dataHandle.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetX509CertificateInfo(byte[] certificateDataBuffer, Int32 certificateDataBufferSize, out IntPtr subject, out IntPtr issuer, out IntPtr countryCode);

      // Revocation Lists
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassAddRevocationList(byte[] dataBuffer, Int32 dataBufferSize, out IntPtr revocationList);

      /// <summary>
      /// The revocation list functions take no parent handle, so they act on a single collection
      /// addressed by index or by list handle.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetRevocationListCount(out Int32 count);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetRevocationList(Int32 index, out IntPtr revocationList);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassRemoveRevocationList(IntPtr revocationList);

      /// <summary>
      /// This uses the same data, dataSize, dataHandle order as EPassGetRawCertificate.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetRawRevocationList(IntPtr revocationList, out IntPtr data, out Int32 dataSize, out IntPtr dataHandle);

      // Master Lists
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassAddMasterList(byte[] dataBuffer, Int32 dataBufferSize, out IntPtr masterList);

      /// <summary>
      /// info is returned only as a native address.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetMasterListInfo(IntPtr masterList, out IntPtr info);

      /// <summary>
      /// The master list functions, like the revocation list functions, take no parent handle.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetMasterListCount(out Int32 count);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetMasterList(Int32 index, out IntPtr masterList);

      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassRemoveMasterList(IntPtr masterList);

      /// <summary>
      /// This uses the same output order as the other raw getters: data, then dataSize, then
      /// dataHandle.
      /// </summary>
      [DllImport("ePassApi2Native.dll")]
      public static extern Int32 EPassGetRawMasterList(IntPtr masterList, out IntPtr data, out Int32 dataSize, out IntPtr dataHandle);
      #endregion

      /// <summary>
      /// Because the class declares an explicit static constructor, the runtime runs it once, just
      /// before the first access to any static member, including the first extern call or Assert.
      /// </summary>
      static EpassNative()
      {
         // LoadDll catches its own exceptions and only writes an event log entry, so a failed
         // extraction does not stop this constructor. The problem shows up only when a native call
         // cannot resolve the library.
         EPassNativeResources.LoadDll();
      }

      /// <summary>
      /// Status zero means success. For example, Assert(0) returns normally, while any other value,
      /// such as 5, is cast to Result and thrown inside an EPassException.
      /// </summary>
      public static void Assert(int result)
      {
         if (result != 0)
            throw new EPassException((Result)result);
      }
   }
}

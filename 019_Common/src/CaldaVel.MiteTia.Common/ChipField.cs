namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the fields that can be read from a document chip.
    /// </summary>
    public enum ChipField
    {
        // Alias members are placed so that ToString() keeps printing the original member names.
        /// <summary>
        /// Active authentication public key information.
        /// </summary>
        ActiveAuthenticationPublicKeyInformation,

        /// <summary>
        /// Biometric reference creator.
        /// </summary>
        BiometricReferenceCreator,

        /// <summary>
        /// Biometric reference identifier.
        /// </summary>
        BiometricReferenceIdentifier,

        /// <summary>
        /// Biometric sub type.
        /// </summary>
        BiometricSubType,

        /// <summary>
        /// Biometric type.
        /// </summary>
        BiometricType,

        /// <summary>
        /// Chip authentication public key information.
        /// </summary>
        ChipAuthenticationPublicKeyInformation,

        /// <summary>
        /// Code.
        /// </summary>
        Code,

        /// <summary>
        /// Composite data.
        /// </summary>
        CompositeData,

        /// <summary>
        /// Composite data check digit.
        /// </summary>
        CompositeDataCheckDigit,

        /// <summary>
        /// Indicates if the composite data check digit is valid.
        /// </summary>
        CompositeDataCheckDigitValid,

        /// <summary>
        /// Creation date and time.
        /// </summary>
        CreationDateAndTime,

        /// <summary>
        /// Data version.
        /// </summary>
        DataVersion,

        /// <summary>
        /// Same as <see cref="DataVersion"/>.
        /// </summary>
        Image_szStructureVersion = DataVersion,

        /// <summary>
        /// Date of birth.
        /// </summary>
        DateOfBirth,

        /// <summary>
        /// Date of birth check digit.
        /// </summary>
        DateOfBirthCheckDigit,

        /// <summary>
        /// Indicates if the date of birth check digit is valid.
        /// </summary>
        DateOfBirthCheckDigitValid,

        /// <summary>
        /// Device type.
        /// </summary>
        DeviceType,

        /// <summary>
        /// Document number.
        /// </summary>
        DocumentNumber,

        /// <summary>
        /// Document number check digit.
        /// </summary>
        DocumentNumberCheckDigit,

        /// <summary>
        /// Indicates if the document number check digit is valid.
        /// </summary>
        DocumentNumberCheckDigitValid,

        /// <summary>
        /// Document signer certificate.
        /// </summary>
        DocumentSignerCertificate,

        /// <summary>
        /// Document type.
        /// </summary>
        DocumentType,

        /// <summary>
        /// Expiration date.
        /// </summary>
        ExpirationDate,

        /// <summary>
        /// Expiration date check digit.
        /// </summary>
        ExpirationDateCheckDigit,

        /// <summary>
        /// Indicates if the expiration date check digit is valid.
        /// </summary>
        ExpirationDateCheckDigitValid,

        /// <summary>
        /// Expression.
        /// </summary>
        Expression,

        /// <summary>
        /// Eye color.
        /// </summary>
        EyeColor,

        /// <summary>
        /// Face image type.
        /// </summary>
        FaceImageType,

        /// <summary>
        /// Feature mask.
        /// </summary>
        FeatureMask,

        /// <summary>
        /// Feature points.
        /// </summary>
        FeaturePoints,

        /// <summary>
        /// Feature point.
        /// </summary>
        FeaturePoint,

        /// <summary>
        /// Same as <see cref="FingerPosition"/>.
        /// </summary>
        Finger = FingerPosition,

        /// <summary>
        /// Finger position.
        /// </summary>
        FingerPosition = 30,

        /// <summary>
        /// Format owner.
        /// </summary>
        FormatOwner,

        /// <summary>
        /// Format type.
        /// </summary>
        FormatType,

        /// <summary>
        /// Gender.
        /// </summary>
        Gender,

        /// <summary>
        /// Given name.
        /// </summary>
        GivenName,

        /// <summary>
        /// Hair color.
        /// </summary>
        HairColor,

        /// <summary>
        /// Header version.
        /// </summary>
        HeaderVersion,

        /// <summary>
        /// Horizontal image resolution.
        /// </summary>
        HorizontalImageResolution,

        /// <summary>
        /// Horizontal line length.
        /// </summary>
        HorizontalLineLength,

        /// <summary>
        /// Horizontal position.
        /// </summary>
        HorizontalPosition,

        /// <summary>
        /// Horizontal scan resolution.
        /// </summary>
        HorizontalScanResolution,

        /// <summary>
        /// Images.
        /// </summary>
        Images,

        /// <summary>
        /// Image source.
        /// </summary>
        ImageSource,

        /// <summary>
        /// Image color space.
        /// </summary>
        ImageColorSpace,

        /// <summary>
        /// Image encoding.
        /// </summary>
        ImageEncoding,

        /// <summary>
        /// Image.
        /// </summary>
        Image,

        /// <summary>
        /// Image height.
        /// </summary>
        ImageHeight,

        /// <summary>
        /// Image quality.
        /// </summary>
        ImageQuality,

        /// <summary>
        /// Image width.
        /// </summary>
        ImageWidth,

        /// <summary>
        /// Impression type.
        /// </summary>
        ImpressionType,

        /// <summary>
        /// Issuing authority.
        /// </summary>
        IssuingAuthority,

        /// <summary>
        /// Issuing state or organization.
        /// </summary>
        IssuingStateOrOrganization,

        /// <summary>
        /// Machine readable zone.
        /// </summary>
        MachineReadableZone,

        /// <summary>
        /// Same as <see cref="MachineReadableZone"/>.
        /// </summary>
        doc_element_group1_szStructureVersion = MachineReadableZone,

        /// <summary>
        /// Same as <see cref="Manifest"/>.
        /// </summary>
        DataGroupPresenceList = Manifest,

        /// <summary>
        /// Manifest.
        /// </summary>
        Manifest = 53,

        /// <summary>
        /// Same as <see cref="Manifest"/>.
        /// </summary>
        DataGroupCapacity = Manifest,

        /// <summary>
        /// Constructed matching parameters.
        /// </summary>
        MatchingParametersConstructed,

        /// <summary>
        /// Primitive matching parameters.
        /// </summary>
        MatchingParametersPrimitive,

        /// <summary>
        /// Nationality.
        /// </summary>
        Nationality,

        /// <summary>
        /// Normal place of residence.
        /// </summary>
        NormalPlaceOfResidence,

        /// <summary>
        /// Optional data.
        /// </summary>
        OptionalData,

        /// <summary>
        /// Second optional data.
        /// </summary>
        OptionalData2,

        /// <summary>
        /// Optional data check digit.
        /// </summary>
        OptionalDataCheckDigit,

        /// <summary>
        /// Indicates if the optional data check digit is valid.
        /// </summary>
        OptionalDataCheckDigitValid,

        /// <summary>
        /// Pixel depth.
        /// </summary>
        PixelDepth,

        /// <summary>
        /// Place of birth.
        /// </summary>
        PlaceOfBirth,

        /// <summary>
        /// Pose angle pitch.
        /// </summary>
        PoseAnglePitch,

        /// <summary>
        /// Pose angle roll.
        /// </summary>
        PoseAngleRoll,

        /// <summary>
        /// Pose angle uncertainty pitch.
        /// </summary>
        PoseAngleUncertaintyPitch,

        /// <summary>
        /// Pose angle uncertainty roll.
        /// </summary>
        PoseAngleUncertaintyRoll,

        /// <summary>
        /// Pose angle uncertainty yaw.
        /// </summary>
        PoseAngleUncertaintyYaw,

        /// <summary>
        /// Pose angle yaw.
        /// </summary>
        PoseAngleYaw,

        /// <summary>
        /// Product identifier.
        /// </summary>
        ProductIdentifier,

        /// <summary>
        /// Quality.
        /// </summary>
        Quality,

        /// <summary>
        /// Reserved.
        /// </summary>
        Reserved,

        /// <summary>
        /// Scale units.
        /// </summary>
        ScaleUnits,

        /// <summary>
        /// Scanner id.
        /// </summary>
        ScannerId,

        /// <summary>
        /// Sex.
        /// </summary>
        Sex,

        /// <summary>
        /// Structure version.
        /// </summary>
        StructureVersion,

        /// <summary>
        /// Same as <see cref="StructureVersion"/>.
        /// </summary>
        StandardVersion = StructureVersion,

        /// <summary>
        /// Surname.
        /// </summary>
        Surname,

        /// <summary>
        /// Templates.
        /// </summary>
        Templates,

        /// <summary>
        /// Template.
        /// </summary>
        Template,

        /// <summary>
        /// Type.
        /// </summary>
        Type,

        /// <summary>
        /// Unicode version.
        /// </summary>
        UnicodeVersion,

        /// <summary>
        /// Start of the validity period.
        /// </summary>
        ValidityPeriodFrom,

        /// <summary>
        /// End of the validity period.
        /// </summary>
        ValidityPeriodThrough,

        /// <summary>
        /// Vendor id.
        /// </summary>
        VendorId,

        /// <summary>
        /// Vertical image resolution.
        /// </summary>
        VerticalImageResolution,

        /// <summary>
        /// Vertical line length.
        /// </summary>
        VerticalLineLength,

        /// <summary>
        /// Vertical position.
        /// </summary>
        VerticalPosition,

        /// <summary>
        /// Vertical scan resolution.
        /// </summary>
        VerticalScanResolution,

        /// <summary>
        /// View count.
        /// </summary>
        ViewCount,

        /// <summary>
        /// View number.
        /// </summary>
        ViewNumber
    }
}

/*
 * Defines the enumerations for document classes, document elements, geographic regions, issuer
 * types, MRZ standards and processor kinds. Several members are aliases that reuse an earlier
 * member's value, so an alias compares equal to the member it names and cannot be told apart from
 * it at run time.
 */
namespace CaldaVel.MiteTia.DocumentLibrary
{
	public enum DocumentClass
	{
		Unknown = 0,
		Passport = 1,
		Visa = 2,
		DriversLicense = 3,
		IdentificationCard = 4,
		Permit = 5,
		Currency = 6,
		ResidenceDocument = 7,
		TravelDocument = 8,
		BirthCertificate = 9,
		VehicleRegistration = 10,
		Other = 11,
		WeaponLicense = 12,
		TribalIdentification = 13,
		VoterIdentification = 14,
		Military = 15,
		ConsularIdentification = 16,
		/// <summary>
		/// DtUnknown and StGen both hold 0, so casting 0 or parsing either name gives the same
		/// value as Unknown.
		/// </summary>
		DtUnknown = Unknown,
		StGen = Unknown,
		ConsularID = ConsularIdentification,
	}

	public enum DocumentElement
	{
		Unknown = 0,
		None = 1,
		Photo = 2,
		Data = 3,
		Substrate = 4,
		Overlay = 5,
		Front = 6,
		Back = 7,
		Signature = 8,
		Portrait = Photo,
		Watermark = Overlay,
	}

	/// <summary>
	/// Each region is a single bit, so regions combine with |. All is 0x0F, which is
	/// 0x01|0x02|0x04|0x08, the union of the four regions, and None (0) matches no region.
	/// </summary>
	[System.Flags]
	public enum GeographicRegion
	{
		None = 0x00,
		AsiaPacificJapan = 0x01,
		EuropeMiddleEastAfrica = 0x02,
		NorthAmerica = 0x04,
		SouthAmerica = 0x08,
		All = 0x0F
	}

	public enum IssuerType
	{
		Country = 0,
		USState = 1,
		CanadaProvince = 2,
		Unknown = 3,
		ICAO = Country,
		IssuingState = Country,
		State = USState,
		AAMVA = USState,
		Driver = USState,
		Province = CanadaProvince,
		IFV = CanadaProvince,
		Identity = CanadaProvince,
		Other = Unknown,
	}

	public enum MrzStandard
	{
		Unknown = 0,
		None = 1,
		Standard = 2,
		Nonstandard = 3,
		NoMrz = None,
		TD1 = Standard,
		TD2 = Nonstandard,
	}

	public enum ProcessorKind
	{
		Classifier = 0,
		Authenticator = 1,
		RegionLocator = 2,
		FieldExtractor = 3,
		RegistrationExtractor = 4,
		ImageProcessor = 5,
		Validator = 6,
		FieldFormatter = 7,
	}
}

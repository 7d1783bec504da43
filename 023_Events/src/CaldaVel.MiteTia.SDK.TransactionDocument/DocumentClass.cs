namespace CaldaVel.MiteTia.SDK.TransactionDocument {
	/// <summary>
	/// Specifies the document class of the classified transaction document.
	/// </summary>
	public enum DocumentClass {

		/// <summary>
		/// Document class could not be determined.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Passport document class.
		/// </summary>
		Passport = 1,

		/// <summary>
		/// Visa document class.
		/// </summary>
		Visa = 2,

		/// <summary>
		/// Drivers License document class.
		/// </summary>
		DriversLicense = 3,

		/// <summary>
		/// Identification Card document class.
		/// </summary>
		IdentificationCard = 4,

		/// <summary>
		/// Permit document class.
		/// </summary>
		Permit = 5,

		/// <summary>
		/// Currency document document class.
		/// </summary>
		Currency = 6,

		/// <summary>
		/// Residence Document class.
		/// </summary>
		ResidenceDocument = 7,

		/// <summary>
		/// Travel Document class.
		/// </summary>
		TravelDocument = 8,

		/// <summary>
		/// Birth Certificate document class.
		/// </summary>
		BirthCertificate = 9,

		/// <summary>
		/// Vehicle Registration document class.
		/// </summary>
		VehicleRegistration = 10,

		/// <summary>
		/// Other document class.
		/// </summary>
		Other = 11,

		/// <summary>
		/// Weapon License document class.
		/// </summary>
		WeaponLicense = 12,

		/// <summary>
		/// Tribal Identification document class.
		/// </summary>
		TribalIdentification = 13,

		/// <summary>
		/// Voter Identification document class.
		/// </summary>
		VoterIdentification = 14,

		/// <summary>
		/// Military document class.
		/// </summary>
		Military = 15,

		/// <summary>
		/// Consular Identification document class.
		/// </summary>
		ConsularIdentification = 16,
	}
}

using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument {
	/// <summary>
	/// Specifies the document issuer type
	/// </summary>
	public enum IssuerType {
		/// <summary>
		/// Unknown issuer type.
		/// </summary>
		[EnumMember]
		Unknown = 0,
		/// <summary>
		/// General issuing country.
		/// </summary>
		[EnumMember]
		Country = 1,
		/// <summary>
		/// State or province issuing authority
		/// </summary>
		[EnumMember]
		StateProvince = 2,
		/// <summary>
		/// Tribal issuing authority.
		/// </summary>
		[EnumMember]
		Tribal = 3,
		/// <summary>
		/// Municipality issuing authority.
		/// </summary>
		[EnumMember]
		Municipality = 4,
		/// <summary>
		/// Business issuing authority.
		/// </summary>
		[EnumMember]
		Business = 5,
		/// <summary>
		/// Other issuing authority.
		/// </summary>
		[EnumMember]
		Other = 6,

		/// <summary>
		/// Same as <see cref="Country"/>.
		/// </summary>
		ICAO = Country,

		/// <summary>
		/// Same as <see cref="StateProvince"/>.
		/// </summary>
		AAMVA = StateProvince,
	}
}

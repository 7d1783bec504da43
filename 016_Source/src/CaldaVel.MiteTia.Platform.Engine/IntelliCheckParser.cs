/*
 * Holds only the nested FieldMnemonic enumeration, which gives each field and source a fixed
 * integer code from 0 to 32.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
	using System.Reflection;
	using CaldaVel.MiteTia.DocumentLibrary;
	using CaldaVel.Common;
	#region Documented

	/// <summary>
	/// Performs a preliminary parsing of document data.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal sealed class IntelliCheckParser
	{
		#region Enumerations (1) 

		/// <summary>
		/// Official IntelliCheck mnemonics
		/// </summary>
		[Obfuscation(Exclude = true)]
		internal enum FieldMnemonic
		{
			/// <summary>
			/// The values are explicit, so renumbering or reordering members changes which name any
			/// stored or exchanged integer maps to. New members need new numbers above 32.
			/// </summary>
			Barcode = 0,
			Magstripe = 1,
			DocumentNumber = 2,
			IssuingStateCode = 3,
			IssuingStateName = 4,
			ExpirationDate = 5,
			BirthDate = 6,
			IssueDate = 7,
			GivenName = 8,
			NameSuffix = 9,
			Surname = 10,
			FirstName = 11,
			MiddleName = 12,
			FullName = 13,
			AddressLine1 = 14,
			AddressLine2 = 15,
			AddressCity = 16,
			AddressState = 17,
			AddressPostalCode = 18,
			Address = 19,
			Sex = 20,
			HairColor = 21,
			EyeColor = 22,
			WeightInLbs = 23,
			/// <summary>
			/// Weight and height each have two members, told apart only by the unit in the name.
			/// </summary>
			WeightInKgs = 24,
			HeightInFeetAndInches = 25,
			HeightInInCm = 26,
			DriverClassCodes = 27,
			Restrictions = 28,
			Endorsements = 29,
			SocialSecurityNumber = 30,
			OrganDonor = 31,
			IntelliCheckUniqueID = 32,
		}
		#endregion Enumerations 
	}
	#endregion Documented 
}

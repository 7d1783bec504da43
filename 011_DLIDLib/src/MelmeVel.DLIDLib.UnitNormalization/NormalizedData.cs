using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.TravelDocuments;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MelmeVel.DLIDLib.UnitNormalization
{
	/// <summary>
	/// Ethnicity of DLID owner
	/// </summary>
	[ComVisible(false)]
	public enum Ethnicity
	{
		Unspecified = 0,
		Unknown = 1,
		Hispanic = 2,
		Other = 3,
		/// <summary>
		/// Across these enums, int.MinValue marks Invalid, which is kept apart from 0 (Unspecified
		/// or None).
		/// </summary>
		Invalid = int.MinValue
	}

	/// <summary>
	/// Restrictions imposed upon the holder.
	/// </summary>
	[Flags()]
	[ComVisible(false)]
	public enum Restrictions
	{
		/// <summary>
		/// Each restriction is a single bit, so several can be combined with OR.
		/// </summary>
		None = 0x0,
		CorrectiveLenses = 0x1,
		AdaptiveMechanicalDevices = 0x2,
		ProstheticAid = 0x4,
		AutomaticTransmission = 0x8,
		OutsideMirror = 0x10,
		Limited_DaylightOnly = 0x20,
		Limited_EmploymentOnly = 0x40,
		Limited_Other = 0x80,
		Other = 0x100,
		CDL_IntrastateOnly = 0x200,
		VehiclesWithoutAirbrakes = 0x400,
		Except_ClassABus = 0x800,
		Except_ClassAOrBBus = 0x1000,
		Except_TractorTrailer = 0x2000,
		FarmWaiver = 0x4000,
		Invalid = int.MinValue
	}

	/// <summary>
	/// The allowed classes of vehicles to be operated by the DLID holder.
	/// </summary>
	/// <remarks></remarks>
	[Flags()]
	[ComVisible(false)]
	public enum CommercialVehicleCodes
	{
		None = 0x0,
		Invalid = int.MinValue
	}

	/// <summary>
	/// Endorsements.
	/// </summary>
	/// <remarks></remarks>
	[Flags()]
	[ComVisible(false)]
	public enum Endorsements
	{
		None = 0x0,
		Motorcycles = 0x1,
		Passenger = 0x2,
		Doubles_Tripples = 0x4,
		HazardousMaterial = 0x8,
		Tank = 0x10,
		Invalid = int.MinValue
	}

	/// <summary>
	/// Eye colors.
	/// </summary>
	/// <remarks></remarks>
	[ComVisible(false)]
	public enum EyeColor
	{
		Unspecified = 0,
		Unknown = 1,
		Black = 2,
		Blue = 3,
		Brown = 4,
		Gray = 5,
		Green = 6,
		Hazel = 7,
		Maroon = 8,
		Pink = 9,
		Dichromatic = 10,
		/// <summary>
		/// Aliases share the same value. Enum.ToString on a shared value may return any one of the
		/// names.
		/// </summary>
		Empty = Unspecified,
		NotSpecified = Unspecified,
		Other = Unknown,
		/// <summary>
		/// Here None means Invalid, not Unspecified, unlike HairColor.None.
		/// </summary>
		None = Invalid,
		Invalid = int.MinValue
	}

	/// <summary>
	/// The gender of the holder's ID.
	/// </summary>
	/// <remarks></remarks>
	[ComVisible(false)]
	public enum Gender
	{
		Unspecified = 0,
		Male = 1,
		Female = 2,
		Unknown = 3,
		Invalid = int.MinValue
	}

	/// <summary>
	/// Character used to indicate non-compliance with the DLID standard. There are two primary questions raised by DLIDVersion 8:
	/// Q: How is a partially compliant card to be classified?
	/// A: Section D.2 AAMVA DL/ID Card Design Standard 2002 states the offending element shall be shown with a ς. Therefore, a DLID card with non-conforming data is considered Non-compliant;
	///    a card with a state-specific data element starting with ς is Materially compliant; a card with no incorrect data, but potentially architectural issues risks non-compliance, is fully compliant.
	///    
	/// Q: How do ς and ź interact at the same time?
	/// A: ź is pre-processed by state drivers and not passed on to the application. If we hit either of these two events, it's unlikely we've got a reliable card.
	/// </summary>
	/// <remarks></remarks>
	public enum ComplianceType
	{
		Unspecified = 0x0,
		NonCompliant = 1,
		MateriallyCompliant = 2,
		FullyCompliant = 3,
		/// <summary>
		/// NotSpecified maps to Invalid here, not to Unspecified as in OptionalYesNo.
		/// </summary>
		NotSpecified = Invalid,
		Invalid = int.MinValue
	}

	/// <summary>
	/// Format that the photo is digitized in before being written to the card.
	/// </summary>
	/// <remarks></remarks>
	public enum EmbeddedImageFormat
	{
		/// <summary>
		/// These values are part of the enum's contract, so they must not be renumbered. Unknown,
		/// not Invalid, is the value when no format is known.
		/// </summary>
		JPEG = 0x2,
		JPEG2000 = 0x1F,
		Unknown = -1
	}

	/// <summary>
	/// Hair colors.
	/// </summary>
	/// <remarks></remarks>
	[ComVisible(false)]
	public enum HairColor
	{
		Unspecified = 0,
		Unknown = 1,
		Bald = 2,
		Black = 3,
		Blond = 4,
		Brown = 5,
		Grey = 6,
		Red_Auburn = 7,
		Sandy = 8,
		White = 9,
		None = Unspecified,
		Other = Unknown,
		Gray = Grey,
		Red = Red_Auburn,
		Invalid = int.MinValue
	}

	/// <summary>
	/// Determines how names are to be parsed from the input data.
	/// </summary>
	[ComVisible(false)]
	[Flags()]
	public enum NameParts
	{
		None = 0x0,
		LastName = 0x1,
		FirstName = 0x2,
		MiddleName = 0x4,
		/// <summary>
		/// All equals LastName | FirstName | MiddleName (1 + 2 + 4).
		/// </summary>
		All = 0x7
	}

	/// <summary>
	/// Determines whether the name has been truncated by the selected ID creation source.
	/// The names may be coded "NotSpecified" if the DLID is a very old model, the name has not been changed since it was issued, or if there are physical space restrictions on the ID card.
	/// "Unknown" is used to indicate a name can't fit on the mag stripe because it's too long.
	/// </summary>
	/// <remarks></remarks>
	[ComVisible(false)]
	public enum NameTruncation
	{
		Unspecified = 0,
		Truncated = 1,
		/// <summary>
		/// None is 0, the same as Unspecified. NotTruncated is a separate value, 2.
		/// </summary>
		None = Unspecified,
		NotTruncated = 2,
		Unknown = 3,
		Invalid = int.MinValue
	}

	/// <summary>
	/// Used when the ID data contains a truth-or-fiction question.
	/// </summary>
	/// <remarks></remarks>
	[ComVisible(false)]
	public enum OptionalYesNo
	{
		Unspecified = 0,
		Yes = 1,
		No = 2,
		Empty = Unspecified,
		None = Unspecified,
		NotSpecified = Unspecified,
		Invalid = int.MinValue
	}

	[ComVisible(false)]
	public enum Race
	{
		Unspecified = 0,
		Alaskan_AmericanIndian = 1,
		Asian_PacificIslander = 2,
		Black = 3,
		White = 4,
		Invalid = int.MinValue
	}

	/// <summary>
	/// Expresses whole citizenship or someother grand classification of the IDs holder.
	/// </summary>
	/// <remarks></remarks>
	[ComVisible(false)]
	public enum Residency
	{
		Unspecified = 0,
		Citizen = 1,
		PermanentResident = 2,
		Invalid = int.MinValue
	}

	/// <summary>
	/// Specifies whether the measured value is a specific value corresponding to,
	/// for example, the 3-designator ANSI System ID number, or a range of values,
	/// for example, the Height class and the Weight range.
	/// </summary>
	[ComVisible(false)]
	public enum ValueType
	{
		Exact = 1,
		Range = 2
	}
}

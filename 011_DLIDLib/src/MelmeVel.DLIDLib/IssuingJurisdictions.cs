namespace MelmeVel.DLIDLib
{
	/// <summary>
	/// Identifies the organization that issued the identification document.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum Issuer
	{
		Alabama = 636033,
		Alaska = 636059,
		Arizona = 636026,
		Arkansas = 636021,
		California = 636014,
		Colorado = 636020,
		Connecticut = 636006,
		DistrictOfColumbia = 636043,
		Delaware = 636011,
		Florida = 636010,
		Georgia = 636055,
		Hawaii = 636047,
		Idaho = 636050,
		Illinois = 636035,
		Indiana = 636037,
		Iowa = 636018,
		Kansas = 636022,
		Kentucky = 636046,
		Louisiana = 636007,
		Maine = 636041,
		Maryland = 636003,
		Massachusetts = 636002,
		Michigan = 636032,
		Minnesota = 636038,
		Mississippi = 636051,
		Missouri = 636030,
		Montana = 636008,
		Nebraska = 636054,
		Nevada = 636049,
		NewHampshire = 636039,
		NewJersey = 636036,
		NewMexico = 636009,
		NewYork = 636001,
		NorthCarolina = 636004,
		NorthDakota = 636034,
		Ohio = 636023,
		Oklahoma = 636058,
		Oregon = 636029,
		Pennsylvania = 636025,
		RhodeIsland = 636052,
		SouthCarolina = 636005,
		SouthDakota = 636042,
		Tennessee = 636053,
		Texas = 636015,
		Utah = 636040,
		Vermont = 636024,
		Virginia = 636000,
		Washington = 636045,
		WestVirginia = 636061,
		Wisconsin = 636031,
		Wyoming = 636060,
		AmericanSamoa = 604427,
		Guam = 636019,
		USVirginIslands = 636062,
		USStateDepartment = 636027,
		Alberta = 990876,
		BritishColumbia = 636028,
		Manitoba = 636048,
		NewBrunswick = 636017,
		Newfoundland = 636016,
		NorthwestTerritories = 999999,
		NovaScotia = 636013,
		Ontario = 636012,
		Quebec = 604428,
		PrinceEdwardIsland = 604426,
		Saskatchewan = 636044,
		Yukon = 604429,
		Coahuila = 636056,
		Hidalgo = 636057,
		Consular = 1048576
	}
}

namespace MelmeVel.DLIDLib.AAMVA
{

	/// <summary>
	/// The type of document that the DLID is associated with.
	/// </summary>
	public enum DLIDType
	{
		License = 1,
		Permit = 2,
		StateID = 3,
		Undetermined = 0x40000000
	}
}

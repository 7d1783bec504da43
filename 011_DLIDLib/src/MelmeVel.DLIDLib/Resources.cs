using App.DriverLicensing;

namespace MelmeVel.DLIDLib
{
	/// <summary>
	/// The library's message resources (Resources.resx, embedded as MelmeVel.DLIDLib.Resources).
	/// </summary>
	internal static class Resources
	{
		/// <summary>A newer AAMVA version ({0}) was detected, which did not exist as of the current version of this parser. Contact your application vendor for a parser update.</summary>
		internal static string UpdateRequiredException_Message
		{
			get { return ParserResources.Resources.GetString("UpdateRequiredException_Message", Defaults.Culture); }
		}

		/// <summary>Weight: unknown weight range: </summary>
		internal static string Weight__Unknown_Weight_Range___
		{
			get { return ParserResources.Resources.GetString("Weight__Unknown_Weight_Range___", Defaults.Culture); }
		}

		/// <summary>AAMVA units are required to interpret a numeric weight.</summary>
		internal static string AAMVA_Units_are_required_to_a
		{
			get { return ParserResources.Resources.GetString("AAMVA_Units_are_required_to_a", Defaults.Culture); }
		}

		/// <summary>Weight: unsupported units: </summary>
		internal static string old_Weight_check___
		{
			get { return ParserResources.Resources.GetString("old_Weight_check___", Defaults.Culture); }
		}

		/// <summary>Weight: a weight in KG cannot be read in these units: </summary>
		internal static string Weight__This_should_never_have
		{
			get { return ParserResources.Resources.GetString("Weight__This_should_never_have", Defaults.Culture); }
		}

		/// <summary>Weight: a weight in LB cannot be read in these units: </summary>
		internal static string Weight__Old_LB_Check_Code___
		{
			get { return ParserResources.Resources.GetString("Weight__Old_LB_Check_Code___", Defaults.Culture); }
		}

		/// <summary>Weight: unknown weight unit: </summary>
		internal static string Weight__Unknown_Weight_Uni
		{
			get { return ParserResources.Resources.GetString("Weight__Unknown_Weight_Uni", Defaults.Culture); }
		}

		/// <summary>Invalid</summary>
		internal static string InvalidWeight
		{
			get { return ParserResources.Resources.GetString("InvalidWeight", Defaults.Culture); }
		}

		/// <summary>Not specified</summary>
		internal static string full_stop
		{
			get { return ParserResources.Resources.GetString("full_stop", Defaults.Culture); }
		}

		/// <summary>{0} kg ({1} lb)</summary>
		internal static string Weight_Format1
		{
			get { return ParserResources.Resources.GetString("Weight_Format1", Defaults.Culture); }
		}

		/// <summary>{0} photo, {1}</summary>
		internal static string Photo_Description1
		{
			get { return ParserResources.Resources.GetString("Photo_Description1", Defaults.Culture); }
		}

		/// <summary>Undecoded {0} photo, {1} bytes</summary>
		internal static string Photo_Description2
		{
			get { return ParserResources.Resources.GetString("Photo_Description2", Defaults.Culture); }
		}
	}
}

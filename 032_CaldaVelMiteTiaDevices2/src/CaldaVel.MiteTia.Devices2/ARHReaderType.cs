namespace CaldaVel.MiteTia.Devices2
{
	/// <summary>
	/// The ARH reader models, told apart by the device name prefix (see ARHReader.GetReaderType).
	/// </summary>
	internal enum ARHReaderType
	{
		/// <summary>
		/// Unknown is the first member, so it is the default value of this enum.
		/// </summary>
		Unknown,
		ComboScan,
		ComboScanKiosk,
		ComboSmart,
		ComboSmartKiosk,
		CRK,
		PRMc,
		Osmond
	}
}

namespace CaldaVel.MiteTia.SDK {
	/// <summary>
	/// Specifies how sensitive the platform's document authentication is.
	/// </summary>
	public enum AuthenticationSensitivityType {

		/// <summary>
		/// Normal sensitivity.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// Lower sensitivity: fewer alerts.
		/// </summary>
		Low = 1,

		/// <summary>
		/// Lowest sensitivity.
		/// </summary>
		VeryLow = 2,

		/// <summary>
		/// Higher sensitivity: more alerts.
		/// </summary>
		High = 3,
	}
}

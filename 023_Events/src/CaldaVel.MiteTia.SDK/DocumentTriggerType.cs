namespace CaldaVel.MiteTia.SDK {
	/// <summary>
	/// Specifies how a reader is triggered to capture a new document.
	/// </summary>
	public enum DocumentTriggerType {

		/// <summary>
		/// The application triggers each capture (TriggerNewDocument).
		/// </summary>
		ManualTrigger = 0,

		/// <summary>
		/// The reader captures when it detects a document.
		/// </summary>
		AutomaticTrigger = 1,

		/// <summary>
		/// Same as <see cref="ManualTrigger"/>.
		/// </summary>
		Manual = ManualTrigger,

		/// <summary>
		/// Same as <see cref="ManualTrigger"/>.
		/// </summary>
		Begin = ManualTrigger,

		/// <summary>
		/// Same as <see cref="ManualTrigger"/>.
		/// </summary>
		LEVER = ManualTrigger,

		/// <summary>
		/// Same as <see cref="AutomaticTrigger"/>.
		/// </summary>
		Automatic = AutomaticTrigger,

		/// <summary>
		/// Same as <see cref="AutomaticTrigger"/>.
		/// </summary>
		Auto = AutomaticTrigger,

		/// <summary>
		/// Same as <see cref="AutomaticTrigger"/>.
		/// </summary>
		Continuous = AutomaticTrigger,
	}
}

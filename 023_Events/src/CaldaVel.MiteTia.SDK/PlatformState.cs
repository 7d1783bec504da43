namespace CaldaVel.MiteTia.SDK {
	/// <summary>
	/// Describes the general state of the MiteTia platform.
	/// </summary>
	public enum PlatformState {

		/// <summary>
		/// The client is diconnected from the MiteTia platform.
		/// </summary>
		Disconnected,

		/// <summary>
		/// The platform services are stopped.
		/// </summary>
		Stopped,

		/// <summary>
		/// The platform services are starting.
		/// </summary>
		Starting,

		/// <summary>
		/// The platform services are stopping.
		/// </summary>
		Stopping,

		/// <summary>
		/// The platform services are running and ready to work.
		/// </summary>
		Ready,

		/// <summary>
		/// The platform services are running, but are busy.
		/// </summary>
		Busy,

		/// <summary>
		/// The platform services encountered a error condition.
		/// </summary>
		Error,

		/// <summary>
		/// Any of the above states.
		/// </summary>
		/// <remarks>
		/// This is a conditional flag that can only be used in conjunction with <see cref="MiteTiaSession.WaitForPlatformState(PlatformState, int)">WaitForPlatformState(PlatformState, int)</see>.
		/// </remarks>
		Any,

		/// <summary>
		/// The platform requires activation to work.
		/// </summary>
		ActivationRequired,

		/// <summary>
		/// Same as <see cref="Disconnected"/>.
		/// </summary>
		Created = Disconnected,

		/// <summary>
		/// Same as <see cref="Any"/>: the engine names the state a change may start from "Initializing".
		/// </summary>
		Initializing = Any,

		/// <summary>
		/// Same as <see cref="Starting"/>.
		/// </summary>
		GoingRunning = Starting,

		/// <summary>
		/// Same as <see cref="Ready"/>.
		/// </summary>
		Online = Ready,

		/// <summary>
		/// Same as <see cref="Stopped"/>: the engine is "Idle" before it starts and after it stops.
		/// </summary>
		Idle = Stopped,

		/// <summary>
		/// Same as <see cref="Ready"/>.
		/// </summary>
		Running = Ready,

		/// <summary>
		/// Same as <see cref="Ready"/>.
		/// </summary>
		Started = Ready,

		/// <summary>
		/// Same as <see cref="Ready"/>.
		/// </summary>
		Stand_By = Ready,

		/// <summary>
		/// Same as <see cref="Ready"/>.
		/// </summary>
		STANDBY = Ready,

		/// <summary>
		/// Same as <see cref="Ready"/>.
		/// </summary>
		DETECT_STANDBY = Ready,

		/// <summary>
		/// Same as <see cref="Busy"/>.
		/// </summary>
		Processing = Busy,

		/// <summary>
		/// Same as <see cref="Ready"/>: the platform is ready again once a document is complete, which waits to be taken.
		/// </summary>
		WaitForRemove = Ready,

		/// <summary>
		/// Same as <see cref="ActivationRequired"/>.
		/// </summary>
		HaltedPendingLicenseActivation = ActivationRequired,
	}
}

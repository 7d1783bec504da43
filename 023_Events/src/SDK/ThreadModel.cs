namespace CaldaVel.MiteTia.SDK {
	/// <summary>
	/// Determines which thread executes operations on behalf of your application.
	/// </summary>
	public enum ThreadModel {

		/// <summary>
		/// Indicates that operations are completed on the thread that initiated the operation.
		/// </summary>
		MultiThreaded,

		/// <summary>
		/// Indicates that all operations are run using a single thread.
		/// </summary>
		SingleThreaded,
	}
}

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

		/// <summary>
		/// Same as <see cref="MultiThreaded"/>.
		/// </summary>
		Any = MultiThreaded,

		/// <summary>
		/// Same as <see cref="MultiThreaded"/>.
		/// </summary>
		Free = MultiThreaded,

		/// <summary>
		/// Same as <see cref="MultiThreaded"/>.
		/// </summary>
		FreeThreaded = MultiThreaded,

		/// <summary>
		/// Same as <see cref="SingleThreaded"/>.
		/// </summary>
		Sta = SingleThreaded,
	}
}

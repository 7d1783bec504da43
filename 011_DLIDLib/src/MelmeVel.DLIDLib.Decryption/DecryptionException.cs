/*
 * Library exception type for decryption failures, which can wrap the underlying cause; its
 * constructors are internal, so only code with internal access can create it.
 */
using System;

namespace MelmeVel.DLIDLib.Decryption
{

	public class DecryptionException : DLIDLibException
	{
		internal DecryptionException(string message = null) : base(message) {}
		internal DecryptionException(string message, Exception inner) : base(message, inner) {}
	}

}

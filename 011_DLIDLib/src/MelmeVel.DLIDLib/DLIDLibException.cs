/*
 * Base exception for the library, carrying a message and optionally an inner cause.
 */
using System;

namespace MelmeVel.DLIDLib
{

	public class DLIDLibException : Exception
	{
		internal DLIDLibException(string message) : base(message) {}
		internal DLIDLibException(string message, Exception inner) : base(message, inner) {}
	}

}

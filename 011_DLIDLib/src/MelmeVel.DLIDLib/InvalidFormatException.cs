/*
 * Library exception for input with the wrong structure, such as bad row counts or lengths.
 */
namespace MelmeVel.DLIDLib
{

	public class InvalidFormatException : DLIDLibException
	{
		internal InvalidFormatException(string message = null) : base(message) {}
	}

}

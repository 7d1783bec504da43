/*
 * Exception for parse failures; its constructors are internal, so only this assembly can create
 * one.
 */
using System;

namespace MelmeVel.DLIDLib
{
    public class ParseException : DLIDLibException
    {
        internal ParseException(string message = null)
            : base(message)
        {
        }

        internal ParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

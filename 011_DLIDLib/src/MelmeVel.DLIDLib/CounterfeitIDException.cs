/*
 * An exception carrying an identification object and a CounterfeitReasons value. Both are set once
 * by the constructor and exposed read-only.
 */
namespace MelmeVel.DLIDLib
{
    using MelmeVel.DLIDLib.Validation;

    public class CounterfeitIDException : DLIDLibException
    {
        private IIdentification id;
        private CounterfeitReasons reasons;

        /// <summary>
        /// Internal, so only library code raises it; callers read ID and Reasons.
        /// </summary>
        internal CounterfeitIDException(string message, IIdentification id, CounterfeitReasons reasons) : base(message)
        {
            this.id = id;
            this.reasons = reasons;
        }

        public IIdentification ID
        {
            get
            {
                return this.id;
            }
        }

        public CounterfeitReasons Reasons
        {
            get
            {
                return this.reasons;
            }
        }
    }
}

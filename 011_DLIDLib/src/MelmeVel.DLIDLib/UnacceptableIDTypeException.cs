/*
 * Exception carrying the rejected IIdentification, exposed through ID, with either a default
 * message from the table or one the caller supplies.
 */
namespace MelmeVel.DLIDLib
{
    using App.DriverLicensing;

    public class UnacceptableIDTypeException : DLIDLibException
    {
        private IIdentification m_ID;

        internal UnacceptableIDTypeException(IIdentification ID) : this(StringTable.GetString(13219), ID)
        {
        }

        internal UnacceptableIDTypeException(string msg, IIdentification ID) : base(msg)
        {
            this.m_ID = ID;
        }

        public IIdentification ID
        {
            get
            {
                return this.m_ID;
            }
        }
    }
}

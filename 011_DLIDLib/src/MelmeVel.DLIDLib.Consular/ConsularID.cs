/*
 * Base for consular identifications; every instance reports IdType.ConsularID. The issuer field is
 * internal so other library code can set it, and Age is recalculated from the stored birthdate on
 * each read.
 */
namespace MelmeVel.DLIDLib.Consular
{
    using App.DriverLicensing;
    using MelmeVel.DLIDLib;
    using MelmeVel.DLIDLib.UnitNormalization;
    using System;

    public abstract partial class ConsularID : IIdentification
    {
        /// <summary>
        /// Internal so code elsewhere in the assembly can assign it; the Issuer property only reads
        /// it.
        /// </summary>
        internal Issuer issuer;
        private string idNumber;
        private DateTime expirationDate;
        private DateTime birthdate;
        private Tracks tracks;
        internal StringHelpers parseState;
        internal MathHelpers parseContext;
        internal IoHelpers parseOptions;

        protected ConsularID()
        {
        }

        public IdType IdType
        {
            get
            {
                return IdType.ConsularID;
            }
        }

        public Issuer Issuer
        {
            get
            {
                return this.issuer;
            }
        }

        public int Age
        {
            get
            {
                return AgeCalculator.GetAge(this.birthdate);
            }
        }
    }
}

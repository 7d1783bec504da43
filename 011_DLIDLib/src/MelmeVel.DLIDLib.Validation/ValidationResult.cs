using App.DriverLicensing;
using MelmeVel.DLIDLib.Validation;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MelmeVel.DLIDLib.Validation
{
    /// <summary>
    /// Provides information about how likely it is that the source data is valid.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ValidationResult
    {
        private Validity validity;
        private List<SuspectData> suspicions;

        /// <summary>
        /// The holder's age on the date the validation was performed.
        /// </summary>
        public int AgeWhenIssued { get; }

        internal ValidationResult(IIdentification DLID, Validity Validity, List<SuspectData> Suspicions)
        {
            // The caller's list is copied, so later additions to it do not change this result.
            this.suspicions = new List<SuspectData>();
            this.validity = Validity;
            this.suspicions.AddRange(Suspicions);
            // Computed once, at construction, from the local clock. The value does not change if
            // the result is kept past a birthday.
            AgeWhenIssued = AgeCalculator.CalculateAge(DLID.Birthdate, DateAndTime.Now.Date);
        }

        /// <summary>
        /// A measure of the validity of information contained in the DLID.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public Validity Validity { get { var q = validity; return q; } }

        /// <summary>
        /// Returns a list of issues which caused the validity level of information in the DLID
        /// to be lower than the highest measure.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public ReadOnlyCollection<SuspectData> Suspicions { get { var q = suspicions.AsReadOnly(); return q; } }

        public override string ToString()
        {
            return string.Format(Defaults.Culture, StringTable.GetString(0x4D84), Validity.ToString(), Suspicions.Count);
        }
    }
}

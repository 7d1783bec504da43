using MelmeVel.DLIDLib.UnitNormalization;
using System;

namespace MelmeVel.DLIDLib
{
    /// <summary>
    /// The variables and methods that all DataUnits expose.
    /// </summary>
    public interface IIdentification
    {
        /// <summary>
        /// The type of this identification document.
        /// </summary>
        IdType IdType { get; }

        /// <summary>
        /// The jurisdiction that issued this identification document.
        /// </summary>
        Issuer Issuer { get; }

        /// <summary>
        /// The holder's name.
        /// </summary>
        Name Name { get; }

        /// <summary>
        /// The document's identification number.
        /// </summary>
        string IdNumber { get; }

        /// <summary>
        /// The holder's date of birth.
        /// </summary>
        DateTime Birthdate { get; }

        /// <summary>
        /// The date the document expires.
        /// </summary>
        DateTime ExpirationDate { get; }

        /// <summary>
        /// The holder's physical address as it currently appears on the ID.
        /// </summary>
        Address Address { get; }

        /// <summary>
        /// The holder's age.
        /// </summary>
        int Age { get; }

        /// <summary>
        /// Indicates whether the holder is male or female.
        /// </summary>
        Gender Gender { get; }

        /// <summary>
        /// Holder's height.
        /// </summary>
        Height Height { get; }

        /// <summary>
        /// Holder's weight.
        /// </summary>
        Weight Weight { get; }

        /// <summary>
        /// The color of the holder's hair.
        /// </summary>
        HairColor HairColor { get; }

        /// <summary>
        /// The color of the holder's eyes.
        /// </summary>
        EyeColor EyeColor { get; }
    }

    /// <summary>
    /// This interface does not extend IIdentification, so a type that offers both the military
    /// fields and the common fields must declare both interfaces.
    /// </summary>
    public interface IMilitaryID
    {
        /// <summary>
        /// This is the only date declared here; birth and expiration dates come from
        /// IIdentification.
        /// </summary>
        DateTime IssueDate { get; }

        string Branch { get; }

        string Rank { get; }
    }
}

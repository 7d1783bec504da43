/*
 * Declares the shared surface of a DLID record. Subclasses supply the versions, jurisdiction
 * codes, address and physical descriptors, while this part fixes IdType and derives Age.
 */
using System;
using MelmeVel.DLIDLib.UnitNormalization;

namespace MelmeVel.DLIDLib.AAMVA
{
	public abstract partial class DLID : IIdentification
	{
		public IdType IdType
		{
			get
			{
				// Constant for every subclass, so code holding only an IIdentification can tell
				// this kind apart.
				return DLIDLib.IdType.DLID;
			}
		}
		public abstract Byte AAMVAVersion { get; }
		public abstract Byte JurisdictionVersion { get; }
		public abstract MelmeVel.DLIDLib.UnitNormalization.JurisdictionCodes JurisdictionVehicleClass { get; }
		public abstract MelmeVel.DLIDLib.UnitNormalization.JurisdictionCodes JurisdictionRestrictions { get; }
		public abstract MelmeVel.DLIDLib.UnitNormalization.JurisdictionCodes JurisdictionEndorsements { get; }
		public abstract DLIDType DLIDType { get; }
		public abstract MelmeVel.DLIDLib.UnitNormalization.Address Address { get; }
		/// <summary>
		/// Not stored: it is recomputed from Birthdate through AgeCalculator.GetAge on each read.
		/// </summary>
		public Int32 Age
		{
			get
			{
				return App.DriverLicensing.AgeCalculator.GetAge(Birthdate);
			}
		}
		public abstract MelmeVel.DLIDLib.UnitNormalization.Gender Gender { get; }
		public abstract MelmeVel.DLIDLib.UnitNormalization.Height Height { get; }
		public abstract MelmeVel.DLIDLib.UnitNormalization.Weight Weight { get; }
		public abstract MelmeVel.DLIDLib.UnitNormalization.HairColor HairColor { get; }
		public abstract MelmeVel.DLIDLib.UnitNormalization.EyeColor EyeColor { get; }
	}
}

using System;
using MelmeVel.DLIDLib.UnitNormalization;

namespace MelmeVel.DLIDLib.AAMVA
{
	/// <summary>
	/// An AAMVA driver licence or ID card, read from a PDF417 barcode or a magnetic stripe.
	/// </summary>
	public abstract partial class DLID
	{
		/// <summary>The jurisdiction that issued the card.</summary>
		public abstract Issuer Issuer { get; }

		/// <summary>The licence or ID number.</summary>
		public abstract string IdNumber { get; }

		/// <summary>The date the card expires.</summary>
		public abstract DateTime ExpirationDate { get; }

		/// <summary>The holder's date of birth.</summary>
		public abstract DateTime Birthdate { get; }

		/// <summary>The holder's name.</summary>
		public abstract Name Name { get; }
	}
}

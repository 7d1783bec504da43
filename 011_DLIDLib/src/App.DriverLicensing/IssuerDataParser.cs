/*
 * Base for issuer-specific checks that test an ID number against a DLID. FromDLID chooses a
 * subclass factory from DLID.Issuer. Ontario, the Florida, Wisconsin and Illinois group, the
 * Maryland, Michigan and Minnesota group, New Hampshire, New Jersey and Washington each map to
 * one. Every other issuer, listed or not, yields null, so callers must check the result.
 */
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using System;
using Microsoft.VisualBasic;
namespace App.DriverLicensing
{
	internal abstract class IssuerDataParser
	{
		/// <summary>
		/// Left null by this base; subclasses set it. Calculation and ToString both return it
		/// unchanged.
		/// </summary>
		protected String _Calc;


		protected IssuerDataParser()
		{
		}

		public abstract bool IsConsistentWith(String IdNumber);

		public static IssuerDataParser FromDLID(DLID DLID)
		{
			IssuerDataParser o;

			switch (DLID.Issuer)
			{
				case Issuer.Ontario:
					o = GenderIdNumber.FromDLID(DLID);
					break;
				case Issuer.Florida:
				case Issuer.Wisconsin:
				case Issuer.Illinois:
					o = DlidIdentity.FromDLID(DLID);
					break;
				case Issuer.Maryland:
				case Issuer.Michigan:
				case Issuer.Minnesota:
					o = NameIssueDateFormat.FromDLID(DLID);
					break;
				case Issuer.NewHampshire:
					o = InitialsBirthFormat.FromDLID(DLID);
					break;
				case Issuer.NewJersey:
					o = FullDescriptorFormat.FromDLID(DLID);
					break;
				case Issuer.Washington:
					o = CheckedIdNumber.FromDLID(DLID);
					break;
				case Issuer.NorthCarolina:
				case Issuer.SouthCarolina:
				case Issuer.Connecticut:
				case Issuer.Louisiana:
				case Issuer.Montana:
				case Issuer.NewMexico:
				case Issuer.Delaware:
				case Issuer.NovaScotia:
				case Issuer.California:
				case Issuer.Texas:
				case Issuer.Newfoundland:
				case Issuer.NewBrunswick:
				case Issuer.Iowa:
				case Issuer.Guam:
				case Issuer.Colorado:
				case Issuer.Arkansas:
				case Issuer.Kansas:
				case Issuer.Ohio:
				case Issuer.Vermont:
				case Issuer.Pennsylvania:
				case Issuer.Arizona:
				case Issuer.USStateDepartment:
				case Issuer.BritishColumbia:
				case Issuer.Oregon:
				case Issuer.Missouri:
				case Issuer.Alabama:
				case Issuer.NorthDakota:
				case Issuer.Indiana:
				case Issuer.Utah:
				case Issuer.Maine:
				case Issuer.SouthDakota:
				case Issuer.DistrictOfColumbia:
				case Issuer.Saskatchewan:
				// The issuers named above share the default path and get no parser.
				default:
					o = null;
					break;
			}
			return o;

		}

		public String Calculation
		{
			get
			{
				return _Calc;
			}
		}
		public override String ToString()
		{
			return _Calc;
		}

	}
}

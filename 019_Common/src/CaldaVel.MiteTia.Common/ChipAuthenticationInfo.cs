/*
 * Pairs one chip authentication kind, fixed at construction, with a result that starts as
 * NotAvailable and that any holder may set later; only this assembly can create one.
 */
using System;
using System.Diagnostics;


namespace CaldaVel.MiteTia.Common
{
	[DebuggerDisplay("Type = {Type}, Result = {Result}")]
	public sealed class ChipAuthenticationInfo
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ChipAuthentication _type;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ChipResult _result;

		internal ChipAuthenticationInfo(ChipAuthentication type)
		{
			_type = type;
			_result = ChipResult.NotAvailable;
		}

		public ChipAuthentication Type
		{
			get { return _type; }
		}

		public ChipResult Result
		{
			get { return _result; }
			set	{ _result = value;	}
		}
	}
}

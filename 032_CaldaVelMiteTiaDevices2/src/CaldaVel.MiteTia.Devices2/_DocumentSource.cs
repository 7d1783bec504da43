/*
 * A data-contract record that carries an identifier, a source string and a device name, each
 * marked as a serialized member.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.Devices2
{
	[DataContract]
	[Obfuscation(Exclude = true)]
	internal class _DocumentSource
	{
		#region --- Properties ---

		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string Source { get; set; }

		[DataMember]
		public string DeviceName { get; set; }

		#endregion
	}
}

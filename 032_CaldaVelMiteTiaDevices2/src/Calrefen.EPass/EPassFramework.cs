using System;
using System.Collections.Generic;
using Calrefen.EPass.Types;

namespace Calrefen.EPass
{
	/// <summary>
	/// The ePass framework as the Calrefen reader uses it: framework start and stop, the chip readers
	/// and the chips on them; the calls go to the native ePass API through <see cref="EPassFunctions"/>.
	/// </summary>
	public sealed class Framework
	{
		/// <summary>
		/// Created once during type initialisation. The private constructor keeps this the only
		/// instance.
		/// </summary>
		private static readonly Framework instance = new Framework();

		private Framework()
		{
		}

		public static Framework Instance
		{
			get { return instance; }
		}

		public void InitializeFramework()
		{
			EPassFunctions.Instance.InitializeFramework(null);
		}

		public void FinalizeFramework()
		{
			EPassFunctions.Instance.FinalizeFramework();
		}

		public string[] GetPassportReaderList()
		{
			return EPassFunctions.Instance.GetPassportReaders();
		}

		/// <summary>
		/// Returns the chip on the reader, or null when there is none.
		/// </summary>
		public Passport GetPassport(string reader, ShareMode shareMode)
		{
			string[] passports = EPassFunctions.Instance.GetPassports(reader, shareMode);
			// Only the first chip the reader reports is used, and any others are ignored.
			return passports == null || passports.Length == 0 ? null : new Passport(passports[0]);
		}
	}

	/// <summary>
	/// A chip (passport, ID card, driving licence) found on a reader.
	/// </summary>
	public sealed class Passport
	{
		private readonly string m_PassportID;
		/// <summary>
		/// The handle is zero until Initialize runs. Release sets it back to zero, so a second
		/// Release does nothing.
		/// </summary>
		private IntPtr m_Handle = IntPtr.Zero;

		internal Passport(string passportID)
		{
			m_PassportID = passportID;
			PassportInformation = new PassportInformation();
		}

		public PassportInformation PassportInformation { get; private set; }

		public void Initialize(ShareMode shareMode)
		{
			m_Handle = EPassFunctions.Instance.InitPassport(m_PassportID, shareMode);
		}

		/// <summary>
		/// Opens the chip with the access key (the MRZ key); None reads it without access control.
		/// </summary>
		public void Authenticate(AuthenticationType type, string secret, SecretType secretType, bool euIdl)
		{
			// Any type without a case here, such as None, skips authentication, but the
			// information is still read.
			switch (type)
			{
				case AuthenticationType.BAC:
					EpassNative.Assert(EpassNative.EPassPerformBac(m_Handle, secret));
					break;
				case AuthenticationType.BAP:
					EpassNative.Assert(EpassNative.EPassPerformBap(m_Handle, secret, euIdl));
					break;
				case AuthenticationType.PACE:
					EpassNative.Assert(EpassNative.EPassPerformPace(m_Handle, secret, (int)secretType));
					break;
			}
			ReadInformation();
		}

		private void ReadInformation()
		{
			int flags, eacVersion, accessProtocol;
			IntPtr dataHandle;
			// The flags are only updated when the call returns 0. Otherwise they keep their
			// earlier values, which are false for a new chip.
			if (EpassNative.EPassGetPassportInfo(m_Handle, out flags, out eacVersion, out accessProtocol, out dataHandle) == 0)
			{
				PassportInformation.PassportFlags.ActivteAuthenticationSupported = (flags & 0x01) != 0;
				PassportInformation.PassportFlags.ExtendedAccessControlSupported = (flags & 0x02) != 0;
			}
		}

		public void PerformChipAuthentication()
		{
			EpassNative.Assert(EpassNative.EPassPerformChipAuthentication(m_Handle));
		}

		public void PerformActiveAuthentication()
		{
			EpassNative.Assert(EpassNative.EPassPerformActiveAuthentication(m_Handle));
		}

		public byte[] ReadFile(FileType type)
		{
			return EPassFunctions.Instance.GetFile(m_Handle, type);
		}

		/// <summary>
		/// The numbers of the data groups the chip holds.
		/// </summary>
		public int[] GetDatagroups(FileType source)
		{
			// Bit i marks data group i. Bit 0 is skipped, so groups 1 to 31 are possible. For
			// example, mask 0x0A gives {1, 3}.
			int mask = EPassFunctions.Instance.GetDatagroups(m_Handle);
			var groups = new List<int>();
			for (int i = 1; i < 32; i++)
				if ((mask & (1 << i)) != 0)
					groups.Add(i);
			return groups.ToArray();
		}

		public byte[] ReadDatagroup(int datagroup)
		{
			return EPassFunctions.Instance.GetDatagroup(m_Handle, datagroup);
		}

		public void Release(DisconnectMode mode)
		{
			// The native free is called only for a handle that was set, but the field is reset in
			// every case.
			if (m_Handle != IntPtr.Zero)
				EPassFunctions.Instance.FreePassport(m_Handle, mode);
			m_Handle = IntPtr.Zero;
		}
	}

	/// <summary>
	/// What the chip supports.
	/// </summary>
	public sealed class PassportInformation
	{
		public PassportInformation()
		{
			PassportFlags = new PassportFlags();
		}

		public PassportFlags PassportFlags { get; private set; }
	}

	public sealed class PassportFlags
	{
		public bool ActivteAuthenticationSupported { get; internal set; }

		public bool ExtendedAccessControlSupported { get; internal set; }
	}
}

using MelmeVel.DLIDLib.Licensing;

namespace MelmeVel.DLIDLib
{

	/// <summary>
	/// Gets the issuer and the raw data string and returns the decrypted result as a string.
	/// </summary>
	public delegate string DecryptLicenseDelegate(Issuer IssuerId, string RawData);
}

namespace MelmeVel.DLIDLib.UnitNormalization
{

	/// <summary>
	/// ExpectedFormat is passed by ref, so the decoder can overwrite the caller's format value with
	/// the one it actually used.
	/// </summary>
	public delegate System.Drawing.Image DecodePhotoDelegate(ref EmbeddedImageFormat ExpectedFormat, byte[] RawData, IIdentification Source);
}

namespace MelmeVel.DLIDLib.Licensing
{

	/// <summary>
	/// Defines a Class that provides notification of changes to Application features, license state and expiration date.
	/// </summary>
	public interface ILicenseProvider
	{

		/// <summary>
		/// If any of the requested feature codes is not present in the license, a NotLicensedException is thrown.
		/// </summary>
		/// <param name="RequestedFeatureCodes"></param>
		void VerifyLicense(params string[] RequestedFeatureCodes);

		/// <summary>
		/// Returns a boolean value indicating whether the specified feature is enabled.
		/// </summary>
		/// <param name="Feature"></param>
		/// <returns></returns>
		bool IsFeatureEnabled(char Feature);

		/// <summary>
		/// Boolean value indicating whether licensing has been verified.
		/// </summary>
		bool IsLicensed
		{
			get;
		}

		/// <summary>
		/// The expiration date of the current license.
		/// </summary>
		System.DateTime ExpirationDate
		{
			get;
		}
	}
}

/*
 * Declares the contracts the document engine codes against, plus a chip integrity interface in its
 * own namespace. An IDocument is the shared state passed into every field extractor, region
 * extractor, region locator, field formatter and validator. Alongside it sit a client interface
 * for checking a chip against an expiration date, MRZ text and SOD bytes, with its settings and
 * result codes. The file also holds event delegates, an image processing step, MRZ and character
 * recognition enums, and sequential structs with result codes for a native checker.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Threading;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Microsoft.Win32;

using CaldaVel.Common;

using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.DocumentAudit;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
	#region standard platform interfaces

	/// <summary>
	/// Wraps one document in processing: images by side and lighting, electronic data by
	/// identifier, library regions, fields and anchors resolved to document instances, and
	/// authentications added as they are found.
	/// </summary>
	internal interface IDocument
	{
		DocumentImage RequestImage( DocumentSide side, DocumentLighting lighting );
		DocumentEData RequestEData( string eDataIdentifier );

		DocumentImage GetImage( DocumentSide side, DocumentLighting lighting );
		DocumentCaptureProfile WaitForFirstAvailableImage( DocumentCaptureProfile[] captureProfiles );

		DocumentEData GetEData( string eDataIdentifier );

		DocumentRegion GetRegion( CaldaVel.MiteTia.DocumentLibrary.Region libraryRegion );
		DocumentField GetField( Field libraryField );
		DocumentField[] GetFields();
		DocumentAnchor GetAnchor( Anchor libraryAnchor );

		DocumentSide CurrentSide { get; }

		Document Document { get; }
		DocumentInfo DocumentInfo { get; }
		CaldaVel.MiteTia.Common.DocumentReaderInfo DeviceInfo { get; }

		void AddAuthentication( DocumentAuthentication authentication );

		/// <summary>
		/// This pair forms a store keyed by name that holds values as object, so readers must cast
		/// to the type the writer stored.
		/// </summary>
		void SetInternalValue( string name, object val );
		object GetInternalValue( string name );

		Audit Audit { get; }

		bool IsImageInverted( DocumentSide side );

		CaldaVel.MiteTia.DocumentLibrary.Document GetLibraryDocument( DocumentSide side );
	}

	internal interface IFieldExtractor
	{
		/// <summary>
		/// QueueCaptures gets only the library field definition, while ExtractField gets the
		/// document field to fill and an audit entry to record into.
		/// </summary>
		void ExtractField( IDocument document, DocumentField documentField, IAuditEntry audit );

		void QueueCaptures( IDocument document, Field libraryField );
	}

	internal interface IRegionExtractor : IConfigurable
	{
		/// <summary>
		/// Region extraction also takes settings through IConfigurable and can resolve a whole
		/// collection of definitions in one call.
		/// </summary>
		DocumentRegion ExtractRegion( IDocument document, CaldaVel.MiteTia.DocumentLibrary.Region regionDef );
		DocumentRegionCollection ExtractRegions( IDocument document, ICollection<CaldaVel.MiteTia.DocumentLibrary.Region> regionDefs );
	}

	internal interface IRegionLocator
	{
		/// <summary>
		/// Returns the region's position as a RectangleM and records the locating steps into the
		/// audit entry.
		/// </summary>
		RectangleM Locate( IDocument document, DocumentRegion documentRegion, IAuditEntry audit );
	}

	internal interface IFieldFormatter
	{
		void FormatField( IDocument document, DocumentField field, ISettingCollection settings, IAuditEntry audit );
	}

	internal interface IValidator
	{
		/// <summary>
		/// Receives both the engine document and the library document, so a rule can compare
		/// processed data against the library definition.
		/// </summary>
		bool Validate( Validation libraryValidation, IDocument document, CaldaVel.MiteTia.DocumentLibrary.Document libraryDocument, IAuditEntry audit );
	}

	#endregion

	#region ozone

	public interface IOzoneClient
	{
		/// <summary>
		/// Nothing is returned here, so callers read the outcome from Result once the call
		/// finishes.
		/// </summary>
		void Authenticate( DateTime expirationDate, string mrz, byte[] sod );
		IOzoneClientResponse Result { get; }
	}
	public interface IOzoneClientResponse
	{
		bool Valid { get; }
		OzoneResult Reason { get; }

		/// <summary>
		/// Elapsed and RawReason sit beside the parsed Reason, so a reason that maps to no enum
		/// member still stays readable.
		/// </summary>
		TimeSpan Elapsed { get; }
		string RawReason { get; }
	}
	public interface IOzoneClientSettings
	{
		/// <summary>
		/// Enabled is the only setter here, so code can switch the check off while the endpoint,
		/// version, timeout and certificate stay read-only.
		/// </summary>
		bool Enabled { get; set; }
		TimeSpan Timeout { get; }
		string ApiEndpoint { get; }
		int ApiVersion { get; }

		X509Certificate2 ClientCertificate { get; }
		string ClientId { get; }
	}
	/// <summary>
	/// Unknown is the first member, so default(OzoneResult) is Unknown.
	/// </summary>
	public enum OzoneResult
	{
		Unknown,
		Skipped,
		Expired,
		Valid,
		UnknownCountryCode,
		DSCNotAuthentic
	}

	#endregion

	#region delegates

	public delegate void TransactionEventHandler( object sender, TransactionEventArgs e );

	public delegate void PlatformErrorEventHandler( object sender, PlatformErrorEventArgs e );

	public delegate void PlatformStatusEventHandler( object sender, PlatformStatusEventArgs e );
	
	public delegate void ImageRequestEventHandler( object sender, ImageRequestEventArgs e );

	#endregion
	#region imaging

	public interface IImageProcessor
	{
		Bitmap Execute( ISettingCollection settings, Bitmap bitmap );
	}

	#endregion
	#region mrz imports

	/// <summary>
	/// TD1, TD2 and TD3 are the three ICAO machine-readable zone layouts, which differ in line
	/// count and line length.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude=true)]
	internal enum MRZType
	{
		TD1,
		TD2,
		TD3
	}
	[System.Reflection.Obfuscation(Exclude=true)]
	internal enum MRZField
	{
		DocType,
		StateCode,
		StateName,
		PrimaryIdentifier,
		SecondaryIdentifier,
		DocNumber,
		NationalityCode,
		NationalityName,
		DateOfBirth,
		Sex,
		ExpirationDate,
		OptionalData
	}
	[System.Reflection.Obfuscation(Exclude=true)]
	internal enum MRZCheckType
	{
		/// <summary>
		/// Unknown is the first member, so it is the default value of this enum.
		/// </summary>
		Unknown,
		CompositeCheckDigit,
		DocumentNumberCheckDigit,
		BirthDateCheckDigit,
		ExpirationCheckDigit,
		PersonalDataCheckDigit,
		CountryCheck
	}

	#endregion

	#region pcr / ovdk imports

	[System.Reflection.Obfuscation(Exclude=true)]
	internal enum PCRLanguageTypeEnum
	{
		None,
		Predefined,
		UserDefined,
		TextFormat,
		Autodetect
	}
	[System.Reflection.Obfuscation(Exclude=true)]
	internal enum PCRTextType
	{
		Typographic,
		Impact,
		DotMatrix,
		OCR_A,
		OCR_B,
		MICR_E13B,
	}
	[System.Reflection.Obfuscation(Exclude=true)]
	internal enum PCRCharacterCase
	{
		Lower,
		Upper,
		Mixed
	}

	[System.Reflection.Obfuscation(Exclude=true,ApplyToMembers=true)]
	internal enum Separator
	{
		None,
		Period,
		Slash,
		Hyphen,
		Comma,
		Space,
		Line
	}

	/// <summary>
	/// Sequential layout keeps the fields in declared order to match the native struct;
	/// FailedChecks points to FailedChecksCount entries that the caller reads itself.
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public struct OVDK_CHECKER_RESULTS
	{
		public IntPtr FailedChecks;
		public UInt64 FailedChecksCount;
		public float Percent;
		public Int32 Result;

		public OVDK_IMAGE Image;
	}
	[StructLayout( LayoutKind.Sequential )]
	public struct OVDK_IMAGE
	{
		/// <summary>
		/// The buffer pointer and its byte Size travel together, so each image the native side
		/// reads or returns is a pointer plus a length.
		/// </summary>
		public IntPtr pData;
		public Int32 Size;
	}
	[StructLayout( LayoutKind.Sequential )]
	public struct OVDK_READER_DATA
	{
		public OVDK_IMAGE WhiteImage;
		public OVDK_IMAGE IRImage;
		public OVDK_IMAGE UVImage;
		public float PPIOverride;
		/// <summary>
		/// The reader name stays a raw IntPtr, so the marshaller does no string conversion and the
		/// caller manages that memory.
		/// </summary>
		public IntPtr ReaderName;
	}

	/// <summary>
	/// Zero is success and -1 an unknown error; the rest group by range: 1 and 2 for data, 100s for
	/// missing inputs, 200s for PPI and parsing, 300s for the model.
	/// </summary>
	internal enum OVDK_RESULT
	{
		OVDK_UNKNOWN_ERROR = -1,
		OVDK_SUCCESS = 0,
		OVDK_ERR_DATA_NOREADERDATA = 1,
		OVDK_ERR_DATA_NORETURNDATA = 2,
		OVDK_ERR_INPUT_NOWHITE = 100,
		OVDK_ERR_INPUT_NOIR = 110,
		OVDK_ERR_INPUT_NOUV = 120,
		OVDK_ERR_INPUT_PPI_NOVAL = 200,
		OVDK_ERR_INPUT_PPI_LOW = 201,
		OVDK_ERR_INPUT_PPI_HIGH = 202,
		OVDK_ERR_INPUT_PARSE = 210,
		OVDK_ERR_MODEL_NOAVAIL = 300,
		OVDK_ERR_MODEL_DATA_NODATA = 310,
		OVDK_ERR_MODEL_DATA_DATACORRUPT = 311,
		OVDK_ERR_MODEL_DATA_DATAVERSION = 312,
		OVDK_ERR_MODEL_DATA_NOPARAMS = 320,
		OVDK_ERR_MODEL_DATA_PARAMSCORRUPT = 321,
		OVDK_ERR_MODEL_DATA_PARAMSVERSION = 322
	}
	
	#endregion
}

namespace Ozone.MRTD.ChipData
{
	/// <summary>
	/// Covers the chip checks: the SOD signature, EF.COM against the SOD, each data group under a
	/// given encoding, and the signer certificate's validity at a chosen date.
	/// </summary>
	public interface IChipIntegrityChecks
	{
		bool IsSodSignatureValid();
		bool CrossCheckComWithSod( byte[] EF_COM );
		bool ValidateDataGroup( byte[] dataGroup, CaldaVel.MiteTia.Common.ChipEncodingStandard chipEncoding );

		System.Security.Cryptography.X509Certificates.X509Certificate2 DocumentSignerCertificate { get; }
		bool IsDSCWithinValidityPeriod( DateTime validityCheckDate );
	}
}

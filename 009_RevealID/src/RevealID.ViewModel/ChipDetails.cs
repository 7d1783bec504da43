/*
 * Holds the chip data read from a document so views can bind to it: the MRZ text, the face photo,
 * up to ten fingerprint images, which chip data groups are present, and the result of each chip
 * security check. Update reads the document in three passes: first its fields, then its alerts,
 * then, when data group 3 is present, the fingerprint fields. Each value goes through a property
 * whose setter raises change notifications. Raw images are stored as they come and turned into
 * BitmapSource objects only when a view reads the matching Source property; the result is cached
 * until the raw value changes. Update only sets flags to true and only fills image slots that are
 * still null, so Clear is what resets the model between documents.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using RevealID.Utility;
using System.Reflection;

namespace RevealID.ViewModel
{
	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	class ChipDetails : ViewModelBase
	{
		/// <summary>
		/// Creates the MRZ sub-model once and passes the application view model through to it.
		/// Clear and Update later change only its MRZ text and never replace the sub-model.
		/// </summary>
		public ChipDetails(ApplicationViewModel vm)
		{
			MRZ = new MRZViewModel(vm);
		}

		#region	MRZ VM
		private MRZViewModel _MRZ;

		/// <summary>
		/// The setter is private and checks for equality first, so a notification fires only on a
		/// real reference change. In this class it is assigned only in the constructor.
		/// </summary>
		public MRZViewModel MRZ { 
			get { 
				return _MRZ; 
			} 
			
			private set 
			{
				if (value == _MRZ) return;
				_MRZ = value;
				OnPropertyChanged("MRZ");
			} 
		}
		#endregion

		#region Photo & Fingerprints
		/// <summary>
		/// Raw image inputs. The photo is kept as a GDI+ bitmap. Each fingerprint is kept as the
		/// byte array taken straight from its document field and is later passed to WsqDecoder.
		/// </summary>
		private System.Drawing.Bitmap _PhotoBitmap;
		private byte[] _PrimaryLeftFPImage;
		private byte[] _PrimaryRightFPImage;
		private byte[] _SecondaryLeftFP1Image;
		private byte[] _SecondaryLeftFP2Image;
		private byte[] _SecondaryLeftFP3Image;
		private byte[] _SecondaryLeftFP4Image;
		private byte[] _SecondaryRightFP1Image;
		private byte[] _SecondaryRightFP2Image;
		private byte[] _SecondaryRightFP3Image;
		private byte[] _SecondaryRightFP4Image;
		/// <summary>
		/// Cached WPF images built from the raw fields above. Null means either not built yet or
		/// nothing to build. Each cache is reset to null whenever its raw field is assigned, which
		/// makes the next read rebuild it.
		/// </summary>
		private System.Windows.Media.Imaging.BitmapSource _PhotoSource;
		private System.Windows.Media.Imaging.BitmapSource _PrimaryLeftFPSource;
		private System.Windows.Media.Imaging.BitmapSource _PrimaryRightFPSource;
		private System.Windows.Media.Imaging.BitmapSource _SecondaryLeftFP1Source;
		private System.Windows.Media.Imaging.BitmapSource _SecondaryLeftFP2Source;
		private System.Windows.Media.Imaging.BitmapSource _SecondaryLeftFP3Source;
		private System.Windows.Media.Imaging.BitmapSource _SecondaryLeftFP4Source;
		private System.Windows.Media.Imaging.BitmapSource _SecondaryRightFP1Source;
		private System.Windows.Media.Imaging.BitmapSource _SecondaryRightFP2Source;
		private System.Windows.Media.Imaging.BitmapSource _SecondaryRightFP3Source;
		private System.Windows.Media.Imaging.BitmapSource _SecondaryRightFP4Source;

		/// <summary>
		/// Assigning a new bitmap drops the cached conversion and announces PhotoSource rather than
		/// PhotoBitmap. Only PhotoSource is public, and the next read of it rebuilds from the new
		/// bitmap.
		/// </summary>
		private System.Drawing.Bitmap PhotoBitmap
		{
			get
			{
				return _PhotoBitmap;
			}
			set
			{
				// This is a reference comparison: assigning the same Bitmap instance again keeps
				// the cache and raises nothing.
				if (value == _PhotoBitmap) return;
				_PhotoBitmap = value;
				_PhotoSource = null;
				OnPropertyChanged("PhotoSource");
			}
		}
		
		/// <summary>
		/// Same pattern as PhotoBitmap: setting the bytes invalidates PrimaryLeftFPSource and
		/// raises that name, so a bound image reads it again and triggers a decode.
		/// </summary>
		private byte[] PrimaryLeftFPImage
		{
			get
			{
				return _PrimaryLeftFPImage;
			}
			set
			{
				// Compares array references, not contents, so a new array holding identical bytes
				// still causes a fresh decode on the next read.
				if (value == _PrimaryLeftFPImage) return;
				_PrimaryLeftFPImage = value;
				_PrimaryLeftFPSource = null;
				OnPropertyChanged("PrimaryLeftFPSource");
			}
		}
		
		private byte[] PrimaryRightFPImage
		{
			get
			{
				return _PrimaryRightFPImage;
			}
			set
			{
				if (value == _PrimaryRightFPImage) return;
				_PrimaryRightFPImage = value;
				_PrimaryRightFPSource = null;
				OnPropertyChanged("PrimaryRightFPSource");
			}
		}
		
		/// <summary>
		/// First of the four overflow slots for left prints. Update fills slots 1 to 4 in order,
		/// and only once the primary left slot is taken.
		/// </summary>
		private byte[] SecondaryLeftFP1Image
		{
			get
			{
				return _SecondaryLeftFP1Image;
			}
			set
			{
				if (value == _SecondaryLeftFP1Image) return;
				_SecondaryLeftFP1Image = value;
				_SecondaryLeftFP1Source = null;
				OnPropertyChanged("SecondaryLeftFP1Source");
			}
		}
		
		private byte[] SecondaryLeftFP2Image
		{
			get
			{
				return _SecondaryLeftFP2Image;
			}
			set
			{
				if (value == _SecondaryLeftFP2Image) return;
				_SecondaryLeftFP2Image = value;
				_SecondaryLeftFP2Source = null;
				OnPropertyChanged("SecondaryLeftFP2Source");
			}
		}
		
		private byte[] SecondaryLeftFP3Image
		{
			get
			{
				return _SecondaryLeftFP3Image;
			}
			set
			{
				if (value == _SecondaryLeftFP3Image) return;
				_SecondaryLeftFP3Image = value;
				_SecondaryLeftFP3Source = null;
				OnPropertyChanged("SecondaryLeftFP3Source");
			}
		}
		
		private byte[] SecondaryLeftFP4Image
		{
			get
			{
				return _SecondaryLeftFP4Image;
			}
			set
			{
				if (value == _SecondaryLeftFP4Image) return;
				_SecondaryLeftFP4Image = value;
				_SecondaryLeftFP4Source = null;
				OnPropertyChanged("SecondaryLeftFP4Source");
			}
		}
		
		/// <summary>
		/// First of the four overflow slots for right prints, filled the same way as the left ones.
		/// Update may also move its image into the primary left slot; see the rebalancing at the
		/// end of Update.
		/// </summary>
		private byte[] SecondaryRightFP1Image
		{
			get
			{
				return _SecondaryRightFP1Image;
			}
			set
			{
				if (value == _SecondaryRightFP1Image) return;
				_SecondaryRightFP1Image = value;
				_SecondaryRightFP1Source = null;
				OnPropertyChanged("SecondaryRightFP1Source");
			}
		}
		
		private byte[] SecondaryRightFP2Image
		{
			get
			{
				return _SecondaryRightFP2Image;
			}
			set
			{
				if (value == _SecondaryRightFP2Image) return;
				_SecondaryRightFP2Image = value;
				_SecondaryRightFP2Source = null;
				OnPropertyChanged("SecondaryRightFP2Source");
			}
		}
		
		private byte[] SecondaryRightFP3Image
		{
			get
			{
				return _SecondaryRightFP3Image;
			}
			set
			{
				if (value == _SecondaryRightFP3Image) return;
				_SecondaryRightFP3Image = value;
				_SecondaryRightFP3Source = null;
				OnPropertyChanged("SecondaryRightFP3Source");
			}
		}
		
		private byte[] SecondaryRightFP4Image
		{
			get
			{
				return _SecondaryRightFP4Image;
			}
			set
			{
				if (value == _SecondaryRightFP4Image) return;
				_SecondaryRightFP4Image = value;
				_SecondaryRightFP4Source = null;
				OnPropertyChanged("SecondaryRightFP4Source");
			}
		}

		/// <summary>
		/// Converted on the first read after a change, so no conversion runs until a view asks.
		/// With no bitmap set it returns null.
		/// </summary>
		public System.Windows.Media.Imaging.BitmapSource PhotoSource
		{
			get
			{
				if (_PhotoSource == null && _PhotoBitmap != null)
				{
					_PhotoSource = BitmapToBitmapSource.Convert(_PhotoBitmap);
				}
				return _PhotoSource;
			}
		}
		
		/// <summary>
		/// Decodes the stored bytes with WsqDecoder the first time it is read after they change,
		/// then keeps the result. Later reads return the cached BitmapSource without decoding
		/// again; with no bytes it returns null.
		/// </summary>
		public System.Windows.Media.Imaging.BitmapSource PrimaryLeftFPSource
		{
			get
			{
				if (_PrimaryLeftFPSource == null && _PrimaryLeftFPImage != null)
				{
					_PrimaryLeftFPSource = WsqDecoder.Decode(_PrimaryLeftFPImage);
				}
				return _PrimaryLeftFPSource;
			}
		}
		
		public System.Windows.Media.Imaging.BitmapSource PrimaryRightFPSource
		{
			get
			{
				if (_PrimaryRightFPSource == null && _PrimaryRightFPImage != null)
				{
					_PrimaryRightFPSource = WsqDecoder.Decode(_PrimaryRightFPImage);
				}
				return _PrimaryRightFPSource;
			}
		}
		
		/// <summary>
		/// Same lazy decode for the first left overflow slot. Update empties this slot when it
		/// moves its print to the primary right slot, and that assignment also drops the cache.
		/// </summary>
		public System.Windows.Media.Imaging.BitmapSource SecondaryLeftFP1Source
		{
			get
			{
				if (_SecondaryLeftFP1Source == null && _SecondaryLeftFP1Image != null)
				{
					_SecondaryLeftFP1Source = WsqDecoder.Decode(_SecondaryLeftFP1Image);
				}
				return _SecondaryLeftFP1Source;
			}
		}
		
		public System.Windows.Media.Imaging.BitmapSource SecondaryLeftFP2Source
		{
			get
			{
				if (_SecondaryLeftFP2Source == null && _SecondaryLeftFP2Image != null)
				{
					_SecondaryLeftFP2Source = WsqDecoder.Decode(_SecondaryLeftFP2Image);
				}
				return _SecondaryLeftFP2Source;
			}
		}
		
		public System.Windows.Media.Imaging.BitmapSource SecondaryLeftFP3Source
		{
			get
			{
				if (_SecondaryLeftFP3Source == null && _SecondaryLeftFP3Image != null)
				{
					_SecondaryLeftFP3Source = WsqDecoder.Decode(_SecondaryLeftFP3Image);
				}
				return _SecondaryLeftFP3Source;
			}
		}
		
		public System.Windows.Media.Imaging.BitmapSource SecondaryLeftFP4Source
		{
			get
			{
				if (_SecondaryLeftFP4Source == null && _SecondaryLeftFP4Image != null)
				{
					_SecondaryLeftFP4Source = WsqDecoder.Decode(_SecondaryLeftFP4Image);
				}
				return _SecondaryLeftFP4Source;
			}
		}
		
		public System.Windows.Media.Imaging.BitmapSource SecondaryRightFP1Source
		{
			get
			{
				if (_SecondaryRightFP1Source == null && _SecondaryRightFP1Image != null)
				{
					_SecondaryRightFP1Source = WsqDecoder.Decode(_SecondaryRightFP1Image);
				}
				return _SecondaryRightFP1Source;
			}
		}
		
		public System.Windows.Media.Imaging.BitmapSource SecondaryRightFP2Source
		{
			get
			{
				if (_SecondaryRightFP2Source == null && _SecondaryRightFP2Image != null)
				{
					_SecondaryRightFP2Source = WsqDecoder.Decode(_SecondaryRightFP2Image);
				}
				return _SecondaryRightFP2Source;
			}
		}
		
		public System.Windows.Media.Imaging.BitmapSource SecondaryRightFP3Source
		{
			get
			{
				if (_SecondaryRightFP3Source == null && _SecondaryRightFP3Image != null)
				{
					_SecondaryRightFP3Source = WsqDecoder.Decode(_SecondaryRightFP3Image);
				}
				return _SecondaryRightFP3Source;
			}
		}
		
		/// <summary>
		/// Last right overflow slot. It is filled only when the primary right slot and slots 1 to 3
		/// already hold prints.
		/// </summary>
		public System.Windows.Media.Imaging.BitmapSource SecondaryRightFP4Source
		{
			get
			{
				if (_SecondaryRightFP4Source == null && _SecondaryRightFP4Image != null)
				{
					_SecondaryRightFP4Source = WsqDecoder.Decode(_SecondaryRightFP4Image);
				}
				return _SecondaryRightFP4Source;
			}
		}
		#endregion

		#region Security Details

		#region Chip

		private bool _HasChip;

		/// <summary>
		/// Set to true by any HasEFDGn setter that receives true. Nothing else in this class sets
		/// it to true, and only Clear sets it back to false.
		/// </summary>
		public bool HasChip
		{
			get
			{
				return _HasChip;
			}
			private set
			{
				if (value == _HasChip) return;
				_HasChip = value;
				OnPropertyChanged("HasChip");
			}
		}
		#endregion

		#region PA

		/// <summary>
		/// Each check result starts as NOT_PERFORMED and keeps that value until Update finds an
		/// alert with the matching name.
		/// </summary>
		private AuthenticationResult _PassiveAuthenticationResult = AuthenticationResult.NOT_PERFORMED;

		public AuthenticationResult PassiveAuthenticationResult
		{
			get
			{
				return _PassiveAuthenticationResult;
			}
			// Raises both the result and its Value text, because the Value property is computed
			// from the result and has no setter of its own to announce changes.
			private set
			{
				if (value == _PassiveAuthenticationResult) return;
				_PassiveAuthenticationResult = value;
				OnPropertyChanged("PassiveAuthenticationResult");
				OnPropertyChanged("PassiveAuthenticationValue");
			}
		}
		
		/// <summary>
		/// Joins a localized label with the enum member's name in parentheses. Before any alert
		/// arrives, for example, it reads as the label followed by (NOT_PERFORMED).
		/// </summary>
		public string PassiveAuthenticationValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_PassiveAuthenticationLabel, 
					PassiveAuthenticationResult);
			}
		}

		/// <summary>
		/// Set from the alert named Chip Certificate Chain Valid. The same two-notification rule
		/// applies to its Value text.
		/// </summary>
		private AuthenticationResult _ChipCertificateChainValidResult = AuthenticationResult.NOT_PERFORMED;

		public AuthenticationResult ChipCertificateChainValidResult
		{
			get
			{
				return _ChipCertificateChainValidResult;
			}
			private set
			{
				if (value == _ChipCertificateChainValidResult) return;
				_ChipCertificateChainValidResult = value;
				OnPropertyChanged("ChipCertificateChainValidResult");
				OnPropertyChanged("ChipCertificateChainValidValue");
			}
		}
		
		public string ChipCertificateChainValidValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_ChipCertificateChainValidLabel,
					ChipCertificateChainValidResult);
			}
		}

		/// <summary>
		/// Set from the alert named Document Signer Certificate Expired and shown as label plus
		/// result, like the other checks.
		/// </summary>
		private AuthenticationResult _DocumentSignerCertificateExpiredResult = AuthenticationResult.NOT_PERFORMED;

		public AuthenticationResult DocumentSignerCertificateExpiredResult
		{
			get
			{
				return _DocumentSignerCertificateExpiredResult;
			}
			private set
			{
				if (value == _DocumentSignerCertificateExpiredResult) return;
				_DocumentSignerCertificateExpiredResult = value;
				OnPropertyChanged("DocumentSignerCertificateExpiredResult");
				OnPropertyChanged("DocumentSignerCertificateExpiredValue");
			}
		}
		
		public string DocumentSignerCertificateExpiredValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_DocumentSignerCertificateExpiredLabel,
					DocumentSignerCertificateExpiredResult);
			}
		}
		#endregion

		#region CA

		/// <summary>
		/// Set from the alert named Active Authentication. Clear puts it back to NOT_PERFORMED.
		/// </summary>
		private AuthenticationResult _ActiveAuthenticationResult = AuthenticationResult.NOT_PERFORMED;

		public AuthenticationResult ActiveAuthenticationResult
		{
			get
			{
				return _ActiveAuthenticationResult;
			}
			private set
			{
				if (value == _ActiveAuthenticationResult) return;
				_ActiveAuthenticationResult = value;
				OnPropertyChanged("ActiveAuthenticationResult");
				OnPropertyChanged("ActiveAuthenticationValue");
			}
		}
		
		public string ActiveAuthenticationValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_ActiveAuthenticationLabel,
					ActiveAuthenticationResult);
			}
		}

		/// <summary>
		/// Set from the alert named Chip Authentication.
		/// </summary>
		private AuthenticationResult _ChipAuthenticationResult = AuthenticationResult.NOT_PERFORMED;

		public AuthenticationResult ChipAuthenticationResult
		{
			get
			{
				return _ChipAuthenticationResult;
			}
			private set
			{
				if (value == _ChipAuthenticationResult) return;
				_ChipAuthenticationResult = value;
				OnPropertyChanged("ChipAuthenticationResult");
				OnPropertyChanged("ChipAuthenticationValue");
			}
		}
		
		public string ChipAuthenticationValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_ChipAuthenticationLabel,
					ChipAuthenticationResult);
			}
		}

		/// <summary>
		/// Set from the alert named Terminal Authentication.
		/// </summary>
		private AuthenticationResult _TerminalAuthenticationResult = AuthenticationResult.NOT_PERFORMED;

		public AuthenticationResult TerminalAuthenticationResult
		{
			get
			{
				return _TerminalAuthenticationResult;
			}
			private set
			{
				if (value == _TerminalAuthenticationResult) return;
				_TerminalAuthenticationResult = value;
				OnPropertyChanged("TerminalAuthenticationResult");
				OnPropertyChanged("TerminalAuthenticationValue");
			}
		}
		
		public string TerminalAuthenticationValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_TerminalAuthenticationLabel,
					TerminalAuthenticationResult);
			}
		}
		#endregion

		#region BAC

		/// <summary>
		/// Set from the alert named Basic Access Control.
		/// </summary>
		private AuthenticationResult _BasicAccessControlResult = AuthenticationResult.NOT_PERFORMED;

		public AuthenticationResult BasicAccessControlResult
		{
			get
			{
				return _BasicAccessControlResult;
			}
			private set
			{
				if (value == _BasicAccessControlResult) return;
				_BasicAccessControlResult = value;
				OnPropertyChanged("BasicAccessControlResult");
				OnPropertyChanged("BasicAccessControlValue");
			}
		}
		
		public string BasicAccessControlValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_BasicAccessControlLabel,
					BasicAccessControlResult);
			}
		}
		#endregion

		#region SAC

		/// <summary>
		/// Set from the alert named Supplemental Access Control.
		/// </summary>
		private AuthenticationResult _SupplementalAccessControlResult = AuthenticationResult.NOT_PERFORMED;
		
		public AuthenticationResult SupplementalAccessControlResult
		{
			get
			{
				return _SupplementalAccessControlResult;
			}
			private set
			{
				if (value == _SupplementalAccessControlResult) return;
				_SupplementalAccessControlResult = value;
				OnPropertyChanged("SupplementalAccessControlResult");
				OnPropertyChanged("SupplementalAccessControlValue");
			}
		}
		
		public string SupplementalAccessControlValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_SupplementalAccessControlLabel,
					SupplementalAccessControlResult);
			}
		}
		#endregion

		#region PA ... SOD, COM, DGs

		/// <summary>
		/// Set from the alert named SOD Signature Check. This is separate from SecurityDetails,
		/// which is parsed from the SOD field itself.
		/// </summary>
		private AuthenticationResult _SodSignatureCheckResult = AuthenticationResult.NOT_PERFORMED;
		
		public AuthenticationResult SodSignatureCheckResult
		{
			get
			{
				return _SodSignatureCheckResult;
			}
			private set
			{
				if (value == _SodSignatureCheckResult) return;
				_SodSignatureCheckResult = value;
				OnPropertyChanged("SodSignatureCheckResult");
				OnPropertyChanged("SodSignatureCheckValue");
			}
		}
		
		public string SodSignatureCheckValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_SodSignatureCheckLabel,
					SodSignatureCheckResult);
			}
		}

		/// <summary>
		/// Set from the alert named COM/SOD Crosscheck.
		/// </summary>
		private AuthenticationResult _ComSodCrosscheckResult = AuthenticationResult.NOT_PERFORMED;

		public AuthenticationResult ComSodCrosscheckResult
		{
			get
			{
				return _ComSodCrosscheckResult;
			}
			private set
			{
				if (value == _ComSodCrosscheckResult) return;
				_ComSodCrosscheckResult = value;
				OnPropertyChanged("ComSodCrosscheckResult");
				OnPropertyChanged("ComSodCrosscheckValue");
			}
		}
		
		public string ComSodCrosscheckValue
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_ComSodCrosscheckLabel,
					ComSodCrosscheckResult);
			}
		}


		/// <summary>
		/// Holds the per-data-group integrity result, keyed by the referenced field name, for
		/// example Data_SmartCard_EF.DG2. Update fills it from the integrity-check alerts, the
		/// EFDGnResult getters read it, and Clear empties it.
		/// </summary>
		IDictionary<string, AuthenticationResult> _DataGroupResults = new Dictionary<string, AuthenticationResult>();

		/// <summary>
		/// Presence flags for data groups 1 to 16. Update sets them from field names; HasEFDG3 also
		/// decides whether fingerprints are read.
		/// </summary>
		private bool _HasEFDG1;
		private bool _HasEFDG2;
		private bool _HasEFDG3;
		private bool _HasEFDG4;
		private bool _HasEFDG5;
		private bool _HasEFDG6;
		private bool _HasEFDG7;
		private bool _HasEFDG8;
		private bool _HasEFDG9;
		private bool _HasEFDG10;
		private bool _HasEFDG11;
		private bool _HasEFDG12;
		private bool _HasEFDG13;
		private bool _HasEFDG14;
		private bool _HasEFDG15;
		private bool _HasEFDG16;

		public bool HasEFDG1
		{
			get
			{
				return _HasEFDG1;
			}
			// Setting true also marks HasChip, so finding any data group field implies a chip is
			// present. Setting false leaves HasChip unchanged.
			private set
			{
				if (value == _HasEFDG1) return;
				_HasEFDG1 = value;
				OnPropertyChanged("HasEFDG1");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG2
		{
			get
			{
				return _HasEFDG2;
			}
			private set
			{
				if (value == _HasEFDG2) return;
				_HasEFDG2 = value;
				OnPropertyChanged("HasEFDG2");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG3
		{
			get
			{
				return _HasEFDG3;
			}
			private set
			{
				if (value == _HasEFDG3) return;
				_HasEFDG3 = value;
				OnPropertyChanged("HasEFDG3");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG4
		{
			get
			{
				return _HasEFDG4;
			}
			private set
			{
				if (value == _HasEFDG4) return;
				_HasEFDG4 = value;
				OnPropertyChanged("HasEFDG4");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG5
		{
			get
			{
				return _HasEFDG5;
			}
			private set
			{
				if (value == _HasEFDG5) return;
				_HasEFDG5 = value;
				OnPropertyChanged("HasEFDG5");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG6
		{
			get
			{
				return _HasEFDG6;
			}
			private set
			{
				if (value == _HasEFDG6) return;
				_HasEFDG6 = value;
				OnPropertyChanged("HasEFDG6");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG7
		{
			get
			{
				return _HasEFDG7;
			}
			private set
			{
				if (value == _HasEFDG7) return;
				_HasEFDG7 = value;
				OnPropertyChanged("HasEFDG7");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG8
		{
			get
			{
				return _HasEFDG8;
			}
			private set
			{
				if (value == _HasEFDG8) return;
				_HasEFDG8 = value;
				OnPropertyChanged("HasEFDG8");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG9
		{
			get
			{
				return _HasEFDG9;
			}
			private set
			{
				if (value == _HasEFDG9) return;
				_HasEFDG9 = value;
				OnPropertyChanged("HasEFDG9");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG10
		{
			get
			{
				return _HasEFDG10;
			}
			private set
			{
				if (value == _HasEFDG10) return;
				_HasEFDG10 = value;
				OnPropertyChanged("HasEFDG10");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG11
		{
			get
			{
				return _HasEFDG11;
			}
			private set
			{
				if (value == _HasEFDG11) return;
				_HasEFDG11 = value;
				OnPropertyChanged("HasEFDG11");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG12
		{
			get
			{
				return _HasEFDG12;
			}
			private set
			{
				if (value == _HasEFDG12) return;
				_HasEFDG12 = value;
				OnPropertyChanged("HasEFDG12");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG13
		{
			get
			{
				return _HasEFDG13;
			}
			private set
			{
				if (value == _HasEFDG13) return;
				_HasEFDG13 = value;
				OnPropertyChanged("HasEFDG13");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG14
		{
			get
			{
				return _HasEFDG14;
			}
			private set
			{
				if (value == _HasEFDG14) return;
				_HasEFDG14 = value;
				OnPropertyChanged("HasEFDG14");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG15
		{
			get
			{
				return _HasEFDG15;
			}
			private set
			{
				if (value == _HasEFDG15) return;
				_HasEFDG15 = value;
				OnPropertyChanged("HasEFDG15");
				if (value) HasChip = true;
			}
		}
	
		public bool HasEFDG16
		{
			get
			{
				return _HasEFDG16;
			}
			private set
			{
				if (value == _HasEFDG16) return;
				_HasEFDG16 = value;
				OnPropertyChanged("HasEFDG16");
				if (value) HasChip = true;
			}
		}
		
		/// <summary>
		/// Reads the result stored under the DG1 field name. The key string must match the name of
		/// the field the integrity alert references, since that name is what Update stores.
		/// </summary>
		public AuthenticationResult EFDG1Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG1", out result);
				return result;
			}
		}
		
		/// <summary>
		/// Formatted like the other Value texts. Update raises change events for EFDG1Result and
		/// EFDG1Value by building these names from the field name, so renaming either property
		/// breaks that link.
		/// </summary>
		public string EFDG1Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG1,
					EFDG1Result);
			}
		}

		public AuthenticationResult EFDG2Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG2", out result);
				return result;
			}
		}

		public string EFDG2Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG2,
					EFDG2Result);
			}
		}

		public AuthenticationResult EFDG3Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG3", out result);
				return result;
			}
		}

		public string EFDG3Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG3,
					EFDG3Result);
			}
		}
		
		public AuthenticationResult EFDG4Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG4", out result);
				return result;
			}
		}

		public string EFDG4Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG4,
					EFDG4Result);
			}
		}

		public AuthenticationResult EFDG5Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG5", out result);
				return result;
			}
		}

		public string EFDG5Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG5,
					EFDG5Result);
			}
		}

		public AuthenticationResult EFDG6Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG6", out result);
				return result;
			}
		}

		public string EFDG6Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG6,
					EFDG6Result);
			}
		}
		
		public AuthenticationResult EFDG7Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG7", out result);
				return result;
			}
		}

		public string EFDG7Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG7,
					EFDG7Result);
			}
		}
		
		public AuthenticationResult EFDG8Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG8", out result);
				return result;
			}
		}

		public string EFDG8Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG8,
					EFDG8Result);
			}
		}

		public AuthenticationResult EFDG9Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG9", out result);
				return result;
			}
		}

		public string EFDG9Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG9,
					EFDG9Result);
			}
		}
		
		public AuthenticationResult EFDG10Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG10", out result);
				return result;
			}
		}

		public string EFDG10Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG10,
					EFDG10Result);
			}
		}
		
		public AuthenticationResult EFDG11Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG11", out result);
				return result;
			}
		}

		public string EFDG11Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG11,
					EFDG11Result);
			}
		}
		
		public AuthenticationResult EFDG12Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG12", out result);
				return result;
			}
		}

		public string EFDG12Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG12,
					EFDG12Result);
			}
		}
		
		public AuthenticationResult EFDG13Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG13", out result);
				return result;
			}
		}

		public string EFDG13Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG13,
					EFDG13Result);
			}
		}
		
		public AuthenticationResult EFDG14Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG14", out result);
				return result;
			}
		}

		public string EFDG14Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG14,
					EFDG14Result);
			}
		}
		
		public AuthenticationResult EFDG15Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG15", out result);
				return result;
			}
		}

		public string EFDG15Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG15,
					EFDG15Result);
			}
		}
		
		/// <summary>
		/// Last of the sixteen lookups; its key must match the referenced field name exactly, just
		/// as for DG1.
		/// </summary>
		public AuthenticationResult EFDG16Result 
		{
			get 
			{
				var result = AuthenticationResult.NOT_PERFORMED;
				_DataGroupResults.TryGetValue("Data_SmartCard_EF.DG16", out result);
				return result;
			}
		}

		public string EFDG16Value
		{
			get
			{
				return string.Format("{0} ({1})",
					Properties.Resources.ChipDetailsControl_EFDG16,
					EFDG16Result);
			}
		}
		#endregion

		#region SOD

		/// <summary>
		/// Parsed from the SOD field's bytes in Update. It is null until then and again after
		/// Clear.
		/// </summary>
		private ChipSecurityDetails _SecurityDetails;

		public ChipSecurityDetails SecurityDetails
		{
			get
			{
				return _SecurityDetails;
			}
			private set
			{
				if (value == _SecurityDetails) return;
				_SecurityDetails = value;
				OnPropertyChanged("SecurityDetails");
			}
		}
		#endregion

		#endregion
		
		/// <summary>
		/// Resets every displayed value through its property, so each reset raises notifications
		/// and drops the image caches. The result is the starting state: empty MRZ, no images, no
		/// chip, every check NOT_PERFORMED, no data groups and no security details.
		/// </summary>
		public void Clear()
		{
			// The MRZ sub-model itself stays; only its text is emptied.
			MRZ.MRZ = string.Empty;

			PhotoBitmap = null;
			PrimaryLeftFPImage = null;
			PrimaryRightFPImage = null;
			SecondaryLeftFP1Image = null;
			SecondaryLeftFP2Image = null;
			SecondaryLeftFP3Image = null;
			SecondaryLeftFP4Image = null;
			SecondaryRightFP1Image = null;
			SecondaryRightFP2Image = null;
			SecondaryRightFP3Image = null;
			SecondaryRightFP4Image = null;

			// Reset here because clearing the data group flags below never touches HasChip. This
			// line alone brings it back to false.
			HasChip = false;

			// Back to the initial NOT_PERFORMED, so each Value text shows the not-performed state
			// until the next Update.
			PassiveAuthenticationResult = AuthenticationResult.NOT_PERFORMED;
			ChipCertificateChainValidResult = AuthenticationResult.NOT_PERFORMED;
			DocumentSignerCertificateExpiredResult = AuthenticationResult.NOT_PERFORMED;

			ActiveAuthenticationResult = AuthenticationResult.NOT_PERFORMED;
			ChipAuthenticationResult = AuthenticationResult.NOT_PERFORMED;
			TerminalAuthenticationResult = AuthenticationResult.NOT_PERFORMED;

			BasicAccessControlResult = AuthenticationResult.NOT_PERFORMED;
			SupplementalAccessControlResult = AuthenticationResult.NOT_PERFORMED;

			SodSignatureCheckResult = AuthenticationResult.NOT_PERFORMED;
			ComSodCrosscheckResult = AuthenticationResult.NOT_PERFORMED;
			// Clearing each flag through its property raises a notification for each one that was
			// true.
			HasEFDG1 = false;
			HasEFDG2 = false;
			HasEFDG3 = false;
			HasEFDG4 = false;
			HasEFDG5 = false;
			HasEFDG6 = false;
			HasEFDG7 = false;
			HasEFDG8 = false;
			HasEFDG9 = false;
			HasEFDG10 = false;
			HasEFDG11 = false;
			HasEFDG12 = false;
			HasEFDG13 = false;
			HasEFDG14 = false;
			HasEFDG15 = false;
			HasEFDG16 = false;
			_DataGroupResults.Clear();
			SecurityDetails = null;
		}

		/// <summary>
		/// Copies one document's chip data into the model. It never clears first: flags only move
		/// to true, alert results overwrite, and image slots fill only while they are null. Call
		/// Clear before updating with a different document, or its images and flags carry over.
		/// </summary>
		public void Update(Document document)
		{
			// Left-hand fingerprint field names, in the order they are tried. The first one found
			// with byte content becomes the primary left print, and later ones fill the secondary
			// slots.
			var leftFPFieldNames = new string[] {
				"SC Fingerprint Compressed (Plain Left Thumb)",
				"SC Fingerprint Compressed (Plain Left Four)",
				"SC Fingerprint Compressed (Left Index)",
				"SC Fingerprint Compressed (Left Thumb)",
				"SC Fingerprint Compressed (Left Middle)",
				"SC Fingerprint Compressed (Left Ring)",
				"SC Fingerprint Compressed (Left Little)"
			};
			// Right-hand counterpart, tried in the same order and handled the same way.
			var rightFPFieldNames = new string[] {
				"SC Fingerprint Compressed (Plain Right Thumb)",
				"SC Fingerprint Compressed (Plain Right Four)",
				"SC Fingerprint Compressed (Right Index)",
				"SC Fingerprint Compressed (Right Thumb)",
				"SC Fingerprint Compressed (Right Middle)",
				"SC Fingerprint Compressed (Right Ring)",
				"SC Fingerprint Compressed (Right Little)"
			};

			// Fields
			foreach (DocumentField field in document.Fields) {
				// Matches exact field names; any field not listed is ignored.
				switch (field.Name) {						
					// Each data group field only marks its presence here. Its integrity result
					// comes later, from the alerts pass.
					case "Data_SmartCard_EF.DG1":
						HasEFDG1 = true;
						break;
					case "Data_SmartCard_EF.DG2":
						HasEFDG2 = true;
						break;
					case "Data_SmartCard_EF.DG3":
						HasEFDG3 = true;
						break;
					case "Data_SmartCard_EF.DG4":
						HasEFDG4 = true;
						break;
					case "Data_SmartCard_EF.DG5":
						HasEFDG5 = true;
						break;
					case "Data_SmartCard_EF.DG6":
						HasEFDG6 = true;
						break;
					case "Data_SmartCard_EF.DG7":
						HasEFDG7 = true;
						break;
					case "Data_SmartCard_EF.DG8":
						HasEFDG8 = true;
						break;
					case "Data_SmartCard_EF.DG9":
						HasEFDG9 = true;
						break;
					case "Data_SmartCard_EF.DG10":
						HasEFDG10 = true;
						break;
					case "Data_SmartCard_EF.DG11":
						HasEFDG11 = true;
						break;
					case "Data_SmartCard_EF.DG12":
						HasEFDG12 = true;
						break;
					case "Data_SmartCard_EF.DG13":
						HasEFDG13 = true;
						break;
					case "Data_SmartCard_EF.DG14":
						HasEFDG14 = true;
						break;
					case "Data_SmartCard_EF.DG15":
						HasEFDG15 = true;
						break;
					case "Data_SmartCard_EF.DG16":
						HasEFDG16 = true;
						break;
					// Parses the security object bytes; a value that is not a byte array reaches
					// the constructor as null. Any exception is swallowed and SecurityDetails
					// keeps whatever it held.
					case "Data_SmartCard_EF.SOD":
						try {
							SecurityDetails = new ChipSecurityDetails(field.Value as byte[]);
						} catch {
							break;
						}
						break;
					case "SC MRZ":
						// A value that is not a string yields null through the as cast.
						MRZ.MRZ = field.Value as string;
						break;
					case "SC Photo":
						// Setting the bitmap discards any cached PhotoSource. A value that is not
						// a Bitmap gives null.
						PhotoBitmap = field.Value as Bitmap;
						break;
				}
			}

			// Alerts
			foreach (DocumentAlert document_alert in document.Alerts) {
				// Each alert name maps to exactly one result property, and unknown names are
				// skipped. If two alerts share a name, the later one in the collection wins.
				switch (document_alert.Name) {
					case "Passive Authentication":
						PassiveAuthenticationResult = document_alert.Result;
						break;
					case "Chip Certificate Chain Valid":
						ChipCertificateChainValidResult = document_alert.Result;
						break;
					case "Document Signer Certificate Expired":
						DocumentSignerCertificateExpiredResult = document_alert.Result;
						break;
						
					case "Active Authentication":
						ActiveAuthenticationResult = document_alert.Result;
						break;
					case "Chip Authentication":
						ChipAuthenticationResult = document_alert.Result;
						break;
					case "Terminal Authentication":
						TerminalAuthenticationResult = document_alert.Result;
						break;

					case "Basic Access Control":
						BasicAccessControlResult = document_alert.Result;
						break;
					case "Supplemental Access Control":
						SupplementalAccessControlResult = document_alert.Result;
						break;

					case "SOD Signature Check":
						SodSignatureCheckResult = document_alert.Result;
						break;
					case "COM/SOD Crosscheck":
						ComSodCrosscheckResult = document_alert.Result;
						break;
						
					// All sixteen integrity alerts share one handler. It works out the data group
					// from the alert's references rather than from the alert's own name.
					case "DG1 Integrity Check":
					case "DG2 Integrity Check":
					case "DG3 Integrity Check":
					case "DG4 Integrity Check":
					case "DG5 Integrity Check":
					case "DG6 Integrity Check":
					case "DG7 Integrity Check":
					case "DG8 Integrity Check":
					case "DG9 Integrity Check":
					case "DG10 Integrity Check":
					case "DG11 Integrity Check":
					case "DG12 Integrity Check":
					case "DG13 Integrity Check":
					case "DG14 Integrity Check":
					case "DG15 Integrity Check":
					case "DG16 Integrity Check":
						// Takes the first referenced document field whose name starts with
						// Data_SmartCard_EF.DG as the data group this alert checks.
						var refDG = document_alert.GetReferences().OfType<DocumentField>().FirstOrDefault(a => a.Name.StartsWith("Data_SmartCard_EF.DG"));
						// Keyed by the field name, so the EFDGnResult getters, which look up the
						// same strings, find the result.
						_DataGroupResults.Add(refDG.Name, document_alert.Result);
						// Keeps the text after the last dot. For Data_SmartCard_EF.DG12 the dot is
						// at index 17, so Substring(18) gives DG12, and the next lines raise
						// EFDG12Result and EFDG12Value.
						var dgName = refDG.Name.Substring(refDG.Name.LastIndexOf('.') + 1);
						// The property names are built as strings, so the properties must keep the
						// pattern EF plus DGn plus Result or Value.
						OnPropertyChanged("EF" + dgName + "Result");
						OnPropertyChanged("EF" + dgName + "Value");
						break;
				}
			}

			// FPs
			if (HasEFDG3) {
				foreach (var name in leftFPFieldNames) {
					// Looks up the field by name; the null check covers a name that yields no
					// field.
					var field = document.Fields[name];
					// A field whose value is not a byte array is passed over and does not take a
					// slot.
					if (field != null && field.Value is byte[]) {
					// Fills the first empty slot in order: primary, then secondary 1 to 4, and
					// stops once all five hold images. With only Plain Left Thumb and Left Index
					// present, the thumb becomes primary and the index goes to secondary slot 1.
					if (PrimaryLeftFPImage == null) PrimaryLeftFPImage = field.Value as byte[];
					else if (SecondaryLeftFP1Image == null) SecondaryLeftFP1Image = field.Value as byte[];
					else if (SecondaryLeftFP2Image == null) SecondaryLeftFP2Image = field.Value as byte[];
					else if (SecondaryLeftFP3Image == null) SecondaryLeftFP3Image = field.Value as byte[];
					else if (SecondaryLeftFP4Image == null) SecondaryLeftFP4Image = field.Value as byte[];
					else break;
				}
				}

				// Same slot filling for right-hand prints, using the right-hand name list and
				// slots.
				foreach (var name in rightFPFieldNames) {
					var field = document.Fields[name];
					if (field != null && field.Value is byte[]) {
					if (PrimaryRightFPImage == null) PrimaryRightFPImage = field.Value as byte[];
					else if (SecondaryRightFP1Image == null) SecondaryRightFP1Image = field.Value as byte[];
					else if (SecondaryRightFP2Image == null) SecondaryRightFP2Image = field.Value as byte[];
					else if (SecondaryRightFP3Image == null) SecondaryRightFP3Image = field.Value as byte[];
					else if (SecondaryRightFP4Image == null) SecondaryRightFP4Image = field.Value as byte[];
					else break;
				}
				}

				// When no left print was found but the right side filled at least two slots, the
				// second right print moves to the primary left slot. With only the right thumb and
				// right index, the thumb stays primary right and the index becomes primary left,
				// so both primary panes show an image.
				if (PrimaryLeftFPImage == null && SecondaryRightFP1Image != null) {
					PrimaryLeftFPImage = SecondaryRightFP1Image;
					SecondaryRightFP1Image = null;
				}

				// Mirror case: with no right print and at least two left prints, the second left
				// print fills the primary right slot and its secondary slot is emptied.
				if (PrimaryRightFPImage == null && SecondaryLeftFP1Image != null) {
					PrimaryRightFPImage = SecondaryLeftFP1Image;
					SecondaryLeftFP1Image = null;
				}
			}
		}
	}
}

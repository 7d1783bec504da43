namespace CaldaVel.MiteTia.Platform.Engine
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CaldaVel.MiteTia.Common;
	using CaldaVel.Common;

	/// <summary>
	/// Provides easy access to information about processing of contactless chip data from a
	/// document.
	/// </summary>
	internal sealed class ContactlessChipInfo
	{
		/// <summary>
		/// Library document property name; only a Boolean-typed property whose value is true counts
		/// as declaring a chip.
		/// </summary>
		private static readonly String _contactlessChipPresentPropertyName = "RFIDChipPresent";

		/// <summary>
		/// Minimum StandardVersion for the ICAO flag: 1.6 gives false, while 1.7 or 2.0 gives true.
		/// </summary>
		private static readonly Version _structureVersion = new Version(1, 7);

		/// <summary>
		/// One static lock covers every document, so cache lookups and construction for different
		/// documents run one at a time.
		/// </summary>
		private static readonly Object _syncRoot = new object();

		private Boolean _activeAuthenticationAvailable;
		private Boolean _activeAuthenticationSucceeded;
		private Boolean _basicAccessControlAvailable;
		private Boolean _basicAccessControlSucceeded;
		private Boolean _chipAuthenticationAvailable;
		private Boolean _chipAuthenticationSucceeded;
		private Boolean _contactlessChipDecoded;
		private Boolean _contactlessChipFound;
		private Boolean _contactlessChipICAOStandard;
		private Boolean _contactlessChipEUDLStandard;
		private Boolean _contactlessChipRead;
		private Boolean _deviceSupportsContactlessChip;
		private Boolean _documentTypeContactlessChipPresent;
		private Boolean _passiveAuthenticationAvailable;
		private Boolean _passiveAuthenticationSucceeded;
		private Boolean _supplementalAccessControlAvailable;
		private Boolean _supplementalAccessControlSucceeded;
		private Boolean _terminalAuthenticationAvailable;
		private Boolean _terminalAuthenticationSucceeded;

		/// <summary>
		/// Works out every flag once from the document's electronic data. The instance is cached
		/// per document, so later changes to that data are not seen.
		/// </summary>
		private ContactlessChipInfo(IDocument document)
		{
			Boolean contactlessChipPresentProperty;
			ChipData configurationData;
			ChipEncodingStandard chipEncodingStandard;
			ChipDataGroup dataGroup;
			ChipData dataGroup1Data;
			ChipData dataGroup2Data;
			ChipData dataGroup15Data;
			ChipFieldInfo standardVersion;
			DocumentLibrary.Property documentProperty;

			_deviceSupportsContactlessChip = document.DeviceInfo.HasContactlessChipReader;

			//------------------------------------------------------------------------------------------
			// Check whether the document type declares a contactless chip.
			//------------------------------------------------------------------------------------------
			documentProperty = document
				.GetLibraryDocument(document.CurrentSide)
				.Properties
				.FirstOrDefault(it => it.Name == _contactlessChipPresentPropertyName);

			// A missing property, a property with a non-Boolean type, or a false value all count
			// as not declared.
			contactlessChipPresentProperty = (documentProperty != null &&
				documentProperty.Type == typeof(Boolean) &&
				(Boolean)documentProperty.Value);

			//------------------------------------------------------------------------------------------
			// Attempt to load ConfigurationData. If the field was found in the data elements, this will
			// have its value set to the result of trying to connect to the chip. If the field was not
			// actually found, then the library field's result will be set to ChipResult.NoValue, 
			// otherwise the document's copy of the field will contain the result.
			//------------------------------------------------------------------------------------------
			configurationData = GetData(document, ChipDataGroup.ConfigurationData);

			// A ConfigurationData entry whose result is NoValue counts as not found, the same as
			// no entry at all.
			_contactlessChipFound = configurationData != null &&
				configurationData.Result != ChipResult.NoValue;

			// True when either the document type declares a chip or configuration data was found,
			// so a chip read from an undeclared type still counts.
			_documentTypeContactlessChipPresent = contactlessChipPresentProperty ||
				_contactlessChipFound;

			//------------------------------------------------------------------------------------------
			// After successfully loading the ConfigurationData, attempt to load the DataGroup1 data.
			//------------------------------------------------------------------------------------------
			dataGroup1Data = GetData(document, ChipDataGroup.DataGroup1);

			// Missing configuration data gives Unknown. Unknown selects DataGroup2 below and never
			// sets the EUID flag.
			chipEncodingStandard = (configurationData != null) ?
				configurationData.chipEncodingStandard : ChipEncodingStandard.Unknown;

			//------------------------------------------------------------------------------------------
			// After successfully loading the DataGroup1 data, attempt to load the DataGroup2 data.
			//------------------------------------------------------------------------------------------
			switch (chipEncodingStandard)
			{
			// Under EUID encoding, DataGroup6 takes the place of DataGroup2 in the read check and
			// the decoded check.
			case ChipEncodingStandard.ICAO_9303_EUID:
				dataGroup = ChipDataGroup.DataGroup6;
				break;
			default:
				dataGroup = ChipDataGroup.DataGroup2;
				break;
			}

			dataGroup2Data = GetData(document, dataGroup);

			//------------------------------------------------------------------------------------------
			// After successfully loading the DataGroup2 data, attempt to load the DataGroup19 data.
			//------------------------------------------------------------------------------------------
			dataGroup15Data = GetData(document, ChipDataGroup.DataGroup19);

			// Each group is fetched on its own; read is true only when all four are present and
			// Succeeded. The variable named dataGroup15Data holds DataGroup19 data.
			_contactlessChipRead = configurationData != null &&
				configurationData.Result == ChipResult.Succeeded &&
				dataGroup1Data != null &&
				dataGroup1Data.Result == ChipResult.Succeeded &&
				dataGroup2Data != null &&
				dataGroup2Data.Result == ChipResult.Succeeded &&
				dataGroup15Data != null &&
				dataGroup15Data.Result == ChipResult.Succeeded;

			//------------------------------------------------------------------------------------------
			// Document standard checks.
			//------------------------------------------------------------------------------------------
			standardVersion = GetField(configurationData, ChipField.StandardVersion);

			// The cast requires Value to be a Version; any other type throws InvalidCastException.
			_contactlessChipICAOStandard = (standardVersion != null &&
				(Version)standardVersion.Value >= _structureVersion);

			// Depends only on the encoding standard, not on whether any group was read.
			_contactlessChipEUDLStandard =
				(chipEncodingStandard == ChipEncodingStandard.ICAO_9303_EUID);

			//------------------------------------------------------------------------------------------
			// After successfully loading the DataGroup1 and DataGroup2 data, it is possible to check
			// the Chip Decoded flag. This checks to see if the structure versions for each 
			// respective data group were absolutely supported by the service.
			//------------------------------------------------------------------------------------------
			_contactlessChipDecoded =
				(GetField(configurationData, ChipField.DataGroupCapacity) != null &&
				GetField(configurationData, ChipField.StandardVersion) != null &&
				(
					(chipEncodingStandard == ChipEncodingStandard.ICAO_9303_EUID) ||
					(GetField(configurationData, ChipField.DataGroupPresenceList) != null)
				) &&
				(
					(chipEncodingStandard == ChipEncodingStandard.ICAO_9303_EUID) ||
					(GetField(dataGroup1Data, ChipField.doc_element_group1_szStructureVersion) != null)
				) &&
				GetField(dataGroup2Data, ChipField.Image_szStructureVersion) != null
				);

			//------------------------------------------------------------------------------------------
			// The ConfigurationData content contains a bit field of what authentications the chip
			// reader could perform. The remaining data groups contain what authentications the chip
			// reader did perform. 
			//------------------------------------------------------------------------------------------
			var bacAuthInfo = GetAuthentication(configurationData,ChipAuthentication.BasicAccessControl);
			// Available means an entry exists whose result is not NotApplicable, so a failed
			// attempt is Available but not Succeeded. A missing group or entry leaves both flags
			// false.
			_basicAccessControlAvailable = bacAuthInfo != null && bacAuthInfo.Result != ChipResult.NotApplicable;
			_basicAccessControlSucceeded = bacAuthInfo != null && bacAuthInfo.Result == ChipResult.Succeeded;

			var pacAuthInfo = GetAuthentication(configurationData, ChipAuthentication.SupplementalAccessControl);
			_supplementalAccessControlAvailable = pacAuthInfo != null && pacAuthInfo.Result != ChipResult.NotApplicable;
			_supplementalAccessControlSucceeded = pacAuthInfo != null && pacAuthInfo.Result == ChipResult.Succeeded;

			// Chip, terminal and active authentication each come from their own group (14, 18 and
			// 15), fetched only here.
			var chipAuthInfo = GetAuthentication(GetData(document, ChipDataGroup.DataGroup14), ChipAuthentication.ChipAuthentication);
			_chipAuthenticationAvailable = chipAuthInfo != null && chipAuthInfo.Result != ChipResult.NotApplicable;
			_chipAuthenticationSucceeded = chipAuthInfo != null && chipAuthInfo.Result == ChipResult.Succeeded;

			var chipTermAuthInfo = GetAuthentication(GetData(document, ChipDataGroup.DataGroup18), ChipAuthentication.TerminalAuthentication);
			_terminalAuthenticationAvailable = chipTermAuthInfo != null && chipTermAuthInfo.Result != ChipResult.NotApplicable;
			_terminalAuthenticationSucceeded = chipTermAuthInfo != null && chipTermAuthInfo.Result == ChipResult.Succeeded;

			var chipActiveAuthInfo = GetAuthentication(GetData(document, ChipDataGroup.DataGroup15), ChipAuthentication.ActiveAuthentication);
			_activeAuthenticationAvailable = chipActiveAuthInfo != null && chipActiveAuthInfo.Result != ChipResult.NotApplicable;
			_activeAuthenticationSucceeded = chipActiveAuthInfo != null && chipActiveAuthInfo.Result == ChipResult.Succeeded;

			// Passive authentication is taken from the DataGroup19 data loaded above.
			var chipPassiveAuthInfo = GetAuthentication(dataGroup15Data, ChipAuthentication.PassiveAuthentication);
			_passiveAuthenticationAvailable = chipPassiveAuthInfo != null && chipPassiveAuthInfo.Result != ChipResult.NotApplicable;
			_passiveAuthenticationSucceeded = chipPassiveAuthInfo != null && chipPassiveAuthInfo.Result == ChipResult.Succeeded;
			Log.Debug(
				"ContactlessChipInfo: " +
				"deviceSupportsContactlessChip={0}, " +
				"contactlessChipFound={1}, " +
				"documentTypeContactlessChipPresent={2}, " +
				"contactlessChipRead={3}, " +
				"contactlessChipICAOStandard={4}, " +
				"contactlessChipDecoded={5}, " +
				"activeAuthenticationAvailable={6}, " +
				"activeAuthenticationSucceeded={7}, " +
				"basicAccessControlAvailable={8}, " +
				"basicAccessControlSucceeded={9}, " +
				"chipAuthenticationAvailable={10}, " +
				"chipAuthenticationSucceeded={11}, " +
				"passiveAuthenticationAvailable={12}, " +
				"passiveAuthenticationSucceeded={13}, " +
				"supplementalAccessControlAvailable={14}, " +
				"supplementalAccessControlSucceeded={15}, " +
				"terminalAuthenticationAvailable={16}, " +
				"terminalAuthenticationSucceeded={17}",
				_deviceSupportsContactlessChip,
				_contactlessChipFound,
				_documentTypeContactlessChipPresent,
				_contactlessChipRead,
				_contactlessChipICAOStandard,
				_contactlessChipDecoded,
				_activeAuthenticationAvailable,
				_activeAuthenticationSucceeded,
				_basicAccessControlAvailable,
				_basicAccessControlSucceeded,
				_chipAuthenticationAvailable,
				_chipAuthenticationSucceeded,
				_passiveAuthenticationAvailable,
				_passiveAuthenticationSucceeded,
				_supplementalAccessControlAvailable,
				_supplementalAccessControlSucceeded,
				_terminalAuthenticationAvailable,
				_terminalAuthenticationSucceeded);
		}
		/// <summary>
		/// Null data gives null. With duplicate entries of one type, the first one wins.
		/// </summary>
		private static ChipAuthenticationInfo GetAuthentication(ChipData chipData, ChipAuthentication authentication)
		{
			if (chipData == null)
			{
				return null;
			}
			return chipData.Authentications
				.FirstOrDefault(it => it.Type == authentication);
		}

		/// <summary>
		/// The key is "ContactlessChip_" plus the enum member name, for example
		/// "ContactlessChip_DataGroup1". A missing entry or a payload that is not ChipData gives
		/// null.
		/// </summary>
		private static ChipData GetData(IDocument document, ChipDataGroup dataGroup)
		{
			DocumentEData eData = document.GetEData(String.Format("ContactlessChip_{0}", dataGroup));

			return (eData != null) ? eData.Data as ChipData : null;
		}

		private static ChipFieldInfo GetField(ChipData chipData, ChipField field)
		{
			return (chipData == null) ? null : GetField(chipData.Fields, field);
		}

		/// <summary>
		/// Depth-first search. A match at the current level wins over nested ones, and nested
		/// arrays are searched in field order. Fields with a null Value never match, so an empty
		/// field reads as missing.
		/// </summary>
		private static ChipFieldInfo GetField(IEnumerable<ChipFieldInfo> chipFields, ChipField field)
		{
			//----------------------------------------------------------------------------------------
			// Search the current level.
			//----------------------------------------------------------------------------------------
			ChipFieldInfo result = chipFields.FirstOrDefault(it => (it.Type == field && it.Value != null));

			if (result != null)
			{
				return result;
			}

			//----------------------------------------------------------------------------------------
			// Search the nested fields.
			//----------------------------------------------------------------------------------------
			foreach (ChipFieldInfo chipField in chipFields)
			{
				ChipFieldInfo[] fieldInfos = chipField.Value as ChipFieldInfo[];

				if (fieldInfos != null)
				{
					ChipFieldInfo fieldInfo = GetField(fieldInfos, field);

					if (fieldInfo != null)
					{
						return fieldInfo;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a value to indicate whether the document type has a contactless chip.
		/// </summary>
		public Boolean DocumentTypeContactlessChipPresent
		{
			get
			{
				return _documentTypeContactlessChipPresent;
			}
		}

		/// <summary>
		/// Returns a value to indicate whether contactless chip configuration data was found.
		/// </summary>
		public Boolean ContactlessChipFound
		{
			get
			{
				return _contactlessChipFound;
			}
		}

		/// <summary>
		/// Returns a value to indicate whether the document is of type ICAO 9303.
		/// </summary>
		public Boolean ContactlessChipICAOStandard
		{
			get
			{
				return _contactlessChipICAOStandard;
			}
		}

		/// <summary>
		/// Returns a value to indicate whether the document is of type EUID
		/// </summary>
		public Boolean ContactlessChipEUDLStandard
		{
			get
			{

				return _contactlessChipEUDLStandard;
			}
		}

		/// <summary>
		/// Returns a value to indicate whether the chip data was read.
		/// </summary>
		public Boolean ContactlessChipRead
		{
			get
			{
				return _contactlessChipRead;
			}
		}

		/// <summary>
		/// Returns a value to indicate whether the document has valid contactless chip data.
		/// </summary>
		public Boolean ContactlessChipDecoded
		{
			get
			{
				return _contactlessChipDecoded;
			}
		}

		/// <summary>
		/// Returns a value to indicate whether the device supported reading contactless chip data.
		/// </summary>
		public Boolean DeviceSupportsContactlessChip
		{
			get
			{
				return _deviceSupportsContactlessChip;
			}
		}

		public Boolean BasicAccessControlAvailable
		{
			get
			{
				return _basicAccessControlAvailable;
			}
		}

		public Boolean BasicAccessControlSucceeded
		{
			get
			{
				return _basicAccessControlSucceeded;
			}
		}

		public Boolean SupplementalAccessControlAvailable
		{
			get
			{
				return _supplementalAccessControlAvailable;
			}
		}

		public Boolean SupplementalAccessControlSucceeded
		{
			get
			{
				return _supplementalAccessControlSucceeded;
			}
		}

		public Boolean ChipAuthenticationAvailable
		{
			get
			{
				return _chipAuthenticationAvailable;
			}
		}

		public Boolean ChipAuthenticationSucceeded
		{
			get
			{
				return _chipAuthenticationSucceeded;
			}
		}

		public Boolean TerminalAuthenticationAvailable
		{
			get
			{
				return _terminalAuthenticationAvailable;
			}
		}

		public Boolean TerminalAuthenticationSucceeded
		{
			get
			{
				return _terminalAuthenticationSucceeded;
			}
		}

		public Boolean ActiveAuthenticationAvailable
		{
			get
			{
				return _activeAuthenticationAvailable;
			}
		}

		public Boolean ActiveAuthenticationSucceeded
		{
			get
			{
				return _activeAuthenticationSucceeded;
			}
		}

		public Boolean PassiveAuthenticationAvailable
		{
			get
			{
				return _passiveAuthenticationAvailable;
			}
		}

		public Boolean PassiveAuthenticationSucceeded
		{
			get
			{
				return _passiveAuthenticationSucceeded;
			}
		}

		/// <summary>
		/// Builds at most one instance per document, stored under the internal value key
		/// "ContactlessChipInfo". The lock makes the check and the store one step, so concurrent
		/// callers get the same instance.
		/// </summary>
		public static ContactlessChipInfo GetContactlessChipInfo(IDocument document)
		{
			ContactlessChipInfo result = null;

			lock (_syncRoot)
			{
				result = document.GetInternalValue(typeof(ContactlessChipInfo).Name) as ContactlessChipInfo;

				if (result == null)
				{
					result = new ContactlessChipInfo(document);

					document.SetInternalValue(typeof(ContactlessChipInfo).Name, result);
				}
			}
			return result;
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using App.DriverLicensing;


namespace MelmeVel.DLIDLib.Licensing
{
public sealed partial class LicenseInfo : Licensing.ILicenseProvider
    {


//   ' Local Variables
	private ApplicationInfo g_HostApp;
	private DateTime g_Builddate;
	private string g_ProgramfeatureCodes;
	private bool g_isEvaluation;
	private HardwareIdMatcher g_LicMatch;
private System.Collections.SortedList g_customdataCollection;

// ' // Properties

public bool IsLicensed
{
		get {
			bool IsLicensed = false;
			IsLicensed = LicenseManager.IsUnlocked;
			return IsLicensed;
		}
}


public DateTime BuildDate
{
			get {
			DateTime BuildDate = default(DateTime);
			BuildDate = g_Builddate;
			return BuildDate;
			}
}

//     ''' <summary>
//     ''' Issue Date of the License
//     ''' </summary>
public DateTime IssueDate
{
			get {
				DateTime issueDate = default(DateTime);
				issueDate = LicenseManager.License.IssueDate;
				return issueDate;
			}
		}


public DateTime ExpirationDate
{
			get {
				DateTime ExpirationDate = default(DateTime);
				ExpirationDate = LicenseManager.License.ExpirationDate;
				return ExpirationDate;
			}
}


/// <summary>
/// Clamped at zero, so an expired license reports 0 rather than a negative count. Days are counted
/// from today's date at midnight.
/// </summary>
public int DaysRemaining
{
			get {
				int DaysRemaining = 0;
				int returnVal = 0;
				DaysRemaining = Math.Max(returnVal, ExpirationDate.Subtract(DateAndTime.Now.Date).Days);
				return DaysRemaining;
			}
}


/// <summary>
/// Always returns true, whatever the license holds. g_isEvaluation, set by VerifyLicense, is used
/// only inside this class.
/// </summary>
public bool IsEvaluation
{
			get {
				return true;
			}
}

// ''' <summary>
// ''' Who is this license issued to.
// ''' </summary>

public string Licensee
{
			get {
				return LicenseManager.License.Licensee;
			}
}

 // ' What are the LICENSE Featurecodes that this customer has purchased and is licensed for.
public string LicenseFeatureCodes
{
			get {
				return g_ProgramfeatureCodes;
			}
}

/// <summary>
/// Throws until one of the Init overloads has run. Vendor and ToString depend on it.
/// </summary>
public ApplicationInfo HostApp
{
			get {
			ApplicationInfo HostApp = default(ApplicationInfo);
			if (g_HostApp == null) {
				throw (new InvalidOperationException(StringTable.GetString(21448)));
			}
			HostApp = g_HostApp;
			return HostApp;
			}
}

public string Vendor
{
		get {
		string Vendor = null;
		Vendor = HostApp.Company;
		return Vendor;
		}
}


public bool IsRunningAsService
{
			get {
				bool IsRunningAsService = false;
				IsRunningAsService = __IsRunningAsService();
				return IsRunningAsService;
			}
}

// ''' <summary>
// ''' Initialize LicenseInfo and the License file
// ''' </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public void Init()
{
			// The entry assembly is null when the code is hosted from unmanaged code, so the
			// calling assembly is used instead. NoInlining keeps GetCallingAssembly reporting the
			// real caller of Init.
			System.Reflection.Assembly ResourceAssembly = System.Reflection.Assembly.GetEntryAssembly();
			if (ResourceAssembly == null) {
				ResourceAssembly = System.Reflection.Assembly.GetCallingAssembly();
			}
			g_HostApp = new MelmeVel.DLIDLib.Licensing.ApplicationInfo(ResourceAssembly);
			// The result of Unlock is not used to decide anything here. VerifyLicense throws
			// LicensingException if the unlock did not take effect.
			LicenseManager.Initialize(ResourceAssembly);
			bool IsUnlocked = false;
			IsUnlocked = LicenseManager.Unlock(ResourceAssembly);
			VerifyLicense();
}

//     ''' <summary>
//     ''' Initialize LicenseInfo using an embedded license resource
//     ''' </summary>
//     ''' <param name="ResourceAssembly"></param>
//     ''' <param name="LicenseResourceName"></param>
[MethodImpl(MethodImplOptions.NoInlining)]
public void Init(System.Reflection.Assembly ResourceAssembly, string LicenseResourceName)
{
			// Host info and initialization come from the entry or calling assembly. The license
			// itself is read from the ResourceAssembly argument.
			System.Reflection.Assembly ResAssembly = System.Reflection.Assembly.GetEntryAssembly();
			if (ResAssembly == null) {
				ResAssembly = System.Reflection.Assembly.GetCallingAssembly();
			}
			g_HostApp = new MelmeVel.DLIDLib.Licensing.ApplicationInfo(ResAssembly);
			LicenseManager.Initialize(ResAssembly);
			LicenseManager.Unlock(ResourceAssembly, LicenseResourceName);
			VerifyLicense();
}

// ''' <summary>
// ''' Read the App and the License
// ''' </summary>
// ''' <param name="LicenseFilename"></param>
[MethodImpl(MethodImplOptions.NoInlining)]
public void Init(string LicenseFilename)
{
			var _with4 = System.Reflection.Assembly.GetEntryAssembly();
			
			System.Reflection.Assembly ResAssembly = _with4;
			if (ResAssembly == null) {
				ResAssembly = System.Reflection.Assembly.GetCallingAssembly();
			}
			g_HostApp = new MelmeVel.DLIDLib.Licensing.ApplicationInfo(ResAssembly);
			LicenseManager.Initialize(ResAssembly);
			var fileStream = File.OpenRead(LicenseFilename);
			try {
				// The buffer is sized to the whole file. The stream is disposed even when Unlock
				// or VerifyLicense throws.
				byte[] buffer = new byte[fileStream.Length - 1 + 1];
				int i = fileStream.Read(buffer, 0, buffer.Length);
				LicenseManager.Unlock(buffer);
				VerifyLicense();
			} finally {
				if (fileStream != null) fileStream.Dispose();
			}
}

// ''' <summary>
// ''' Read the Application and unlock with LicenseData
// ''' </summary>
// ''' <param name="LicenseData"></param>
[MethodImpl(MethodImplOptions.NoInlining)]
public void Init(byte[] LicenseData)
{
			System.Reflection.Assembly ResAssembly = System.Reflection.Assembly.GetEntryAssembly();
			if (ResAssembly == null) {
				ResAssembly = System.Reflection.Assembly.GetCallingAssembly();
			}
			g_HostApp = new MelmeVel.DLIDLib.Licensing.ApplicationInfo(ResAssembly);
			LicenseManager.Initialize(ResAssembly);
			LicenseManager.Unlock(LicenseData);
			VerifyLicense();
}

// ''' <summary>
// ''' Check to see if a feature is enabled in the current configuration
// ''' </summary>
// ''' <param name="Feature"></param>
public bool IsFeatureEnabled(char Feature)
{
			bool IsFeatureEnabled = false;
			// A feature is enabled when its single character appears anywhere in the feature
			// codes. Returns false until VerifyLicense has loaded them.
			IsFeatureEnabled = g_ProgramfeatureCodes != null && g_ProgramfeatureCodes.Contains(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Feature));
			return IsFeatureEnabled;
}

/// <summary>
/// Checks run in a fixed order, and the first failure throws LicensingException. The order is:
/// unlocked; issue date present and no more than a day ahead; build within a year of issue; not
/// expired; platform; service; hardware ID; requested features.
/// </summary>
internal void VerifyLicense(params string[] RequestedFeatureCodes)
{
			if (!(LicenseManager.IsUnlocked)) {
				throw (new LicensingException((StringTable.GetString(21640))));
			}

			OperatingSystem oSVersion =Environment.OSVersion;

			License cl = LicenseManager.License;

			// The floored issueDate is used only in the build-date comparison. The other checks
			// read the unfloored IssueDate.
			DateTime issueDate = IssueDate;
			if (DateTime.Compare(issueDate, new DateTime(637581024000000000L)) < 0) {
				// ' oldest build date
				issueDate = new DateTime(637581024000000000L);
			}


			// An issue date of DateTime.MinValue means the license carries none.
			if (DateTime.Compare(IssueDate, DateTime.MinValue) == 0) {
				throw (new LicensingException(string.Format(StringTable.GetString(21767), Defaults.GetProductName())));
			}

			// An issue date up to one day in the future is still accepted.
			if (DateTime.Compare(IssueDate, DateTime.Now.AddDays(1)) > 0) {
				// ' more than 1 day ahead
				throw (new LicensingException(string.Format(StringTable.GetString(21927), Defaults.GetProductName())));
			}

			// The build date may be at most one year after the floored issue date.
			if (DateTime.Compare(g_Builddate, issueDate.AddYears(1)) > 0) {
				throw (new LicensingException(string.Format(StringTable.GetString(22087), Defaults.GetProductName(), IssueDate.ToString(), g_Builddate.ToString())));
			}

			if (DateTime.Compare(ExpirationDate, DateAndTime.Now) < 0) {
				// ' Has already passed
				throw (new LicensingException(string.Format(StringTable.GetString(22685) + ExpirationDate.ToString() + StringTable.GetString(22746), Defaults.GetProductName())));
			}

			

			// Feature codes are loaded only when the license has this custom data. The evaluation
			// flag is derived from a marker inside those codes.
			if (cl.ContainsCustomData(StringTable.GetString(22878))) {
				g_ProgramfeatureCodes = cl.GetCustomData(StringTable.GetString(22878));
				g_isEvaluation = g_ProgramfeatureCodes.Contains(StringTable.GetString(9520));
			}

			PlatformID os = oSVersion.Platform;

			if (os == PlatformID.WinCE && !g_ProgramfeatureCodes.Contains(StringTable.GetString(15335))) {
                throw (new LicensingException(string.Format(StringTable.GetString(22903), Defaults.GetProductName())));
			}


			// "Service" here means an HttpContext is present. Inside one, a non-evaluation license
			// needs the service feature. Outside one, a non-evaluation license holding that
			// feature also needs one of two other codes.
			if (__IsRunningAsService()) {

				if (!g_isEvaluation && !g_ProgramfeatureCodes.Contains(StringTable.GetString(23091))) {
					throw (new LicensingException(string.Format(StringTable.GetString(23094), Defaults.GetProductName())));
				}
			} else {
				if (g_ProgramfeatureCodes.Contains(StringTable.GetString(23091)) && !g_isEvaluation && !g_ProgramfeatureCodes.Contains(StringTable.GetString(2577)) && !g_ProgramfeatureCodes.Contains(StringTable.GetString(13005))) {
					throw (new LicensingException(string.Format(StringTable.GetString(23276), Defaults.GetProductName())));
				}
			}

			string hid = null;
			string LicensedHID = null;

			// '//
			// '// Validate HWID
			// '//
			if (cl.ContainsCustomData(StringTable.GetString(23452))) {
				LicensedHID = cl.GetCustomData(StringTable.GetString(23452));
				hid = __getHardwareID();

				if (string.IsNullOrEmpty(LicensedHID)) {
					throw (new LicensingException(string.Format(StringTable.GetString(23469), (Defaults.IsAlternateText() ? StringTable.GetString(23760) : StringTable.GetString(23755)), Defaults.GetProductName(), hid)));
				}

				if (!__DoesHIDMatch(LicensedHID, hid)) {
					throw (new LicensingException(string.Format(StringTable.GetString(23773), (Defaults.IsAlternateText() ? StringTable.GetString(23760) : StringTable.GetString(23755)))));
				}
			}

			// Evaluation licenses pass every requested code. Other licenses must contain each code
			// as a substring of the feature codes.
			if (RequestedFeatureCodes.Length > 0) {
				foreach (string ss in RequestedFeatureCodes) {
					if (!g_isEvaluation) {
						// ' Evaluation licenses skip the feature check
						if (!g_ProgramfeatureCodes.Contains(ss)) {
							throw (new LicensingException(string.Format(StringTable.GetString(23882) + ss + StringTable.GetString(23961), Defaults.GetProductName())));
						}
					}
				}

			}

		//  Cleanup
		cl = null;
}


void ILicenseProvider.VerifyLicense(params string[] RequestedFeatureCodes)
{
    this.VerifyLicense(RequestedFeatureCodes);
}


/// <summary>
/// Returns DefaultValue, which is null unless given, when the license lacks the key.
/// </summary>
internal string GetCustomDataOrDefault(string FeatureCode, string DefaultValue = null)
{
			string returnVal = null;
			if (LicenseManager.License.ContainsCustomData(FeatureCode)) {
				returnVal = LicenseManager.License.GetCustomData(FeatureCode);
			} else {
				returnVal = DefaultValue;
			}

			return returnVal;
}

// '''
// ''' <summary>
// ''' Sorted list of the license's custom data (loaded on first use)
// ''' </summary>

internal System.Collections.SortedList CustomDataList
{
		get {

			// Built once and then cached, so later license changes are not reflected.
			// SortedList.Add throws on a duplicate custom data name.
			if (g_customdataCollection == null) {
				g_customdataCollection = new System.Collections.SortedList();

				foreach (CustomData cd in LicenseManager.License.CustomData) {
					g_customdataCollection.Add(cd.Name, cd.Value);
				}
			}
			return g_customdataCollection;
		}
}

private bool __DoesHIDMatch(string aHID, string aHID2)
{
		bool returnVal = g_LicMatch.DoesMatch(aHID, 3);

    return returnVal;
}

// Determine if the host application is a web application
private bool __IsRunningAsService()
{
    // True only while the current thread has an HttpContext, meaning inside an ASP.NET request.
    // Background threads of a web app report false.
    var _with5 = System.Web.HttpContext.Current;
	if (_with5 != null) {
		return true;
	} else {
		return false;
	}
}

public override string ToString()
{
			var _with6 = Defaults.Culture;
			// Reads HostApp, so calling this before Init throws InvalidOperationException.
			return string.Format(_with6, StringTable.GetString(24320), Licensee, IssueDate.ToShortDateString(), LicenseFeatureCodes, IsEvaluation.ToString(), ExpirationDate, DaysRemaining, HostApp.ToString());
}
}

//     ''' <summary>
//     ''' Specifies a license validation exception.
//     ''' </summary>
public class LicensingException : System.Exception
{
		
//     ''' <summary>
//     ''' Creates a new instances
//     ''' </summary>
//     ''' <param name="Message">The exception message</param>
public LicensingException(string Message) : base(Message)
{
		}
		
//     ''' <summary>
//     ''' Creates a new instances
//     ''' </summary>
//     ''' <param name="Message">The exception messages</param>
//     ''' <param name="InnerException"></param>
    public LicensingException(string Message, System.Exception InnerException) : base(Message,InnerException)
{
		}
}


//     ''' <summary>
//     ''' Base serializable class with readonly properties
//     ''' </summary>
public abstract class SerializableReadOnlyClass
{
	    //  Constants
	    private const string k_PROPERTY_IS_READ_ONLY = "Property is read-only.";

//     ''' <summary>
//     ''' Creates a new instance.
//     ''' </summary>
	internal SerializableReadOnlyClass() {
	}

        //  Protected members

//     ''' <summary>
//     ''' A method that sets the value of a reference 
//     ''' parameter, but can only be used once.
//     ''' </summary>
//     ''' <typeparam name="T">The type of the referenced parameter</typeparam>
//     ''' <param name="Var">The referenced parameter to be set.</param>
//     ''' <param name="Value">The value used to set the parameter.</param>

protected void SetOnce<T>(ref T Var, T Value) where T : class
{
	// Only a null reference can be assigned. A second assignment throws even when the value is
	// equal. Assigning null leaves the field settable again.
	if (Var == null) {
		Var = Value;
	} else {
		throw (new InvalidOperationException(StringTable.GetString(146)));
	}
}

//     ''' <summary>
//     ''' A method that sets the value of a reference
//     ''' parameter, but can only be used once.
//     ''' </summary>
//     ''' <typeparam name="T">>The type of the parameter being set.</typeparam>
//     ''' <param name="Var">The referenced parameter to be set.</param>
//     ''' <param name="Value">The value to set the parameter to.</param>
protected void SetOnce<T>(ref System.Nullable<T> Var, System.Nullable<T> Value) where T : struct
{
	// A null Value leaves Var unset, so a later call may still assign it.
	if (!Var.HasValue) {
		if (Value.HasValue) {
			Var = Value;
		} else {
			Var = null;
		}
	} else {
		throw (new InvalidOperationException(StringTable.GetString(146)));
	}
}


/// <summary>
/// For plain structs, a separate flag records whether assignment happened, because the default
/// value cannot mark "unset".
/// </summary>
protected void SetOnce<T>(ref bool IsSet, ref T Var, T Value)
		where T : struct
{
	if (!IsSet) {
		Var = Value;
		IsSet = true;
	} else {

		throw (new InvalidOperationException(StringTable.GetString(146)));
	}
}

}

}

namespace MelmeVel.DLIDLib.MediaFormats.PDF417
{



// '/// <summary>
// '/// A subfile is a collection of data elements contained within another bigger DLID string.
// '/// </summary>

public class Subfile : System.Collections.Generic.IEnumerable<string>
{

	//  Locals
	private string m_SubfileType;
	private string m_RawData;
	private System.Collections.Generic.Dictionary<string, string> m_Elements;

// '''
// ''' <summary>
// ''' Creates a new instance.
// ''' </summary>
// ''' <param name="Data"></param>
// ''' <param name="SubfileType"></param>


internal Subfile(string Data, DlidHeader parseChars, string SubfileType, bool MarkersIncluded)
{
	// n becomes the offset of the first element once any leading marker, type code and separator
	// have been skipped.
	int n = 0;
	string[] datums = null;
	
	m_RawData = Data;
	m_SubfileType = SubfileType;
	m_Elements = new System.Collections.Generic.Dictionary<string, string>();

	// //Check if marker is present, and skip it.
	if (Data.Length > 2) {

		// The first character doesn't have to be the marker
		if (Data[0] == parseChars.Marker) {
			n++;
		}

		// Subfile type
		if (SubfileType == StringTable.GetString(4573) || SubfileType == StringTable.GetString(4319) || SubfileType == StringTable.GetString(4324)) {
			if (string.CompareOrdinal(Data.Substring(n, 2), SubfileType) == 0) {
				n += 2;
			}
		} else if (string.CompareOrdinal(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(SubfileType[0]), StringTable.GetString(4493)) == 0 && Data.Length >= n + 4 && string.CompareOrdinal(Data.Substring(n + 2, 2), SubfileType) == 0) {
			n += 2;
		}

		// Elements are parsed only when markers are included. Otherwise the subfile stays empty.
		if (MarkersIncluded) {
			if (m_RawData.Length > n + 1) {
				// Skip a separator at the start of this elem
				if (Data[n] == parseChars.Marker) {
					n++;
				}

				int index;
				int td;
				index = Data.IndexOf(parseChars.Marker, n);
				// A marker within the next three characters ends a header, and parsing restarts
				// after it.
				if (index > -1 && index < n + 3) {
					n = index + 1;
				}

				// td is the element text length, excluding a trailing subtype character and then a
				// trailing marker.
				if (Data[Data.Length - 1] == parseChars.Subtype) {
					td = Data.Length - n - 1;
				} else {
					td = Data.Length - n;
				}

				if (Data[n + td - 1] == parseChars.Marker)
					td--;

				// One char replaces another, so Data keeps its length and the n and td offsets
				// stay valid.
				if (parseChars.IssuerCode == Issuer.Colorado) {
					if (Data.Contains(parseChars.Subtype + StringTable.GetString(5581))) {
						Data = Data.Replace(parseChars.Subtype + StringTable.GetString(5581), parseChars.Marker + StringTable.GetString(5581));
					}
				}

				if (m_SubfileType == StringTable.GetString(4573) || m_SubfileType == StringTable.GetString(4319) || m_SubfileType == StringTable.GetString(4324)) {
					// For Illinois, text before the marker plus this sequence is split on markers.
					// The rest is kept whole as one element, followed by the subfiles extracted
					// from it.
					if (parseChars.IssuerCode == Issuer.Illinois) {
						//Get the rest data first.
						string restData = Data.Substring(n, td);

						int rtIndex = restData.IndexOf(parseChars.Marker + StringTable.GetString(2387));

						if (rtIndex > -1 && rtIndex < restData.Length - 4) {
							//Get the basic list data
							List<string> superDatums = new List<string>();
							superDatums.AddRange(Strings.Left(restData, rtIndex).Split(new char[] { parseChars.Marker
							}, StringSplitOptions.RemoveEmptyEntries));

							string r = restData.Substring(rtIndex + 1);
							superDatums.Add(r);

							//Added extracted datums elements
							superDatums.AddRange(DecryptorRegistry.ExtractSubfiles(r, parseChars));

							//Convert to array
							datums = superDatums.ToArray();
						} else {
							datums = restData.Split(new char[] { parseChars.Marker
							}, StringSplitOptions.RemoveEmptyEntries);
						}
					} else {
						datums = Data.Substring(n, td).Split(new char[] { parseChars.Marker
						}, StringSplitOptions.RemoveEmptyEntries);
					}
				} else {
					//If the data is just the subfile type again, skip it
					bool skipField = td == 2 && string.CompareOrdinal(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(SubfileType[0]), StringTable.GetString(4493)) == 0 && string.CompareOrdinal(Data.Substring(n, 2), SubfileType) == 0;

					if (!skipField && td > 0) {
						datums = Data.Substring(n, td).Split(new string[] { parseChars.Marker + m_SubfileType
						}, StringSplitOptions.RemoveEmptyEntries);
						for (int i = 1; i <= datums.Length - 1; i++) {
							datums[i] = m_SubfileType + datums[i];
						}
					}
				}
			}
		}

		if ((datums != null)) {
			foreach (string elements in datums) {
				// The key is the first three characters, and a later duplicate overwrites the
				// earlier value. Pieces shorter than three characters throw FormatException
				// showing their bytes in hex.
				if (elements.Length >= 3) {
					try {
						m_Elements[Strings.Left(elements, 3)] = elements.Substring(3);
					} catch (ArgumentException) {
						throw (new FormatException(StringTable.GetString(10464) + BitConverter.ToString(Encoding.Default.GetBytes(elements))));
					}
				} else {
					//The length of substring is less than or equal to 2: throw an exception
					throw (new FormatException(StringTable.GetString(10545) + elements + StringTable.GetString(10628) + BitConverter.ToString(Encoding.Default.GetBytes(elements))));
				}
			}
		}

	}
}

// '''
// ''' <summary>
// ''' This subfile's type.
// ''' </summary>


public string SubfileType
{
		get {
		return m_SubfileType;
		}
}

// '''
// ''' <summary>
// ''' The raw data as encoded in the DLID string.
// ''' </summary>

public string RawData
{
		get {
		return m_RawData;
		}
}

// '''
// ''' <summary>
// ''' ElementIds that can be retrieved from this subfile.
// ''' </summary>

public System.Collections.Generic.Dictionary<string, string>.KeyCollection ElementIds
{
		get {
		return m_Elements.Keys;
		}
}

//     ''' <summary>
//     ''' Get the data element related to this ElementId.
//     ''' </summary>
//     ''' <param name="ElementId">The desired element Id</param>
//     ''' <returns>The raw data of this element Id</returns>
public string this[string ElementId] {
	// Throws KeyNotFoundException for an absent id, whereas GetElement returns null.
	get { return m_Elements[ElementId]; }
}

//     ''' <summary>
//     ''' How many data elements there are in this subfile.
//     ''' </summary>

public int Count
{		get {

		return m_Elements.Count;
	}
}

// '''
// ''' <summary>
// ''' Check if this subfile contains the desired element Id
// ''' </summary>
// ''' <param name="ElementId">The desired element Id.</param>
public bool ContainsElement(string ElementId)
{
	return m_Elements.ContainsKey(ElementId);
}

// '''
// ''' <summary>
// ''' Get the decoded data element related to this ElementId.
// ''' </summary>
// ''' <param name="ElementId">The desired element Id</param>
// ''' <returns>The decoded raw data of this element Id</returns>
public string GetElement(string ElementId)
{
	// Listed ids are returned untrimmed. All other values are trimmed of spaces and NUL
	// characters.
	string[] specialIds = new string[] { StringTable.GetString(4312)
	};

	if (m_Elements.ContainsKey(ElementId)) {
		if (Array.IndexOf(specialIds, ElementId.ToUpper(Defaults.Culture)) > -1) {
			return (m_Elements[ElementId]);
		} else {
			return m_Elements[ElementId].Trim(new char[] { ' ',
			'\0'
			}); //Trim leading and trailing spaces
		}
	} else {
		return null;
	}
}

// '''
// ''' <summary>
// ''' Return the IEnumerator for Elements
// ''' </summary>

 System.Collections.Generic.IEnumerator<string> System.Collections.Generic.IEnumerable<string>.GetEnumerator() {
	// Enumerates element ids, not their values.
	return m_Elements.Keys.GetEnumerator();
}

// '''
// ''' <summary>
// ''' Return the IEnumerator for Elements
// ''' </summary>

System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
{
		return m_Elements.Keys.GetEnumerator();
}

public override string ToString()
{
			return string.Format(Defaults.Culture, StringTable.GetString(10365), m_SubfileType, m_RawData.Length, m_Elements.Count);
}

}


// '''
// ''' <summary>
// ''' A collection of subfiles.
// ''' </summary>

public class Subfiles : System.Collections.Generic.IEnumerable<Subfile>
{

	//  Local
	private System.Collections.Generic.Dictionary<string, Subfile> m_SubfilesByType;

// '''
// ''' <summary>
// ''' Creates a new instance.
// ''' </summary>
// ''' <param name="data">The dictionary of found subfiles.</param>
internal Subfiles(System.Collections.Generic.Dictionary<string, Subfile> data)
{

	// The caller's dictionary is kept as is, so later changes to it show through.
	m_SubfilesByType = data;
}

// '''
// ''' <summary>
// ''' The SubfileTypes contained within this collection
// ''' </summary>

public System.Collections.Generic.Dictionary<string, Subfile>.KeyCollection SubfileTypes
{
		get {

		return m_SubfilesByType.Keys;
	}
}

// '''
// ''' <summary>
// ''' Get the subfile by SubfileType
// ''' </summary>
// ''' <param name="SubfileType">The desired SubfileType to retrieve.</param>

public Subfile this[string SubfileType] {
	// Throws KeyNotFoundException when absent. ContainsSubfile tests for presence first.
	get { return m_SubfilesByType[SubfileType]; }
}

// '''
// ''' <summary>
// ''' Returns the number ofitems in the collection
// ''' </summary>
public int Count {
	get { return m_SubfilesByType.Count; }
}

// '''
// ''' <summary>
// ''' Check if this subfile collection contains the desired SubfileType
// ''' </summary>
// ''' <param name="SubfileType">The desired SubfileType Id.</param>
public bool ContainsSubfile(string SubfileType)
{
	return m_SubfilesByType.ContainsKey(SubfileType);
}

// '''
// ''' <summary>
// ''' Return the IEnumerator for Elements
// ''' </summary>

 System.Collections.Generic.IEnumerator<Subfile> System.Collections.Generic.IEnumerable<Subfile>.GetEnumerator() {

	// Enumerates Subfile values, not type keys.
	return m_SubfilesByType.Values.GetEnumerator();
}

// '''
// ''' <summary>
// ''' Return the IEnumerator for Elements
// ''' </summary>
System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
	return m_SubfilesByType.Values.GetEnumerator();
}

public override string ToString()
{
			List<string> subfiletypes = new List<string>();

			foreach (string subfile in this.SubfileTypes) {
				subfiletypes.Add(subfile);
			}

			return string.Format(Defaults.Culture, StringTable.GetString(10857), m_SubfilesByType.Count, Strings.Join(subfiletypes.ToArray(), StringTable.GetString(2557)));
}
}

}

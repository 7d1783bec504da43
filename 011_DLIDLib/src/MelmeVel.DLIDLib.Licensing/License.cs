using System;
using System.Collections.Generic;

namespace MelmeVel.DLIDLib.Licensing
{
	
	[Serializable]
	public sealed class License : SerializableReadOnlyClass
	{
		
		private const string _UnlockFirstMsg = "Must unlock license before properties can be accessed.";
		
		#region Public Properties and Fields
		
		private byte[] _LicData;
		private string _Licensee;
		private DateTime _IssueDate;
		private DateTime _ExpirationDate;
		private DateTime? _LicensedAppBuildDate;
		private Version _LicensedAppVersion;
		private byte _LicensedAppVersionDepth;
		private Version _HostAppVersion;
		private byte _HostAppVersionDepth;
		private List<CustomData> _CustomData;
		
		private ApplicationInfo _AppInfo;

		/// <summary>
		/// Value-type fields have no null to mark them as never set, so these flags record their
		/// first assignment for SetOnce.
		/// </summary>
		private bool _IssueDateSet;
		private bool _ExpirationDateSet;
		private bool _LicensedAppVersionDepthSet;
		private bool _HostAppVersionDepthSet;
		private bool _CustomDataSet;
		
		/// <summary>
		/// Starts with an empty list so the lookups below work before CustomData is assigned.
		/// </summary>
		internal License()
		{
			_CustomData = new List<CustomData>();
		}
		
		internal License(string LicenseeName, DateTime LicIssueDate, DateTime LicExpDate, DateTime? LicAppBuildDate, Version LicAppVersion, Version Host_DLIDLib_Version, byte LicAppVerDepth, List<CustomData> CustomData, ApplicationInfo AppInfo)
		{
			_CustomData = new List<CustomData>();
			_Licensee = LicenseeName;
			_IssueDate = LicIssueDate;
			_ExpirationDate = LicExpDate;
			_LicensedAppBuildDate = LicAppBuildDate;
			_LicensedAppVersion = LicAppVersion;
			_HostAppVersion = Host_DLIDLib_Version;
			_HostAppVersionDepth = LicAppVerDepth;
			_CustomData = CustomData;
			_AppInfo = AppInfo;
		}
		
		/// <summary>
		/// Name of licensee
		/// </summary>
		public string Licensee
		{
			get
			{

				return _Licensee;
			}
			set
			{
				SetOnce(ref _Licensee, value);
			}
		}



		/// <summary>
		/// Date license was issued
		/// </summary>
		public DateTime IssueDate
		{
			get
			{

				return _IssueDate;
			}
			set
			{
				SetOnce(ref _IssueDateSet, ref _IssueDate, value);
			}
		}



		/// <summary>
		/// Date license will expire
		/// </summary>
		public DateTime ExpirationDate
		{
			get
			{

				return _ExpirationDate;
			}
			set
			{
				SetOnce(ref _ExpirationDateSet, ref _ExpirationDate, value);
			}
		}



		/// <summary>
		/// Assembly buildtime for LicensedApp, if licensed via a date (null if license only contains version number)
		/// </summary>
		public DateTime? LicensedAppBuildDate
		{
			get
			{

				return _LicensedAppBuildDate;
			}
			set
			{
				SetOnce<DateTime>(ref _LicensedAppBuildDate, value);
			}
		}



		/// <summary>
		/// Licensed application version
		/// </summary>
		public Version LicensedAppVersion
		{
			get
			{

				return _LicensedAppVersion;
			}
			set
			{
				SetOnce(ref _LicensedAppVersion, value);
			}
		}



		/// <summary>
		/// Specifies the depth for the version to allow to differ from the licensed version.  Example 1.2.3.4 with depth 1 will match version 1.2.3.x. (x being any value)
		/// </summary>
		public byte LicensedAppVersionDepth
		{
			get
			{

				return _LicensedAppVersionDepth;
			}
			set
			{
				SetOnce(ref _LicensedAppVersionDepthSet, ref _LicensedAppVersionDepth, value);
			}
		}



		/// <summary>
		/// DLLIDLib version app script must be using
		/// </summary>
		public Version HostAppVersion
		{
			get
			{

				return _HostAppVersion;
			}
			set
			{
				SetOnce(ref _HostAppVersion, value);
			}
		}



		/// <summary>
		/// Specifies the depth for the version to allow to differ from the host app version.  See LicensedAppVersion for details.
		/// </summary>
		public byte HostAppVersionDepth
		{
			get
			{
				return _HostAppVersionDepth;
			}
			set
			{
				SetOnce(ref _HostAppVersionDepthSet, ref _HostAppVersionDepth, value);
			}
		}



		/// <summary>
		/// Returns the full ApplicationInfo structure.  ApplicationInfo describes a licensed app's assembly info and the Public Signing Key, which can be used to verify the licensed app using the license.
		/// </summary>
		public ApplicationInfo AppInfo
		{
			get
			{

				return _AppInfo;
			}
			set
			{
				SetOnce(ref _AppInfo, value);
			}
		}



		/// <summary>
		/// User specified data, such as print quota, file numbers, etc
		/// </summary>
		/// <remarks>This library only supports string data. Any calculations must be done by the library user.</remarks>
		public List<CustomData> CustomData
		{
			get
			{

				// This returns the live list, so callers can add or remove entries even though the
				// property itself is set only once.
				return _CustomData;
			}
			set
			{
				// The constructors never set this flag, so one assignment is still accepted after
				// construction, even when a list was passed in. A null value is accepted too.
				if (_CustomDataSet)
					throw new InvalidOperationException("CustomData property may only be set once");
				_CustomData = value;
				_CustomDataSet = true;
			}
		}
		
		/// <summary>
		/// Determines if a particular custom data field was included in the license file
		/// </summary>
		/// <param name="Name">Name of Custom Data Field to check</param>
		/// <returns>True or False</returns>
		public bool ContainsCustomData(string Name)
		{
			// This is a linear, case-sensitive scan. It throws NullReferenceException if the list
			// was set to null.
			foreach (var cd in _CustomData)
			{
				if (cd.Name == Name)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets a specific piece of custom data from a license
		/// </summary>
		/// <param name="Name">Name of data field to retrieve</param>
		/// <returns>Value of custom data field</returns>
		public string GetCustomData(string Name)
		{
			// When names are duplicated, the first match wins. Null comes back both for a missing
			// name and for a stored null Value, so use ContainsCustomData to tell them apart.
			foreach (var cd in _CustomData)
			{
				if (cd.Name == Name)
					return cd.Value;
			}
			return null;
		}
		#endregion
		
	}
	
}

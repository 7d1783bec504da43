using System;
using System.Reflection;
using Microsoft.VisualBasic;

namespace MelmeVel.DLIDLib.Licensing
{

	/// <summary>
	/// Describes a licensed application along with its SDK version for security checks
	/// </summary>
	[Serializable]
	public sealed class ApplicationInfo : SerializableReadOnlyClass
	{

		private string _Filename;
		private string _Title;
		private string _Product;
		private string _Company;
		private Version _Version;
		private byte[] _PublicKey;

		/// <summary>
		/// Constructs a ApplicationInfo object from an assembly's attributes
		/// </summary>
		/// <param name="Assembly">Application assembly to get attributes from</param>
		/// <exception cref="System.ArgumentNullException"><c>Assembly</c> was null.</exception>
		internal ApplicationInfo(Assembly Assembly)
		{
			// Checked first, because every following line dereferences Assembly.
			if (Assembly is null)
				throw new ArgumentNullException("Assembly");
			// Filename holds the assembly's simple name, not a file path.
			_Filename = Assembly.GetName().Name;
			_Version = Assembly.GetName().Version;
			// The inherit flag is false, so only attributes declared on this assembly count. A
			// missing attribute leaves its field null.
			var attrArray = Assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
			if (attrArray.Length >= 1)
				_Company = ((AssemblyCompanyAttribute) attrArray[0]).Company;
			attrArray = Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
			if (attrArray.Length > 0)
				_Title = ((AssemblyTitleAttribute) attrArray[0]).Title;
			attrArray = Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
			if (attrArray.Length > 0)
				_Product = ((AssemblyProductAttribute) attrArray[0]).Product;
			_PublicKey = Assembly.GetName().GetPublicKey();
		}

		/// <summary>
		/// Constructs a new ApplicationInfo with properties
		/// </summary>
		internal ApplicationInfo(string Filename, string Title, string Product, string Company, Version Version, byte[] PublicKey)
		{
			_Filename = Filename;
			_Title = Title;
			_Product = Product;
			_Company = Company;
			_Version = Version;
			_PublicKey = PublicKey;
		}

		/// <summary>
		/// Used internally for serialization
		/// </summary>
		internal ApplicationInfo()
		{

		}

		/// <summary>
		/// Licensed application's filename
		/// </summary>
		public string Filename
		{
			get
			{
				return _Filename;
			}
			set
			{
				SetOnce(ref _Filename, value);
			}
		}

		/// <summary>
		/// Licensed application's title
		/// </summary>
		public string Title
		{
			get
			{
				return _Title;
			}
			set
			{
				SetOnce(ref _Title, value);
			}
		}

		/// <summary>
		/// Licensed applications product name
		/// </summary>
		public string Product
		{
			get
			{
				return _Product;
			}
			set
			{
				SetOnce(ref _Product, value);
			}
		}

		/// <summary>
		/// Licensed applications company name
		/// </summary>
		public string Company
		{
			get
			{
				return _Company;
			}
			set
			{
				SetOnce(ref _Company, value);
			}
		}

		/// <summary>
		/// Version of DLLIDLib the license is for
		/// </summary>
		public Version Version
		{
			get
			{
				return _Version;
			}
			set
			{
				SetOnce(ref _Version, value);
			}
		}

		/// <summary>
		/// The public signing key of the assembly to allow the security chack to match it with the private key of the running script or assembly
		/// </summary>
		public byte[] PublicKey
		{
			get
			{
				return _PublicKey;
			}
			set
			{
				// Unlike the other properties, this setter skips SetOnce, so it can be reassigned
				// any number of times.
				_PublicKey = value;
			}
		}

		/// <summary>
		/// Returns a <see cref="String">Fully Qualified Application Name</see> string
		/// </summary>
		/// <returns><see cref="String">Fully Qualified Application Name</see> string</returns>
		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}, {3}, ver{4}", _Filename, _Title, _Product, _Company, _Version);
		}
	}
	
}

using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// Settings provider that keeps user settings in a file on this machine: one file per settings
	/// class, in a folder of the application under the user's local application data, or for a class
	/// that several programs share, one file for the machine.
	/// </summary>
	public class LocalFileSystemSettingsProvider : SettingsProvider
	{
		/// <summary>
		/// Name of the application the settings belong to.
		/// </summary>
		private string m_ApplicationName;

		/// <summary>
		/// Initializes the provider; the settings classes create it with no name.
		/// </summary>
		public override void Initialize(string name, NameValueCollection config)
		{
			// The settings classes create the provider with no name, and ProviderBase.Initialize
			// rejects a null or empty name, so the type name is used instead.
			base.Initialize(String.IsNullOrEmpty(name) ? this.GetType().Name : name, config);
		}

		/// <summary>
		/// Gets or sets the name of the application; by default the name of the program.
		/// </summary>
		public override string ApplicationName
		{
			get
			{
				if (m_ApplicationName == null)
				{
					Assembly entry = Assembly.GetEntryAssembly();
					// GetEntryAssembly returns null when the process did not start from a managed
					// program, so the app domain's name is used then.
					m_ApplicationName = (entry != null) ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName;
				}
				return m_ApplicationName;
			}
			set { m_ApplicationName = value; }
		}

		/// <summary>
		/// Returns the settings folder of the application.
		/// </summary>
		public string SettingsFolder
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CaldaVel", this.ApplicationName);
			}
		}

		/// <summary>
		/// Returns the values of the properties: the stored ones, and the defaults for the rest.
		/// </summary>
		public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
		{
			XElement stored = this.Load(context);
			SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
			foreach (SettingsProperty property in properties)
			{
				SettingsPropertyValue value = new SettingsPropertyValue(property);
				XElement element = Find(stored, property.Name);
				if (element != null)
				{
					// Binary values are stored as base64 text by SetPropertyValues and must be
					// decoded back to bytes here; string and XML values are kept as the text
					// stored.
					value.SerializedValue = (property.SerializeAs == SettingsSerializeAs.Binary)
						? (object)Convert.FromBase64String(element.Value)
						: element.Value;
				}
				// Values just read are not dirty, so a save with no changes writes them back as
				// they were.
				value.IsDirty = false;
				values.Add(value);
			}
			return values;
		}

		/// <summary>
		/// Stores the values of the user-scoped properties in the settings file.
		/// </summary>
		public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
		{
			XElement stored = this.Load(context);
			foreach (SettingsPropertyValue value in values)
			{
				// Application-scoped settings are read-only and are never written to the user's
				// file.
				if (value.Property.Attributes[typeof(ApplicationScopedSettingAttribute)] != null)
				{
					continue;
				}
				XElement element = Find(stored, value.Name);
				if (element != null)
				{
					// The old entry goes first so each name appears at most once. A null value
					// leaves the setting absent, and the next read yields its default.
					element.Remove();
				}
				object serialized = value.SerializedValue;
				if (serialized != null)
				{
					stored.Add(new XElement("setting", new XAttribute("name", value.Name),
						(serialized is byte[]) ? Convert.ToBase64String((byte[])serialized) : serialized.ToString()));
				}
				value.IsDirty = false;
			}
			string file = this.GetSettingsFile(context);
			// CreateDirectory does nothing if the folder exists; it is needed on the first save.
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			stored.Save(file);
		}

		/// <summary>
		/// Returns the settings file of the settings class the context names. A class of a library rather than of a
		/// program (the platform's settings) is shared by every program that loads it, the service and its tray
		/// alike: its file is the machine's, in the common application data.
		/// </summary>
		private string GetSettingsFile(SettingsContext context)
		{
			// Without a context or group name the file is "Settings.config".
			string group = (context != null && context["GroupName"] != null) ? context["GroupName"].ToString() : "Settings";
			Type type = (context != null) ? context["SettingsClassType"] as Type : null;
			// An assembly with no entry point is a library, so its settings go to the machine-wide
			// folder.
			string folder = (type != null && type.Assembly.EntryPoint == null)
				? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CaldaVel")
				: this.SettingsFolder;
			return Path.Combine(folder, group + ".config");
		}

		private XElement Load(SettingsContext context)
		{
			string file = this.GetSettingsFile(context);
			// A missing file reads as an empty root, so every property gets its default.
			return File.Exists(file) ? XElement.Load(file) : new XElement("settings");
		}

		private static XElement Find(XElement stored, string name)
		{
			foreach (XElement element in stored.Elements("setting"))
			{
				if ((string)element.Attribute("name") == name)
				{
					return element;
				}
			}
			return null;
		}
	}
}

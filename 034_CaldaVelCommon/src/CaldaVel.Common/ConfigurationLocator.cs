/*
 * Maps a configuration name to an XML file through the appSettings section of the entry assembly's
 * .config file. The reader side looks up the stored path, roots it and opens it. The writer side
 * edits the .config file itself. It finds or adds an add entry whose key matches the name,
 * ignoring case. It keeps any stored path, or falls back to a default file beside the assembly. It
 * then saves the .config and opens a writer on the resolved path, so the mapping is saved before
 * any data is written.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace CaldaVel.Common
{
	/// <summary>
	/// Locates the configuration file for the current application.
	/// </summary>
	internal class ConfigurationLocator
	{
		// constants
		private const string assemblyConfigFilenameSuffix = ".config";

		private const string configurationElementTag = "configuration";
		private const string appSettingsElementTag = "appSettings";
		private const string appSettingsAddElementTag = "add";
		private const string appSettingsKeyAttributeTag = "key";
		private const string appSettingsValueAttributeTag = "value";

		/// <summary>
		/// Gets a configuration reader.
		/// </summary>
		/// <param name="configurationName">Name of the configuration.</param>
		public static XmlReader GetConfigurationReader(string configurationName)
		{
			// read the value of the specified key in the .config file
			AppSettingsReader r = new AppSettingsReader();
			string uri;

			try
			{
				// Passing the name's own type asks for a string value; AppSettingsReader reports a
				// missing key as InvalidOperationException, which is rewrapped below with the
				// name.
				uri = (string)r.GetValue(configurationName, configurationName.GetType());
			}
			catch (InvalidOperationException ex)
			{
				throw new CaldaVelException(ex, "Cannot locate configuration \"{0}\"", configurationName);
			}

			// ensure the path is rooted relative to the application's entry assembly
			string rootedUri = AbsolutePath.GetAbsolutePath(uri);

			Log.Debug("Configuration: GetConfigurationReader({0}) - URI={1}, rootedURI={2}",
				configurationName, uri, rootedUri);

			// With no resolver, DTDs and external entities referenced by the file are not fetched
			// while reading.
			return new XmlTextReader(rootedUri) { XmlResolver = null };
		}

		/// <summary>
		/// Gets the configuration writer.
		/// </summary>
		/// <param name="configurationName">Name of the configuration.</param>
		public static XmlWriter GetConfigurationWriter(string configurationName)
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			// For an assembly at C:\app\Tool.exe this gives C:\app\Tool.exe.config.
			string configFilename = entryAssembly.Location + assemblyConfigFilenameSuffix;

			XmlDocument doc = new XmlDocument();
			doc.Load(configFilename);

			XmlElement configNode = doc.DocumentElement;
			if (configNode == null)
			{
				configNode = doc.CreateElement(configurationElementTag);
				doc.DocumentElement.AppendChild(configNode);
			}

			XmlElement settingsNode = configNode[appSettingsElementTag];

			if (settingsNode == null)
			{
				settingsNode = doc.CreateElement(appSettingsElementTag);
				configNode.AppendChild(settingsNode);
			}

			// Default target, used only when no matching entry supplies a value: the name "Layout"
			// becomes Layout.xml in the assembly's folder.
			string uri = Path.Combine(Path.GetDirectoryName(entryAssembly.Location), configurationName + ".xml");

			// locate the key/value and update
			bool configExist = false;
			// The loop does not stop at the first match: every matching add entry is visited, a
			// later entry's value replaces uri, and an entry lacking a value receives whatever uri
			// holds at that point.
			foreach (XmlNode node in settingsNode)
			{
				if (node.Name == appSettingsAddElementTag)
				{
					XmlAttribute key = (XmlAttribute)node.Attributes.GetNamedItem(appSettingsKeyAttributeTag);

					if (key != null && String.Compare(key.Value, configurationName, true) == 0)
					{
						XmlAttribute value = (XmlAttribute)node.Attributes.GetNamedItem(appSettingsValueAttributeTag);

						if (value == null)
						{
							value = doc.CreateAttribute(appSettingsValueAttributeTag);
							node.Attributes.Append(value);
							value.Value = uri;
						}
						else
						{
							uri = value.Value;
						}

						configExist = true;
					}
				}
			}

			// config key does not exist
			if (!configExist)
			{
				XmlElement entryElement = doc.CreateElement(appSettingsAddElementTag);
				settingsNode.AppendChild(entryElement);

				entryElement.SetAttribute(appSettingsKeyAttributeTag, configurationName);
				entryElement.SetAttribute(appSettingsValueAttributeTag, uri);
			}

			// The .config is rewritten before the data writer is opened, so a new or completed
			// entry persists even if the caller's write later fails.
			doc.Save(configFilename);

			// Stored values may be relative, so they are rooted the same way as on the reader
			// side; output is UTF-16 and indented.
			return new XmlTextWriter(AbsolutePath.GetAbsolutePath(uri), Encoding.Unicode) { Formatting = Formatting.Indented };
		}
	}
}

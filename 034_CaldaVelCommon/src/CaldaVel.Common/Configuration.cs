using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using CaldaVel.Common.Security;

namespace CaldaVel.Common
{
	/// <summary>
	/// Provides access to the values stored in the application's configuration file.
	/// </summary>
	public class Configuration
	{
		/// <summary>
		/// Assigned by Name, Load (the key) and LoadFile (the absolute path); Save and SaveFile
		/// write back to this name.
		/// </summary>
		private string m_ConfigurationName;
		private ConfigurationNode m_RootNode;
		/// <summary>
		/// Shared by all instances, so Access.Validate runs only on the first parameterless
		/// construction in the process, and only when it does not throw.
		/// </summary>
		private static bool m_SecurityChecked = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="Configuration"/> class.
		/// </summary>
		public Configuration()
		{
			if (!m_SecurityChecked)
			{
				// confirm that calling assembly has all permissions it needs
				Access.Validate();
				m_SecurityChecked = true;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Configuration"/> class.
		/// </summary>
		public Configuration(string configurationName, string rootNodeName)
		{
			// This constructor skips the permission check and builds an in-memory document that
			// holds only the named root element.
			m_ConfigurationName = configurationName;
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement(rootNodeName));
			m_RootNode = new ConfigurationNode(doc.DocumentElement);
		}

		/// <summary>
		/// Load a <see cref="Configuration"/> using the specified configuration name.
		/// </summary>
		/// <param name="configurationName">The configuration name.</param>
		/// <exception cref="CaldaVelException">Cannot locate <paramref name="configurationName"/> in the current application's configuration file.</exception>
		public static Configuration Load(string configurationName)
		{
			Configuration config = null;

			try
			{
				XmlReader r = ConfigurationLocator.GetConfigurationReader(configurationName);

				XmlDocument domDoc = new XmlDocument();
				// With no resolver, external DTDs and entities named in the file are not fetched
				// while loading.
				domDoc.XmlResolver = null;
				domDoc.Load(r);
				r.Close();

				// The parameterless constructor is used so the once-only permission check runs
				// before any loaded data is exposed.
				config = new Configuration();
				config.m_ConfigurationName = configurationName;
				config.m_RootNode = new ConfigurationNode(domDoc.DocumentElement);
			}
			catch (Exception ex)
			{
				// Logged and rethrown with the original stack, so callers never receive a partly
				// built Configuration.
				Log.Debug("Configuration: Load({0}) error - {1}", configurationName, ex.ToString());
				throw;
			}

			return config;
		}

		/// <summary>
		/// Load a <see cref="Configuration"/> using the physical filename.
		/// </summary>
		/// <param name="fileName">Name of the file, can be either a rooted or relative path</param>
		/// <returns>Configuration</returns>
		public static Configuration LoadFile(string fileName)
		{
			string absoluteFilename = null;
			Configuration config = null;

			try
			{
				absoluteFilename = AbsolutePath.GetAbsolutePath(fileName);
				XmlTextReader r = null;

				// Encoded files are decoded through EnDeCoder and anything else is read as plain
				// XML, so both kinds load the same way.
				if (EnDeCoder.IsEncodedFile(absoluteFilename))
				{
					EnDeCoder enDeCoder = new EnDeCoder();
					r = enDeCoder.DecodeXml(absoluteFilename);
				}
				else
				{
					r = new XmlTextReader(absoluteFilename) { XmlResolver = null };
				}

				XmlDocument domDoc = new XmlDocument();
				domDoc.XmlResolver = null;
				domDoc.Load(r);
				r.Close();

				config = new Configuration();
				// Stored as an absolute path, so SaveFile writes back to the same file even if the
				// working directory changes later.
				config.m_ConfigurationName = absoluteFilename;
				config.m_RootNode = new ConfigurationNode(domDoc.DocumentElement);
			}
			catch (Exception ex)
			{
				Log.Debug("Configuration: LoadFile({0}) error - {1}", absoluteFilename, ex.ToString());
				throw;
			}

			return config;
		}

		/// <summary>
		/// Saves the <see cref="Configuration"/> back to the application's configuration file.
		/// </summary>
		public void Save()
		{
			// find and correct empty nodes to comply with schema:
			foreach (XmlElement element in m_RootNode.Xml.SelectNodes("//*[not(node()) or string-length()=0]"))
			{
				// The XPath also matches elements whose text is empty but which hold empty
				// children. Example: <a></a> becomes <a />, while <a><b/></a> is left as it is
				// because its InnerXml is not empty.
				if (element.InnerText.Length == 0 && element.InnerXml.Length == 0)
				{
					element.IsEmpty = true;
				}
			}

			XmlWriter w = ConfigurationLocator.GetConfigurationWriter(m_ConfigurationName);
			m_RootNode.Xml.OwnerDocument.Save(w);
			w.Close();
		}

		/// <summary>
		/// Saves the <see cref="Configuration"/> back to the file.
		/// </summary>
		/// <param name="encoding">Specific encoding used for the xml file.</param>
		public void SaveFile(Encoding encoding)
		{
			// find and correct empty nodes to comply with schema:
			foreach (XmlElement element in m_RootNode.Xml.SelectNodes("//*[not(node()) or string-length()=0]"))
			{
				if (element.InnerText.Length == 0 && element.InnerXml.Length == 0)
				{
					element.IsEmpty = true;
				}
			}

			// First, save down
			string rootedFilename = AbsolutePath.GetAbsolutePath(m_ConfigurationName);
			Log.Debug("Configuration: SaveFile({0}) - rootedFilename={1}", m_ConfigurationName, rootedFilename);

			// Read from the existing file before it is overwritten, so the new output keeps the
			// same compression setting.
			bool compressed = EnDeCoder.IsCompressedEncodedFile(rootedFilename);

			if (EnDeCoder.IsEncodedFile(rootedFilename))
			{
				using (MemoryStream msProcess = new MemoryStream())
				{
					XmlTextWriter w = new XmlTextWriter(msProcess, encoding);
					w.Formatting = Formatting.Indented;
					m_RootNode.Xml.OwnerDocument.Save(w);

					// Rewound so EncodeStream reads the whole document from the start.
					msProcess.Position = 0;
					EnDeCoder deCoder = new EnDeCoder();

					using (MemoryStream msFile = deCoder.EncodeStream(msProcess, compressed))
					{
						// close writer before serializing
						w.Close();
						FileStream fs = new FileStream(rootedFilename, FileMode.Create, FileAccess.ReadWrite);
						// GetBuffer can be longer than the data, so only Length bytes are written.
						fs.Write(msFile.GetBuffer(), 0, (int)msFile.Length);
						fs.Flush();
						fs.Close();
					}
				}
			}
			else
			{
				// Only a file that already exists in encoded form is saved. For any other file
				// this throws and nothing is written.
				throw new CaldaVelException("Non-secure Operation Attempted:");
			}
		}

		/// <summary>
		/// The name of the <see cref="Configuration"/>.
		/// </summary>
		public string Name
		{
			set
			{
				m_ConfigurationName = value;
			}
			get
			{
				return m_ConfigurationName;
			}
		}

		/// <summary>
		/// The root node of the <see cref="Configuration"/>.
		/// </summary>
		public ConfigurationNode RootNode
		{
			set
			{
				m_RootNode = value;
			}
			get
			{
				return m_RootNode;
			}
		}
	}
}

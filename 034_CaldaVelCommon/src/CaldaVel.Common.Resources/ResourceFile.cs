using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;

using CaldaVel.Common;

namespace CaldaVel.Common.Resources
{
	/// <summary>
	/// Loads one resource bundle file into a ResourceCollection. The instance counts as open once
	/// m_Filename is non-empty.
	/// </summary>
	public class ResourceFile
	{
		#region Public Interface
		public ResourceFile()
		{
			// No-op
		}

		public void Open(string filename)
		{
			// One instance opens at most one file, and a second Open throws.
			if (IsOpen)
			{
				throw new CaldaVelException("Cannot open resource file {0} when resource file {1} is already open",
					filename, m_Filename);
			}

			Configuration config = Configuration.LoadFile(filename);
			Resources.LoadConfigData(config.RootNode);
			// The filename is stored only after loading succeeds, so a failed load leaves IsOpen
			// false.
			m_Filename = filename;
		}

		public void Save()
		{
			if (!IsOpen)
			{
				throw new CaldaVelException("Cannot save resource file without opening first");
			}

			SaveAs(m_Filename);
		}

		/// <summary>
		/// Does not change m_Filename. A later Save still writes to the file that was opened, and
		/// SaveAs also works without Open.
		/// </summary>
		public void SaveAs(string filename)
		{
			// Create resourceBundle node
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement root = xmlDoc.CreateElement("resourceBundle");
			xmlDoc.AppendChild(root);
			ConfigurationNode bundleNode = new ConfigurationNode(root);

			// Have collection save its data
			Resources.SaveConfigData(bundleNode);

			// Save self to file
			XmlTextWriter writer = new XmlTextWriter(AbsolutePath.GetAbsolutePath(filename), Encoding.Unicode);
			// The file is written indented and encoded as UTF-16 (Encoding.Unicode).
			writer.Formatting = Formatting.Indented;
			xmlDoc.Save(writer);
			writer.Close();
		}


		public bool IsOpen
		{
			get { return m_Filename.Length != 0; }
		}

		public ResourceCollection Resources
		{
			get { return m_Resources; }
		}


		// Get list of all valid cultures represented in the resource file,
		// sorted alphabetically by culture name.
		public CultureInfo[] Cultures
		{
			get
			{
				// SortedList keys on the culture name, which gives the alphabetical order. The
				// Contains check below avoids the exception Add throws on a duplicate key.
				SortedList list = new SortedList(Resources.Count);

				foreach (DictionaryEntry rsEntry in Resources)
				{
					Resource rs = (Resource)rsEntry.Value;
					foreach (DictionaryEntry entry in rs)
					{
						string culture = (string)entry.Key;

						// Ignore culture if already in the list
						if (list.Contains(culture))
						{
							continue;
						}

						// Trying to build a CultureInfo object will cause an exception for invalid cultures
						try
						{
							// Names that CultureInfo rejects are logged and left out of the result
							// instead of stopping the scan.
							CultureInfo ci = new CultureInfo((string)entry.Key);
							list.Add(culture, ci);
						}
						catch (Exception e)
						{
							Log.Warning("ResourceFile:  Invalid culture {0} skipped in resource file {1}",
								culture, m_Filename);
							Log.Warning(e);
						}
					}
				}

				// Create an array to hold the final output
				CultureInfo[] cultures = new CultureInfo[list.Count];

				list.Values.CopyTo(cultures, 0);

				return cultures;
			}
		}
		#endregion

		#region Private/Protected Interface

		ResourceCollection m_Resources = new ResourceCollection();
		string m_Filename = "";
		#endregion
	}
}

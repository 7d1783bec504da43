/*
 * Holds one resource id and its text for each culture, in a Hashtable keyed by culture name. It
 * loads and saves these from a configuration node that has one "culture" child per value. The
 * indexer and Add turn a null or empty culture into "en". Enumeration yields DictionaryEntry pairs
 * of culture name and text.
 */
using System;
using System.Collections;

namespace CaldaVel.Common.Resources
{
	public class Resource : ICollection, IConfigurable
	{
		public Resource(string id)
		{
			m_Id = id;
		}


		#region Public Interface

		// Get the resource id
		public string Id
		{
			get { return m_Id; }
		}


		// Get or set the culture
		public string this[string culture]
		{
			get
			{
				culture = MapCulture(culture);
				// Yields null for a culture with no entry, since Hashtable's indexer does not
				// throw on a missing key.
				return (string)m_Values[culture];
			}
			set
			{
				culture = MapCulture(culture);
				// Overwrites an existing value, whereas Add throws ArgumentException when the
				// culture is already present.
				m_Values[culture] = value;
			}
		}


		// Add a resource
		public void Add(string culture, string val)
		{
			culture = MapCulture(culture);
			m_Values.Add(culture, val);
		}


		// Remove a resource
		public void Remove(string culture)
		{
			// The culture is not mapped here, so Remove("") looks for an empty key rather than
			// "en", and Remove(null) throws from the Hashtable.
			m_Values.Remove(culture);
		}

		#endregion

		#region ICollection implementation
		public int Count
		{
			get { return m_Values.Count; }
		}

		public bool IsSynchronized
		{
			get { return m_Values.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return m_Values.SyncRoot; }
		}

		public void CopyTo(System.Array array, int arrayIndex)
		{
			m_Values.CopyTo(array, arrayIndex);
		}
		#endregion

		#region IEnumerable implementation
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_Values.GetEnumerator();
		}
		#endregion

		#region IConfigurable implementation
		public void LoadConfigData(ConfigurationNode sourceNode)
		{
			if (sourceNode == null)
			{
				return;
			}

			// load id
			m_Id = sourceNode.GetString("@id");

			// load each culture value pair
			ConfigurationNodeList cultureNodes = sourceNode.GetNodes("culture");
			foreach (ConfigurationNode cultureNode in cultureNodes)
			{
				string key = cultureNode.GetString("@name");
				string val = cultureNode.Value;
				// A literal backslash followed by n in the config text becomes a newline
				// character. For example, the four characters a\nb become "a", newline, "b".
				val = val.Replace("\\n", "\n");
				// Names read from the file are not mapped to "en". A culture repeated in the file
				// makes Add throw, and loading adds to any values already held.
				m_Values.Add(key, val);
			}
		}

		public void SaveConfigData(ConfigurationNode targetNode)
		{
			if (targetNode == null)
			{
				return;
			}

			// Create id attribute
			targetNode.AddValue("@id", m_Id);

			// Create culture nodes
			foreach (DictionaryEntry entry in m_Values)
			{
				ConfigurationNode cultureNode = targetNode.AddNode("culture");
				cultureNode.AddValue("@name", (string)entry.Key);
				// Text is written as stored, so a newline that came from backslash-n on load is
				// saved as a real newline.
				cultureNode.Xml.InnerText = (string)entry.Value;
			}
		}
		#endregion

		#region Private/Protected Interface
		private string m_Id;
		private Hashtable m_Values = new Hashtable();

		private const string defaultCulture = "en";

		private static string MapCulture(string culture)
		{
			if (culture == null || culture.Length == 0)
			{
				return Resource.defaultCulture;
			}
			return culture;
		}
		#endregion
	}
}

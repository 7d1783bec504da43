/*
 * Maps resource ids to Resource objects in a Hashtable and reads and writes them as "resource"
 * child nodes of a configuration node. The contents of each node are handled by
 * Resource.LoadConfigData and SaveConfigData. Enumeration yields DictionaryEntry pairs of id and
 * Resource.
 */
using System;
using System.Collections;

namespace CaldaVel.Common.Resources
{
	public class ResourceCollection : ICollection, IConfigurable
	{
		#region Public Interface

		// Get a resource
		public Resource this[string id]
		{
			// The getter yields null for an unknown id. The setter stores the value under the
			// given id without checking the Resource's own Id, so the two can differ.
			get { return (Resource)m_Resources[id]; }
			set { m_Resources[id] =  value; }
		}


		// Add a resource
		public Resource Add(string id)
		{
			Resource rs = new Resource(id);
			// Throws if the id is already present, and a null id throws ArgumentNullException from
			// the Hashtable.
			m_Resources.Add(id, rs);
			return rs;
		}


		// Remove a resource
		public void Remove(string id)
		{
			m_Resources.Remove(id);
		}


		// Remove all resources
		public void Clear()
		{
			m_Resources.Clear();
		}

		#endregion

		#region ICollection implementation
		public int Count
		{
			get { return m_Resources.Count; }
		}

		public bool IsSynchronized
		{
			get { return m_Resources.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return m_Resources.SyncRoot; }
		}

		public void CopyTo(System.Array array, int arrayIndex)
		{
			m_Resources.CopyTo(array, arrayIndex);
		}
		#endregion

		#region IEnumerable implementation
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_Resources.GetEnumerator();
		}
		#endregion

		#region IConfigurable implementation
		public void LoadConfigData(ConfigurationNode sourceNode)
		{
			if (sourceNode == null)
			{
				return;
			}

			// Update each resource node
			ConfigurationNodeList resourceNodes = sourceNode.GetNodes("resource");
			foreach (ConfigurationNode resourceNode in resourceNodes)
			{
				// Created with a null id because LoadConfigData then reads the id from the node's
				// "@id" attribute.
				Resource rs = new Resource(null);
				rs.LoadConfigData(resourceNode);
				// The key is read only after loading. A duplicate id in the file makes Add throw,
				// leaving the earlier resources in place. Existing entries are not cleared first,
				// so loading adds to them.
				m_Resources.Add(rs.Id, rs);
			}
		}

		public void SaveConfigData(ConfigurationNode targetNode)
		{
			if (targetNode == null)
			{
				return;
			}

			// Create a resource node for each entry
			foreach (DictionaryEntry entry in m_Resources)
			{
				// Create new resource node
				ConfigurationNode resourceNode = targetNode.AddNode("resource");

				// Save resource
				((Resource)entry.Value).SaveConfigData(resourceNode);
			}

		}
		#endregion

		#region Private/Protected Interface

		Hashtable m_Resources = new Hashtable();
		#endregion
	}
}

using System.Collections;
using System.Xml;

namespace CaldaVel.Common
{
	/// <summary>
	/// Provides access to an collection of <see cref="ConfigurationNode"/> items.
	/// </summary>
	public class ConfigurationNodeList : IEnumerable
	{
		/// <summary>
		/// The list comes from SelectNodes, and its items are cast to XmlElement on access.
		/// </summary>
		private XmlNodeList m_XmlNodeList;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationNodeList"/> class.
		/// </summary>
		/// <param name="nodeList">The XML node list.</param>
		internal ConfigurationNodeList(XmlNodeList nodeList)
		{
			// Rejected here so that Count and the enumerator never meet a null list.
			if (nodeList == null)
			{
				throw new CaldaVelException("Cannot construct ConfigurationNodeList with a null XML node list");
			}

			m_XmlNodeList = nodeList;
		}

		/// <summary>
		/// Gets an enumerator that can iterate through the list of nodes.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new ConfigurationNodeEnumerator(m_XmlNodeList.GetEnumerator());
		}

		/// <summary>
		/// Gets the number of nodes in the configuration.
		/// </summary>
		public int Count
		{
			get
			{
				return m_XmlNodeList.Count;
			}
		}

		/// <summary>
		/// Gets a <see cref="ConfigurationNode"/> for the specified index into the configuration list.
		/// </summary>
		/// <remarks>
		/// Numbering starts at zero.
		/// </remarks>
		public ConfigurationNode this[int index]
		{
			get
			{
				// A non-element item throws InvalidCastException. An index out of range gives
				// null, which the constructor rejects with CaldaVelException.
				return new ConfigurationNode((XmlElement)m_XmlNodeList[index]);
			}
		}
	}
}

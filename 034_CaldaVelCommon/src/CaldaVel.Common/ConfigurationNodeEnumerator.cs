using System.Collections;
using System.Xml;

namespace CaldaVel.Common
{
	/// <summary>
	/// Enumerator for the sub-nodes of a <see cref="ConfigurationNode"/>.
	/// </summary>
	public class ConfigurationNodeEnumerator : IEnumerator
	{
		/// <summary>
		/// Wraps a node-list enumerator and creates a new ConfigurationNode on every read of
		/// Current.
		/// </summary>
		private IEnumerator m_XmlElementEnumerator;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationNodeEnumerator"/> class.
		/// </summary>
		internal ConfigurationNodeEnumerator(IEnumerator xmlElementEnumerator)
		{
			m_XmlElementEnumerator = xmlElementEnumerator;
		}

		/// <summary>
		/// Gets the current sub-node in the configuration.
		/// </summary>
		public object Current
		{
			get
			{
				object node = m_XmlElementEnumerator.Current;
				// Items that are not elements come back as null rather than being skipped. This
				// can happen with GetNodes expressions that select text or attributes.
				return node != null && (node is XmlElement) ? new ConfigurationNode((XmlElement)node) : null;
			}
		}

		public bool MoveNext()
		{
			return m_XmlElementEnumerator.MoveNext();
		}

		public void Reset()
		{
			m_XmlElementEnumerator.Reset();
		}
	}
}

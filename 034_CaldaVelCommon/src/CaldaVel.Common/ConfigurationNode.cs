using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;

namespace CaldaVel.Common
{
	/// <summary>
	/// Provides access to the values stored in a specified branch of a <see cref="Configuration"/>.
	/// </summary>
	public class ConfigurationNode : IEnumerable
	{
		/// <summary>
		/// Owns the detached elements made by CreateEmptyNode. Because it is a different document,
		/// AddNode(ConfigurationNode) imports a copy of them.
		/// </summary>
		private static XmlDocument m_EmptyNodeOwner = new XmlDocument();

		private XmlElement m_XmlElement;

		public static ConfigurationNode CreateEmptyNode(string nodeName)
		{
			// The element is never attached, so its FullName is just its own name until it is
			// added elsewhere.
			return new ConfigurationNode(m_EmptyNodeOwner.CreateElement(nodeName));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationNode"/> class.
		/// </summary>
		/// <param name="element">The XML element.</param>
		/// <exception cref="CaldaVelException">Cannot construct <see cref="ConfigurationNode"/> with a null XML element.</exception>
		public ConfigurationNode(XmlElement element)
		{
			if (element == null)
			{
				throw new CaldaVelException("Cannot construct ConfigurationNode with a null XML element");
			}

			m_XmlElement = element;
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the sub-nodes of this <see cref="ConfigurationNode"/>.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// "*" selects child elements only, so text, comments and attributes are not
			// enumerated.
			return new ConfigurationNodeEnumerator(m_XmlElement.SelectNodes("*").GetEnumerator());
		}

		/// <summary>
		/// The underlying XML element.
		/// </summary>
		public XmlElement Xml
		{
			get
			{
				return m_XmlElement;
			}
		}

		/// <summary>
		/// The name of this configuration node.
		/// </summary>
		public string Name
		{
			get
			{
				return m_XmlElement.Name;
			}
		}

		/// <summary>
		/// The full hierarchical name of this configuration node.
		/// </summary>
		public string FullName
		{
			get
			{
				StringBuilder name = new StringBuilder(this.Name);

				// The walk includes the document node itself. Example: element db under root
				// config yields "#document/config/db".
				for (XmlNode node = m_XmlElement.ParentNode; node != null; node = node.ParentNode)
				{
					name.Insert(0, "/");
					name.Insert(0, node.Name);
				}

				return name.ToString();
			}
		}

		/// <summary>
		/// The value of the XML inner text.
		/// </summary>
		public string Value
		{
			get
			{
				// InnerText joins the text of all descendants, not just the direct text of this
				// element.
				return m_XmlElement.InnerText;
			}
		}

		/// <summary>
		/// The number of sub-nodes of this configuration node.
		/// </summary>
		public int Count
		{
			get
			{
				// The XPath is re-evaluated on every call and counts only child elements.
				return m_XmlElement.SelectNodes("*").Count;
			}
		}

		/// <summary>
		/// Gets a <see cref="ConfigurationNode"/> for the specified index into the configuration hierarchy.
		/// </summary>
		/// <remarks>
		/// Numbering starts at zero.
		/// </remarks>
		public ConfigurationNode this[int index]
		{
			get
			{
				// An index out of range gives a null item, which the constructor rejects with
				// CaldaVelException.
				return new ConfigurationNode((XmlElement)m_XmlElement.SelectNodes("*")[index]);
			}
		}

		/// <summary>
		/// Gets a <see cref="ConfigurationNode"/> for the sub-node using the specified relative path.
		/// </summary>
		/// <param name="path">The relative path.</param>
		/// <exception cref="CaldaVelException">
		/// Thrown when the configuration could not be found.
		/// </exception>
		public ConfigurationNode this[string path]
		{
			get
			{
				return this[path, true];
			}
		}

		/// <summary>
		/// Gets a <see cref="ConfigurationNode"/> for the sub-node using the specified relative path.
		/// </summary>
		/// <param name="path">The relative path.</param>
		/// <param name="throwIfNotFound">if set to <c>true</c> then the method will throw an exception if the configuration cannot be found.</param>
		/// <exception cref="CaldaVelException">
		/// Thrown when the configuration could not be found.
		/// </exception>
		public ConfigurationNode this[string path, bool throwIfNotFound]
		{
			get
			{
				// The path is XPath relative to this element. A match that is an attribute or text
				// counts as not found.
				XmlNode node = m_XmlElement.SelectSingleNode(path);

				// if the node is a valid (non-null) XML element, then we are ok
				if (node != null && node is XmlElement)
				{
					return new ConfigurationNode((XmlElement)node);
				}

				// else, decide to throw an exception or return null
				if (throwIfNotFound)
				{
					throw new CaldaVelException("Cannot find configuration node \"{0}\" in node \"{1}\"", path, this.FullName);
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the node list for the associated XML element.
		/// </summary>
		/// <returns></returns>
		public ConfigurationNodeList GetNodes()
		{
			return GetNodes("*");
		}

		/// <summary>
		/// Gets the node list for the associated XML element.
		/// </summary>
		/// <returns></returns>
		public ConfigurationNodeList GetNodes(string name)
		{
			// The name is an XPath expression. Indexing the result casts each item to XmlElement,
			// so it must select elements.
			return new ConfigurationNodeList(m_XmlElement.SelectNodes(name));
		}

		/// <summary>
		/// Adds the specified node to the configuration.
		/// </summary>
		/// <param name="path">The relative path of the node.</param>
		/// <returns></returns>
		public ConfigurationNode AddNode(string path)
		{
			XmlElement target = m_XmlElement;

			// Every segment creates a new element, and existing ones are never reused. Example:
			// "a/b" on a node that already has <a> adds a second <a>. An empty segment such as in
			// "a//b" makes CreateElement throw.
			foreach (string nodeName in path.Split('/'))
			{
				XmlElement intermediate = target.OwnerDocument.CreateElement(nodeName);
				target.AppendChild(intermediate);
				target = intermediate;
			}

			return new ConfigurationNode(target);
		}

		/// <summary>
		/// Adds the specified node to the configuration.
		/// </summary>
		/// <param name="node">The node.</param>
		public ConfigurationNode AddNode(ConfigurationNode node)
		{
			if (node == null)
			{
				throw new CaldaVelException("Cannot add a null configuration node.");
			}

			// In the same document the node is moved (AppendChild detaches it from its old
			// parent). From another document a deep copy is imported and a new wrapper is
			// returned, leaving the original untouched.
			if (m_XmlElement.OwnerDocument.Equals(node.Xml.OwnerDocument))
			{
				m_XmlElement.AppendChild(node.Xml);
				return node;
			}
			else
			{
				XmlElement el = (XmlElement)m_XmlElement.OwnerDocument.ImportNode(node.Xml, true);
				m_XmlElement.AppendChild(el);
				return new ConfigurationNode(el);
			}
		}

		/// <summary>
		/// Gets the boolean value for the node at the specified path.
		/// </summary>
		public bool GetBoolean(string path)
		{
			// Boolean.Parse accepts "true"/"false" in any case and surrounding whitespace, but not
			// "1" or "0".
			return Boolean.Parse(GetXmlNode(path, true).InnerText);
		}

		/// <summary>
		/// Gets the boolean value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public bool GetBoolean(string path, bool defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				// The default applies only when the node is missing. A node with unparsable text
				// still throws FormatException.
				return defaultValue;
			}

			return Boolean.Parse(node.InnerText);
		}

		/// <summary>
		/// Gets the byte value for the node at the specified path.
		/// </summary>
		public byte GetByte(string path)
		{
			return Byte.Parse(GetXmlNode(path, true).InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the byte value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public byte GetByte(string path, byte defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			return Byte.Parse(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the character value for the node at the specified path.
		/// </summary>
		public char GetChar(string path)
		{
			// The text must be exactly one character, so surrounding whitespace makes Char.Parse
			// throw.
			return Char.Parse(GetXmlNode(path, true).InnerText);
		}

		/// <summary>
		/// Gets the character value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public char GetChar(string path, char defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			return Char.Parse(node.InnerText);
		}

		/// <summary>
		/// Gets the date time value for the node at the specified path.
		/// </summary>
		public DateTime GetDateTime(string path)
		{
			// Invariant culture matches what AddValue writes, so the value reads back the same on
			// any machine locale.
			return DateTime.Parse(GetXmlNode(path, true).InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the date time value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public DateTime GetDateTime(string path, DateTime defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			return DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the decimal value for the node at the specified path.
		/// </summary>
		public decimal GetDecimal(string path)
		{
			return Decimal.Parse(GetXmlNode(path, true).InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the decimal value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public decimal GetDecimal(string path, decimal defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			return Decimal.Parse(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the double value for the node at the specified path.
		/// </summary>
		public double GetDouble(string path)
		{
			return Double.Parse(GetXmlNode(path, true).InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the double value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public double GetDouble(string path, double defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			return Double.Parse(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the enum value for the node at the specified path.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="enumType">Type of the enum.</param>
		public object GetEnum(string path, Type enumType)
		{
			// Matched ignoring case. The names written by AddValue(Enum), including flag lists
			// like "A, B", parse back.
			return Enum.Parse(enumType, GetXmlNode(path, true).InnerText, true);
		}

		/// <summary>
		/// Gets the enum value for the node at the specified path. If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="enumType">Type of the enum.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns></returns>
		public object GetEnum(string path, Type enumType, Enum defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				// The default is returned as given and is not converted to enumType.
				return defaultValue;
			}

			return Enum.Parse(enumType, node.InnerText, true);
		}

		/// <summary>
		/// Gets the Int16 value for the node at the specified path.
		/// </summary>
		public short GetInt16(string path)
		{
			return Int16.Parse(GetXmlNode(path, true).InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the Int16 value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public short GetInt16(string path, short defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			return Int16.Parse(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the Int32 value for the node at the specified path.
		/// </summary>
		public int GetInt32(string path)
		{
			return Int32.Parse(GetXmlNode(path, true).InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the Int32 value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public int GetInt32(string path, int defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			return Int32.Parse(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the Int64 value for the node at the specified path.
		/// </summary>
		public long GetInt64(string path)
		{
			return Int64.Parse(GetXmlNode(path, true).InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the Int64 value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public long GetInt64(string path, long defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			return Int64.Parse(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the single value for the node at the specified path.
		/// </summary>
		public float GetSingle(string path)
		{
			return Single.Parse(GetXmlNode(path, true).InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the single value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public float GetSingle(string path, float defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			return Single.Parse(node.InnerText, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the string value for the node at the specified path.
		/// </summary>
		public string GetString(string path)
		{
			return GetXmlNode(path, true).InnerText;
		}

		/// <summary>
		/// Gets the string value for the node at the specified path.  If the node does not exist,
		/// the specified default value is returned.
		/// </summary>
		public string GetString(string path, string defaultValue)
		{
			XmlNode node = GetXmlNode(path, false);
			if (node == null)
			{
				return defaultValue;
			}

			// An existing empty element returns "", not the default.
			return node.InnerText;
		}

		/// <summary>
		/// Adds the specified boolean value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, bool val)
		{
			// Every AddValue overload writes invariant text so the Get methods read it back
			// regardless of locale. Example: 1.5 is stored as "1.5", never "1,5".
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}
      
		/// <summary>
		/// Adds the specified byte value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, byte val)
		{
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Adds the specified character value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, char val)
		{
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Adds the specified date time value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, DateTime val)
		{
			// The invariant general format has no fractional seconds or DateTimeKind, so these are
			// lost on a round trip.
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Adds the specified decimal value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, decimal val)
		{
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Adds the specified double value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, double val)
		{
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Adds the specified enum value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, Enum val)
		{
			AddXmlNode(path, val.ToString());
		}

		/// <summary>
		/// Adds the specified Int16 value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, Int16 val)
		{
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Adds the specified Int32 value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, Int32 val)
		{
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Adds the specified Int64 value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, Int64 val)
		{
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Adds the specified single value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, Single val)
		{
			AddXmlNode(path, val.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Adds the specified String value at the node specified by the path.
		/// </summary>
		public void AddValue(string path, String val)
		{
			AddXmlNode(path, val);
		}

		#region Helper Methods

		/// <summary>
		/// Gets the XML node an the specified location.
		/// </summary>
		/// <exception cref="CaldaVelException">
		/// Thrown when the configuration could not be found.
		/// </exception>
		private XmlNode GetXmlNode(string path, bool throwIfNotFound)
		{
			XmlNode node = m_XmlElement.SelectSingleNode(path);

			// A missing node throws only when requested; otherwise null is returned for the caller
			// to replace with a default.
			if (node == null & throwIfNotFound)
			{
				throw new CaldaVelException("Cannot get configuration value \"{0}\" in node \"{1}\"", path, this.FullName);
			}

			return node;
		}

		/// <summary>
		/// Adds the specified XML node in the tree.
		/// </summary>
		private void AddXmlNode(string path, string val)
		{
			XmlElement target = m_XmlElement;

			// A segment starting with '@' sets an attribute on the current element and ends the
			// walk, ignoring later segments. "." stays on the current element. Any other segment
			// always appends a new element. Example: "a/b/@id" with 7 adds <a><b id="7"/></a>.
			foreach (string nodeName in path.Split('/'))
			{
				// see if this node is an attribute
				if (nodeName.IndexOf('@') == 0)
				{
					target.SetAttribute(nodeName.Substring(1), val);
					return;
				}

				// build intermediary nodes as we need to
				if (!nodeName.Equals("."))
				{
					XmlElement intermediate = target.OwnerDocument.CreateElement(nodeName);
					target.AppendChild(intermediate);
					target = intermediate;
				}
			}

			// Writing the same path twice creates a duplicate, and GetXmlNode (SelectSingleNode)
			// then returns the first one in document order.
			target.InnerText = val;
		}

		#endregion
	}
}

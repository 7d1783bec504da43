/*
 * Holds one cell's orientation histogram and renders it as a region element. The element's text is
 * the values to four decimals, comma-separated in invariant culture, which GradientFeature's
 * string constructor parses back.
 */
using System;
using System.Xml.Linq;

namespace CaldaVel.Common.Imaging
{
    public class GradientRegion : IEquatable<GradientRegion>
    {
        private float[] m_regionDescriptor;
        private XElement m_XML;

        public XElement XML
        {
            get
            {
                // The element is rebuilt on every read, so callers that add attributes always get
                // a fresh one; an empty array throws instead.
                if (m_regionDescriptor.Length != 0)
                {
                    BuildXML();
                    return m_XML;
                }
                throw new System.Exception("Region Descriptor empty!");
            }
        }

        public GradientRegion(float[] regionDescriptor)
        {
            m_regionDescriptor = regionDescriptor;
        }

        /// <summary>
        /// As an explicit implementation, this runs only through an
        /// IEquatable&lt;GradientRegion&gt; reference and compares values exactly, position by
        /// position; Object.Equals and GetHashCode are not overridden here.
        /// </summary>
        bool IEquatable<GradientRegion>.Equals(GradientRegion other)
        {
            if (m_regionDescriptor.Length != other.RegionDescriptor.Length) { return false; }
            for (int i = 0; i < m_regionDescriptor.Length; i++)
            {
                if (m_regionDescriptor[i] != other.RegionDescriptor[i]) { return false; }
            }
            return true;
        }

        public float[] RegionDescriptor { get { return m_regionDescriptor; } }
        private void BuildXML()
        {
            var sb = String.Empty;
            for (var i = 0; i < m_regionDescriptor.Length; i++)
            {
                var dValue = m_regionDescriptor[i];
                if (i == (m_regionDescriptor.Length - 1))
                {
                    sb += dValue.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    sb += dValue.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture) + ",";
                }
            }
            m_XML = new XElement("region");
            m_XML.Add(new XText(sb));
        }

        public GradientRegion Clone()
        {
            // Clone of a float array duplicates the elements, so the copy owns its values; its XML
            // is built at once.
            var clone = new GradientRegion(m_regionDescriptor.Clone() as float[]);
            clone.BuildXML();
            return clone;
        }
    }
}

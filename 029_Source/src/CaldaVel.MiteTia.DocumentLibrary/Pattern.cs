/*
 * Wraps one Pattern row holding grid dimensions and a match threshold, read by column position
 * from an object array. The features come from FeatureManager by this pattern's id. The Features
 * property builds GradientFeature objects once and keeps them, while Export queries the features
 * again on each call. Equality and the hash code use only the id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Diagnostics;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class Pattern : IEquatable<Pattern>
    {
        #region Static Fields

        /// <summary>
        /// Column order of the data array; the array must hold exactly four values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;

        #endregion

        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        /// <summary>
        /// Null until Features is first read; after that it stays a list, empty if the pattern has
        /// no features.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<GradientFeature> _features;

        #endregion

        #region Static Constructors

        static Pattern()
        {
            _columns = new List<string>();
            _columns.AddRange(new string[] {
                "id",
                "rows",
                "cols",
                "match_threshold" });
        }

        #endregion

        #region Constructors

        private Pattern(object[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }

            if (_columns.Count != data.Length)
            {
                throw new ArgumentException();
            }

            _data = data;
        }

        #endregion

        #region Public Methods

        public bool Equals(Pattern other)
        {
            return other != null && Id == other.Id;
        }

        #endregion

        #region Operators

        public static bool operator ==(Pattern obj1, Pattern obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return false;
            }

            return obj1.Equals(obj2);
        }

        public static bool operator !=(Pattern obj1, Pattern obj2)
        {
            return !(obj1 == obj2);
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            return obj != null && obj is Pattern && Id == ((Pattern)obj).Id;
        }

        public override int GetHashCode()
        {
            return String.Format("Pattern;Id={0}", Id).GetHashCode();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Appends a Pattern element to the given element, with cols, rows and matchThreshold
        /// attributes. It adds a Features child, and each feature writes its own XML into it.
        /// </summary>
        internal void Export(XElement element)
        {
            XElement patternElement = new XElement("Pattern");
            element.Add(patternElement);
            patternElement.SetAttributeValue("cols", Cols);
            patternElement.SetAttributeValue("rows", Rows);
            patternElement.SetAttributeValue("matchThreshold", MatchThreshold);

            XElement featuresElement = new XElement("Features");
            patternElement.Add(featuresElement);
            // Queries FeatureManager on each export rather than reusing the features list that
            // Features keeps.
            foreach (var feature in FeatureManager.GetFeaturesByPatternId(Id))
            {
                feature.Export(featuresElement);
            }
        }

        #endregion

        #region Properties

        public byte Cols
        {
            // Unboxes as byte, so the stored value must come back typed as byte, or
            // InvalidCastException is thrown.
            get { return (byte)_data[_columns.IndexOf("cols")]; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Id
        {
            get { return (int)_data[_columns.IndexOf("id")]; }
        }

        public byte Rows
        {
            get { return (byte)_data[_columns.IndexOf("rows")]; }
        }

        public double MatchThreshold
        {
            // Unboxes as double, so the stored value must be a boxed double.
            get { return (double)_data[_columns.IndexOf("match_threshold")]; }
        }

        public IEnumerable<GradientFeature> Features
        {
            get
            {
                // Built only on the first read and not under a lock. Each GradientFeature gets
                // this pattern's Rows and Cols together with the feature's Type and Channels.
                if (_features == null)
                {
                    _features = new List<GradientFeature>();
                    foreach (var feature in FeatureManager.GetFeaturesByPatternId(Id))
                    {
                        _features.Add(new GradientFeature(Rows, Cols, feature.Type, feature.Channels));
                    }
                }
                return _features;
            }
        }

        #endregion
    }
}

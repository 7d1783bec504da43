using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Channel data of a feature of an image-based document
    /// </summary>
    sealed class Channel : IEquatable<Channel>
    {
        /// <summary>
        /// Value indicates if this <see cref="Channel"/> is identical to the specified <see cref="Channel"/>
        /// </summary>
        /// <param name="other">
        /// A <see cref="Channel"/> to compare to this <see cref="Channel"/>
        /// </param>
        /// <returns>
        /// <b>true</b> if the specified <see cref="Channel"/> is identical to this <see cref="Channel"/>; otherwise <b>false</b>.
        /// </returns>
        public bool Equals(Channel other)
        {
            // Equality rests only on the Id column, so two instances loaded separately for the
            // same row compare equal. The cast to object makes the null test a reference
            // comparison instead of a call back into the overloaded operator.
            return (other != (object)null) && (Id == other.Id);
        }
        /// <summary>
        /// Determines if two instances of <see cref="Channel"/> are equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="Channel"/> to compare
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="Channel"/> to compare
        /// </param>
        /// <returns>
        /// <b>true</b> if both instances of <see cref="Channel"/> are equal; otherwise <b>false</b>
        /// </returns>
        public static bool operator ==(Channel obj1, Channel obj2)
        {
            // The reference check comes first, so two nulls or the same instance return true
            // without reading Id.
            if ((object)obj1 == (object)obj2)
            {
                return true;
            }
            // Exactly one side is null here. Returning early keeps Equals from being called on a
            // null receiver.
            if (((object)obj1 == (object)null) || ((object)obj2 == (object)null))
            {
                return false;
            }
            return obj1.Equals(obj2);
        }
        /// <summary>
        /// Determines if two instances of <see cref="Channel"/> are not equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="Channel"/> to compare
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="Channel"/> to compare
        /// </param>
        /// <returns>
        /// <b>true</b> if both instances of <see cref="Channel"/> are not equal; otherwise <b>false</b>
        /// </returns>
        public static bool operator !=(Channel obj1, Channel obj2)
        {
            return !(obj1 == obj2);
        }
        /// <summary>
        /// Value indicates if this <see cref="Channel"/> is identical to a specified <see cref="Object"/>
        /// </summary>
        /// <param name="obj">
        /// An <see cref="Object"/> to compare to this <see cref="Channel"/>
        /// </param>
        /// <returns>
        /// <b>true</b> if the specified <see cref="Object"/> is identical to this <see cref="Channel"/>; otherwise <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is Channel) && (Id == ((Channel)obj).Id);
        }
        /// <summary>
        /// A hash code for this <see cref="Channel"/>
        /// </summary>
        /// <returns>
        /// The hash code for this <see cref="Channel"/>
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is built from the same Id that Equals uses, so equal channels always hash
            // alike. The type prefix makes the hashed string differ from that of another entity
            // type with the same Id.
            return ("Channel;Id=" + Id).GetHashCode();
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Id
        {
            get
            {
                // Values are looked up by name in the static column list, so each position in
                // _data must follow that order: id, feature_id, type, data.
                return (int)_data[_columns.IndexOf("id")];
            }
        }
        /// <summary>
        /// Gets the id of the <see cref="Feature"/> that owns this <see cref="Channel"/>
        /// </summary>
        public int FeatureId
        {
            get
            {
                return (int)_data[_columns.IndexOf("feature_id")];
            }
        }
        /// <summary>
        /// Gets the extracted data of this <see cref="Channel"/>
        /// </summary>
        public byte[] Data
        {
            get
            {
                return (byte[])_data[_columns.IndexOf("data")];
            }
        }
        /// <summary>
        /// Gets the <see cref="ChannelType"/> of this <see cref="Channel"/>
        /// </summary>
        public ChannelType Type
        {
            get
            {
                // Unboxing to an enum works only if the stored object is that enum or its exact
                // underlying integral type.
                return (ChannelType)_data[_columns.IndexOf("type")];
            }
        }
        internal void Export(XElement element)
        {
            // Each call appends a new Channel child. The type goes into an attribute and Data
            // becomes the element's base64 content.
            XElement elementFeature = new XElement("Channel");
            element.Add(elementFeature);
            elementFeature.SetAttributeValue("type", Type);
            elementFeature.SetValueBase64Wrapped(Data);
        }
        private Channel(object[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }
            // The row array must have exactly one value per column, or the positional lookups
            // would misread values or go out of range.
            if (_columns.Count != data.Length)
            {
                throw new ArgumentException();
            }
            _data = data;
        }
        static Channel()
        {
            // This order defines the index every getter uses. Keep it in step with the row layout
            // of the Channel table.
            _columns = new List<string>();
            _columns.AddRange(new string[] { "id", "feature_id", "type", "data" });
        }
        //static initializer
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;  // Added this for the type converter stuff
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Runtime.Serialization;

namespace UVTMain.Xml
{
    /// <summary>
    /// DataContractSerializer writes this as a Transactions element with one Transaction element
    /// per item.
    /// </summary>
    [CollectionDataContract(Name = "Transactions", ItemName = "Transaction")]
    public class Transactions : List<Transaction>
    {
        public Transactions() : base()
        {
        }
    }

    /// <summary>
    /// Holds one transaction as a list of string key/value pairs; because the store is a list, keys
    /// may repeat. IXmlSerializable lets each pair be written as its own element.
    /// </summary>
    public class Transaction : CollectionWrapper<KeyValuePair<string, string>>, IXmlSerializable
    {
        public Transaction() : base(new List<KeyValuePair<string, string>>())
        { 
        }

        public Transaction(ICollection<KeyValuePair<string, string>> baseCollection) : base(baseCollection)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CollectionWrapper class, using the specified delegate to get the concrete collection to wrap.
        /// <para>
        /// This constructor is useful for scenarios in which the concrete collection is constructed after the wrapper one but the wrapper must still
        /// expose it as a member. That is a get-only readonly property getting the delegate instance can be initialized inline unlike an instance of ICollection{T}.
        /// </para>
        /// </summary>
        /// <param name="getCollection">The delegate to get the concrete collection to wrap.</param>
        /// <exception cref="T:System.ArgumentNullException">getCollection is null.</exception>
        public Transaction(Func<ICollection<KeyValuePair<string, string>>> getCollection) : base(getCollection)
        {
        }

        /// <summary>
        /// Returning null is the usual IXmlSerializable convention when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader)
        {
            System.ComponentModel.TypeConverter textConverter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(string));
        }

        public void WriteXml(XmlWriter writer)
        {
            System.ComponentModel.TypeConverter textConverter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(string));
            // Each pair is written as an element named after its key, holding its value as text.
            XmlKeyValueListHelper.WriteXml<string>(writer, this, textConverter);
        }
    }

    public static class XmlKeyValueListHelper
    {
        /// <summary>
        /// Keys pass through XmlConvert.EncodeName so any key becomes a legal element name, e.g.
        /// "First Name" becomes First_x0020_Name. Values are converted with the invariant culture.
        /// </summary>
        public static void WriteXml<T>(System.Xml.XmlWriter writer, ICollection<KeyValuePair<string, T>> collection, System.ComponentModel.TypeConverter typeConverter)
        {
            foreach (KeyValuePair<string, T> kvp in collection)
            {
                writer.WriteStartElement(System.Xml.XmlConvert.EncodeName(kvp.Key));
                writer.WriteValue(typeConverter.ConvertToInvariantString(kvp.Value));
                writer.WriteEndElement();
            }
        }
    }


    /// <summary>
    /// Forwards every ICollection member to a collection fetched through a delegate on each access.
    /// This lets the wrapped collection be supplied after the wrapper is built.
    /// </summary>
    public class CollectionWrapper<T> : ICollection<T>
    {

        private readonly Func<ICollection<T>> getCollection;

        /// <summary>
        /// Initializes a new instance of the CollectionWrapper class, using the specified ICollection{T} to initialize the headless collection.
        /// </summary>
        /// <param name="baseCollection">The base collection to a headless one must be created.</param>
        /// <exception cref="System.ArgumentNullException">baseCollection is null.</exception>
        public CollectionWrapper(ICollection<T> baseCollection)
        {
            if (baseCollection == null)
                throw new ArgumentNullException();

            // Captures the given instance, so Collection always returns that same object.
            this.getCollection = () => baseCollection;
        }

        /// <summary>
        /// Initializes a new instance of the CollectionWrapper class, using the specified delegate to get the concrete collection to wrap.
        /// <para>
        /// This constructor is useful for scenarios in which the concrete collection is constructed after the wrapper one but the wrapper must still
        /// expose it as a member. That is a get-only readonly property getting the delegate instance can be initialized inline unlike an instance of ICollection{T}.
        /// </para>
        /// </summary>
        /// <param name="getCollection">The delegate to get the concrete collection to wrap.</param>
        /// <exception cref="T:System.ArgumentNullException">getCollection is null.</exception>
        public CollectionWrapper(Func<ICollection<T>> getCollection)
        {
            if (getCollection == null)
                throw new ArgumentNullException();

            this.getCollection = getCollection;
        }

        /// <summary>
        /// Determines if the concrete collection getting function (the private member returned by the get part of the Collection property of CollectionWrapper)
        /// returns other or a wrapper of other i.e. collection are wrappers for the same collection
        /// </summary>
        /// <param name="other">The collection to compare against.</param>
        /// <returns>true if the specified collection instance is a wrapper of the same underlying collection instance or is the same instance.</returns>
        public bool IsWrapperFor(ICollection<T> other)
        {
            // This is a reference comparison. Failing that, the other wrapper is asked, so two
            // wrappers around the same collection match.
            if (other == this.Collection)
                return true;
            else
            {
                CollectionWrapper<T> wrapper = other as CollectionWrapper<T>;
                return wrapper != null && wrapper.IsWrapperFor(this.Collection);
            }
        }

        /// <summary>
        /// Gets the concrete collection being wrapped. When getting it forces getting the private readonly collection instance.
        /// </summary>
        private ICollection<T> Collection
        {
            // The delegate runs on every member call. If it returns null, every member call throws
            // NullReferenceException.
            get { return getCollection(); }
        }

        #region ICollection<T> Members

        public void Add(T item)
        {
            this.Collection.Add(item);
        }

        public void Clear()
        {
            this.Collection.Clear();
        }

        public bool Contains(T item)
        {
            return this.Collection.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this.Collection.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return this.Collection.Count; }
        }

        public bool IsReadOnly
        {
            get { return this.Collection.IsReadOnly; }
        }

        public bool Remove(T item)
        {
            return this.Collection.Remove(item);
        }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return this.Collection.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Non-generic enumeration reuses the generic enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}

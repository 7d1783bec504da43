using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK
{
   /// <summary>
   /// Collection of ReaderInfo
   /// </summary>
   [DataContract(Name = "ac", Namespace = "http://schemas.caldavel.com/2011/03/MiteTia/SDK")]
   public class ReaderInfoCollection : ICollection
   {
      /// <summary>
      /// List of readers.
      /// </summary>
      [DataMember(Name = "a")]
      List<ReaderInfo> m_Collection = new List<ReaderInfo>();

      /// <summary>
      /// Constructor
      /// </summary>
      public ReaderInfoCollection()
      {
      }
     
      /// <summary>
      /// Implementation of IEnumerable
      /// </summary>
      /// <returns></returns>
      public IEnumerator GetEnumerator()
      {
         // Adding a reader while this enumerator is in use invalidates it.
         return m_Collection.GetEnumerator();
      }

      /// <summary>
      /// Return the number of Reader information.
      /// </summary>
      public int Count
      {
         get
         {
             return ((ICollection)m_Collection).Count;
         }
      }

      /// <summary>
      /// Implementation of ICollection
      /// </summary>
      public bool IsSynchronized
      {
         get
         {
            return ((ICollection)m_Collection).IsSynchronized;
         }
      }

      /// <summary>
      /// Implementation of ICollection 
      /// </summary>
      public object SyncRoot
      {
         get
         {
            return ((ICollection)m_Collection).SyncRoot;
         }
      }

      /// <summary>
      /// Implementation of ICollection 
      /// </summary>
      /// <param name="array"></param>
      /// <param name="index"></param>
      public void CopyTo(System.Array array, int index)
      {
         ((ICollection)m_Collection).CopyTo(array, index);
      }

      /// <summary>
      /// Indexer to return an item by index. 
      /// </summary>
      /// <param name="index"></param>
      /// <returns></returns>
      public ReaderInfo this[int index]
      {
         get
         {
            // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the list.
            return m_Collection[index];
         }
      }

      /// <summary>
      /// Indexer to return an item by name.
      /// </summary>
      /// <param name="name"></param>
      /// <returns></returns>
      public ReaderInfo this[string name]
      {
         get
         {
            foreach (ReaderInfo oItem in m_Collection)
            {
               // String equality is ordinal and case-sensitive; a null name matches a reader whose
               // DeviceName is null.
               if (oItem.DeviceName == name)
               {
                  return oItem;
               }
            }
            // No match yields null rather than an exception.
            return null;
         }
      }

      /// <summary>
      /// Add a ReaderInfo to the list.
      /// </summary>
      /// <param name="o"></param>
      public void Add(ReaderInfo o)
      {
         if (o == null)
         {
            throw new MiteTiaException("Cannot add null object to ReaderInfoCollection");
         }

         // Names stay unique: a new reader with an existing DeviceName takes its place but is
         // appended at the end, so [A,B,C] plus a new B becomes [A,C,B] and indexes shift.
         foreach (ReaderInfo oItem2 in m_Collection)
         {
            if (oItem2.DeviceName == o.DeviceName)
            {
               // Want to ovveride the old one and use the new one.
               m_Collection.Remove(oItem2);
               // Leaving the loop right after Remove is required; continuing to enumerate the
               // changed list would throw.
               break;
            }
         }
         // Add the item.
         m_Collection.Add(o);
      }
   }
}

using System;
using System.Collections;

namespace CaldaVel.MiteTia.Common
{
	/// <summary>
	/// Defines a collection of capture settings.
	/// </summary>
	/// <remarks>The DocumentCaptureProfileCollection type is serializable.</remarks>
	[Serializable]
	public class DocumentCaptureProfileCollection : System.Collections.ICollection
	{
		/// <summary>
		/// Holds items untyped, so Add accepts null and duplicates; the indexer casts each item
		/// back on read.
		/// </summary>
		private System.Collections.ArrayList m_Profiles = new System.Collections.ArrayList();

		/// <summary>
		/// Initializes a new instance of the <c>DocumentCaptureProfileCollection</c> class.
		/// </summary>
		public DocumentCaptureProfileCollection()
		{
		}

		/// <summary>
		/// Adds a light settings collection to the collection.
		/// </summary>
		/// <param name="d">The light settings collection to add to the collection.</param>
		public void Add(DocumentCaptureProfile d)
		{
			this.m_Profiles.Add(d);
		}

		/// <summary>
		/// Removes a light settings collection from the collection.
		/// </summary>
		/// <param name="d">The light settings collection to remove from the collection.</param>
		public void Remove(DocumentCaptureProfile d)
		{
			// Removes only the first item that Equals the argument; an absent item is ignored
			// without error.
			this.m_Profiles.Remove(d);
		}

		/// <summary>
		/// Indicates if the collection contains the a particular light settings collection.
		/// </summary>
		/// <param name="d">The light settings collection to search the collection for.</param>
		/// <returns>True if the light settings collection was found, false otherwise.</returns>
		public bool Contains(DocumentCaptureProfile d)
		{
			bool contains = false;
			foreach (DocumentCaptureProfile profile in this.m_Profiles)
			{
				// Matching uses the stored item's Equals, not reference identity, so a distinct
				// but equal profile counts as contained.
				if (profile.Equals(d))
				{
					contains = true;
					break;
				}
			}

			return contains;
		}

		/// <summary>
		/// Gets the light settings collection at a particular index.
		/// </summary>
		/// <param name="index">The index of the light settings collection to retrieve.</param>
		/// <returns>The light settings collection at the specified index.</returns>
		public DocumentCaptureProfile this[int index]
		{
			get
			{
				// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
				return (DocumentCaptureProfile)this.m_Profiles[index];
			}
		}

		/// <summary>
		/// Gets an enumerator for the collection.
		/// </summary>
		/// <returns>The enumerator for the collection.</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			// Adding or removing items while enumerating makes the enumerator throw on its next
			// move.
			return this.m_Profiles.GetEnumerator();
		}

		/// <summary>
		/// Copies the light settings collection to an array.
		/// </summary>
		/// <param name="array">The array to contain the copies of the light settings collection.</param>
		/// <param name="index">The index in the collection to start copying values.</param>
		public void CopyTo(System.Array array, int index)
		{
            // Copies every item; index is the start position in the destination array.
            m_Profiles.CopyTo(array, index);
		}

		/// <summary>
		/// Gets the number light settings collections in the collection.
		/// </summary>
		public int Count
		{
			get { return this.m_Profiles.Count; }
		}

		/// <summary>
		/// Indicates if the collection is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			// Callers sharing the collection across threads must lock SyncRoot themselves.
			get { return false; }
		}

		/// <summary>
		/// Gets the root object of the collection.
		/// </summary>
		public object SyncRoot
		{
			get { return this.m_Profiles.SyncRoot; }
		}
	}
}

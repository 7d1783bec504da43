using System;
using System.Collections.Generic;
using System.Linq;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that retrieves DocumentEData collection from Document EData.
    /// </summary>
    public class DocumentEDataCollection : SynchronizedCollection<DocumentEData>, IDisposable
    {
        public DocumentEDataCollection() { }

        public void Dispose()
        {
            Clear();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method releases all waits on the Document EData in the collection.
        /// </summary>
        public void CancelAllWaits()
        {
            // Holds the lock so the list cannot change while it is enumerated. Only the events are
            // set, and any data already held stays in place.
            lock (SyncRoot)
            {
                foreach (DocumentEData eData in this)
                {
                    eData.CancelWait();
                }
            }
        }

        /// <summary>
        /// Clear and Dispose dispose every e-data item before emptying the list. Items must not be
        /// used afterwards.
        /// </summary>
        protected override void ClearItems()
        {
            lock (SyncRoot)
            {
                foreach (DocumentEData data in this)
                {
                    data.Dispose();
                }

                base.ClearItems();
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (SyncRoot)
            {
                // Removing an item disposes it, so any reference held elsewhere becomes unusable.
                IDisposable item = this[index];
                if (item != null) item.Dispose();
                base.RemoveItem(index);
            }
        }

        /// <summary>
        /// Gets the DocumentEData with the given identifier from DocumentEDataCollection.
        /// </summary>
        /// <param name="eDataIdentifier">DocumentEData identifier.</param>
        /// <returns></returns>
        public DocumentEData this[string eDataIdentifier]
        {
            get
            {
                lock (SyncRoot)
                {
                    // Uses ordinal, case-sensitive string equality and returns the first match.
                    // Returns null if the identifier is absent.
                    return this.FirstOrDefault(it => { return (it.EDataIdentifier == eDataIdentifier); });
                }
            }
        }
    }
}

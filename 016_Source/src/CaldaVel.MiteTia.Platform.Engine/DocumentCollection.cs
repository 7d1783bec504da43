/*
 * Thread-safe list of engine documents that owns its members. Clearing the list or removing an
 * item disposes the affected documents first, under the collection's SyncRoot lock.
 */
using System;
using System.Collections.Generic;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that retrieves Document Collection of type Document.
    /// </summary>
    public class DocumentCollection : SynchronizedCollection<Document>, IDisposable
    {
        public DocumentCollection() { }

        public void Dispose()
        {
            // Clear routes to ClearItems, so disposing the collection also disposes every document
            // it holds.
            Clear();

            GC.SuppressFinalize(this);
        }

        protected override void ClearItems()
        {
            lock (SyncRoot)
            {
                foreach (Document document in this)
                {
                    document.Dispose();
                }

                base.ClearItems();
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (SyncRoot)
            {
                // The document is disposed before it leaves the list, so a caller must not keep
                // using a removed document.
                IDisposable item = this[index];
                if (item != null) item.Dispose();
                base.RemoveItem(index);
            }
        }

    }
}

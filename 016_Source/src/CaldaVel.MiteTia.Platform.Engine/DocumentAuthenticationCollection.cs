using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that retrieves Document Authentication Collection of type Document Authentication.
    /// </summary>
    public class DocumentAuthenticationCollection : SynchronizedCollection<DocumentAuthentication>, IDisposable
    {
        public DocumentAuthenticationCollection() { }

        public void Dispose()
        {
            Clear();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clear and Dispose both come through here, so every authentication is disposed before the
        /// list is emptied. The collection owns its items, and none may be used after clearing.
        /// </summary>
        protected override void ClearItems()
        {
            lock (SyncRoot)
            {
                foreach (DocumentAuthentication authentication in this)
                {
                    authentication.Dispose();
                }

                base.ClearItems();
            }
        }

        /// <summary>
        /// Remove and RemoveAt also dispose the item, so a removed authentication must not be
        /// reused. Null entries are skipped.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            lock (SyncRoot)
            {
                IDisposable item = this[index];
                if (item != null) item.Dispose();
                base.RemoveItem(index);
            }
        }

        /// <summary>
        /// Get on this property to retrieve CaldaVel.MiteTia.DocumentLibrary's
        /// Authentication.
        /// </summary>
        /// <param name="libraryAuthentication">Document Library Authentication.</param>
        /// <returns>Returns the first document Authentication from the list retrieved
        /// by checking if Document Library matches with document authentication's 
        /// library authentication.</returns>
        public DocumentAuthentication this[CaldaVel.MiteTia.DocumentLibrary.Authentication libraryAuthentication]
        {
            get
            {
                lock (this.SyncRoot)
                {
                    // Matches with the == operator and returns the first match if there are
                    // duplicates. Returns null when nothing matches.
                    return this.FirstOrDefault(it => { return (it.LibraryAuthentication == libraryAuthentication); });
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Debugger view showing the items of a collection
    /// </summary>
    sealed class CollectionDebugView<T>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="collection">The collection to show</param>
        public CollectionDebugView(IEnumerable<T> collection)
        {
            // A null collection is rejected when the view is built, rather than when the debugger
            // expands Items.
            if (collection == null)
            {
                throw new ArgumentNullException();
            }
            _collection = collection;
        }
        /// <summary>
        /// Gets the items of the collection
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public T[] Items
        {
            get
            {
                // The collection is enumerated again on every read. RootHidden shows the array
                // elements directly under the collection node.
                return _collection.ToArray();
            }
        }
        private IEnumerable<T> _collection;
    }
}

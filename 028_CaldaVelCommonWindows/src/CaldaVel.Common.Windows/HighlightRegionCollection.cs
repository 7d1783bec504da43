using System;
using System.Collections;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// Collection of highlight regions; raises an event on each insert, remove and clear.
	/// </summary>
	public class HighlightRegionCollection : CollectionBase
	{
		/// <summary>
		/// Raised when a region is inserted.
		/// </summary>
		public event HighlightRegionEventHandler HighlightRegionInserted;
		/// <summary>
		/// Raised when a region is removed.
		/// </summary>
		public event HighlightRegionEventHandler HighlightRegionRemoved;
		/// <summary>
		/// Raised when the collection is cleared.
		/// </summary>
		public event EventHandler HighlightRegionsCleared;
		/// <summary>
		/// Gets or sets the region at the index.
		/// </summary>
		public HighlightRegion this[int index]
		{
			get { return (HighlightRegion)List[index]; }
			set { List[index] = value; }
		}
		/// <summary>
		/// Adds a region; returns its index.
		/// </summary>
		public int Add(HighlightRegion region)
		{
			return List.Add(region);
		}
		/// <summary>
		/// Removes a region.
		/// </summary>
		public void Remove(HighlightRegion region)
		{
			List.Remove(region);
		}
		/// <summary>
		/// Accepts highlight regions only.
		/// </summary>
		protected override void OnValidate(object value)
		{
			// CollectionBase calls this before every insert, set and remove, so the casts in the
			// indexer and the Complete hooks cannot meet another type. Null fails the test too, so
			// a null region is rejected.
			if (!(value is HighlightRegion))
			{
				throw new ArgumentException("Value must be a HighlightRegion.");
			}
		}
		/// <summary>
		/// Runs after the item is in the list. Add and any insert through IList both end up here.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			if (HighlightRegionInserted != null)
			{
				HighlightRegionInserted(this, new HighlightRegionEventArgs((HighlightRegion)value));
			}
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			if (HighlightRegionRemoved != null)
			{
				HighlightRegionRemoved(this, new HighlightRegionEventArgs((HighlightRegion)value));
			}
		}
		/// <summary>
		/// Clear raises this single event and no per-item removed events, so a subscriber that
		/// tracks regions must handle both.
		/// </summary>
		protected override void OnClearComplete()
		{
			if (HighlightRegionsCleared != null)
			{
				HighlightRegionsCleared(this, EventArgs.Empty);
			}
		}
	}
}

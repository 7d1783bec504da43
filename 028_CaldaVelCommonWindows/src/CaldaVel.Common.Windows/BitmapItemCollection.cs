using System;
using System.Collections;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// The items of an <see cref="ImageStrip"/>; raises an event on each insert, remove and clear.
	/// </summary>
	public class BitmapItemCollection : CollectionBase
	{
		public event BitmapItemCollectionEventHandler BitmapItemInserted;
		public event BitmapItemCollectionEventHandler BitmapItemRemoved;
		public event EventHandler BitmapItemsCleared;

		public BitmapItem this[int index]
		{
			get { return (BitmapItem) List[index]; }
			// Replacing through the indexer goes through OnSet, so neither BitmapItemInserted nor
			// BitmapItemRemoved is raised.
			set { List[index] = value; }
		}

		public int Add(BitmapItem item)
		{
			return List.Add(item);
		}

		public void Remove(BitmapItem item)
		{
			List.Remove(item);
		}

		/// <summary>
		/// Returns the number of items whose Visible is true.
		/// </summary>
		public int GetVisibleCount()
		{
			int count = 0;
			foreach (BitmapItem item in List)
			{
				if (item.Visible)
					count++;
			}
			return count;
		}

		/// <summary>
		/// Runs before every insert, set and remove; null also fails the is test, so the list never
		/// holds null.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (!(value is BitmapItem))
				throw new ArgumentException("Value must be a BitmapItem.");
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (BitmapItemInserted != null)
				BitmapItemInserted(this, new BitmapItemCollectionEventArgs(index, (BitmapItem) value));
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if (BitmapItemRemoved != null)
				BitmapItemRemoved(this, new BitmapItemCollectionEventArgs(index, (BitmapItem) value));
		}

		/// <summary>
		/// Clear raises only this event, not BitmapItemRemoved for each item.
		/// </summary>
		protected override void OnClearComplete()
		{
			if (BitmapItemsCleared != null)
				BitmapItemsCleared(this, EventArgs.Empty);
		}
	}
}

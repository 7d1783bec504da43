using System;
using System.Drawing;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// One image of an <see cref="ImageStrip"/>: the bitmap, its caption and the object it was made from.
	/// </summary>
	public class BitmapItem
	{
		private Bitmap m_Bitmap;
		/// <summary>
		/// Starts empty so the never-null rule holds before Text is first set.
		/// </summary>
		private string m_Text = String.Empty;
		/// <summary>
		/// New items are shown until Visible is set to false.
		/// </summary>
		private bool m_Visible = true;
		private object m_Tag;

		/// <summary>
		/// Creates an item for the bitmap.
		/// </summary>
		/// <param name="bitmap">The image shown.</param>
		/// <param name="tag">The object the item stands for (the data-bound row), or null.</param>
		public BitmapItem(Bitmap bitmap, object tag)
		{
			m_Bitmap = bitmap;
			m_Tag = tag;
		}

		/// <summary>
		/// Gets or sets the image shown.
		/// </summary>
		public Bitmap Bitmap
		{
			get { return m_Bitmap; }
			set { m_Bitmap = value; }
		}

		/// <summary>
		/// Gets or sets the caption shown under the image.
		/// </summary>
		public string Text
		{
			get { return m_Text; }
			// Null is stored as an empty string, so Text never returns null and callers can draw
			// or measure it without a check.
			set { m_Text = (value == null) ? String.Empty : value; }
		}

		/// <summary>
		/// Gets or sets whether the strip shows the item.
		/// </summary>
		public bool Visible
		{
			get { return m_Visible; }
			set { m_Visible = value; }
		}

		/// <summary>
		/// Gets or sets the object the item stands for.
		/// </summary>
		public object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}
	}

	/// <summary>
	/// Data of the events raised when an item is inserted into or removed from a <see cref="BitmapItemCollection"/>.
	/// </summary>
	public class BitmapItemCollectionEventArgs : EventArgs
	{
		private int m_Index;
		private BitmapItem m_BitmapItem;

		/// <summary>
		/// Index is the item's position when raised: where it now sits after an insert, where it
		/// sat before a remove.
		/// </summary>
		public BitmapItemCollectionEventArgs(int index, BitmapItem bitmapItem)
		{
			m_Index = index;
			m_BitmapItem = bitmapItem;
		}

		/// <summary>
		/// Index of the item in the collection.
		/// </summary>
		public int Index
		{
			get { return m_Index; }
		}

		/// <summary>
		/// The item inserted or removed.
		/// </summary>
		public BitmapItem BitmapItem
		{
			get { return m_BitmapItem; }
		}
	}

	public delegate void BitmapItemCollectionEventHandler(object sender, BitmapItemCollectionEventArgs e);

	public delegate void BitmapItemDataInitEventHandler(object sender, BitmapItemDataInitEventArgs e);
}

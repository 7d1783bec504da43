using System;
using System.Collections;
using System.Windows.Forms;

namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Sorts list view items on a primary column and then on the first column.
	/// </summary>
	public class ListViewSorter : IComparer
	{
		private readonly bool m_GroupByImage;
		private readonly SortOrder m_ImageOrder;
		private readonly int m_Column;
		private readonly SortOrder m_Order;
		private readonly bool m_Numeric;

		/// <summary>
		/// Creates a sorter.
		/// </summary>
		/// <param name="groupByImage">Sort on the items' image index first.</param>
		/// <param name="imageOrder">Order of the image index.</param>
		/// <param name="column">Column (sub-item index) to sort on.</param>
		/// <param name="order">Order of that column.</param>
		/// <param name="numeric">Compare the column as numbers.</param>
		public ListViewSorter(bool groupByImage, SortOrder imageOrder, int column, SortOrder order, bool numeric)
		{
			m_GroupByImage = groupByImage;
			m_ImageOrder = imageOrder;
			m_Column = column;
			m_Order = order;
			m_Numeric = numeric;
		}

		/// <summary>
		/// Compares two <see cref="ListViewItem"/>s.
		/// </summary>
		public int Compare(object x, object y)
		{
			ListViewItem a = (ListViewItem)x;
			ListViewItem b = (ListViewItem)y;
			int result = 0;
			// With the alert list's image indices, ascending order puts failures before cautions,
			// attentions, passes and skipped items.
			if (m_GroupByImage && m_ImageOrder != SortOrder.None)
			{
				result = Sign(m_ImageOrder, a.ImageIndex.CompareTo(b.ImageIndex));
			}
			if (result == 0 && m_Order != SortOrder.None)
			{
				result = Sign(m_Order, CompareText(Text(a, m_Column), Text(b, m_Column)));
			}
			// Ties fall back to the first column, always ascending whatever m_Order says. This is
			// skipped when the primary column is already the first.
			if (result == 0 && m_Column != 0)
			{
				result = string.Compare(a.Text, b.Text, StringComparison.CurrentCulture);
			}
			return result;
		}

		private int CompareText(string a, string b)
		{
			double da, db;
			// Compared as numbers only when both texts parse in the current culture. Then 9 sorts
			// before 10, whereas as text "10" comes before "9".
			if (m_Numeric && double.TryParse(a, out da) && double.TryParse(b, out db))
			{
				return da.CompareTo(db);
			}
			return string.Compare(a, b, StringComparison.CurrentCulture);
		}

		private static string Text(ListViewItem item, int column)
		{
			// Items with fewer sub-items compare as an empty string in that column.
			return column < item.SubItems.Count ? item.SubItems[column].Text : string.Empty;
		}

		private static int Sign(SortOrder order, int result)
		{
			return order == SortOrder.Descending ? -result : result;
		}
	}
}

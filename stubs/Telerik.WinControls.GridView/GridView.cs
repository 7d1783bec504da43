// Stand-in for Telerik UI for WinForms' grid (Telerik.WinControls.GridView.dll), which no registry serves:
// the grid, its template, text columns and rows that PALIDIN calls, over the WinForms DataGridView.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	/// <summary>A column of a grid.</summary>
	public class GridViewDataColumn
	{
		public string Name { get; set; }
		public string HeaderText { get; set; }
		public int Width { get; set; } = 100;
		public bool AllowGroup { get; set; } = true;
		public bool AllowResize { get; set; } = true;
		public bool EnableExpressionEditor { get; set; }

		internal virtual DataGridViewColumn CreateColumn()
		{
			return new DataGridViewTextBoxColumn
			{
				Name = Name,
				HeaderText = HeaderText,
				Width = Width,
				Resizable = AllowResize ? DataGridViewTriState.True : DataGridViewTriState.False
			};
		}
	}

	/// <summary>A text column.</summary>
	public class GridViewTextBoxColumn : GridViewDataColumn { }

	/// <summary>The table layout of a grid (the only one this grid has).</summary>
	public class TableViewDefinition { }

	/// <summary>The columns of a grid template.</summary>
	public class GridViewColumnCollection
	{
		private readonly DataGridView m_Grid;

		internal GridViewColumnCollection(DataGridView grid) { m_Grid = grid; }

		public int Count { get { return m_Grid.Columns.Count; } }

		public void Add(GridViewDataColumn column) { m_Grid.Columns.Add(column.CreateColumn()); }

		public void AddRange(params GridViewDataColumn[] columns) { foreach (GridViewDataColumn c in columns) Add(c); }
	}

	/// <summary>The settings of the grid's table.</summary>
	public class GridViewTemplate : ISupportInitialize
	{
		private readonly RadGridView m_Grid;

		internal GridViewTemplate(RadGridView grid)
		{
			m_Grid = grid;
			Columns = new GridViewColumnCollection(grid);
		}

		public GridViewColumnCollection Columns { get; private set; }

		public bool AllowAddNewRow { get { return m_Grid.AllowUserToAddRows; } set { m_Grid.AllowUserToAddRows = value; } }
		public bool AllowDeleteRow { get { return m_Grid.AllowUserToDeleteRows; } set { m_Grid.AllowUserToDeleteRows = value; } }
		public bool AllowColumnReorder { get { return m_Grid.AllowUserToOrderColumns; } set { m_Grid.AllowUserToOrderColumns = value; } }
		public bool AllowRowResize { get { return m_Grid.AllowUserToResizeRows; } set { m_Grid.AllowUserToResizeRows = value; } }
		public bool AllowEditRow { get { return !m_Grid.ReadOnly; } set { m_Grid.ReadOnly = !value; } }
		public bool AllowDragToGroup { get; set; }
		public bool EnableGrouping { get; set; }
		public bool ShowRowHeaderColumn { get { return m_Grid.RowHeadersVisible; } set { m_Grid.RowHeadersVisible = value; } }

		public bool EnableAlternatingRowColor
		{
			get { return !m_Grid.AlternatingRowsDefaultCellStyle.BackColor.IsEmpty; }
			set { m_Grid.AlternatingRowsDefaultCellStyle.BackColor = value ? Color.FromArgb(240, 240, 240) : Color.Empty; }
		}

		public TableViewDefinition ViewDefinition { get; set; }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>A row of the grid.</summary>
	public class GridViewRowInfo
	{
		private readonly DataGridViewRow m_Row;

		internal GridViewRowInfo(DataGridViewRow row) { m_Row = row; }

		public bool IsSelected { get { return m_Row.Selected; } set { m_Row.Selected = value; } }

		public bool IsCurrent
		{
			get { return m_Row.DataGridView != null && m_Row.DataGridView.CurrentRow == m_Row; }
			set { if (value && m_Row.DataGridView != null && m_Row.Cells.Count > 0) m_Row.DataGridView.CurrentCell = m_Row.Cells[0]; }
		}

		/// <summary>The value of the cell in the named column.</summary>
		public object this[string column] { get { return m_Row.Cells[column].Value; } }

		public void EnsureVisible()
		{
			DataGridView grid = m_Row.DataGridView;
			if (grid != null && m_Row.Index >= 0 && grid.Rows.Count > 0 && grid.Columns.Count > 0)
			{
				try { grid.FirstDisplayedScrollingRowIndex = m_Row.Index; } catch (InvalidOperationException) { }
			}
		}
	}

	/// <summary>The rows of the grid.</summary>
	public class GridViewRowCollection
	{
		private readonly DataGridView m_Grid;

		internal GridViewRowCollection(DataGridView grid) { m_Grid = grid; }

		public int Count { get { return m_Grid.Rows.Count; } }

		public GridViewRowInfo this[int index] { get { return new GridViewRowInfo(m_Grid.Rows[index]); } }

		public GridViewRowInfo Add(params object[] values) { return this[m_Grid.Rows.Add(values)]; }

		public void Clear() { m_Grid.Rows.Clear(); }
	}

	/// <summary>A read-mostly data grid.</summary>
	public class RadGridView : DataGridView, IThemedControl
	{
		private readonly GridViewRowCollection m_Rows;

		public RadGridView()
		{
			MasterTemplate = new GridViewTemplate(this);
			m_Rows = new GridViewRowCollection(this);
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		}

		public string ThemeName { get; set; }

		public GridViewTemplate MasterTemplate { get; private set; }

		public new GridViewRowCollection Rows { get { return m_Rows; } }

		public bool ShowGroupPanel { get; set; }

		public bool EnableHotTracking { get; set; }
	}
}

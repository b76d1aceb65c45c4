// Stand-in for Infragistics' UltraGrid (Infragistics.Win.UltraWinGrid), with only the members the
// add-in's view calls. It shows a DataSet's rows as a tree: each row of the primary table with the rows
// of its child relations under it (band = relation name); a row is selected by mouse or keyboard.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
	public enum SelectType { None, Single, Extended }
	public enum CellClickAction { Default, RowSelect, CellSelect, Edit }
	public enum ViewStyleBand { Vertical, Horizontal, OutlookGroupBy }

	public class UltraGridOverride
	{
		/// <summary>
		/// Stored but never read in this stub, so the grid selects one row at a time whatever is
		/// set, unlike UltraGrid, where SelectType.Extended lets several rows be selected.
		/// </summary>
		public SelectType SelectTypeRow { get; set; }
		public CellClickAction CellClickAction { get; set; }
	}

	public class UltraGridColumn
	{
		public UltraGridColumn(string key) { Key = key; }
		public string Key { get; private set; }
	}

	public class UltraGridBand
	{
		private DataTable mTable;

		public UltraGridBand(string key, DataTable table) { Key = key; mTable = table; }
		public string Key { get; private set; }
		public ColumnsCollection Columns { get { return new ColumnsCollection(mTable); } }
		public override string ToString() { return Key; }
	}

	public class ColumnsCollection
	{
		private DataTable mTable;

		public ColumnsCollection(DataTable table) { mTable = table; }

		public UltraGridColumn this[string key]
		{
			get { return mTable.Columns.Contains(key) ? new UltraGridColumn(key) : null; }
		}
	}

	public class BandsCollection
	{
		private Dictionary<string, UltraGridBand> mBands = new Dictionary<string, UltraGridBand>();

		internal void Add(UltraGridBand band) { mBands[band.Key] = band; }
		internal void Clear() { mBands.Clear(); }

		public UltraGridBand this[string key] { get { return mBands[key]; } }
	}

	public class UltraGridLayout
	{
		public UltraGridLayout()
		{
			Override = new UltraGridOverride();
			Bands = new BandsCollection();
		}

		public UltraGridOverride Override { get; private set; }
		/// <summary>
		/// Never read in this stub, so rows always show as an indented tree, unlike UltraGrid,
		/// where this setting changes how the bands are laid out.
		/// </summary>
		public ViewStyleBand ViewStyleBand { get; set; }
		public BandsCollection Bands { get; private set; }
	}

	public class UltraGridCell
	{
		private DataRow mRow;
		private string mKey;

		public UltraGridCell(DataRow row, string key) { mRow = row; mKey = key; }
		public object Value { get { return mRow[mKey]; } }
	}

	public class CellsCollection
	{
		private DataRow mRow;

		public CellsCollection(DataRow row) { mRow = row; }
		public bool Contains(string key) { return mRow.Table.Columns.Contains(key); }
		public UltraGridCell this[string key] { get { return new UltraGridCell(mRow, key); } }
		public UltraGridCell this[UltraGridColumn column] { get { return new UltraGridCell(mRow, column.Key); } }
	}

	public class UltraGridRow
	{
		internal UltraGridRow(DataRow row, UltraGridBand band, UltraGridRow parentRow, TreeNode node)
		{
			DataRow = row;
			Band = band;
			ParentRow = parentRow;
			Node = node;
			node.Tag = this;
		}

		internal DataRow DataRow { get; private set; }
		internal TreeNode Node { get; private set; }
		public UltraGridBand Band { get; private set; }
		public UltraGridRow ParentRow { get; private set; }
		public CellsCollection Cells { get { return new CellsCollection(DataRow); } }
		public void ExpandAll() { Node.ExpandAll(); }
	}

	public class RowsCollection : List<UltraGridRow>
	{
	}

	public class SelectedRowsCollection : List<UltraGridRow>
	{
	}

	public class Selected
	{
		public Selected() { Rows = new SelectedRowsCollection(); }
		public SelectedRowsCollection Rows { get; private set; }
	}

	public class AfterSelectChangeEventArgs : EventArgs { }
	public class BeforeSelectChangeEventArgs : CancelEventArgs { }
	public delegate void AfterSelectChangeEventHandler(object sender, AfterSelectChangeEventArgs e);
	public delegate void BeforeSelectChangeEventHandler(object sender, BeforeSelectChangeEventArgs e);

	/// <summary>
	/// Built on a Windows Forms TreeView, unlike Infragistics' UltraGrid, so each row is one tree
	/// node that shows all its cells as a single line of text instead of as grid cells.
	/// </summary>
	public class UltraGrid : TreeView
	{
		private DataSet mDataSet;
		private string mDataMember;

		public UltraGrid()
		{
			DisplayLayout = new UltraGridLayout();
			Rows = new RowsCollection();
			Selected = new Selected();
			HideSelection = false;
		}

		public event AfterSelectChangeEventHandler AfterSelectChange;
		public event BeforeSelectChangeEventHandler BeforeSelectChange;

		public UltraGridLayout DisplayLayout { get; private set; }
		public RowsCollection Rows { get; private set; }
		public Selected Selected { get; private set; }

		public string DataMember
		{
			get { return mDataMember; }
			set { SetDataBinding(mDataSet, value); }
		}

		public void SetDataBinding(DataSet dataSet, string dataMember)
		{
			mDataSet = dataSet;
			mDataMember = dataMember;
			Nodes.Clear();
			Rows.Clear();
			Selected.Rows.Clear();
			DisplayLayout.Bands.Clear();

			DataTable table = dataSet.Tables[dataMember];
			UltraGridBand band = new UltraGridBand(dataMember, table);
			DisplayLayout.Bands.Add(band);
			foreach (DataRelation relation in dataSet.Relations)
				DisplayLayout.Bands.Add(new UltraGridBand(relation.RelationName, relation.ChildTable));

			foreach (DataRow row in table.Rows)
				Rows.Add(AddRow(Nodes, row, band, null));
		}

		private UltraGridRow AddRow(TreeNodeCollection nodes, DataRow row, UltraGridBand band, UltraGridRow parentRow)
		{
			TreeNode node = nodes.Add(RowText(row));
			UltraGridRow gridRow = new UltraGridRow(row, band, parentRow, node);
			foreach (DataRelation relation in row.Table.ChildRelations)
			{
				UltraGridBand childBand = DisplayLayout.Bands[relation.RelationName];
				foreach (DataRow child in row.GetChildRows(relation))
					AddRow(node.Nodes, child, childBand, gridRow);
			}
			return gridRow;
		}

		private static string RowText(DataRow row)
		{
			List<string> cells = new List<string>();
			foreach (DataColumn col in row.Table.Columns)
				cells.Add(col.ColumnName + ": " + row[col]);
			return String.Join("   ", cells.ToArray());
		}

		/// <summary>Shows the rows' current values.</summary>
		public void RefreshRows()
		{
			RefreshNodes(Nodes);
		}

		private void RefreshNodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				node.Text = RowText(((UltraGridRow)node.Tag).DataRow);
				RefreshNodes(node.Nodes);
			}
		}

		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			BeforeSelectChangeEventArgs args = new BeforeSelectChangeEventArgs();
			if (BeforeSelectChange != null)
				BeforeSelectChange(this, args);
			e.Cancel = args.Cancel;
			base.OnBeforeSelect(e);
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			Selected.Rows.Clear();
			if (e.Node != null)
				Selected.Rows.Add((UltraGridRow)e.Node.Tag);
			base.OnAfterSelect(e);
			if (AfterSelectChange != null)
				AfterSelectChange(this, new AfterSelectChangeEventArgs());
		}
	}
}

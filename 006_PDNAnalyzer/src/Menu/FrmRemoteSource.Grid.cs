using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PDNAnalyzer.Menu {
  partial class FrmRemoteSource {
    private List<RemoteSourceDataModel> queryData = new List<RemoteSourceDataModel>();

    /// <summary>
    /// One column per field of a source, headed with its name and unit. The grid edits the
    /// sources themselves unless it is read-only.
    /// </summary>
    private void InitDesData(bool editable, string title) {
      this.Text = title;
      this.component.ReadOnly = !editable;
      string[,] columns = { { "Source", "Source" }, { "MinDCVoltage", "Vmin(V)" }, { "MinDCSourceImpedance", "Rs(Ohm)" },
        { "Net", "Net" }, { "Processed", "Processed" }, { "Connections", "Connections" }, { "Manufacturer", "Manufacturer" },
        { "ManufacturerP", "Manufacturer Part" }, { "MaxDCCurrent", "Ismax(A)" } };
      for (int i = 0; i < columns.GetLength(0); i++) {
        DataGridViewColumn column = columns[i, 0] == "Processed" ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
        column.DataPropertyName = columns[i, 0];
        column.HeaderText = columns[i, 1];
        this.component.Columns.Add(column);
      }
    }

    private void InitializeContextMenu() {
      ContextMenuStrip menu = new ContextMenuStrip();
      menu.Items.Add("Copy", null, (s, e) => {
        DataObject content = this.component.GetClipboardContent();
        if (content != null) {
          Clipboard.SetDataObject(content);
        }
      });
      this.component.ContextMenuStrip = menu;
    }

    /// <summary>
    /// Joins the name filter to the grid: while the filter holds text, the grid shows only the
    /// sources whose name contains it, ignoring case.
    /// </summary>
    private void SetFilterDGVData() {
      this.txtFilter.TextChanged += (s, e) => ShowFilteredData();
      ShowFilteredData();
    }

    /// <summary>
    /// The sources the grid shows, through the name filter.
    /// </summary>
    private List<RemoteSourceDataModel> QueryData {
      set {
        this.queryData = value;
        ShowFilteredData();
      }
    }

    private void ShowFilteredData() {
      string filter = this.txtFilter.Text.Trim();
      this.component.DataSource = this.txtFilter.IsValid()
        ? this.queryData.Where(d => (d.Source ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToList()
        : this.queryData;
    }

    /// <summary>
    /// The grid; its columns are found by their header.
    /// </summary>
    private class GridComponent : DataGridView {
      private readonly GridColumnTypes columnTypes = new GridColumnTypes();

      public GridItemProperty GetItemProperty(string name) {
        return new GridItemProperty(this.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == name));
      }

      public GridColumnTypes ColumnPropertyNodePool { get { return this.columnTypes; } }
    }

    private class GridItemProperty {
      private readonly DataGridViewColumn column;

      public GridItemProperty(DataGridViewColumn column) { this.column = column; }

      /// <summary>
      /// The type the column's cells hold and are edited as.
      /// </summary>
      public void SetBaseType(object columnType) { this.column.ValueType = (Type)columnType; }
    }

    private class GridColumnTypes {
      public object GetColumnType(Type type) { return type; }
    }
  }
}

// Declared for the build only: issue 7 (dialogs) lays out this dialog and gives it its grid.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PDNAnalyzer.Menu {
  partial class FrmRemoteSource {
    private void InitializeComponent() { throw new NotImplementedException(); }
    private void InitDesData(bool editable, string title) { throw new NotImplementedException(); }
    private void InitializeContextMenu() { throw new NotImplementedException(); }
    private void SetFilterDGVData() { throw new NotImplementedException(); }
    private List<RemoteSourceDataModel> QueryData { set { throw new NotImplementedException(); } }
    private GridComponent component;

    private class GridComponent {
      public GridItemProperty GetItemProperty(string name) { throw new NotImplementedException(); }
      public GridColumnTypes ColumnPropertyNodePool { get { throw new NotImplementedException(); } }
    }

    private class GridItemProperty {
      public void SetBaseType(object columnType) { throw new NotImplementedException(); }
    }

    private class GridColumnTypes {
      public object GetColumnType(Type type) { throw new NotImplementedException(); }
    }
  }

  static class DGVUtils {
    public static void ExportToExcel(object grid) { throw new NotImplementedException(); }
  }
}

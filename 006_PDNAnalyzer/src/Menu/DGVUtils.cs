using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MiniExcelLibs;

namespace PDNAnalyzer.Menu {
  static class DGVUtils {
    /// <summary>
    /// Asks for a file and writes the rows the grid shows to it as an Excel sheet: one column per
    /// visible grid column, in display order, under its header.
    /// </summary>
    public static void ExportToExcel(DataGridView grid) {
      using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Excel workbook (*.xlsx)|*.xlsx", DefaultExt = "xlsx" }) {
        if (dialog.ShowDialog() == DialogResult.OK) {
          List<DataGridViewColumn> columns = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
          List<Dictionary<string, object>> rows = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && r.Visible)
            .Select(r => columns.ToDictionary(c => c.HeaderText, c => r.Cells[c.Index].Value)).ToList();
          MiniExcel.SaveAs(dialog.FileName, rows, overwriteFile: true);
        }
      }
    }
  }
}

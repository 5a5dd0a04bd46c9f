// The property dialogs the connection graphic opens on a double-click: each lists, read-only, the
// sources, the loads or the components between two power nets.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PDNAnalyzer.Data;
using PDNAnalyzer.Source_Code;

namespace PDNAnalyzer.Dialogs
{
    public class SourcePropertyDialog : Form
    {
        public SourcePropertyDialog(SimulatorManager simulator)
        {
            Text = "Source Properties";
            // Eight cells per row, in the order of the eight headings; a missing component or net
            // leaves its cell empty through the null-conditional operator, and a null simulator
            // gives an empty table.
            PropertyTable.Fill(this, new[] { "Name", "Component", "Power Net", "Reference Net", "Voltage (V)", "Max Current (A)", "Current", "Pass" },
                (simulator == null ? new List<CompPinModel>() : simulator.SourceCompModels).Select(m => new object[] {
                    m.Name, m.PwrComponent?.Designator, m.PwrNet?.Name, m.RefNet?.Name, m.Voltage, m.MaxCurrent,
                    m.GetCurrentResultString(), m.PassSourceSuccessCriteria() }));
        }
    }

    public class LoadPropertyDialog : Form
    {
        public LoadPropertyDialog(SimulatorManager simulator)
        {
            Text = "Load Properties";
            // Same layout as the source table; the Voltage cell comes from the model's ResultData.
            PropertyTable.Fill(this, new[] { "Name", "Component", "Power Net", "Reference Net", "Current (A)", "Min Voltage (V)", "Voltage (V)", "Pass" },
                (simulator == null ? new List<CompPinModel>() : simulator.LoadCompModels).Select(m => new object[] {
                    m.Name, m.PwrComponent?.Designator, m.PwrNet?.Name, m.RefNet?.Name, m.Current, m.MinVoltage,
                    m.ResultData.Voltage, m.PassLoadSuccessCriteria() }));
        }
    }

    public class ComponentPropertyDialog : Form
    {
        /// <summary>
        /// The table stays empty until SetData is called.
        /// </summary>
        public ComponentPropertyDialog()
        {
            Text = "Component Properties";
        }

        public void SetData(List<ComponentObject> components)
        {
            // Calling it again replaces the grid, because Fill clears the form's controls first.
            PropertyTable.Fill(this, new[] { "Designator", "Description", "Value", "Resistance (Ohm)" },
                components.Select(c => new object[] { c.Designator, c.Description, c.Value, c.Resistance }));
        }
    }

    static class PropertyTable
    {
        /// <summary>
        /// Each row must give one value per column, in column order.
        /// </summary>
        public static void Fill(Form form, string[] columns, IEnumerable<object[]> rows)
        {
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };
            foreach (var column in columns)
            {
                // Column names drop the spaces while headings keep them, so "Power Net" is named
                // "PowerNet".
                grid.Columns.Add(column.Replace(" ", ""), column);
            }

            foreach (var row in rows)
            {
                grid.Rows.Add(row);
            }

            // Clearing removes any earlier grid, so repeated fills never stack grids.
            form.Controls.Clear();
            form.Controls.Add(grid);
            // The form gets a fixed size of 640 by 240 and is centered on its parent when shown
            // with one.
            form.Width = 640;
            form.Height = 240;
            form.StartPosition = FormStartPosition.CenterParent;
        }
    }
}

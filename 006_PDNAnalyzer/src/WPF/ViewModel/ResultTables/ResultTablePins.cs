/*
 * Lists every pin result of the simulation as a row with component, pin, net, voltage and current,
 * then sorts by net and voltage.
 */
using PDNA.Common;
using PDNA.DataModel;
using PDNAnalyzer.Source_Code;
using PDNAnalyzer.Source_Code.Report.HyperlinksHelper;

namespace PDNAnalyzer.WPF.ViewModel.ResultTables
{
    public class ResultTablePins : ResultTable
    {
        public ResultTablePins(SimulatorManager simulator, string tableId) : base(simulator, tableId)
        {
            Header = new Line(new[] { "Component", "Pin", "Net", "Voltage (V)", "Current (A)" });
            foreach (PinObjectResult pinObj in simulator.SimulateResult.PinsResult)
            {
                var line = AddLine();
                // The component cell carries a hyperlink tag pointing at this pin result at the
                // pin's X and Y position.
                line.AddItems(new Item(pinObj.Pin.Component.Designator, new HyperlinkTag(ReportPart.JustLink, new HyperlinkTag.LinkPoint(pinObj, pinObj.Pin.X, pinObj.Pin.Y))));
                line.AddItems(new Item(pinObj.Pin.Designator));
                line.AddItems(new Item(pinObj.Pin.Net));
                // Voltage and current use a fixed count of 4 instead of DefaultSignificantCount.
                line.AddItems(new Item(StringUtils.DoubleToEngineerString(pinObj.Voltage, 4)));
                line.AddItems(new Item(StringUtils.DoubleToEngineerString(pinObj.Current, 4)));
            }
            // Columns are named by their header text, which must match exactly; the two sorts run
            // in this order, and SortByColumn decides how the flag and the order combine.
            SortByColumn("Net", false);
            SortByColumn("Voltage (V)", true);
        }
    }
}

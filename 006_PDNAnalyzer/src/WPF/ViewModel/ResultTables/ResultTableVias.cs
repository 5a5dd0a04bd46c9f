/*
 * Lists every via result as a row with net, location, layers, both layer voltages, current and
 * peak current density, tags the density of any via over its criterion, and sorts by net and
 * density.
 */
using EDP;
using PDNA.Common;
using PDNA.DataModel;
using PDNAnalyzer.Source_Code;
using PDNAnalyzer.Source_Code.Report.HyperlinksHelper;

namespace PDNAnalyzer.WPF.ViewModel.ResultTables
{
    public class ResultTableVias : ResultTable
    {
        public ResultTableVias(SimulatorManager simulator, string tableId) : base(simulator, tableId)
        {
            // The header text is kept in a variable because the sort call at the end refers to the
            // column by this same string.
            var densityText = "Current Density (" + simulator.Settings.Visualisation.GetCurrentDensityUnitString() + ")";
            Header = new Line(new[] { "Net", "X", "Y", "Layer1", "Layer2", "Voltage1 (V)", "Voltage2 (V)", "Current (A)", densityText });
            var xOrigin = simulator.Board.GetState_XOrigin();
            var yOrigin = simulator.Board.GetState_YOrigin();
            foreach (ViaResult via in simulator.SimulateResult.ViasResult)
            {
                // The link point converts the mil location to board coordinates and adds the board
                // origin, while the X and Y cells show the raw mil values; example: LocationX 100
                // links at MilsToCoord(100) plus xOrigin.
                var linkX = EDP.Utils.MilsToCoord(via.LocationX) + xOrigin;
                var linkY = EDP.Utils.MilsToCoord(via.LocationY) + yOrigin;
                var line = AddLine();
                line.AddItems(new Item(via.Net));
                line.AddItems(new Item(via.LocationX.ToString(), new HyperlinkTag(ReportPart.JustLink, new HyperlinkTag.LinkPoint(via, linkX, linkY))));
                line.AddItems(new Item(via.LocationY.ToString()));
                line.AddItems(new Item(via.StartLayer));
                line.AddItems(new Item(via.EndLayer));
                line.AddItems(new Item(StringUtils.DoubleToEngineerString(via.StartLayerVoltage, 4)));
                line.AddItems(new Item(StringUtils.DoubleToEngineerString(via.EndLayerVoltage, 4)));
                line.AddItems(new Item(StringUtils.DoubleToEngineerString(via.Current, 4)));
                // A zero criterion counts as no limit and passes, and a density exactly equal to
                // the criterion also passes.
                var isPass = via.MaxCurrentDensityCriteria == 0 || via.MaxCurrentDensityCriteria >= via.MaxCurrentDensity;
                var maxDensity = simulator.Settings.Visualisation.ConvertCurrentDensityFromSystemToDisplay(via.MaxCurrentDensity);
                if (isPass)
                {
                    line.AddItems(new Item(StringUtils.DoubleToEngineerString(maxDensity, 4)));
                }
                else
                {
                    // A failing via gets a blue color tag on its density cell; the value shown is
                    // the same display-unit figure a passing via gets.
                    line.AddItems(new Item(StringUtils.DoubleToEngineerString(maxDensity, 4), new ColorTag(ColorTag.ColorType.Blue)));
                }
            }

            SortByColumn("Net", false);
            SortByColumn(densityText, true);
        }
    }
}

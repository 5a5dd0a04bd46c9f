/*
 * Builds a four-column table of the worst margin for each check type in one network, taken from
 * the simulator's stored result. Each block gathers candidate results and drops those with no
 * limit for that check. It picks the one with the smallest margin and adds a row with the
 * formatted margin, a pass/fail item and the element's ID or net. Loads, sources, linear VRMs and
 * series elements supply their own margin and pass flag. The non-via density, via current and via
 * density rows compute both here from the conductor settings or the via's own criterion. A block
 * with nothing left adds no row.
 */
using EDP;
using PDNA.Common;
using PDNA.DataModel;
using PDNA.DataModel.ResultDataModel;
using PDNA.DataModel.TwoTerminalElements;
using PDNAnalyzer.Common;
using PDNAnalyzer.Data;
using PDNAnalyzer.Source_Code;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDNAnalyzer.WPF.ViewModel.ResultTables
{
    public class ResultTableNetworkDetailsWorstMargins : ResultTable
    {
        public ResultTableNetworkDetailsWorstMargins(SimulatorManager simulator, NetworkModel network, string tableId) : base(simulator, tableId)
        {
            Header = new Line(new[] { "Margin Type", "Absolute", "Pass/Fail", "ID" });
            var netResult = simulator.SimulateResult.GetNetworkResult(network);
            // Current loads and resistor loads are merged into one LoadResult list so a single
            // minimum is taken across both kinds.
            var loadResults = netResult.GetAllResultsByTypes<CurrentLoadResult>().Cast<LoadResult>().ToList();
            loadResults.AddRange(netResult.GetAllResultsByTypes<ResistorLoadResult>().Cast<LoadResult>().ToList());
            // Loads whose minimum and maximum voltage limits are both zero have no voltage check
            // and are left out; the lowest MarginVoltage of the rest is picked, and the null test
            // below covers the case where none remain.
            var minLoadResult = loadResults.Where(x => x.GetMinVoltage() != 0 || x.GetMaxVoltage() != 0).MinimumOrDefault(r => r.MarginVoltage);
            if (minLoadResult != null)
            {
                var isPass = minLoadResult.IsPassCritieria();
                AddObjectsLine("Load Voltage (V)", StringUtils.DoubleToEngineerString(minLoadResult.MarginVoltage, DefaultSignificantCount), GetCommonPassFailItem(isPass), new Item(minLoadResult.ID));
            }
            var sourceResults = netResult.GetAllResultsByTypes<SourceResult>();
            // Sources feed two separate rows, one for total current and one for pin current, each
            // filtered on its own limit, so a source with only a pin limit appears only in the pin
            // row.
            var minSourceResult = sourceResults.Where(x => x.GetMaxCurrentCriteria() != 0).MinimumOrDefault(r => r.CurrentMargin);
            if (minSourceResult != null)
            {
                var isPass = minSourceResult.IsPassMaxCurrentCriteria();
                AddObjectsLine("Voltage Source Current (A)", StringUtils.DoubleToEngineerString(minSourceResult.CurrentMargin, DefaultSignificantCount), GetCommonPassFailItem(isPass), new Item(minSourceResult.ID));
            }
            var minSourceResultPin = sourceResults.Where(x => x.GetMaxPinCurrentCriteria() != 0).MinimumOrDefault(r => r.PinCurrentMargin);
            if (minSourceResultPin != null)
            {
                var isPass = minSourceResultPin.IsPassMaxPinCurrentCriteria();
                AddObjectsLine("Voltage Source Pin Current (A)", StringUtils.DoubleToEngineerString(minSourceResultPin.PinCurrentMargin, DefaultSignificantCount), GetCommonPassFailItem(isPass), new Item(minSourceResultPin.ID));
            }
            var minVrmResult = netResult.GetAllResultsByTypes<LinearVRMSourceResult>().Where(x => x.MaxPowerDissipationCriteria != 0).MinimumOrDefault(r => r.PowerMargin);
            if (minVrmResult != null)
            {
                var isPass = minVrmResult.IsPassPowerDissipationCriteria();
                AddObjectsLine("Linear VRM Power Dissipation (W)", StringUtils.DoubleToEngineerString(minVrmResult.PowerMargin, DefaultSignificantCount), GetCommonPassFailItem(isPass), minVrmResult.ID);
            }
            var minSeriesResult = netResult.GetAllResultsByTypes<SeriesElementResult>().Where(x => x.GetMaxCurrentCriteria() != 0).MinimumOrDefault(r => r.CurrentMargin);
            if (minSeriesResult != null)
            {
                var isPass = minSeriesResult.IsPassCritieria();
                AddObjectsLine(new Item("Series Element Current (A)"), StringUtils.DoubleToEngineerString(minSeriesResult.CurrentMargin, DefaultSignificantCount), GetCommonPassFailItem(isPass), minSeriesResult.ID);
            }
            // The limit is chosen per element by whether its layer is internal, and an element
            // with a zero limit is keyed as double.MaxValue so it ranks after any element that has
            // one; example: internal limit 10 and peak density 8 give a key of 2.
            var minJsonResult = simulator.SimulateResult.JsonResult.GetAllChildrenByNetwork(network, true, false).MinimumOrDefault(jrch =>
            {
                var max = jrch.IsInternalLayer(simulator) ? simulator.Settings.Conductors.InternalLayersMaxCurrentDensity : simulator.Settings.Conductors.SurfaceLayersMaxCurrentDensity;
                if (max != 0)
                {
                    return max - jrch.CurrentDensityBounds.Max;
                }
                return double.MaxValue;
            });
            if (minJsonResult != null)
            {
                var max = minJsonResult.IsInternalLayer(simulator) ? simulator.Settings.Conductors.InternalLayersMaxCurrentDensity : simulator.Settings.Conductors.SurfaceLayersMaxCurrentDensity;
                // The limit is looked up again for the chosen element; if no element had a limit,
                // a MaxValue entry was chosen and this test drops the row.
                if (max > 1E-12)
                {
                    var marg = max - minJsonResult.CurrentDensityBounds.Max;
                    var isPass = marg >= 0;
                    // The margin is in system units and is converted for display to match the unit
                    // string in the label; the last column shows the net rather than an element
                    // ID.
                    AddObjectsLine(new Item("Non-Via Current Density (" + simulator.Settings.Visualisation.GetCurrentDensityUnitString() + ")"), new Item(StringUtils.DoubleToEngineerString(simulator.Settings.Visualisation.ConvertCurrentDensityFromSystemToDisplay(marg), DefaultSignificantCount)), GetCommonPassFailItem(isPass), new Item(minJsonResult.Net));
                }
            }
            // Each via's limit comes from the drill settings for its size in mils, and a via with
            // no limit ranks last; example: limit 1.5 A and current 2 A give a key of -0.5, which
            // ranks ahead of any positive margin.
            var minViaResult = simulator.SimulateResult.FindViaResultsForNetwork(network).MinimumOrDefault(via =>
            {
                var viaSize = EDP.Utils.CoordToMils(via.ViaSize);
                var maxAvailCur = simulator.Settings.Conductors.DrillMaxCurrentSettings.GetMaxAvailCurrentForDrill(viaSize);
                if (maxAvailCur != 0)
                {
                    return maxAvailCur - via.Current;
                }
                return double.MaxValue;
            });
            if (minViaResult != null)
            {
                var viaSizeMils = EDP.Utils.CoordToMils(minViaResult.ViaSize);
                var maxAvailCurrent = simulator.Settings.Conductors.DrillMaxCurrentSettings.GetMaxAvailCurrentForDrill(viaSizeMils);
                if (maxAvailCurrent > 1E-12)
                {
                    var marg = maxAvailCurrent - minViaResult.Current;

                    // A margin of exactly zero counts as a pass.
                    var isPass = marg >= 0;

                    AddObjectsLine(new Item("Via Current (A)"), new Item(StringUtils.DoubleToEngineerString(marg, DefaultSignificantCount)), GetCommonPassFailItem(isPass), new Item(minViaResult.Net));
                }
            }
            // Ranking and the reported margin both use each via's own density criterion.
            var minViaDensityResult = simulator.SimulateResult.FindViaResultsForNetwork(network).MinimumOrDefault(via => via.MaxCurrentDensityCriteria == 0 ? double.MaxValue : via.MaxCurrentDensityCriteria - via.MaxCurrentDensity);
            // A criterion at or near zero here means no via in the network has one, since any via
            // with a criterion would have ranked ahead of the MaxValue entries; the row is then
            // skipped.
            if (minViaDensityResult != null && Math.Abs(minViaDensityResult.MaxCurrentDensityCriteria) > 1E-12)
            {
                var max = minViaDensityResult.MaxCurrentDensityCriteria;
                var current = minViaDensityResult.MaxCurrentDensity;
                var marg = max - current;
                var isPass = marg >= 0;
                AddObjectsLine(new Item("Via Current Density (" + simulator.Settings.Visualisation.GetCurrentDensityUnitString() + ")"), new Item(StringUtils.DoubleToEngineerString(simulator.Settings.Visualisation.ConvertCurrentDensityFromSystemToDisplay(marg), DefaultSignificantCount)), GetCommonPassFailItem(isPass), new Item(minViaDensityResult.Net));
            }
        }
    }
}

/*
 * Builds the same per-network worst-margin table as the absolute version, but ranks and reports
 * each check by its margin relative to its limit. Results without a limit are filtered out or
 * keyed as double.MaxValue, and the smallest relative margin is chosen. Its value goes through
 * PrepareMarginInPercent and is added with a pass/fail item and an ID or net. Because the ranking
 * is relative, the chosen element can differ from the absolute table. A via with a 1 A limit
 * carrying 0.5 A has ratio 0.5, while one with a 10 A limit carrying 9 A has ratio 0.1. The second
 * is worst here, though its 1 A absolute margin is larger.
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
    public class ResultTableNetworkDetailsWorstPercentsMargins : ResultTable
    {
        public ResultTableNetworkDetailsWorstPercentsMargins(SimulatorManager simulator, NetworkModel network, string tableId) : base(simulator, tableId)
        {
            Header = new Line(new[] { "Margin Type (%)", "Percent", "Pass/Fail", "ID" });
            var netResult = simulator.SimulateResult.GetNetworkResult(network);
            var loadResults = netResult.GetAllResultsByTypes<CurrentLoadResult>().Cast<LoadResult>().ToList();
            loadResults.AddRange(netResult.GetAllResultsByTypes<ResistorLoadResult>().Cast<LoadResult>().ToList());
            // Ranking uses the load's own percent margin property, while the pass flag comes from
            // the result object's criteria check, not from the sign of that value.
            var minLoadResult = loadResults.Where(x => x.GetMinVoltage() != 0 || x.GetMaxVoltage() != 0).MinimumOrDefault(r => r.MarginVolatageInPercent);
            if (minLoadResult != null)
            {
                var isPass = minLoadResult.IsPassCritieria();
                AddObjectsLine("Load Voltage", PrepareMarginInPercent(minLoadResult.MarginVolatageInPercent), GetCommonPassFailItem(isPass), new Item(minLoadResult.ID));
            }
            var sourceResults = netResult.GetAllResultsByTypes<SourceResult>();
            // Current and pin current are ranked separately, each over only the sources that have
            // that particular limit.
            var minSourceResult = sourceResults.Where(x => x.GetMaxCurrentCriteria() != 0).MinimumOrDefault(r => r.CurrentMarginInPercent);
            if (minSourceResult != null)
            {
                var isPass = minSourceResult.IsPassMaxCurrentCriteria();
                AddObjectsLine("Voltage Source Current", PrepareMarginInPercent(minSourceResult.CurrentMarginInPercent), GetCommonPassFailItem(isPass), new Item(minSourceResult.ID));
            }
            var minSourceResultPin = sourceResults.Where(x => x.GetMaxPinCurrentCriteria() != 0).MinimumOrDefault(r => r.PinCurrentMarginInPercent);
            if (minSourceResultPin != null)
            {
                var isPass = minSourceResultPin.IsPassMaxPinCurrentCriteria();
                AddObjectsLine("Voltage Source Pin Current", PrepareMarginInPercent(minSourceResultPin.PinCurrentMarginInPercent), GetCommonPassFailItem(isPass), new Item(minSourceResultPin.ID));
            }
            var minVrmResult = netResult.GetAllResultsByTypes<LinearVRMSourceResult>().Where(x => x.MaxPowerDissipationCriteria != 0).MinimumOrDefault(r => r.PowerMarginInPercent);
            if (minVrmResult != null)
            {
                var isPass = minVrmResult.IsPassPowerDissipationCriteria();
                AddObjectsLine("Linear VRM Power Dissipation", PrepareMarginInPercent(minVrmResult.PowerMarginInPercent), GetCommonPassFailItem(isPass), minVrmResult.ID);
            }
            var minSeriesResult = netResult.GetAllResultsByTypes<SeriesElementResult>().Where(x => x.GetMaxCurrentCriteria() != 0).MinimumOrDefault(r => r.CurrentMarginInPercent);
            if (minSeriesResult != null)
            {
                var isPass = minSeriesResult.IsPassCritieria();
                AddObjectsLine(new Item("Series Element Current"), PrepareMarginInPercent(minSeriesResult.CurrentMarginInPercent), GetCommonPassFailItem(isPass), minSeriesResult.ID);
            }
            var minJsonResult = simulator.SimulateResult.JsonResult.GetAllChildrenByNetwork(network, true, false).MinimumOrDefault(jrch =>
            {
                // The key is the margin divided by the layer's limit; a zero limit returns
                // double.MaxValue before the division, so no division by zero occurs.
                var max = jrch.IsInternalLayer(simulator) ? simulator.Settings.Conductors.InternalLayersMaxCurrentDensity : simulator.Settings.Conductors.SurfaceLayersMaxCurrentDensity;
                if (max == 0)
                {
                    return double.MaxValue;
                }
                return (max - jrch.CurrentDensityBounds.Max) / max;
            });
            if (minJsonResult != null)
            {
                var max = minJsonResult.IsInternalLayer(simulator) ? simulator.Settings.Conductors.InternalLayersMaxCurrentDensity : simulator.Settings.Conductors.SurfaceLayersMaxCurrentDensity;
                // Checking the chosen element's limit again drops the row when every element was
                // keyed as MaxValue because none had a limit.
                if (max > 1E-12)
                {
                    var marg = max - minJsonResult.CurrentDensityBounds.Max;
                    var isPass = marg >= 0;
                    // The ratio has no unit, so unlike the absolute table it gets no display
                    // conversion or unit label; example: limit 10 and peak 12 give -0.2 and a
                    // fail.
                    var percentage = marg / max;
                    AddObjectsLine(new Item("Non-Via Current Density"), new Item(PrepareMarginInPercent(percentage)), GetCommonPassFailItem(isPass), new Item(minJsonResult.Net));
                }
            }
            var minViaResult = simulator.SimulateResult.FindViaResultsForNetwork(network).MinimumOrDefault(via =>
            {
                // Via current ratios use the drill-settings limit for the via's size in mils;
                // example: limit 2 A and current 1.5 A give 0.25.
                var viaSize = EDP.Utils.CoordToMils(via.ViaSize);
                var maxAvailCur = simulator.Settings.Conductors.DrillMaxCurrentSettings.GetMaxAvailCurrentForDrill(viaSize);
                if (maxAvailCur == 0)
                {
                    return double.MaxValue;
                }
                return (maxAvailCur - via.Current) / maxAvailCur;
            });
            if (minViaResult != null)
            {
                var viaSizeMils = EDP.Utils.CoordToMils(minViaResult.ViaSize);
                var maxAvailCurrent = simulator.Settings.Conductors.DrillMaxCurrentSettings.GetMaxAvailCurrentForDrill(viaSizeMils);
                if (maxAvailCurrent > 1E-12)
                {
                    var criteria = maxAvailCurrent - minViaResult.Current;
                    var isPass = criteria >= 0;
                    var percentage = criteria / maxAvailCurrent;
                    AddObjectsLine(new Item("Via Current"), new Item(PrepareMarginInPercent(percentage)), GetCommonPassFailItem(isPass), new Item(minViaResult.Net));
                }
            }
            // Ranking and the row below both use each via's own density criterion.
            var minViaDensityResult = simulator.SimulateResult.FindViaResultsForNetwork(network).MinimumOrDefault(via =>
            {
                // The difference is computed before the zero test but is divided only when the
                // criterion is nonzero.
                var dif = via.MaxCurrentDensityCriteria - via.MaxCurrentDensity;
                if (via.MaxCurrentDensityCriteria != 0)
                {
                    return dif / via.MaxCurrentDensityCriteria;
                }
                return double.MaxValue;
            });

            // The row is skipped when the chosen via's criterion is about zero, which means no via
            // has one.
            if (minViaDensityResult != null && Math.Abs(minViaDensityResult.MaxCurrentDensityCriteria) > 1E-12)
            {
                var max = minViaDensityResult.MaxCurrentDensityCriteria;
                var current = minViaDensityResult.MaxCurrentDensity;
                var criteria = max - current;
                var isPass = criteria >= 0;
                // The test above keeps the criterion away from zero for this division.
                var percentage = criteria / max;
                AddObjectsLine(new Item("Via Current Density"), new Item(PrepareMarginInPercent(percentage)), GetCommonPassFailItem(isPass), new Item(minViaDensityResult.Net));
            }
        }
    }
}

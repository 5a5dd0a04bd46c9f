/*
 * Builds a system-wide table of the worst margin for each check type, taken across every network
 * of a simulation result. Each block gathers candidate results, skips entries whose limit is zero,
 * and picks the one with the lowest margin using MinimumOrDefault. It then adds a row with the
 * margin, pass/fail, the owning network(s) as links, and an ID. Load, source, VRM and
 * series-element margins come from the result objects. Conductor and via margins are computed here
 * as (limit − value) / limit. A check with no candidate adds no row, so the table can have fewer
 * rows than check types.
 */
using System.Collections.Generic;
using System.Linq;
using PDNA.DataModel;
using PDNA.DataModel.ResultDataModel;
using PDNAnalyzer.Data;
using PDNAnalyzer.Source_Code;
using PDNAnalyzer.Source_Code.Report;
using PDNAnalyzer.Common;
using EDP;
using System;

namespace PDNAnalyzer.WPF.ViewModel.ResultTables
{
    /// <summary>
    /// All work happens in the constructor, so the table is complete once it is built.
    /// </summary>
    public class ResultTableSystemLevelWorstPercentsMargins : ResultTable
    {
        public ResultTableSystemLevelWorstPercentsMargins(SimulatorManager simulator, string tableId) : base(simulator, tableId)
        {
            // The header has five columns, and every AddObjectsLine call below passes five values
            // in this same order.
            Header = new Line("Margin Type (%)", "Percent", "Pass/Fail", "Network", "ID");

            // Current loads and resistor loads go into one LoadResult list, so a single worst load
            // is chosen across both kinds and all networks.
            var allLoadResults = new List<LoadResult>();
            foreach (NetworkResult net in simulator.SimulateResult.GetNetworkResults())
            {
                allLoadResults.AddRange(net.GetAllResultsByTypes<CurrentLoadResult>().Cast<LoadResult>().ToList());
                allLoadResults.AddRange(net.GetAllResultsByTypes<ResistorLoadResult>().Cast<LoadResult>().ToList());
            }

            // Loads whose minimum and maximum voltage are both zero are left out. The lowest
            // MarginVolatageInPercent wins: with margins 12 and −3, the −3 load is reported.
            LoadResult lr = allLoadResults.Where(x => x.GetMinVoltage() != 0 || x.GetMaxVoltage() != 0).MinimumOrDefault(r => r.MarginVolatageInPercent);
            if (lr != null)
            {
                bool lrStatus = lr.IsPassCritieria();
                // The owning network is looked up in the full list of network results so its name
                // can link to that network's details.
                NetworkResult networkRes = lr.GetOwnNetwork(simulator.SimulateResult.GetNetworkResults());
                AddObjectsLine("Load Voltage", PrepareMarginInPercent(lr.MarginVolatageInPercent), GetCommonPassFailItem(lrStatus), 
                    new Item(networkRes.Network.Name, new BoldTag(), new HyperlinkTag(HyperlinksHelper.ReportPart.NetworkDetails_Network, networkRes.Network)),
                    new Item(lr.ID));
            }

            var allSources = new List<SourceResult>();
            foreach (NetworkResult net in simulator.SimulateResult.GetNetworkResults())
            {
                allSources.AddRange(net.GetAllResultsByTypes<SourceResult>());
            }

            // Only sources with a nonzero maximum-current criterion compete, ranked by
            // CurrentMarginInPercent.
            SourceResult sr = allSources.Where(x => x.GetMaxCurrentCriteria() != 0).MinimumOrDefault(r => r.CurrentMarginInPercent);
            if (sr != null)
            {
                bool srStatus = sr.IsPassMaxCurrentCriteria();
                NetworkResult networkRes = sr.GetOwnNetwork(simulator.SimulateResult.GetNetworkResults());
                AddObjectsLine("Voltage Source Current", PrepareMarginInPercent(sr.CurrentMarginInPercent), GetCommonPassFailItem(srStatus),
                    new Item(networkRes.Network.Name, new BoldTag(), new HyperlinkTag(HyperlinksHelper.ReportPart.NetworkDetails_Network, networkRes.Network)),
                    new Item(sr.ID));
            }

            // The same source list is ranked again by pin-current margin, so this row may name a
            // different source than the row above.
            SourceResult srCrt = allSources.Where(x => x.GetMaxPinCurrentCriteria() != 0).MinimumOrDefault(r => r.PinCurrentMarginInPercent);
            if (srCrt != null)
            {
                bool srCrtStatus = srCrt.IsPassMaxPinCurrentCriteria();
                NetworkResult networkRes = srCrt.GetOwnNetwork(simulator.SimulateResult.GetNetworkResults());
                AddObjectsLine("Voltage Source Pin Current", PrepareMarginInPercent(srCrt.PinCurrentMarginInPercent), GetCommonPassFailItem(srCrtStatus),
                    new Item(networkRes.Network.Name, new BoldTag(), new HyperlinkTag(HyperlinksHelper.ReportPart.NetworkDetails_Network, networkRes.Network)),
                    new Item(srCrt.ID));
            }

            var allLinearVRMSources = new List<LinearVRMSourceResult>();
            foreach (NetworkResult net in simulator.SimulateResult.GetNetworkResults())
            {
                allLinearVRMSources.AddRange(net.GetAllResultsByTypes<LinearVRMSourceResult>());
            }
            // VRMs with a zero MaxPowerDissipationCriteria are excluded before the lowest power
            // margin is chosen.
            LinearVRMSourceResult lsrCrtLRes = allLinearVRMSources.Where(x => x.MaxPowerDissipationCriteria != 0).MinimumOrDefault(r => r.PowerMarginInPercent);

            if (lsrCrtLRes != null)
            {
                var pwDissStatus = lsrCrtLRes.IsPassPowerDissipationCriteria();
                NetworkResult networkRes = lsrCrtLRes.GetOwnNetwork(simulator.SimulateResult.GetNetworkResults());
                AddObjectsLine("Linear VRM Power Dissipation", PrepareMarginInPercent(lsrCrtLRes.PowerMarginInPercent), GetCommonPassFailItem(pwDissStatus), 
                    new Item(networkRes.Network.Name, new BoldTag(), new HyperlinkTag(HyperlinksHelper.ReportPart.NetworkDetails_Network, networkRes.Network)),
                    lsrCrtLRes.ID);
            }

            var allSers = new List<SeriesElementResult>();
            foreach (NetworkResult net in simulator.SimulateResult.GetNetworkResults())
            {
                allSers.AddRange(net.GetAllResultsByTypes<SeriesElementResult>());
            }
            // Series elements without a max-current criterion are skipped; pass/fail comes from
            // IsPassCritieria.
            SeriesElementResult serr = allSers.Where(x => x.GetMaxCurrentCriteria() != 0).MinimumOrDefault(r => r.CurrentMarginInPercent);
            if (serr != null)
            {
                bool serStatus = serr.IsPassCritieria();
                NetworkResult networkRes = serr.GetOwnNetwork(simulator.SimulateResult.GetNetworkResults());
                AddObjectsLine(new Item("Series Element Current"), PrepareMarginInPercent(serr.CurrentMarginInPercent), GetCommonPassFailItem(serStatus),
                    new Item(networkRes.Network.Name, new BoldTag(), new HyperlinkTag(HyperlinksHelper.ReportPart.NetworkDetails_Network, networkRes.Network)),
                    serr.ID);
            }

            //  Non-Via Current Density

            var childBoundsMinNonVia = simulator.SimulateResult.JsonResult.GetAllChildren(addContainedLayers:true).MinimumOrDefault(jrch =>
            {
                // Each child of the JSON result, including contained layers, is checked against
                // the internal or surface density limit, depending on which layer it is on.
                bool jrchIsInInternalLayer = jrch.IsInternalLayer(simulator);
                double childCrtBounds = jrchIsInInternalLayer
                    ? simulator.Settings.Conductors.InternalLayersMaxCurrentDensity
                    : simulator.Settings.Conductors.SurfaceLayersMaxCurrentDensity;

                // A zero limit scores double.MaxValue, so children without a limit rank after any
                // child that has one.
                if (childCrtBounds == 0)
                    return double.MaxValue;

                // The score is the fractional margin. A limit of 100 with a peak of 80 gives 0.2;
                // a peak of 120 gives −0.2, which wins over any positive score.
                return (childCrtBounds - jrch.CurrentDensityBounds.Max) / childCrtBounds;
            });
            

            if (childBoundsMinNonVia != null)
            {
                // MinimumOrDefault returns the element, not its score, so the limit is looked up
                // again for the chosen child.
                bool jrchIsInInternalLayer = childBoundsMinNonVia.IsInternalLayer(simulator);

                double childCrtMinBounds = jrchIsInInternalLayer
                    ? simulator.Settings.Conductors.InternalLayersMaxCurrentDensity
                    : simulator.Settings.Conductors.SurfaceLayersMaxCurrentDensity;
                // If every child scored double.MaxValue, the chosen one has a zero limit, and this
                // guard drops the row instead of dividing by zero.
                if (childCrtMinBounds > 1e-12)
                {
                    double childMaxDens = childBoundsMinNonVia.CurrentDensityBounds.Max;
                    double minDiff = childCrtMinBounds - childMaxDens;
                    bool minDiffState = minDiff >= 0;

                    var nets = new Cell();
                    // One net can map to several networks; all of them are listed as links in a
                    // single cell.
                    foreach (NetworkModel network in simulator.GetNetworksByNet(childBoundsMinNonVia.Net))
                    {
                        nets.AddItem(new Item(network.Name, new BoldTag(),
                            new HyperlinkTag(
                                HyperlinksHelper.ReportPart.NetworkDetails_Network,
                                network)));
                    }

                    // This is the same fraction used for ranking, so the row shows the margin that
                    // made this child the worst.
                    double percentMinDiff = minDiff / childCrtMinBounds;
                    AddObjectsLine(new Item("Non-Via Current Density"), new Item(PrepareMarginInPercent(percentMinDiff)), GetCommonPassFailItem(minDiffState), nets,
                          new Item(childBoundsMinNonVia.Net));
                }
            }



            

            ViaResult viaMinDelta = simulator.SimulateResult.ViasResult.MinimumOrDefault(via =>
            {
                // The via size is converted from coordinates to mils, because the drill table's
                // maximum current is looked up by diameter in mils.
                double ViaOriginDiameter = Utils.CoordToMils(via.ViaSize);
                double maxCur = simulator.Settings.Conductors.DrillMaxCurrentSettings.GetMaxAvailCurrentForDrill(ViaOriginDiameter);
                // A zero current limit for this diameter ranks the via last.
                if (maxCur == 0)
                    return double.MaxValue;

                // Example: a limit of 2 with a via current of 1.5 scores 0.25; a current of 2.5
                // scores −0.25 and fails.
                return (maxCur - via.Current)/maxCur;
            });

            if (viaMinDelta != null)
            {
                double ViaOriginDiameter = Utils.CoordToMils( viaMinDelta.ViaSize);
                double drillAvailCurrent = simulator.Settings.Conductors.DrillMaxCurrentSettings.GetMaxAvailCurrentForDrill(ViaOriginDiameter);

                // This skips the row when the chosen via has no usable limit, which happens only
                // when no via had a nonzero limit.
                if (drillAvailCurrent > 1e-12)
                {
                    // Pass requires the current to be at or below the limit, so a margin of
                    // exactly zero passes.
                    double afterDelta = drillAvailCurrent - viaMinDelta.Current;
                    bool afterDeltaState = afterDelta >= 0;

                    var nets = new Cell();
                    foreach (NetworkModel network in simulator.GetNetworksByNet(viaMinDelta.Net))
                    {
                        nets.AddItem(new Item(network.Name, new BoldTag(),
                            new HyperlinkTag(
                                HyperlinksHelper.ReportPart.NetworkDetails_Network,
                                network)));
                    }

                    double percentDelta = afterDelta / drillAvailCurrent;
                    AddObjectsLine(new Item("Via Current"), new Item(PrepareMarginInPercent(percentDelta)), GetCommonPassFailItem(afterDeltaState), nets,
                        new Item(viaMinDelta.Net));
                }
            }


            //  Via Current Density

            ViaResult viaMaxDensMin = simulator.SimulateResult.ViasResult.MinimumOrDefault(via => via.MaxCurrentDensityCriteria != 0 ? (via.MaxCurrentDensityCriteria - via.MaxCurrentDensity) / via.MaxCurrentDensityCriteria : double.MaxValue);
            // The preceding selection scores each via by density margin against its own
            // MaxCurrentDensityCriteria, and a zero criterion scores MaxValue. This check drops
            // the row when even the winning via has no criterion.
            if (viaMaxDensMin != null && Math.Abs(viaMaxDensMin.MaxCurrentDensityCriteria) > 1e-12)
            {
                double crt = viaMaxDensMin.MaxCurrentDensityCriteria;
                double val = viaMaxDensMin.MaxCurrentDensity;
                double diff = crt - val;
                bool state = diff >= 0;

                Cell nets = new Cell();
                foreach (NetworkModel network in simulator.GetNetworksByNet(viaMaxDensMin.Net))
                {
                    nets.AddItem(new Item(network.Name, new BoldTag(), new HyperlinkTag(HyperlinksHelper.ReportPart.NetworkDetails_Network, network)));
                }

                double percentDeltaCr = Math.Abs(crt) <= 1e-12 ? 0 : diff / crt;
                // Example: a criterion of 50 with a density of 40 gives a margin of 0.2 and
                // passes; a density of 60 gives −0.2 and fails.
                AddObjectsLine(new Item("Via Current Density"), new Item(PrepareMarginInPercent(percentDeltaCr)), GetCommonPassFailItem(state), nets, new Item(viaMaxDensMin.Net));
            }
        }
    }
}

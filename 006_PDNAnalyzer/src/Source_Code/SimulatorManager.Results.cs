// The result side of one board's simulation: the mesh and CSV results, their display on the board
// and the result panel's state.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PDNAnalyzer.Common;
using PDNAnalyzer.Data;

namespace PDNAnalyzer.Source_Code
{
    public partial class SimulatorManager
    {
        private bool isVoltageResult = true;
        private CurrentDensityUnit currentDensityUnit = CurrentDensityUnit.APerM2;
        private bool useManualScaleValue = false;
        private double minScaleValue = 0;
        private double maxScaleValue = 0;
        private readonly List<string> resultNets = new List<string>();
        private readonly List<string> filteredResultNets = new List<string>();
        private readonly List<string> resultLayers = new List<string>();
        private readonly List<string> filteredResultLayers = new List<string>();
        public event EventHandler MeshResultLoaded;
        /// <summary>Raised when a CSV result has been read into the source and load models.</summary>
        public event EventHandler CsvResultLoaded;

        /// <summary>The loaded mesh result; null before a mesh is loaded.</summary>
        private JsonResult meshResult;
        /// <summary>How the shown meshes were built; the fly-to position lives here too.</summary>
        private JsonMeshConverter.Settings meshSettings = new JsonMeshConverter.Settings(0, 0, JsonMeshConverter.MeshKind.Voltage);
        /// <summary>The unit before the last filter, from which GetCurrentDensityUnitValue converts.</summary>
        private CurrentDensityUnit previousDensityUnit = CurrentDensityUnit.APerM2;
        private List<LayerInfo> layersInfo;
        /// <summary>The board's view before the PDN view first changed it; null when unchanged.</summary>
        private Tuple<bool, Rectangle> savedView;

        /// <summary>The loaded mesh's pieces; none before a mesh is loaded.</summary>
        private IList<Child> MeshChildren
        {
            get { return meshResult == null || meshResult.Children == null ? new List<Child>() : meshResult.Children; }
        }

        /// <summary>Net and designator names the export corrected, original to corrected, as the solver saw them.</summary>
        public Dictionary<string, string> CorrectTextMap { get; private set; } = new Dictionary<string, string>();

        public bool IsVoltageResult() { return isVoltageResult; }
        public CurrentDensityUnit GetCurrentDencityResultUnit() { return currentDensityUnit; }
        public bool GetIsUseManualScaleValue() { return useManualScaleValue; }
        public double GetMinScaleValue() { return minScaleValue; }
        public double GetMaxScaleValue() { return maxScaleValue; }
        public IEnumerable<string> GetSimulatorResultNets() { return resultNets; }
        public IEnumerable<string> GetFilteredResultNets() { return filteredResultNets; }
        public IEnumerable<string> GetSimulatorResultLayers() { return resultLayers; }
        public IEnumerable<string> GetFilteredResultLayers() { return filteredResultLayers; }

        /// <summary>
        /// Reads the solver's mesh file, lists its nets and layers all shown, and draws it as voltage
        /// or current density with the scale as it is set.
        /// </summary>
        public void LoadMeshFromFile(string meshFile, bool isVoltage)
        {
            LoadNameMaps();
            try
            {
                meshResult = JsonResult.LoadFromFile(meshFile);
            }
            catch (Exception e) when (e is System.IO.IOException || e is Newtonsoft.Json.JsonException || e is UnauthorizedAccessException)
            {
                DXP.Utils.ShowError("Cannot load the mesh file " + meshFile + ": " + e.Message, "");
                return;
            }

            IList<Child> children = MeshChildren;
            resultNets.Clear();
            resultNets.AddRange(children.Select(c => c.Net).Where(n => !string.IsNullOrEmpty(n)).Distinct());
            resultLayers.Clear();
            resultLayers.AddRange(children.Select(c => c.Layer).Where(l => !string.IsNullOrEmpty(l)).Distinct(StringComparer.OrdinalIgnoreCase));

            FilterMeshResult(resultNets.ToList(), resultLayers.ToList(), isVoltage, useManualScaleValue, minScaleValue, maxScaleValue, currentDensityUnit);
            MeshResultLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the solver's voltage/current CSV into the results of the source and load models:
        /// each model takes the rows of its device (named as the export corrected it), a source the
        /// total and the largest pin current, a load the lowest voltage.
        /// </summary>
        public void LoadCSVFile(string csvFile)
        {
            LoadNameMaps();
            var csvResult = new CsvResult();
            csvResult.LoadFromFile(csvFile);
            foreach (CompPinModel model in SourceCompModels.Concat(LoadCompModels))
            {
                string name = GetCorrectedString(model.VirtualCompName);
                VoltCurrentItem item = csvResult.VoltCurrentResults.FirstOrDefault(i => i.GetCompName().Equals(name, StringComparison.OrdinalIgnoreCase));
                if (item == null)
                {
                    continue;
                }

                model.ResultData.SetData(item);
                if (item.IsPowerSupply())
                {
                    model.ResultData.Current = csvResult.GetPowerTotalCurrent(name);
                    model.ResultData.PinMaxCurrent = csvResult.GetPowerMaxCurrent(name);
                }
                else
                {
                    model.ResultData.Voltage = csvResult.GetLoadMinVoltage(name);
                }
            }

            CsvResultLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The original name of a corrected one; a name never corrected is its own.</summary>
        public string GetOriginalString(string text)
        {
            foreach (var pair in CorrectTextMap)
            {
                if (pair.Value == text)
                {
                    return pair.Key;
                }
            }

            return text;
        }

        /// <summary>The corrected name of an original one; a name never corrected is its own.</summary>
        public string GetCorrectedString(string text)
        {
            string corrected;
            return text != null && CorrectTextMap.TryGetValue(text, out corrected) ? corrected : text;
        }

        /// <summary>The board's name of a layer named as in the ODB++ export (any case).</summary>
        public string GetLayerName(string odbLayerName)
        {
            LayerInfo layer = GetLayersInfo().FirstOrDefault(l => l.OdbName.Equals(odbLayerName, StringComparison.OrdinalIgnoreCase));
            return layer == null ? odbLayerName : layer.LayerName;
        }

        public string GetODBLayerName(string layerName)
        {
            LayerInfo layer = GetLayersInfo().FirstOrDefault(l => l.LayerName == layerName);
            return layer == null ? layerName : layer.OdbName;
        }

        /// <summary>
        /// The copper and dielectric layers of the board, top to bottom, in metres: Z is the depth of
        /// the layer's top under the board's top. In the ODB++ export the outer signal layers are "top"
        /// and "bottom", the others their names in lower case with '_' for all but letters and digits.
        /// </summary>
        private List<LayerInfo> GetLayersInfo()
        {
            if (layersInfo != null)
            {
                return layersInfo;
            }

            const double MetresPerCoord = 0.0254 / 1e7;
            layersInfo = new List<LayerInfo>();
            double z = 0;
            PCB.IPCB_LayerObjectIterator iterator = Board.GetState_LayerStack().Iterator();
            for (bool ok = iterator.First(); ok; ok = iterator.Next())
            {
                PCB.IPCB_LayerObject layer = iterator.LayerObject();
                var electrical = layer as PCB.IPCB_ElectricalLayer;
                var dielectric = layer as PCB.IPCB_DielectricLayer;
                if (electrical == null && (dielectric == null || iterator.Layer().ID < PCB.V7_LayerBase.DielectricBase))
                {
                    continue;
                }

                PCB.TV6_Layer id = PCB.IPCB_LayerObjectHelper.V6_LayerID(layer);
                var info = new LayerInfo
                {
                    LayerName = layer.GetState_LayerName(),
                    Z = z,
                    Z2D = 0,
                    Thickness = (electrical != null ? electrical.GetState_CopperThickness() : dielectric.GetState_DielectricHeight()) * MetresPerCoord,
                    OdbName = electrical == null ? "" : id == PCB.TV6_Layer.eTopLayer ? "top" : id == PCB.TV6_Layer.eBottomLayer ? "bottom"
                        : new string(layer.GetState_LayerName().ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray()),
                };
                z += info.Thickness;
                layersInfo.Add(info);
            }

            return layersInfo;
        }

        /// <summary>
        /// A current density in the unit before the last filter, in the unit now set: e.g. 2 A/mm^2
        /// gives 2e6 once the unit changes to A/m^2.
        /// </summary>
        public double GetCurrentDensityUnitValue(double value)
        {
            return JsonMeshConverter.Settings.GetCurrentDensityValue(
                JsonMeshConverter.Settings.GetJSONCurrentDensityValue(value, previousDensityUnit), currentDensityUnit);
        }

        private JsonMeshConverter.MeshKind MeshKind
        {
            get { return isVoltageResult ? JsonMeshConverter.MeshKind.Voltage : JsonMeshConverter.MeshKind.CurrentDensity; }
        }

        private static IList<double> ValuesOf(Child child, JsonMeshConverter.MeshKind kind)
        {
            return kind == JsonMeshConverter.MeshKind.Voltage ? child.Voltage : child.CurrentDensity;
        }

        /// <summary>A piece is shown when its net and layer are checked and it has values of the kind shown.</summary>
        private bool IsShown(Child child)
        {
            IList<double> values = ValuesOf(child, MeshKind);
            return filteredResultNets.Contains(child.Net) && filteredResultLayers.Contains(child.Layer, StringComparer.OrdinalIgnoreCase)
                && values != null && values.Count > 0 && child.Vertices != null && child.Patches != null;
        }

        /// <summary>A value of the kind shown, from the file's unit (V, A/m^2) to the unit shown.</summary>
        private double ToShownUnit(double value)
        {
            return isVoltageResult ? value : JsonMeshConverter.Settings.GetCurrentDensityValue(value, currentDensityUnit);
        }

        /// <summary>
        /// Shows the pieces of the checked nets and layers as voltage or current density, coloured
        /// over the manual range (in the unit shown) or over the shown values' own range, with the
        /// colour legend under them. Nets and layers are the corrected and ODB++ names (any case).
        /// </summary>
        public void FilterMeshResult(IEnumerable<string> nets, IEnumerable<string> layers, bool isVoltage, bool useManualScale,
            double minValue, double maxValue, CurrentDensityUnit unit)
        {
            List<string> netList = nets.ToList(), layerList = layers.ToList();
            List<string> shownNets = resultNets.Where(n => netList.Contains(n)).ToList();
            List<string> shownLayers = resultLayers.Where(l => layerList.Contains(l, StringComparer.OrdinalIgnoreCase)).ToList();
            filteredResultNets.Clear();
            filteredResultNets.AddRange(shownNets);
            filteredResultLayers.Clear();
            filteredResultLayers.AddRange(shownLayers);
            isVoltageResult = isVoltage;
            useManualScaleValue = useManualScale;
            previousDensityUnit = currentDensityUnit;
            currentDensityUnit = unit;

            List<Child> shown = MeshChildren.Where(IsShown).ToList();
            double min, max;
            if (useManualScale)
            {
                min = isVoltage ? minValue : JsonMeshConverter.Settings.GetJSONCurrentDensityValue(minValue, unit);
                max = isVoltage ? maxValue : JsonMeshConverter.Settings.GetJSONCurrentDensityValue(maxValue, unit);
            }
            else
            {
                List<double> values = shown.SelectMany(c => ValuesOf(c, MeshKind)).ToList();
                min = values.Count == 0 ? 0 : values.Min();
                max = values.Count == 0 ? 0 : values.Max();
            }

            minScaleValue = ToShownUnit(min);
            maxScaleValue = ToShownUnit(max);

            // The solver's vertices are in the board's mils, as the host's ODB++ export writes them: no offset.
            List<IList<double>> vertices = shown.SelectMany(c => c.Vertices).Where(v => v.Count == 3).ToList();
            meshSettings = new JsonMeshConverter.Settings(min, max, MeshKind)
            {
                FilterNets = shownNets,
                FilterLayers = shownLayers,
                LayersInfo = GetLayersInfo(),
                UseManualScaleValue = useManualScale,
                CurrentDensityUnit = unit,
                Is3DDisplayMode = Board.GetState_View3D(),
                MinX = vertices.Count == 0 ? 0 : vertices.Min(v => v[0]),
                MaxX = vertices.Count == 0 ? 0 : vertices.Max(v => v[0]),
                MinY = vertices.Count == 0 ? 0 : vertices.Min(v => v[1]),
                MaxY = vertices.Count == 0 ? 0 : vertices.Max(v => v[1]),
            };

            Board.Mesh_Clear();
            foreach (Child child in shown)
            {
                Board.Mesh_Add(JsonMeshConverter.ToPcbMeshString(child, meshSettings));
            }

            if (shown.Count > 0)
            {
                Board.Mesh_Add(JsonMeshConverter.ToJsonColorLegendString(meshSettings));
            }
        }

        /// <summary>Takes the meshes off the board; the result stays loaded to be shown again.</summary>
        public void ClearMeshDisplay()
        {
            Board.Mesh_Clear();
        }

        private void SaveView()
        {
            if (savedView == null)
            {
                savedView = Tuple.Create(Board.GetState_View3D(), Board.GetState_ViewArea());
            }
        }

        /// <summary>True sets the board's view to 2D, false to 3D.</summary>
        public void SetPDNView(bool is2D)
        {
            SaveView();
            Board.SetState_View3D(!is2D);
        }

        /// <summary>Whether the meshes shown were built for the 3D view.</summary>
        public bool IsMeshIn3DMode()
        {
            return meshSettings.Is3DDisplayMode;
        }

        /// <summary>Puts back the view the board had before the PDN view changed it.</summary>
        public void RestoreViewConfig()
        {
            if (savedView != null)
            {
                Board.SetState_View3D(savedView.Item1);
                Board.SetState_ViewArea(savedView.Item2);
                savedView = null;
            }
        }

        /// <summary>
        /// Zooms to the next shown vertex, after the last one zoomed to, whose current density is
        /// above the threshold (in the unit shown), going round to the first.
        /// </summary>
        public void ZoomToNextCurrentDencity(double threshold)
        {
            IList<Child> children = isVoltageResult ? new List<Child>() : MeshChildren;
            meshSettings.CurrentDensityThreshold = JsonMeshConverter.Settings.GetJSONCurrentDensityValue(threshold, currentDensityUnit);
            int start = Math.Max(meshSettings.CurrentChildIndex, 0);
            for (int k = 0; children.Count > 0 && k <= children.Count; k++)
            {
                int i = (start + k) % children.Count;
                if (!IsShown(children[i]))
                {
                    continue;
                }

                IList<double> values = children[i].CurrentDensity;
                for (int j = k == 0 ? meshSettings.CurrentMaxIndex + 1 : 0; j < values.Count && j < children[i].Vertices.Count; j++)
                {
                    if (values[j] > meshSettings.CurrentDensityThreshold && children[i].Vertices[j].Count == 3)
                    {
                        meshSettings.CurrentChildIndex = i;
                        meshSettings.CurrentMaxIndex = j;
                        const double HalfSizeMil = 50;
                        int left = JsonMeshConverter.ConvertMilToCoord(children[i].Vertices[j][0] + meshSettings.XOffset - HalfSizeMil);
                        int bottom = JsonMeshConverter.ConvertMilToCoord(children[i].Vertices[j][1] + meshSettings.YOffset - HalfSizeMil);
                        int size = JsonMeshConverter.ConvertMilToCoord(2 * HalfSizeMil);
                        SaveView();
                        Board.SetState_ViewArea(new Rectangle(left, bottom, size, size));
                        return;
                    }
                }
            }

            DXP.Utils.ShowError("No current density above " + StringUtils.DoubleToEngineerString(threshold, 3)
                + JsonMeshConverter.Settings.GetCurrentDensityUnitString(currentDensityUnit) + " is shown", "");
        }

        /// <summary>
        /// The value shown at a board point (coords): the first shown triangle under it gives its
        /// vertices' values weighted by the point's place in it. Location is the layer's index, the
        /// piece's and the triangle's; the name is the piece's, the net its original name.
        /// </summary>
        public bool GetMeshValueByPoint(int x, int y, out double value, out int layerIndex, out int i, out int j,
            out string realNet, out string valueType, out string units, out string net)
        {
            value = 0;
            layerIndex = i = j = -1;
            realNet = valueType = units = net = "";
            IList<Child> children = MeshChildren;
            double px = JsonMeshConverter.ConvertCoordToMil(x) - meshSettings.XOffset;
            double py = JsonMeshConverter.ConvertCoordToMil(y) - meshSettings.YOffset;
            for (i = 0; i < children.Count; i++)
            {
                Child child = children[i];
                if (!IsShown(child))
                {
                    continue;
                }

                IList<double> values = ValuesOf(child, MeshKind);
                for (j = 0; j < child.Patches.Count; j++)
                {
                    IList<int> patch = child.Patches[j];
                    if (patch.Count < 3 || patch.Take(3).Any(n => n < 1 || n > child.Vertices.Count || n > values.Count || child.Vertices[n - 1].Count < 2))
                    {
                        continue;
                    }

                    IList<double> a = child.Vertices[patch[0] - 1], b = child.Vertices[patch[1] - 1], c = child.Vertices[patch[2] - 1];
                    double area = (b[0] - a[0]) * (c[1] - a[1]) - (c[0] - a[0]) * (b[1] - a[1]);
                    if (area == 0)
                    {
                        continue;
                    }

                    double wb = ((px - a[0]) * (c[1] - a[1]) - (c[0] - a[0]) * (py - a[1])) / area;
                    double wc = ((b[0] - a[0]) * (py - a[1]) - (px - a[0]) * (b[1] - a[1])) / area;
                    const double Tolerance = 1e-9;
                    if (wb < -Tolerance || wc < -Tolerance || wb + wc > 1 + Tolerance)
                    {
                        continue;
                    }

                    value = ToShownUnit((1 - wb - wc) * values[patch[0] - 1] + wb * values[patch[1] - 1] + wc * values[patch[2] - 1]);
                    layerIndex = resultLayers.FindIndex(l => l.Equals(child.Layer, StringComparison.OrdinalIgnoreCase));
                    realNet = child.Name;
                    net = GetOriginalString(child.Net);
                    valueType = isVoltageResult ? "Voltage" : "Current Density";
                    units = isVoltageResult ? "V" : JsonMeshConverter.Settings.GetCurrentDensityUnitString(currentDensityUnit);
                    return true;
                }
            }

            i = j = -1;
            return false;
        }

        /// <summary>The board's components that have pads on both nets.</summary>
        public List<ComponentObject> GetCommonComponent(NetObject net1, NetObject net2)
        {
            return Components.Where(c => c.IsConnectedToNet(net1) && c.IsConnectedToNet(net2)).ToList();
        }
    }
}

/*
 * Loads a via result CSV into CsvViaResultItem records, joining each row with the board's layers
 * and a JsonResult lookup. All loading happens in the constructor. LoadFromFile gives each layer a
 * Z height, converts each row's start and end layers to heights, and asks FindViasInfo for the
 * via's net and hole diameter. It keeps only rows where every lookup succeeds.
 * GetResultItemsByNetwork later filters the loaded items down to the nets of a NetworkModel.
 */
using PDNA.DataModel;
using System;
using PDNAnalyzer.Data.Common;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Math = System.Math;
using System.Linq;

namespace PDNAnalyzer.Data
{
    public class CsvViasResult
    {
        public IEnumerable<CsvViaResultItem> ViasResult
        {
            get { return result; }
        }

        /// <summary>
        /// An item is kept when its Net equals, ignoring case, the name of any ground or power net.
        /// The break adds each item at most once, and items keep their load order. The local list
        /// shadows the field, so the loop reads this.result.
        /// </summary>
        public List<CsvViaResultItem> GetResultItemsByNetwork(NetworkModel network)
        {
            var result = new List<CsvViaResultItem>();
            var allNetObject = new List<NetObject>();
            allNetObject.AddRange(network.GroundNets);
            allNetObject.AddRange(network.PowerNets);
            foreach (var resNetObject in this.result)
            {
                string name = resNetObject.Net;
                foreach (var rootNetObject in allNetObject)
                {
                    if (rootNetObject.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        result.Add(resNetObject);
                        break;
                    }
                }
            }

            return result;
        }

        private List<CsvViaResultItem> result = new List<CsvViaResultItem>();

        #region Constructors

        public CsvViasResult(string viasCsvResultFilePath, PCB.IPCB_Board board, IList<LayerObject> layers, JsonResult jsonResult, double viaWallThicknessInMil)
        {
            LoadFromFile(viasCsvResultFilePath, board, layers, jsonResult, viaWallThicknessInMil);
        }

        #endregion

        /// <summary>
        /// Divides the current by the copper ring area between the outer radius (half the hole) and
        /// the inner radius (outer minus wall), in metres, and returns the absolute value. Example:
        /// a 10 mil hole with a 1 mil wall gives radii of about 0.127 mm and 0.1016 mm, an area of
        /// about 1.82e-8 m^2, so 1 A gives about 5.5e7 A/m^2.
        /// </summary>
        private double CalculateViaCurrentDensity(double current, double holeDiameterInMil, double viaWallThicknessInMil)
        {
            double wallThicknessInM = EDP.Utils.CoordToMMs(EDP.Utils.MilsToCoord(viaWallThicknessInMil)) / 1000;
            double maxRadiusInM = EDP.Utils.CoordToMMs(EDP.Utils.MilsToCoord(holeDiameterInMil / 2)) / 1000;
            double minRadiusInM = maxRadiusInM - wallThicknessInM;

            double areaInM2 = Math.PI * (maxRadiusInM * maxRadiusInM - minRadiusInM * minRadiusInM); // m^2
            return Math.Abs(current / areaInM2); // I/m^2
        }

        /// <summary>
        /// Walks the layers from the end of the list, so the last layer sits at 0 and each layer's
        /// Z is the summed Thickness of the layers after it. Thicknesses 1, 2, 3 from first to last
        /// give 5, 3, 0. Layers with null Info get no entry.
        /// </summary>
        private Dictionary<LayerObject, double> GetFlatLayerZValueInMesh(IList<LayerObject> layers)
        {
            var result = new Dictionary<LayerObject, double>();
            var reversed = layers.Reverse();
            double currentZHeight = 0;
            foreach (var layer in reversed)
            {
                if (layer.Info == null)
                {
                    continue;
                }
                result[layer] = currentZHeight;
                currentZHeight += layer.Info.Thickness;
            }
            return result;
        }

        private void LoadFromFile(string csvFilePath, PCB.IPCB_Board board, IList<LayerObject> layers, JsonResult jsonResult, double viaWallThicknessInMil)
        {
            CsvFileUtils.ReplaceSemicolonToComma(csvFilePath);
            var lines = File.ReadAllLines(csvFilePath);

            int layerIndex = 0;
            PCB.IPCB_LayerStack layerStack = board.GetState_LayerStack();
            PCB.IPCB_LayerObject cuLayer = layerStack.First(PCB.TLayerClassID.eLayerClassID_Signal);
            // Numbers the stack's signal layers from 0 by V7 layer ID, in First/Next order.
            // Dictionary.Add throws if an ID repeats.
            Dictionary<uint, int> indexDict = new Dictionary<uint, int>();
            while (cuLayer != null)
            {
                var id = cuLayer.V7_LayerID().ID;
                indexDict.Add(id, layerIndex++);
                cuLayer = layerStack.Next(PCB.TLayerClassID.eLayerClassID_Signal, cuLayer);
            }

            int errorCounter = 0;
            var layerZValue = GetFlatLayerZValueInMesh(layers);

            for (int i = 1; i < lines.Length; i++)
            {
                var info = lines[i].Split(',');
                if (info.Length == 7)
                {
                    double locationX = Convert.ToDouble(info[0], CultureInfo.InvariantCulture);
                    double locationY = Convert.ToDouble(info[1], CultureInfo.InvariantCulture);


                    string startLayer = info[2];
                    string endLayer = info[3];
                    LayerObject startLayerObject = LayerObject.FindByOdbName(startLayer, layers);
                    LayerObject endLayerObject = LayerObject.FindByOdbName(endLayer, layers);
                    // A row is skipped and counted when a layer name has no match or the matched
                    // layer has no Z entry because its Info is null.
                    if (startLayerObject == null || endLayerObject == null || !layerZValue.ContainsKey(startLayerObject) || !layerZValue.ContainsKey(endLayerObject))
                    {
                        errorCounter += 1;
                        continue;
                    }

                    string net = null;
                    double holediam = double.MaxValue;
                    double currDensSol = double.MaxValue;
                    double startLayerZ = Common.Math.ConvertMMsToMil(layerZValue[startLayerObject] * 1000);
                    double endLayerZ = Common.Math.ConvertMMsToMil(layerZValue[endLayerObject] * 1000);
                    if (!jsonResult.FindViasInfo(locationX, locationY, startLayerZ, endLayerZ, out net, out currDensSol, out holediam))
                    {
                        errorCounter += 1;
                        continue;
                    }

                    CsvViaResultItem resultItem = new CsvViaResultItem
                    {
                        LocationX = locationX,
                        LocationY = locationY,
                        StartLayer = startLayer,
                        EndLayer = endLayer,
                        StartLayerObject = startLayerObject,
                        EndLayerObject = endLayerObject,
                        MaxCurrentDensity = currDensSol,
                        StartLayerVoltage = Convert.ToDouble(info[4], CultureInfo.InvariantCulture),
                        EndLayerVoltage = Convert.ToDouble(info[5], CultureInfo.InvariantCulture),
                        Current = Math.Abs(Convert.ToDouble(info[6], CultureInfo.InvariantCulture)),
                        Net = net,
                        HoleDiameter = Common.Math.ConvertMilToCoord(holediam)
                    };
                    resultItem.ObjectPosition = new ObjectPositionInfo(resultItem);
                    // This replaces the density that FindViasInfo returned with one computed from
                    // this row's absolute current and hole diameter in mils. HoleDiameter itself
                    // is stored in board coordinates.
                    resultItem.MaxCurrentDensity = CalculateViaCurrentDensity(resultItem.Current, holediam, viaWallThicknessInMil);

                    result.Add(resultItem);
                }
            }
        }
    }
}

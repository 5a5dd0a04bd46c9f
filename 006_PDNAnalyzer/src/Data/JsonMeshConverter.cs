/*
 * Turns a result item (Child) into a mesh with integer vertex coordinates, zero-based triangle
 * index lists and one packed ARGB colour per value. It also builds a matching colour-bar legend
 * with value labels and a unit label, and either object can be serialized to a JSON string.
 * Settings carries the shared state: scale range, board extents, offsets, layer stack, display
 * mode and mesh kind. Voltage meshes are coloured on a linear scale; current-density meshes use a
 * log scale once the range exceeds 1000. Values are normalized against ScaleMinValue and
 * ScaleMaxValue, mapped through a piecewise colour ramp, and lengths in mils become coordinates at
 * 10000 per mil.
 */
using Newtonsoft.Json;
using PDNAnalyzer.Common;
using PDNAnalyzer.Source_Code;
using System;
using System.Collections.Generic; // C# 4.0 uses .NET V4
using System.Linq;
using System.Windows.Forms;

namespace PDNAnalyzer.Data
{
    class JsonMeshConverter
    {
        /// <summary>
        /// Options that one conversion reads; ToMeshVertices, ToMeshColors and ToJsonColorLegend
        /// all take the same instance, so ranges and offsets must be set before calling them.
        /// </summary>
        public class Settings
        {
            private double currentThreshold;
            public double MinX { get; set; }
            public double MinY { get; set; }
            public double MinZ { get; set; }
            public double MaxX { get; set; }
            public double MaxY { get; set; }
            public double MaxZ { get; set; }
            public double ScaleMinValue { get; set; }
            public double ScaleMaxValue { get; set; }
            /// <summary>
            /// Has no setter of its own, so choosing MeshKind.CurrentDensity is the only way to
            /// turn on log colouring and log-spaced legend labels.
            /// </summary>
            public bool UseLogScale
            {
                get { return LoadMeshKind == MeshKind.CurrentDensity; }
            }
            public double XOffset { get; set; }
            public double YOffset { get; set; }
            public MeshKind LoadMeshKind { get; set; }
            public IEnumerable<string> FilterLayers { get; set; }
            public IEnumerable<string> FilterNets { get; set; }
            public IEnumerable<LayerInfo> LayersInfo { get; set; }
            public bool UseManualScaleValue { get; set; }
            public CurrentDensityUnit CurrentDensityUnit { get; set; }
            public bool Is3DDisplayMode { get; set; }

            /// <summary>
            /// A change of value resets CurrentChildIndex and CurrentMaxIndex to -1; setting the
            /// same value again leaves them as they are.
            /// </summary>
            public double CurrentDensityThreshold
            {
                get { return currentThreshold; }
                set
                {
                    if (currentThreshold != value)
                    {
                        currentThreshold = value;
                        CurrentChildIndex = -1;
                        CurrentMaxIndex = -1;
                    }
                }
            }
            
            public int CurrentChildIndex { get; set; }
            public int CurrentMaxIndex { get; set; }

            /// <summary>
            /// Filters start as null, the unit as A/m^2, the threshold as 0 and both indices as -1;
            /// extents, offsets and LayersInfo start at their defaults and are set by the caller.
            /// </summary>
            public Settings(double min, double max, MeshKind meshKind)
            {
                this.ScaleMinValue = min;
                this.ScaleMaxValue = max;
                this.LoadMeshKind = meshKind;
                this.FilterLayers = null;
                this.FilterNets = null;
                this.UseManualScaleValue = false;
                this.CurrentDensityUnit = CurrentDensityUnit.APerM2;
                this.currentThreshold = 0;
                this.CurrentChildIndex = -1;
                this.CurrentMaxIndex = -1;
            }

            /// <summary>
            /// Any unit not listed gives an empty string, which the legend would show as the unit
            /// label.
            /// </summary>
            public static string GetCurrentDensityUnitString(CurrentDensityUnit unit)
            {
                string result = "";
                switch (unit)
                {
                    case CurrentDensityUnit.APerM2:
                        result = "A/m^2";
                        break;
                    case CurrentDensityUnit.APerMM2:
                        result = "A/mm^2";
                        break;
                    case CurrentDensityUnit.APerMil2:
                        result = "A/mil^2";
                        break;
                }
                return result;
            }

            /// <summary>
            /// Converts a density in A/m^2 into the chosen unit: 1 mm^2 is 1e-6 m^2 and 1 mil^2 is
            /// 645.16e-12 m^2, so 2e6 A/m^2 becomes 2 A/mm^2.
            /// </summary>
            public static double GetCurrentDensityValue(double value, CurrentDensityUnit unit)
            {
                double result = value;
                switch (unit)
                {
                    case CurrentDensityUnit.APerM2:
                        result = value;
                        break;
                    case CurrentDensityUnit.APerMM2:
                        result = value * 1e-6;
                        break;
                    case CurrentDensityUnit.APerMil2:
                        result = value * 645.16 * 1e-12;
                        break;
                }
                return result;
            }

            /// <summary>
            /// The inverse of GetCurrentDensityValue, taking a value in the chosen unit back to
            /// A/m^2, so 2 A/mm^2 becomes 2e6 A/m^2.
            /// </summary>
            public static double GetJSONCurrentDensityValue(double value, CurrentDensityUnit unit)
            {
                double result = value;
                switch (unit)
                {
                    case CurrentDensityUnit.APerM2:
                        result = value;
                        break;
                    case CurrentDensityUnit.APerMM2:
                        result = value / 1e-6;
                        break;
                    case CurrentDensityUnit.APerMil2:
                        result = value / 645.16 / 1e-12;
                        break;
                }
                return result;
            }
        }

        public enum MeshKind
        {
            Voltage,
            CurrentDensity,
        }

        /// <summary>
        /// Piecewise ramp used for both meshes and the legend; traced: 0 gives (0,0,0.8), 0.25
        /// gives (0,1,1), 0.5 gives (0,0.8,0), 0.75 gives (1,1,0) and 1 gives (0.8,0,0). An index
        /// outside 0..1 returns false and leaves r, g and b unchanged, so callers that start them
        /// at 0 get black.
        /// </summary>
        static private bool CalculateColorRgbFromIndex(float index, ref float r, ref float g, ref float b)
        {
            if (index < 0 || index > 1)
            {
                return false;
            }

            if (index < 0.5)
            {
                r = 0;
            }
            else if (index < 0.75)
            {
                r = 4 * index - 2;
            }
            else if (index < 0.90f)
            {
                r = 1;
            }
            else
            {
                r = -2 * index + 2.8f;
            }

            if (index < 0.25)
            {
                g = 4 * index;
            }
            else if (index < 0.40f)
            {
                g = 1;
            }
            else if (index < 0.5)
            {
                g = -2 * index + 1.8f;
            }
            else if (index < 0.60f)
            {
                g = 2 * index - 0.2f;
            }
            else if (index < 0.75)
            {
                g = 1;
            }
            else
            {
                g = -4 * index + 4;
            }

            if (index < 0.1f)
            {
                b = 2 * index + 0.8f;
            }
            else if (index < 0.25)
            {
                b = 1;
            }
            else if (index < 0.5)
            {
                b = -4 * index + 2;
            }
            else
            {
                b = 0;
            }

            return true;
        }

        /// <summary>
        /// Blue to cyan to green to yellow to red at 0, 0.25, 0.5, 0.75 and 1; indexes outside 0..1
        /// return false without changing the outputs.
        /// </summary>
        static private bool CalculateRainbowColorRgbFromIndex(float index, ref float r, ref float g, ref float b)
        {
            if (index < 0 || index > 1)
            {
                return false;
            }

            if (index < 0.25)
            {
                r = 0;
                g = 4 * index;
                b = 1;
                return true;
            }

            if (index < 0.5)
            {
                r = 0;
                g = 1;
                b = 1 + 4 * (0.25f - index);
                return true;
            }

            if (index < 0.75)
            {
                r = 4 * (index - 0.5f);
                g = 1;
                b = 0;
                return true;
            }

            r = 1;
            g = 1 + 4 * (0.75f - index);
            b = 0;
            return true;
        }

        /// <summary>
        /// Grey level equal to the index on every channel; indexes outside 0..1 return false
        /// without changing the outputs.
        /// </summary>
        static private bool CalculateGrayColorRgbFromIndex(float index, ref float r, ref float g, ref float b)
        {
            if (index < 0 || index > 1)
            {
                return false;
            }

            r = index;
            g = index;
            b = index;
            return true;
        }

        /// <summary>
        /// Metres to coordinates: the value is turned into tenths of a mil, floored, then
        /// multiplied by 1000. For example, 0.001 m is 39.37 mil, which becomes 393 and then 393000
        /// (39.3 mil).
        /// </summary>
        static private int ConvertMsToCoord(double m)
        {
            return (int)Math.Floor(m * 10000.0 / 0.0254) * 1000;
        }

        /// <summary>
        /// 0.0254 mm per mil, so 0.0254 gives 1; callers multiply layer values by 1000 before
        /// passing them in.
        /// </summary>
        static private double ConvertMMsToMil(double mm)
        {
            return mm / 0.0254;
        }

        /// <summary>
        /// 10000 coordinate units per mil, rounded to the nearest unit, so 1.5 mil gives 15000.
        /// </summary>
        static internal int ConvertMilToCoord(double milValue)
        {
            return (int)Math.Round(milValue * 10000.0);
        }

        /// <summary>
        /// Inverse of ConvertMilToCoord, with no rounding.
        /// </summary>
        static public double ConvertCoordToMil(int coordValue)
        {
            return (coordValue / 10000.0);
        }

        /// <summary>
        /// Board thickness is the sum of the thicknesses of all layers; the bottom layer's
        /// thickness and the top layer's Z are picked by OdbName. Z is then boardThickness - topZ -
        /// vertex z - bottomThickness, or simply -z when LayersInfo is null. A vertex without
        /// exactly three numbers becomes an empty entry, not a skipped one, so the positions that
        /// patch indices point to stay aligned.
        /// </summary>
        static private IList<IList<int>> ToMeshVertices(IList<IList<double>> vertices, string layer, Settings settings)
        {
            double boardThickness = 0;
            double layerBottomThickness = 0;
            double layerTopZ = 0;

            if (settings.LayersInfo != null)
            {
                foreach (LayerInfo layerInfo in settings.LayersInfo)
                {
                    boardThickness += ConvertMMsToMil(layerInfo.Thickness * 1000.0);

                    if (layerInfo.OdbName.Equals("bottom", StringComparison.OrdinalIgnoreCase))
                        layerBottomThickness = ConvertMMsToMil(layerInfo.Thickness * 1000.0);
                    if (layerInfo.OdbName.Equals("top", StringComparison.OrdinalIgnoreCase))
                        layerTopZ = ConvertMMsToMil(layerInfo.Z * 1000.0);
                }
            }

            List<IList<int>> resultList = new List<IList<int>>();

            foreach (IList<double> vertex in vertices)
            {
                IList<int> resultVertex = new List<int>();

                if (vertex.Count == 3)
                {
                    // Offsets are added in mils before conversion. With zero offsets, (100, 200)
                    // gives (1000000, 2000000).
                    resultVertex.Add(ConvertMilToCoord(vertex[0] + settings.XOffset));
                    resultVertex.Add(ConvertMilToCoord(vertex[1] + settings.YOffset));
                    resultVertex.Add(ConvertMilToCoord(boardThickness - layerTopZ - vertex[2] - layerBottomThickness));

                    // In 2D mode the Z worked out above is replaced by the Z2D of the layer named
                    // like this mesh's layer; if no layer matches, the 3D Z is kept.
                    if (!settings.Is3DDisplayMode && settings.LayersInfo != null)
                    {
                        foreach (LayerInfo layerInfo in settings.LayersInfo)
                        {
                            if (layerInfo.OdbName.Equals(layer, StringComparison.OrdinalIgnoreCase))
                            {
                                resultVertex[2] = ConvertMsToCoord(layerInfo.Z2D);
                                break;
                            }
                        }
                    }
                }

                resultList.Add(resultVertex);
            }
            return resultList;
        }

        /// <summary>
        /// Keeps the count and order of patches and of the indices inside each one, and only shifts
        /// each index down by one.
        /// </summary>
        static private IList<IList<int>> ToMeshPatches(IList<IList<int>> patches)
        {
            List<IList<int>> resultPatchesList = new List<IList<int>>();
            foreach (IList<int> patch in patches)
            {
                List<int> zeroBasedPatch = new List<int>();
                foreach (int i in patch)
                {
                    //Convert index from one-based to zero-based
                    zeroBasedPatch.Add(i - 1);
                }
                resultPatchesList.Add(zeroBasedPatch);
            }

            return resultPatchesList;
        }

        /// <summary>
        /// A range of zero or less gives 1.0. The result is not clamped, so for min 0 and max 2 a
        /// value of 1.5 gives 0.75, but 3 gives 1.5, which the colour ramp rejects.
        /// </summary>
        static private double LinearNormalize(double value, double min, double max)
        {
            if (max - min < double.Epsilon)
            {
                return 1.0;
            }

            return (value - min) / (max - min);
        }

        /// <summary>
        /// Only ranges wider than 1000 go through log10. The values are first shifted so the
        /// minimum is at least 1 and every logarithm is finite; narrower ranges fall back to
        /// linear. Example: min 0, max 1e6, value 999 shifts to 1, 1000001 and 1000, giving about
        /// 3/6 = 0.5.
        /// </summary>
        static private double LogNormalize(double value, double min, double max)
        {
            if (max - min < double.Epsilon)
            {
                return 1.0;
            }

            if ((max - min) > 1000)
            {
                if (min < 0)
                {
                    value += -min;
                    max += -min;
                    min = 0;
                }
                if (min < 1)
                {
                    value += 1;
                    min += 1;
                    max += 1;
                }

                return (Math.Log10(value) - Math.Log10(min)) / (Math.Log10(max) - Math.Log10(min));
            }
            else
            {
                return (value - min) / (max - min);
            }
        }

        /// <summary>
        /// Each value gets a linear index, which the log index replaces when UseLogScale is set.
        /// The colour is packed as 0xFFRRGGBB with each channel scaled by 255 and truncated, so (0,
        /// 0.8, 0) becomes 0xFF00CC00.
        /// </summary>
        static private IList<uint> ToMeshColors(IList<double> values, Settings settings)
        {
            IList<uint> resultList = new List<uint>();

            foreach (double value in values)
            {
                float normalizedValue = (float)LinearNormalize(value, settings.ScaleMinValue, settings.ScaleMaxValue);
                if (settings.UseLogScale)
                {
                    normalizedValue = (float)LogNormalize(value, settings.ScaleMinValue, settings.ScaleMaxValue);
                }

                float r = 0f, g = 0f, b = 0f;

                CalculateColorRgbFromIndex(normalizedValue, ref r, ref g, ref b);

                uint resultColor = 0xFF000000u | ((uint)(r * 255) & 0x000000ffu) << 16 |
                            ((uint)(g * 255) & 0x000000ffu) << 8 |
                            ((uint)(b * 255) & 0x000000ffu);

                resultList.Add(resultColor);
            }

            return resultList;
        }

        static public JsonMesh ToJsonMesh(Child jsonResultItem, Settings settings)
        {
            JsonMesh jsonMesh = new JsonMesh();

            // Layer must be set before ToMeshVertices, which uses it to find the 2D Z of this
            // mesh.
            jsonMesh.Layer = jsonResultItem.Layer;
            jsonMesh.Name = jsonResultItem.Name;
            jsonMesh.Vertices = ToMeshVertices(jsonResultItem.Vertices, jsonMesh.Layer, settings);
            jsonMesh.Patches = ToMeshPatches(jsonResultItem.Patches);

            // UseLogScale is true exactly for current-density meshes, so this picks which list of
            // values gets coloured.
            if (settings.UseLogScale)
            {
                jsonMesh.Colors = ToMeshColors(jsonResultItem.CurrentDensity, settings);
            }
            else
            {
                jsonMesh.Colors = ToMeshColors(jsonResultItem.Voltage, settings);
            }

            return jsonMesh;
        }

        /// <summary>
        /// Serializes the mesh with Newtonsoft's default settings.
        /// </summary>
        static public string ToPcbMeshString(Child jsonResultItem, Settings settings)
        {
            JsonMesh jsonMesh = ToJsonMesh(jsonResultItem, settings);

            return JsonConvert.SerializeObject(jsonMesh);
        }

        /// <summary>
        /// The bar spans MinX to MaxX in 50 segments: a top row at MinY - t and a bottom row at
        /// MinY - 3t, where t is the board width / 50. For example, a board 1000 mil wide gives t =
        /// 20 mil. Below the bar come eight value labels, with a unit label to its right.
        /// </summary>
        static public JsonColorLegend ToJsonColorLegend(Settings settings)
        {
            JsonColorLegend jsonColorLegend = new JsonColorLegend();

            jsonColorLegend.Name = "ColorLegend";

            jsonColorLegend.Vertices = new List<IList<int>>();
            jsonColorLegend.Patches = new List<IList<int>>();
            jsonColorLegend.Texts = new List<JsonText>();
            jsonColorLegend.Colors = new List<uint>();

            //Compute the doublet of vertices
            int resolution = 50;
            // 50 segments make 100 triangles over 51 top/bottom vertex pairs, which is 102
            // vertices.
            int triangles = resolution * 2;
            int vertices = (resolution + 1) * 2;

            double boardWidth = settings.MaxX - settings.MinX;
            double triangleSize = boardWidth / resolution;
            double minX = settings.MinX;
            double minY = settings.MinY - 3 * triangleSize;

            for (int i = 0; i < vertices; i++)
            {
                // Integer division puts both vertices of a pair at the same x, so vertex i is at
                // the top if i is even and at the bottom if odd.
                double x = minX + ((i / 2) * triangleSize);
                double y = minY + 2 * triangleSize;
                double z = 0;
                if (i % 2 == 1)
                {
                    y = minY;
                }
                List<int> vertex = new List<int>();
                vertex.Add(ConvertMilToCoord(x + settings.XOffset));
                vertex.Add(ConvertMilToCoord(y + settings.YOffset));
                vertex.Add(ConvertMilToCoord(z));
                jsonColorLegend.Vertices.Add(vertex);
            }

            for (int i = 0; i < triangles; i++)
            {
                List<int> triangle = new List<int>();
                // Triangle i uses vertices i, i+1 and i+2, so the last one (i = 99) ends at vertex
                // 101, the last vertex.
                triangle.Add(i + 0); triangle.Add(i + 1); triangle.Add(i + 2);
                jsonColorLegend.Patches.Add(triangle);
            }

            double colorPer2Triangle = 1.0 / resolution;
            for (int i = 0; i < vertices; i++)
            {
                // Both vertices of pair k take colour index k / 50, so the strip runs from 0 to
                // exactly 1.0 at the right end.
                float index = (float)((i / 2) * colorPer2Triangle);
                float r = 0, g = 0, b = 0;
                CalculateColorRgbFromIndex(index, ref r, ref g, ref b);
                uint color = GraphicUtils.ToUIntColor(r, g, b);
                jsonColorLegend.Colors.Add(color);
            }

            //Numbers
            int numNumbers = 8;
            double textSize = triangleSize;
            // Eight labels divide the width into seven equal gaps, so the first sits at MinX and
            // the last at MaxX.
            double textX = (settings.MaxX - settings.MinX) / (numNumbers - 1);
            uint textColor = GraphicUtils.ToUIntColor(0.0f, 1.0f, 0.0f);

            double textZ = 0;
            double textValue = (settings.ScaleMaxValue - settings.ScaleMinValue) / (numNumbers - 1);
            // Labels follow the colours: log-spaced where LogNormalize colours on a log scale.
            bool logLabels = settings.UseLogScale && (settings.ScaleMaxValue - settings.ScaleMinValue) > 1000;
            if (logLabels)
            {
                textValue = (Math.Log10(settings.ScaleMaxValue + 1) - Math.Log10(settings.ScaleMinValue + 1)) / (numNumbers - 1);
            }
            for (int i = 0; i < numNumbers; i++)
            {
                double textXPos = minX + (i * textX);
                double textYPos = minY - textSize;
                double textZPos = textZ;

                // Linear labels step evenly from ScaleMinValue; for example, with a range of 0 to
                // 7 V they read 0, 1, ..., 7.
                double valueToString = settings.ScaleMinValue + (i * textValue);
                if (settings.LoadMeshKind == MeshKind.CurrentDensity)
                {
                    if (logLabels)
                    {
                        // Labels are spaced evenly in log10(value + 1) and converted back. For min
                        // 0 and max 999999, label 7 gives 10^6 - 1 = 999999.
                        double logValue = Math.Log10(settings.ScaleMinValue + 1);
                        valueToString = logValue + (i * textValue);
                        valueToString = Math.Pow(10, valueToString) - 1;
                    }
                    // Labels are converted from A/m^2 into the chosen unit only after positioning,
                    // so spacing is always worked out in A/m^2.
                    valueToString = Settings.GetCurrentDensityValue(valueToString, settings.CurrentDensityUnit);
                }

                string valueStr = StringUtils.DoubleToEngineerString(valueToString, 3);

                JsonText text = new JsonText();
                text.Color = textColor;
                text.X = ConvertMilToCoord(textXPos + settings.XOffset);
                text.Y = ConvertMilToCoord(textYPos + settings.YOffset);
                text.Z = ConvertMilToCoord(textZPos);
                text.Size = ConvertMilToCoord(textSize);
                text.Text = valueStr;
                text.Font = "Arial";
                text.Rotation = 0;

                jsonColorLegend.Texts.Add(text);
            }

            // Voltage meshes are always labelled "V"; current density uses the chosen unit string.
            string unitStr = "V";
            if (settings.LoadMeshKind == MeshKind.CurrentDensity)
            {
                unitStr = Settings.GetCurrentDensityUnitString(settings.CurrentDensityUnit);
            }
            JsonText textUnit = new JsonText();
            textUnit.Color = textColor;
            textUnit.X = ConvertMilToCoord(settings.MaxX + textSize + settings.XOffset);
            textUnit.Y = ConvertMilToCoord(minY + textSize / 2 + settings.YOffset);
            textUnit.Z = ConvertMilToCoord(0);
            textUnit.Size = ConvertMilToCoord(textSize);
            textUnit.Text = unitStr;
            textUnit.Font = "Arial";
            textUnit.Rotation = 0;

            jsonColorLegend.Texts.Add(textUnit);

            return jsonColorLegend;
        }

        /// <summary>
        /// Serializes the legend with Newtonsoft's default settings.
        /// </summary>
        static public string ToJsonColorLegendString(Settings settings)
        {
            JsonColorLegend jsonColorLegend = ToJsonColorLegend(settings);

            return JsonConvert.SerializeObject(jsonColorLegend);
        }
    }
}

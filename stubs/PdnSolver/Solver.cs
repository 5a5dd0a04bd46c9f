// Stand-in for the PDN solver that the PDN Analyzer starts as an outside process
// (melnotro_plugin_AMD64): a DC solver by Ohm's law. Usage: melnotro_plugin_AMD64.exe <settings.json>
//
// Reads the settings the plug-in wrote (Settings below) and the board the host exported (OdbFile:
// layer matrix, pads, tracks, arcs, vias, fills, polygons, in mils). Each net's copper is a network:
// pads, track ends and vias that touch are one node; a track is a resistor L/(sigma*w*t), split into
// resistors of the lengths on each side where a pad, a via or another track's end lies on it along its
// length (an arc only at its ends); a fill or a polygon joins its net's pads, vias and track ends on its
// layer whose centres lie within its outline, a plane all of its net's on its layer. Each virtual
// component of the settings (found on the exported board by its name; its first PowerPins pads are
// its power side, the rest its reference side) ties its pads through PinResistance to two inner
// nodes: a Source holds Value volts between them (series resistance SourceResistance), a Current load
// draws Value amperes, a Resistor is Value ohms. The first source's reference side is 0 V. Then it
// writes:
// - CsvFile: two header lines, then per source and load one row per power pin (the device, as
//   "<Type>:<Name>", only on the first): device, power pin, ground pin, voltage between them, drop on
//   power (a load: from the source's power pins; a source: across its pin), drop on ground (likewise),
//   pin current, pin resistance.
// - MeshFile: {"Title", "Children": [...]}, one child per net and layer: vertices [x, y, z] in mils
//   (z: the layer's depth), patches of one-based vertex indices, Voltage (V) and CurrentDensity (A/m^2)
//   per vertex, Direction per patch.
// It prints "exit code 'N'" last (0 when the results are written). PDN_SOLVER_DELAY_MS, when set,
// makes it wait that long before writing, as a long solve would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace PdnSolver
{
    public class Settings
    {
        public string OdbFile, CsvFile, MeshFile, RefNet;
        public List<string> Nets = new List<string>();
        public double Conductivity = 5.8e7, PinResistance = 1e-4, SourceResistance = 1e-4;
        public List<Element> Components = new List<Element>();
        public class Element { public int Id; public string Name, Type; public double Value; public int PowerPins; }
    }

    public class Board
    {
        public List<Layer> Matrix = new List<Layer>();
        public List<Component> Components = new List<Component>();
        public List<Pad> Pads = new List<Pad>();
        public List<Track> Tracks = new List<Track>(), Arcs = new List<Track>();
        public List<Via> Vias = new List<Via>();
        public List<Fill> Fills = new List<Fill>();
        public List<Polygon> Polygons = new List<Polygon>();
        public class Layer { public string OdbName, Type, Net; public double Thickness, Z; }
        public class Component { public string Designator; public List<Pad> Pads = new List<Pad>(); }
        public class Pad { public string Name, Net, Layer; public double X, Y, XSize, YSize; }
        public class Track { public string Layer, Net; public double X1, Y1, X2, Y2, Width, Length; }
        public class Via { public string Net, StartLayer, StopLayer; public double X, Y, Size; }
        public class Fill { public string Layer, Net; public double X, Y, Length, Width, Rotation; }
        public class Polygon { public string Layer, Net; public List<double[]> Points = new List<double[]>(); }
    }

    public static class Program
    {
        private const double MilToM = 2.54e-5;

        public static int Main(string[] args)
        {
            int code;
            try
            {
                code = Solve(args.Length > 0 ? args[0] : "");
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
                code = 1;
            }

            Console.WriteLine("Solver finished with exit code '{0}'", code);
            return code;
        }

        /// <summary>A place of copper on one layer; points that touch become one node.</summary>
        private class Point { public string Net, Layer; public double X, Y, HX, HY; public int Parent; }

        private static readonly List<Point> points = new List<Point>();

        private static int Add(string net, string layer, double x, double y, double hx, double hy)
        {
            points.Add(new Point { Net = net, Layer = layer, X = x, Y = y, HX = hx, HY = hy, Parent = points.Count });
            return points.Count - 1;
        }

        private static int Find(int i) { return points[i].Parent == i ? i : (points[i].Parent = Find(points[i].Parent)); }
        private static void Join(int a, int b) { points[Find(a)].Parent = Find(b); }

        public static int Solve(string settingsFile)
        {
            var settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(settingsFile));
            var board = JsonConvert.DeserializeObject<Board>(File.ReadAllText(settings.OdbFile));
            var copper = board.Matrix.Where(l => l.Type != "dielectric").ToList();
            var layerNames = copper.Select(l => l.OdbName).ToList();
            Func<string, IEnumerable<string>> on = l => layerNames.Contains(l) ? new[] { l } : l == "MultiLayer" ? layerNames : new string[0];

            // Pads: one point per layer, a multi-layer pad's points joined.
            var padPoints = new Dictionary<Board.Pad, List<int>>();
            var owner = new Dictionary<Board.Pad, string>();
            foreach (var c in board.Components)
            {
                c.Pads.ForEach(p => owner[p] = c.Designator);
            }

            foreach (var pad in board.Components.SelectMany(c => c.Pads).Concat(board.Pads).Where(p => p.Net != null))
            {
                padPoints[pad] = on(pad.Layer).Select(l => Add(pad.Net, l, pad.X, pad.Y, pad.XSize / 2, pad.YSize / 2)).ToList();
                padPoints[pad].Skip(1).ToList().ForEach(i => Join(i, padPoints[pad][0]));
            }

            var tracks = board.Tracks.Concat(board.Arcs).Where(t => t.Net != null && layerNames.Contains(t.Layer))
                .Select(t => new { T = t, A = Add(t.Net, t.Layer, t.X1, t.Y1, t.Width / 2, t.Width / 2), B = Add(t.Net, t.Layer, t.X2, t.Y2, t.Width / 2, t.Width / 2) }).ToList();
            foreach (var via in board.Vias.Where(x => x.Net != null))
            {
                int from = layerNames.IndexOf(via.StartLayer), to = layerNames.IndexOf(via.StopLayer);
                var ids = layerNames.Skip(Math.Min(from, to)).Take(Math.Abs(to - from) + 1).Select(l => Add(via.Net, l, via.X, via.Y, via.Size / 2, via.Size / 2)).ToList();
                ids.Skip(1).ToList().ForEach(i => Join(i, ids[0]));
            }

            // Touching copper of one net on one layer is one node; a plane is one node for its net.
            var planes = new HashSet<string>(copper.Where(l => l.Type == "plane").Select(l => l.OdbName + "|" + l.Net));
            for (var i = 0; i < points.Count; i++)
            {
                for (var j = i + 1; j < points.Count; j++)
                {
                    Point a = points[i], b = points[j];
                    var plane = planes.Contains(a.Layer + "|" + a.Net);
                    if (a.Net == b.Net && a.Layer == b.Layer && (plane || (Math.Abs(a.X - b.X) <= Math.Max(a.HX, b.HX) + 1e-3
                        && Math.Abs(a.Y - b.Y) <= Math.Max(a.HY, b.HY) + 1e-3)))
                    {
                        Join(i, j);
                    }
                }
            }

            // A fill (its rectangle turned by Rotation degrees) or a polygon joins its net's copper within its outline.
            var outlines = board.Polygons.Select(p => new { p.Net, p.Layer, p.Points }).Concat(board.Fills.Select(f => new
            {
                f.Net, f.Layer, Points = new[] { 1, -1, -1, 1 }.Zip(new[] { 1, 1, -1, -1 }, (sx, sy) => Turn(f.X, f.Y, sx * f.Length / 2, sy * f.Width / 2, f.Rotation)).ToList(),
            }));
            foreach (var o in outlines)
            {
                var inside = points.Select((p, i) => i).Where(i => points[i].Net == o.Net && points[i].Layer == o.Layer && Inside(o.Points, points[i].X, points[i].Y)).ToList();
                inside.Skip(1).ToList().ForEach(i => Join(i, inside[0]));
            }

            // A track's pieces: it is split where a point of its net and layer lies on it between its ends.
            var pieces = tracks.SelectMany(t =>
            {
                double dx = t.T.X2 - t.T.X1, dy = t.T.Y2 - t.T.Y1, len2 = dx * dx + dy * dy, hw = t.T.Width / 2;
                var length = t.T.Length > 0 ? t.T.Length : Math.Sqrt(len2);
                var sigmaA = settings.Conductivity * t.T.Width * MilToM * copper.First(l => l.OdbName == t.T.Layer).Thickness * MilToM;
                var along = points.Select((p, i) => new { I = i, F = len2 > 0 && !board.Arcs.Contains(t.T) ? ((p.X - t.T.X1) * dx + (p.Y - t.T.Y1) * dy) / len2 : 0 })
                    .Where(a => a.F > 0 && a.F < 1 && a.I != t.A && a.I != t.B && points[a.I].Net == t.T.Net && points[a.I].Layer == t.T.Layer
                        && Math.Abs(points[a.I].X - t.T.X1 - a.F * dx) <= Math.Max(hw, points[a.I].HX) + 1e-3
                        && Math.Abs(points[a.I].Y - t.T.Y1 - a.F * dy) <= Math.Max(hw, points[a.I].HY) + 1e-3)
                    .OrderBy(a => a.F).ToList();
                along.Insert(0, new { I = t.A, F = 0.0 });
                along.Add(new { I = t.B, F = 1.0 });
                return along.Zip(along.Skip(1), (a, b) => new
                {
                    t.T, a.I, J = b.I, X1 = t.T.X1 + a.F * dx, Y1 = t.T.Y1 + a.F * dy, X2 = t.T.X1 + b.F * dx, Y2 = t.T.Y1 + b.F * dy,
                    G = sigmaA / Math.Max((b.F - a.F) * length * MilToM, 1e-9),
                });
            }).ToList();

            var nodeOf = new Dictionary<int, int>();
            Func<int, int> node = p => nodeOf.TryGetValue(Find(p), out var n) ? n : (nodeOf[Find(p)] = nodeOf.Count);
            points.Select((p, i) => i).ToList().ForEach(i => node(i));

            var elements = settings.Components.Select(e => new
            {
                E = e,
                Pads = board.Components.FirstOrDefault(c => c.Designator == e.Name)?.Pads.Where(padPoints.ContainsKey).ToList()
                       ?? throw new InvalidDataException("no component " + e.Name + " on the exported board"),
            }).ToList();
            int n0 = nodeOf.Count, size = n0 + 2 * elements.Count;
            var g = new double[size, size];
            var rhs = new double[size];
            Action<int, int, double> conductance = (a, b, value) => { g[a, a] += value; g[b, b] += value; g[a, b] -= value; g[b, a] -= value; };
            Action<int, int, double> current = (from, to, value) => { rhs[from] -= value; rhs[to] += value; };

            foreach (var t in pieces.Where(t => node(t.I) != node(t.J)))
            {
                conductance(node(t.I), node(t.J), t.G);
            }

            var pinG = 1 / settings.PinResistance;
            for (var k = 0; k < elements.Count; k++)
            {
                int p = n0 + 2 * k, q = p + 1;
                var e = elements[k];
                for (var i = 0; i < e.Pads.Count; i++)
                {
                    conductance(node(padPoints[e.Pads[i]][0]), i < e.E.PowerPins ? p : q, pinG);
                }

                switch (e.E.Type)
                {
                    case "Source":
                        conductance(p, q, 1 / settings.SourceResistance);
                        current(q, p, e.E.Value / settings.SourceResistance);
                        break;
                    case "Current":
                        current(p, q, e.E.Value);
                        break;
                    case "Resistor":
                        conductance(p, q, 1 / Math.Max(e.E.Value, 1e-9));
                        break;
                }
            }

            var source = elements.FindIndex(e => e.E.Type == "Source");
            if (source < 0)
            {
                throw new InvalidDataException("no source");
            }

            var v = Solve(g, rhs, n0 + 2 * source + 1);
            var delay = Environment.GetEnvironmentVariable("PDN_SOLVER_DELAY_MS");
            if (!string.IsNullOrEmpty(delay))
            {
                Thread.Sleep(int.Parse(delay));
            }

            // The voltage/current CSV.
            Func<Board.Pad, double> vp = pad => v[node(padPoints[pad][0])];
            Func<double, string> f = x => x.ToString("0.000000", CultureInfo.InvariantCulture);
            var src = elements[source];
            var virtualNames = new HashSet<string>(settings.Components.Select(e => e.Name));
            double srcPower = src.Pads.Take(src.E.PowerPins).Average(vp), srcGround = src.Pads.Skip(src.E.PowerPins).DefaultIfEmpty().Average(p => p == null ? 0 : vp(p));
            var csv = new StringBuilder("Voltage and current results\nDevice,Power Pin,Ground Pin,Voltage(V),Drop on Power(V),Drop on Ground(V),Current(A),Pin Resistance(Ohm)\n");
            for (var k = 0; k < elements.Count; k++)
            {
                var e = elements[k];
                if (e.E.Type != "Source" && e.E.Type != "Current")
                {
                    continue;
                }

                var refs = e.Pads.Skip(e.E.PowerPins).ToList();
                for (var i = 0; i < e.E.PowerPins && i < e.Pads.Count; i++)
                {
                    Board.Pad pwr = e.Pads[i], gnd = refs.Count == 0 ? null : refs[Math.Min(i, refs.Count - 1)];
                    double vPwr = vp(pwr), vGnd = gnd == null ? 0 : vp(gnd), vP = v[n0 + 2 * k], vQ = v[n0 + 2 * k + 1];
                    var isSource = e.E.Type == "Source";
                    csv.AppendLine(string.Join(",", i == 0 ? e.E.Type + ":" + e.E.Name : "", PinName(owner, pwr, virtualNames), gnd == null ? "" : PinName(owner, gnd, virtualNames),
                        f(vPwr - vGnd), f(isSource ? vP - vPwr : srcPower - vPwr), f(isSource ? vGnd - vQ : vGnd - srcGround),
                        f(Math.Abs(vPwr - vP) * pinG), f(settings.PinResistance)));
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(settings.CsvFile)));
            File.WriteAllText(settings.CsvFile, csv.ToString());

            // The mesh: tracks as rectangles coloured by their ends' voltages and their current density, pads as squares.
            var children = new List<Dictionary<string, object>>();
            foreach (var net in settings.Nets)
            {
                foreach (var layer in copper)
                {
                    var vertices = new List<double[]>();
                    var patches = new List<int[]>();
                    var volts = new List<double>();
                    var density = new List<double>();
                    var direction = new List<double[]>();
                    Action<double[][], double[], double, double[]> quad = (corners, cv, cd, dir) =>
                    {
                        var b = vertices.Count + 1;
                        vertices.AddRange(corners);
                        volts.AddRange(cv);
                        density.AddRange(Enumerable.Repeat(cd, 4));
                        patches.Add(new[] { b, b + 1, b + 2 });
                        patches.Add(new[] { b, b + 2, b + 3 });
                        direction.Add(dir);
                        direction.Add(dir);
                    };
                    foreach (var t in pieces.Where(t => t.T.Net == net && t.T.Layer == layer.OdbName))
                    {
                        double dx = t.X2 - t.X1, dy = t.Y2 - t.Y1, len = Math.Max(Math.Sqrt(dx * dx + dy * dy), 1e-9);
                        double nx = -dy / len * t.T.Width / 2, ny = dx / len * t.T.Width / 2, va = v[node(t.I)], vb = v[node(t.J)];
                        var amps = (va - vb) * t.G;
                        var cd = Math.Abs(amps) / (t.T.Width * MilToM * layer.Thickness * MilToM);
                        quad(new[] { new[] { t.X1 + nx, t.Y1 + ny, layer.Z }, new[] { t.X1 - nx, t.Y1 - ny, layer.Z }, new[] { t.X2 - nx, t.Y2 - ny, layer.Z }, new[] { t.X2 + nx, t.Y2 + ny, layer.Z } },
                            new[] { va, va, vb, vb }, cd, new[] { Math.Sign(amps) * dx / len, Math.Sign(amps) * dy / len, 0 });
                    }

                    foreach (var pad in padPoints.Keys.Where(p => p.Net == net && p.XSize > 0 && on(p.Layer).Contains(layer.OdbName)))
                    {
                        double hx = pad.XSize / 2, hy = pad.YSize / 2, value = vp(pad);
                        quad(new[] { new[] { pad.X - hx, pad.Y - hy, layer.Z }, new[] { pad.X + hx, pad.Y - hy, layer.Z }, new[] { pad.X + hx, pad.Y + hy, layer.Z }, new[] { pad.X - hx, pad.Y + hy, layer.Z } },
                            new[] { value, value, value, value }, 0, new double[] { 0, 0, 0 });
                    }

                    if (patches.Count > 0)
                    {
                        children.Add(new Dictionary<string, object>
                        {
                            { "Frequency", "0" }, { "Layer", layer.OdbName }, { "Name", net + "_" + layer.OdbName }, { "Net", net }, { "Patches", patches },
                            { "Title", "DC" }, { "Units", "V" }, { "Voltage", volts }, { "CurrentDensity", density }, { "Direction", direction }, { "Vertices", vertices },
                        });
                    }
                }
            }

            File.WriteAllText(settings.MeshFile, JsonConvert.SerializeObject(new Dictionary<string, object> { { "Title", "DC IR drop" }, { "Children", children } }));
            Console.WriteLine("solved {0} nodes, {1} elements", n0, elements.Count);
            return 0;
        }

        /// <summary>The real pad that a virtual component's pad copies: the nearest pad of the same net under it.</summary>
        private static string PinName(Dictionary<Board.Pad, string> owner, Board.Pad pad, HashSet<string> virtualNames)
        {
            var real = owner.Keys.Where(p => !virtualNames.Contains(owner[p]) && p.Net == pad.Net && Math.Abs(p.X - pad.X) <= p.XSize / 2 + 1e-3 && Math.Abs(p.Y - pad.Y) <= p.YSize / 2 + 1e-3)
                .OrderBy(p => Math.Abs(p.X - pad.X) + Math.Abs(p.Y - pad.Y)).FirstOrDefault();
            return real != null ? owner[real] + "-" + real.Name : owner[pad] + "-" + pad.Name;
        }

        /// <summary>The point (dx, dy) from (x, y), turned by degrees about it.</summary>
        private static double[] Turn(double x, double y, double dx, double dy, double degrees)
        {
            double c = Math.Cos(degrees * Math.PI / 180), s = Math.Sin(degrees * Math.PI / 180);
            return new[] { x + dx * c - dy * s, y + dx * s + dy * c };
        }

        /// <summary>Whether (x, y) lies within the outline (its corners [x, y] in order).</summary>
        private static bool Inside(List<double[]> outline, double x, double y)
        {
            var inside = false;
            for (int i = 0, j = outline.Count - 1; i < outline.Count; j = i++)
            {
                double[] a = outline[i], b = outline[j];
                if ((a[1] > y) != (b[1] > y) && x < a[0] + (y - a[1]) * (b[0] - a[0]) / (b[1] - a[1]))
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        /// <summary>Solves g·v = rhs with node ground at 0 V (Gaussian elimination, partial pivoting).</summary>
        private static double[] Solve(double[,] g, double[] rhs, int ground)
        {
            int n = rhs.Length;
            for (var i = 0; i < n; i++)
            {
                g[i, i] += 1e-9;
                g[ground, i] = i == ground ? 1 : 0;
            }

            rhs[ground] = 0;
            for (var c = 0; c < n; c++)
            {
                var pivot = Enumerable.Range(c, n - c).OrderByDescending(r => Math.Abs(g[r, c])).First();
                for (var k = 0; k < n; k++)
                {
                    var t = g[c, k]; g[c, k] = g[pivot, k]; g[pivot, k] = t;
                }

                var tr = rhs[c]; rhs[c] = rhs[pivot]; rhs[pivot] = tr;
                for (var r = c + 1; r < n; r++)
                {
                    var factor = g[r, c] / g[c, c];
                    if (factor == 0)
                    {
                        continue;
                    }

                    for (var k = c; k < n; k++)
                    {
                        g[r, k] -= factor * g[c, k];
                    }

                    rhs[r] -= factor * rhs[c];
                }
            }

            var v = new double[n];
            for (var r = n - 1; r >= 0; r--)
            {
                var sum = rhs[r];
                for (var k = r + 1; k < n; k++)
                {
                    sum -= g[r, k] * v[k];
                }

                v[r] = sum / g[r, r];
            }

            return v;
        }
    }
}

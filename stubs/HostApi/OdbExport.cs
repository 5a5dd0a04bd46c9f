// Stand-in for the host's ODB++ export, which the PDN Analyzer runs before its solver: the board is
// written out plainly as one JSON file (OdbJob below, lengths in mils) with its layer matrix (ODB
// layer names: the outer signal layers "top" and "bottom", the others their lower-case names with
// '_' for anything not a letter or digit), components with their pads, free pads, tracks, arcs,
// vias, fills and polygons (their outlines, arc edges flattened). Regions are not written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace PCB
{
    public partial interface IPCB_ServerInterface
    {
        void ExportODB(IPCB_Board board, string fileName);
    }

    public partial class PcbServer
    {
        public void ExportODB(IPCB_Board board, string fileName)
        {
            var job = OdbJob.From((PcbBoard)board);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            File.WriteAllText(fileName, JsonConvert.SerializeObject(job, Formatting.Indented));
        }
    }

    /// <summary>The exported board.</summary>
    public partial class OdbJob
    {
        public string Board { get; set; }
        public List<Layer> Matrix { get; } = new List<Layer>();
        public List<string> Nets { get; } = new List<string>();
        public List<Component> Components { get; } = new List<Component>();
        public List<Pad> Pads { get; } = new List<Pad>();
        public List<Track> Tracks { get; } = new List<Track>();
        public List<Track> Arcs { get; } = new List<Track>();
        public List<Via> Vias { get; } = new List<Via>();
        public List<Fill> Fills { get; } = new List<Fill>();
        public List<Polygon> Polygons { get; } = new List<Polygon>();

        /// <summary>A copper or dielectric layer, top to bottom; Z is the depth of its top below the board's top; a plane has its Net.</summary>
        public class Layer { public string Name, OdbName, Type, Net; public double Thickness, Z; }
        public class Component { public string Designator, Comment, Layer; public double X, Y; public List<Pad> Pads = new List<Pad>(); }
        public class Pad { public string Name, Net, Layer; public double X, Y, XSize, YSize, HoleSize; }
        /// <summary>A track, or an arc from its start to its end point (Length is the arc's).</summary>
        public class Track { public string Layer, Net; public double X1, Y1, X2, Y2, Width, Length; }
        public class Via { public string Net, StartLayer, StopLayer; public double X, Y, Size, HoleSize; }
        public class Fill { public string Layer, Net; public double X, Y, Length, Width, Rotation; }
        /// <summary>A polygon's outline points, [x, y] each.</summary>
        public class Polygon { public string Layer, Net; public List<double[]> Points; }


        public static OdbJob From(PcbBoard board)
        {
            var job = new OdbJob { Board = board.FileName };
            var names = new Dictionary<uint, string>();
            var signals = board.Stack.Layers.Where(l => new V7_Layer(l.V7Layer).IsSignalLayer()).ToList();
            double z = 0;
            foreach (var l in board.Stack.Layers.Where(l => l.V7Layer.IsElectricalLayer() || l.V7Layer.IsDielectricLayer()))
            {
                var name = l == signals.FirstOrDefault() ? "top" : l == signals.LastOrDefault() ? "bottom"
                    : new string(l.Name.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
                names[l.V7Layer.ID] = name;
                var type = l is PcbPlaneLayer ? "plane" : l is PcbElectricalLayer ? "signal" : "dielectric";
                job.Matrix.Add(new Layer { Name = l.Name, OdbName = name, Type = type, Net = (l as PcbPlaneLayer)?.NetName, Thickness = PcbBoard.ToMil(l.Thickness), Z = z });
                z += PcbBoard.ToMil(l.Thickness);
            }

            Func<TV6_Layer, string> layerOf = l => names.TryGetValue((uint)l, out var n) ? n : PcbLayerStack.DefaultName(new V7_Layer(l));
            Func<PcbPad, Pad> pad = p => new Pad
            {
                Name = p.Name, Net = p.Net?.Name, Layer = layerOf(p.Layer), X = PcbBoard.ToMil(p.X), Y = PcbBoard.ToMil(p.Y),
                XSize = PcbBoard.ToMil(p.Default.XSize), YSize = PcbBoard.ToMil(p.Default.YSize), HoleSize = PcbBoard.ToMil(p.HoleSize),
            };
            foreach (var o in board.Objects)
            {
                switch (o)
                {
                    case PcbNet n:
                        job.Nets.Add(n.Name);
                        break;
                    case PcbComponent c:
                        var component = new Component { Designator = c.Name.Text, Comment = c.Comment.Text, Layer = layerOf(c.Layer), X = PcbBoard.ToMil(c.X), Y = PcbBoard.ToMil(c.Y) };
                        component.Pads.AddRange(c.Members.OfType<PcbPad>().Select(pad));
                        job.Components.Add(component);
                        break;
                    case PcbPad p when p.Component == null:
                        job.Pads.Add(pad(p));
                        break;
                    case PcbTrack t:
                        job.Tracks.Add(new Track
                        {
                            Layer = layerOf(t.Layer), Net = t.Net?.Name, X1 = PcbBoard.ToMil(t.X1), Y1 = PcbBoard.ToMil(t.Y1), X2 = PcbBoard.ToMil(t.X2), Y2 = PcbBoard.ToMil(t.Y2), Width = PcbBoard.ToMil(t.Width),
                            Length = PcbBoard.ToMil((int)Math.Sqrt(Math.Pow(t.X2 - t.X1, 2) + Math.Pow(t.Y2 - t.Y1, 2))),
                        });
                        break;
                    case PcbArc a:
                        var sweep = ((a.EndAngle - a.StartAngle) % 360 + 360) % 360;
                        job.Arcs.Add(new Track
                        {
                            Layer = layerOf(a.Layer), Net = a.Net?.Name, X1 = PcbBoard.ToMil(a.GetState_StartX()), Y1 = PcbBoard.ToMil(a.GetState_StartY()),
                            X2 = PcbBoard.ToMil(a.GetState_EndX()), Y2 = PcbBoard.ToMil(a.GetState_EndY()), Width = PcbBoard.ToMil(a.Width), Length = PcbBoard.ToMil(a.Radius) * sweep * Math.PI / 180,
                        });
                        break;
                    case PcbVia v:
                        job.Vias.Add(new Via
                        {
                            Net = v.Net?.Name, X = PcbBoard.ToMil(v.X), Y = PcbBoard.ToMil(v.Y), Size = PcbBoard.ToMil(v.Size), HoleSize = PcbBoard.ToMil(v.HoleSize),
                            StartLayer = layerOf(((PcbLayerObject)v.StartLayer())?.V6Layer ?? TV6_Layer.eTopLayer),
                            StopLayer = layerOf(((PcbLayerObject)v.StopLayer())?.V6Layer ?? TV6_Layer.eBottomLayer),
                        });
                        break;
                    case PcbFill f:
                        job.Fills.Add(new Fill { Layer = layerOf(f.Layer), Net = f.Net?.Name, X = PcbBoard.ToMil(f.X), Y = PcbBoard.ToMil(f.Y), Length = PcbBoard.ToMil(f.Length), Width = PcbBoard.ToMil(f.Width), Rotation = f.Rotation });
                        break;
                    case PcbPolygon g:
                        job.Polygons.Add(new Polygon { Layer = layerOf(g.Layer), Net = g.Net?.Name, Points = PcbGeometry.Outline(g.Segments).Points.Select(q => new[] { PcbBoard.ToMil(q.X), PcbBoard.ToMil(q.Y) }).ToList() });
                        break;
                }
            }

            return job;
        }
    }
}

// Stand-in for the host's PCB contour services: outlines of pads, vias, tracks, arcs, fills, polygons
// and regions as point lists (arcs and round corners flattened), and the touch test between outlines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PCB
{
    public partial struct PcbPoint
    {
        public PcbPoint(int x, int y) { X = x; Y = y; }
        public int X { get; }
        public int Y { get; }
    }

    public partial class PcbContour : IPCB_Contour
    {
        public List<PcbPoint> Points { get; } = new List<PcbPoint>();
        public int GetState_Count() { return Points.Count; }
        public int GetState_PointX(int index) { return Points[index].X; }
        public int GetState_PointY(int index) { return Points[index].Y; }
    }

    public partial class PcbGeometricPolygon : IPCB_GeometricPolygon
    {
        public List<PcbContour> Contours { get; } = new List<PcbContour>();
        public int GetState_Count() { return Contours.Count; }
        public IPCB_Contour GetState_Contour(int index) { return Contours[index]; }
    }

    public partial class PcbContourMaker : IPCB_ContourMaker
    {
        /// <summary>
        /// The primitive's outline on the layer, grown by expansion (pads, vias, tracks, arcs and fills;
        /// polygons and regions as drawn). Empty when the primitive has nothing on that layer; a
        /// multilayer layer argument means the top layer.
        /// </summary>
        public IPCB_GeometricPolygon MakeContour(IPCB_Primitive primitive, int expansion, TV6_Layer layer)
        {
            var result = new PcbGeometricPolygon();
            var item = (PcbPrimitive)primitive;
            if (layer == TV6_Layer.eMultiLayer)
            {
                layer = TV6_Layer.eTopLayer;
            }

            if (!(item is PcbPad) && !(item is PcbVia) && item.Layer != layer)
            {
                return result;
            }

            switch (item)
            {
                case PcbPad pad:
                    var shape = pad.ShapeOn(new V7_Layer(layer));
                    if (shape != null && shape.Shape != TShape.eNoShape)
                    {
                        result.Contours.Add(PcbGeometry.Pad(pad, shape, expansion));
                    }

                    break;
                case PcbVia via:
                    if (via.GetState_SizeOnLayer(new V7_Layer(layer)) > 0 || via.Board == null)
                    {
                        result.Contours.Add(PcbGeometry.RoundRect(via.X, via.Y, via.Size / 2 + expansion, via.Size / 2 + expansion, via.Size / 2 + expansion, 0, 8));
                    }

                    break;
                case PcbTrack track:
                    var half = track.Width / 2 + expansion;
                    var length = Math.Sqrt(Math.Pow(track.X2 - track.X1, 2) + Math.Pow(track.Y2 - track.Y1, 2));
                    var angle = Math.Atan2(track.Y2 - track.Y1, track.X2 - track.X1) * 180 / Math.PI;
                    result.Contours.Add(PcbGeometry.RoundRect((track.X1 + track.X2) / 2.0, (track.Y1 + track.Y2) / 2.0, length / 2 + half, half, half, angle, 8));
                    break;
                case PcbArc arc:
                    result.Contours.Add(PcbGeometry.ThickArc(arc, arc.Width / 2 + expansion));
                    break;
                case PcbFill fill:
                    result.Contours.Add(PcbGeometry.Fill(fill, expansion));
                    break;
                case PcbPolygon polygon:
                    result.Contours.Add(PcbGeometry.Outline(polygon.Segments));
                    break;
                case PcbRegion region:
                    result.Contours.Add(region.Outline);
                    result.Contours.AddRange(region.Holes);
                    break;
            }

            return result;
        }
    }

    public partial class PcbContourUtilities : IPCB_ContourUtilities
    {
        public bool GeometricPolygonsTouch(IPCB_GeometricPolygon a, IPCB_GeometricPolygon b)
        {
            var pa = (PcbGeometricPolygon)a;
            var pb = (PcbGeometricPolygon)b;
            return pa.Contours.Count > 0 && pb.Contours.Count > 0 && PcbGeometry.Touch(pa.Contours[0].Points, pb.Contours[0].Points);
        }
    }

    public static partial class PcbGeometry
    {
        public static PcbPoint OnCircle(double cx, double cy, double radius, double angle)
        {
            return Place(radius, 0, cx, cy, angle);
        }

        private static PcbPoint Place(double x, double y, double cx, double cy, double angle)
        {
            var a = angle * Math.PI / 180;
            return new PcbPoint((int)Math.Round(cx + x * Math.Cos(a) - y * Math.Sin(a)), (int)Math.Round(cy + x * Math.Sin(a) + y * Math.Cos(a)));
        }

        /// <summary>
        /// A rectangle of half sizes hx, hy with corners rounded by r (steps points per corner; one step
        /// cuts the corner straight), rotated by angle around its centre cx, cy.
        /// </summary>
        public static PcbContour RoundRect(double cx, double cy, double hx, double hy, double r, double angle, int steps)
        {
            var contour = new PcbContour();
            r = Math.Max(0, Math.Min(r, Math.Min(hx, hy)));
            var corners = new[] { new[] { 1, 1 }, new[] { -1, 1 }, new[] { -1, -1 }, new[] { 1, -1 } };
            for (var c = 0; c < 4; c++)
            {
                double ox = corners[c][0] * (hx - r), oy = corners[c][1] * (hy - r);
                for (var s = 0; s <= (r > 0 ? steps : 0); s++)
                {
                    var a = (c * 90 + (r > 0 ? 90.0 * s / steps : 45)) * Math.PI / 180;
                    var p = r > 0 ? Place(ox + r * Math.Cos(a), oy + r * Math.Sin(a), cx, cy, angle) : Place(corners[c][0] * hx, corners[c][1] * hy, cx, cy, angle);
                    contour.Points.Add(p);
                }
            }

            return contour;
        }

        public static PcbContour Pad(PcbPad pad, PadShape shape, int expansion)
        {
            double hx = shape.XSize / 2.0 + expansion, hy = shape.YSize / 2.0 + expansion, small = Math.Min(hx, hy);
            var offset = Place(shape.XOffset, shape.YOffset, pad.X, pad.Y, pad.Rotation);
            switch (shape.Shape)
            {
                case TShape.eRectangular: return RoundRect(offset.X, offset.Y, hx, hy, 0, pad.Rotation, 1);
                case TShape.eOctagonal: return RoundRect(offset.X, offset.Y, hx, hy, small / 2, pad.Rotation, 1);
                case TShape.eRoundedRectangular: return RoundRect(offset.X, offset.Y, hx, hy, small * shape.CornerRadius / 100.0, pad.Rotation, 8);
                default: return RoundRect(offset.X, offset.Y, hx, hy, small, pad.Rotation, 8);
            }
        }

        public static PcbContour Fill(PcbFill fill, int expansion)
        {
            return RoundRect(fill.X, fill.Y, fill.Length / 2.0 + expansion, fill.Width / 2.0 + expansion, 0, fill.Rotation, 1);
        }

        /// <summary>An arc of the given half width: outer edge forward, inner edge back.</summary>
        public static PcbContour ThickArc(PcbArc arc, int half)
        {
            var contour = new PcbContour();
            var sweep = arc.EndAngle - arc.StartAngle;
            sweep = sweep <= 0 ? sweep + 360 : sweep;
            const int steps = 16;
            for (var i = 0; i <= steps; i++)
            {
                contour.Points.Add(OnCircle(arc.CX, arc.CY, arc.Radius + half, arc.StartAngle + sweep * i / steps));
            }

            for (var i = steps; i >= 0; i--)
            {
                contour.Points.Add(OnCircle(arc.CX, arc.CY, Math.Max(0, arc.Radius - half), arc.StartAngle + sweep * i / steps));
            }

            return contour;
        }

        /// <summary>A polygon outline with its arc edges flattened, each arc running from its vertex to the next.</summary>
        public static PcbContour Outline(List<PolySegment> segments)
        {
            var contour = new PcbContour();
            for (var i = 0; i < segments.Count; i++)
            {
                var s = segments[i];
                contour.Points.Add(new PcbPoint(s.Vx, s.Vy));
                if (s.Kind == TPolySegmentType.ePolySegmentArc)
                {
                    var next = segments[(i + 1) % segments.Count];
                    double from = Math.Atan2(s.Vy - s.Cy, s.Vx - s.Cx) * 180 / Math.PI, to = Math.Atan2(next.Vy - s.Cy, next.Vx - s.Cx) * 180 / Math.PI;
                    var sweep = IsClockWise(s) ? -((from - to + 360) % 360) : (to - from + 360) % 360;
                    for (var k = 1; k < 8; k++)
                    {
                        contour.Points.Add(OnCircle(s.Cx, s.Cy, s.Radius, from + sweep * k / 8));
                    }
                }
            }

            return contour;
        }

        /// <summary>Clockwise when the vertex lies nearer the Angle2 end of the arc than its Angle1 end.</summary>
        private static bool IsClockWise(PolySegment s)
        {
            var p1 = OnCircle(s.Cx, s.Cy, s.Radius, s.Angle1);
            var p2 = OnCircle(s.Cx, s.Cy, s.Radius, s.Angle2);
            return Distance(p1, s.Vx, s.Vy) > Distance(p2, s.Vx, s.Vy);
        }

        private static double Distance(PcbPoint p, double x, double y) { return Math.Pow(p.X - x, 2) + Math.Pow(p.Y - y, 2); }

        /// <summary>True when the outlines share a point: crossing or touching edges, or one inside the other.</summary>
        public static bool Touch(List<PcbPoint> a, List<PcbPoint> b)
        {
            if (a.Count == 0 || b.Count == 0)
            {
                return false;
            }

            for (var i = 0; i < a.Count; i++)
            {
                for (var j = 0; j < b.Count; j++)
                {
                    if (SegmentsMeet(a[i], a[(i + 1) % a.Count], b[j], b[(j + 1) % b.Count]))
                    {
                        return true;
                    }
                }
            }

            return Inside(a[0], b) || Inside(b[0], a);
        }

        private static double Cross(PcbPoint o, PcbPoint a, PcbPoint b) { return (double)(a.X - o.X) * (b.Y - o.Y) - (double)(a.Y - o.Y) * (b.X - o.X); }

        private static bool Within(PcbPoint a, PcbPoint b, PcbPoint p)
        {
            return Math.Min(a.X, b.X) <= p.X && p.X <= Math.Max(a.X, b.X) && Math.Min(a.Y, b.Y) <= p.Y && p.Y <= Math.Max(a.Y, b.Y);
        }

        private static bool SegmentsMeet(PcbPoint p1, PcbPoint p2, PcbPoint q1, PcbPoint q2)
        {
            double d1 = Cross(q1, q2, p1), d2 = Cross(q1, q2, p2), d3 = Cross(p1, p2, q1), d4 = Cross(p1, p2, q2);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
            {
                return true;
            }

            return (d1 == 0 && Within(q1, q2, p1)) || (d2 == 0 && Within(q1, q2, p2)) || (d3 == 0 && Within(p1, p2, q1)) || (d4 == 0 && Within(p1, p2, q2));
        }

        private static bool Inside(PcbPoint p, List<PcbPoint> polygon)
        {
            var inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                PcbPoint a = polygon[i], b = polygon[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (double)(b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }

            return inside;
        }
    }
}

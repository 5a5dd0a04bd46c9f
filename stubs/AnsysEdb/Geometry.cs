// A stand-in for the Ansys EDB API (Ansys.Ansoft.Edb.Geometry): points, arcs and polygons, equal
// when their values are equal.
using System.Collections.Generic;
using System.Linq;
using Ansys.Ansoft.Edb.Utility;

namespace Ansys.Ansoft.Edb.Geometry
{
    /// <summary>
    /// Points, straight segments or arcs, and polygons, all of which print their values as text.
    /// Points compare by their X and Y values. A polygon built from arcs takes each arc's start
    /// plus the last arc's end as its points, and prints its arcs.
    /// </summary>
    public enum RotationDirection { CW, CCW }

    public class PointData
    {
        public PointData(Value x, Value y) { X = x; Y = y; }

        public Value X { get; }
        public Value Y { get; }

        public override bool Equals(object obj) { return obj is PointData p && p.X.Equals(X) && p.Y.Equals(Y); }

        public override int GetHashCode() { return X.GetHashCode() * 31 ^ Y.GetHashCode(); }

        public override string ToString() { return "(" + X + " " + Y + ")"; }
    }

    /// <summary>A straight segment, or an arc with its direction around a centre.</summary>
    public class ArcData
    {
        private readonly RotationDirection? direction;
        private readonly PointData center;

        public ArcData(PointData start, PointData end) { Start = start; End = end; }

        public ArcData(PointData start, PointData end, RotationDirection direction, PointData center) : this(start, end)
        {
            this.direction = direction;
            this.center = center;
        }

        public PointData Start { get; }
        public PointData End { get; }

        public override string ToString()
        {
            return Start + (direction == null ? "" : " arc " + direction + " around " + center + " to") + " " + End;
        }
    }

    public class PolygonData
    {
        private readonly bool closed;
        private List<ArcData> arcs;

        public PolygonData(List<PointData> points, bool closed)
        {
            Points = points;
            this.closed = closed;
        }

        public static PolygonData CreateFromArcs(List<ArcData> arcs, bool closed)
        {
            return new PolygonData(arcs.Select(a => a.Start).Concat(arcs.Skip(arcs.Count - 1).Select(a => a.End)).ToList(), closed)
                { arcs = arcs };
        }

        public List<PointData> Points { get; private set; }

        public override string ToString()
        {
            return (closed ? "closed " : "open ") + (arcs == null
                ? string.Join(" ", Points)
                : string.Join(" | ", arcs));
        }
    }
}

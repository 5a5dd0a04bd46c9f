using System.Windows;
using System.Windows.Media.Media3D;

namespace PDNAnalyzer.Common
{
    /// <summary>
    /// Finds the closest point of a triangle to a point. It minimises Q(s,t) = |V0 + s*edge0 +
    /// t*edge1 - point|^2 over s &gt;= 0, t &gt;= 0, s + t &lt;= 1. The 2-D Vector holds (s,t).
    /// </summary>
    class PointToTriangleDistance
    {
        public struct Triangle
        {
            public Point3D V0;
            public Point3D V1;
            public Point3D V2;
        }

        /// <summary>
        /// Minimum on edge V0-V2 (s = 0): t = -b1/a11, clamped to [0,1].
        /// </summary>
        private void GetMinEdge02(double a11, double b1, ref Vector p)
        {
            p.X = 0;
            if (b1 >= 0)
            {
                p.Y = 0;
            }
            else if (a11 + b1 <= 0)
            {
                p.Y = 1;
            }
            else
            {
                p.Y = -b1 / a11;
            }
        }

        /// <summary>
        /// Minimum on edge V1-V2 (s = 1 - t). h0 and h1 are half the slope of Q along that edge at
        /// V1 and V2, and the zero is found by linear interpolation.
        /// </summary>
        private void GetMinEdge12(double a01, double a11, double b1, double f10, double f01, ref Vector p)
        {
            var h0 = a01 + b1 - f10;
            if (h0 >= 0)
            {
                p.Y = 0;
            }
            else
            {
                var h1 = a11 + b1 - f01;
                if (h1 <= 0)
                {
                    p.Y = 1;
                }
                else
                {
                    p.Y = h0 / (h0 - h1);
                }
            }
            p.X = 1 - p.Y;
        }

        /// <summary>
        /// The slope is linear along p0-p1, so its zero lies at fraction h0/(h0-h1).
        /// </summary>
        private void GetMinInterior(Vector p0, double h0, Vector p1, double h1, ref Vector p)
        {
            var zeroFraction = h0 / (h0 - h1);
            p = (1 - zeroFraction) * p0 + zeroFraction * p1;
        }

        /// <summary>
        /// Example: for V0=(0,0,0), V1=(1,0,0), V2=(0,1,0) and point (0.25,0.25,1), the interior
        /// branch gives p=(0.25,0.25), minPoint (0.25,0.25,0) and distance 1.
        /// </summary>
        public double MinDist(Triangle triangle, Point3D point, out Point3D minPoint)
        {
            minPoint = new Point3D();

            var diff = point - triangle.V0;
            var edge0 = triangle.V1 - triangle.V0;
            var edge1 = triangle.V2 - triangle.V0;
            var a00 = Vector3D.DotProduct(edge0, edge0);
            var a01 = Vector3D.DotProduct(edge0, edge1);
            var a11 = Vector3D.DotProduct(edge1, edge1);
            var b0 = -Vector3D.DotProduct(diff, edge0);
            var b1 = -Vector3D.DotProduct(diff, edge1);
            // f00, f10 and f01 are half of dQ/ds at V0, V1 and V2. Their signs tell where the line
            // dQ/ds = 0 crosses the triangle.
            var f00 = b0;
            var f10 = b0 + a00;
            var f01 = b0 + a01;

            Vector p0 = new Vector(0, 0), p1 = new Vector(0, 0), p = new Vector(0, 0);
            double dt1, h0, h1;

            // p0 and p1 are where that line meets the boundary. h0 and h1 are the slopes of Q
            // along it at each end. Their signs pick an end, an edge, or the zero crossing between
            // them.
            if (f00 >= 0)
            {
                if (f01 >= 0)
                {
                    GetMinEdge02(a11, b1, ref p);
                }
                else
                {
                    p0.X = 0;
                    p0.Y = f00 / (f00 - f01);
                    p1.X = f01 / (f01 - f10);
                    p1.Y = 1 - p1.X;
                    dt1 = p1.Y - p0.Y;
                    h0 = dt1 * (a11 * p0.Y + b1);
                    if (h0 >= 0)
                    {
                        GetMinEdge02(a11, b1, ref p);
                    }
                    else
                    {
                        h1 = dt1 * (a01 * p1.X + a11 * p1.Y + b1);
                        if (h1 <= 0)
                        {
                            GetMinEdge12(a01, a11, b1, f10, f01, ref p);                
                        }
                        else
                        {
                            GetMinInterior(p0, h0, p1, h1, ref p);
                           
                        }
                    }
                }
            }
            else if (f01 <= 0)
            {
                if (f10 <= 0)
                {
                    GetMinEdge12(a01, a11, b1, f10, f01, ref p);
                }
                else
                {
                    p0.X = f00 / (f00 - f10);
                    p0.Y = 0;
                    p1.X = f01 / (f01 - f10);
                    p1.Y = 1 - p1.X;
                    h0 = p1.Y * (a01 * p0.X + b1);
                    if (h0 >= 0)
                    {
                        p = p0;
                    }
                    else
                    {
                        h1 = p1.Y * (a01 * p1.X + a11 * p1.Y + b1);
                        if (h1 <= 0)
                        {
                            GetMinEdge12(a01, a11, b1, f10, f01, ref p);
                        }
                        else
                        {
                            GetMinInterior(p0, h0, p1, h1, ref p);
                        }
                    }
                }
            }
            else if (f10 <= 0)
            {
                p0.X = 0;
                p0.Y = f00 / (f00 - f01);
                p1.X = f01 / (f01 - f10);
                p1.Y = 1 - p1.X;
                double dTmp = p1.Y - p0.Y;
                h0 = dTmp * (a11 * p0.Y + b1);
                if (h0 >= 0)
                {
                    GetMinEdge02(a11, b1, ref p);
                }
                else
                {
                    h1 = dTmp * (a01 * p1.X + a11 * p1.Y + b1);
                    if (h1 <= 0)
                    {
                        GetMinEdge12(a01, a11, b1, f10, f01, ref p);
                    }
                    else
                    {
                        GetMinInterior(p0, h0, p1, h1, ref p);
                    }
                }
            }
            else
            {
                p0.X = f00 / (f00 - f10);
                p0.Y = 0;
                p1.X = 0;
                p1.Y = f00 / (f00 - f01);
                h0 = p1.Y * (a01 * p0.X + b1);
                if (h0 >= 0)
                {
                    p = p0;
                }
                else
                {
                    h1 = p1.Y * (a11 * p1.Y + b1);
                    if (h1 <= 0)
                    {
                        GetMinEdge02(a11, b1, ref p);
                    }
                    else
                    {
                        GetMinInterior(p0, h0, p1, h1, ref p);
                    }
                }
            }

            minPoint = triangle.V0 + p.X * edge0 + p.Y * edge1;
            var dat = point - minPoint;
            return dat.Length;
        }
    }
}

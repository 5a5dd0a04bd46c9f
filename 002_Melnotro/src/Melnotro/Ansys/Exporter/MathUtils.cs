/*
 * Supplies 2D rotation helpers built on the standard rotation matrix with angles in radians, plus
 * degree conversion.
 */
using System;
using System.Windows;

namespace Melnotro.Ansys.Exporter
{
    internal static class MathUtils
    {
        public static Vector Rotate(this Vector v, double angle)
        {
            double cosA = Math.Cos(angle);
            double sinA = Math.Sin(angle);
            // Rotates counterclockwise for positive angles: (1,0) by π/2 gives about (0,1).
            return new Vector(cosA * v.X - sinA * v.Y, sinA * v.X + cosA * v.Y);
        }
        public static Point RotateAroundPoint(double cx, double cy, double x, double y, double angle)
        {

            // Translates to the centre, rotates, then translates back.
            Vector v = Rotate(new Vector(x - cx, y - cy), angle);
            return new Point(cx + v.X, cy + v.Y);
        }
        public static double ToRad(this double angleDeg)
        {
            // For example, 90 gives π/2.
            return angleDeg / 180.0 * Math.PI;
        }
    }
}

/*
 * Provides a 3D vector as a value type, with static helpers for creation, addition, subtraction,
 * cross product and length, plus a pair of net names. The fields are private and have no getters,
 * so code outside the struct can only build vectors with these helpers and read them through
 * Vec3Length or Area.
 */
using System;
using System.Windows.Forms;

namespace PDNAnalyzer.Data
{
    struct Vector3D
    {
        private double x;
        private double y;
        private double z;

        public static Vector3D Vec3Create(double x, double y, double z)
        {
            Vector3D result;

            result.x = x;
            result.y = y;
            result.z = z;

            return result;
        }

        public static Vector3D Vec3Add(Vector3D v1, Vector3D v2)
        {
            Vector3D result;

            result.x = v1.x + v2.x;
            result.y = v1.y + v2.y;
            result.z = v1.z + v2.z;

            return result;
        }

        public static Vector3D Vec3Sub(Vector3D v1, Vector3D v2)
        {
            Vector3D result;

            result.x = v1.x - v2.x;
            result.y = v1.y - v2.y;
            result.z = v1.z - v2.z;

            return result;
        }

        public static Vector3D Vec3Cross(Vector3D v1, Vector3D v2)
        {
            Vector3D result;

            result.x = v1.y * v2.z - v1.z * v2.y;
            result.y = v1.z * v2.x - v1.x * v2.z;
            result.z = v1.x * v2.y - v1.y * v2.x;

            return result;
        }

        public static double Vec3Length(Vector3D v)
        {
            return Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        }

        /// <summary>
        /// Signed area from the x and y of three points, with z ignored. It is positive for
        /// counter-clockwise order: (0,0), (1,0), (0,1) gives 0.5. The vector it is called on plays
        /// no part.
        /// </summary>
        public double Area(Vector3D v1, Vector3D v2, Vector3D v3)
        {
            return (v1.x * v2.y + v1.y * v3.x + v2.x * v3.y - v1.x * v3.y - v1.y * v2.x - v2.y * v3.x) / 2;
        }
    }

    /// <summary>
    /// Holds two net names, with no order or check that they differ.
    /// </summary>
    struct NetPair
    {
        public string Net1 { get; set; }
        public string Net2 { get; set; }
    }
}

// Replacement for the SystemEx library: the vector that sketches, faces and planes use.
using System;

namespace SystemEx
{
    public class Vector3
    {
        public Vector3() { }

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3 Negate => new Vector3(-X, -Y, -Z);

        /// <summary>The angle between the two vectors, in radians (0 to pi).</summary>
        public static double Angle(Vector3 a, Vector3 b)
        {
            double dot = a.X * b.X + a.Y * b.Y + a.Z * b.Z;
            double lengths = Math.Sqrt(a.X * a.X + a.Y * a.Y + a.Z * a.Z) * Math.Sqrt(b.X * b.X + b.Y * b.Y + b.Z * b.Z);
            return Math.Acos(Math.Max(-1, Math.Min(1, dot / lengths)));
        }
    }
}

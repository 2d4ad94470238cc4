using System.Numerics;

namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// A point or direction in double precision; three doubles in a row, as the engine writes
    /// them. Equality compares the coordinates exactly.
    /// </summary>
    public record struct VectorD3(double X, double Y, double Z)
    {
        public static VectorD3 Zero => default;

        public static VectorD3 operator +(VectorD3 a, VectorD3 b) => new VectorD3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static VectorD3 operator -(VectorD3 a, VectorD3 b) => new VectorD3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static VectorD3 operator -(VectorD3 a) => new VectorD3(-a.X, -a.Y, -a.Z);

        public static VectorD3 operator *(VectorD3 a, double factor) => new VectorD3(a.X * factor, a.Y * factor, a.Z * factor);

        /// <summary>
        /// Cuts to single precision, so it is meant for values already moved near the origin.
        /// </summary>
        public static explicit operator Vector3(VectorD3 a) => new Vector3((float)a.X, (float)a.Y, (float)a.Z);
    }
}

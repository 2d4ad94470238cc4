/*
 * Keeps a 4x4 transform in double precision while it is composed, and narrows to
 * System.Numerics.Matrix4x4 only through the explicit cast at the end. The factories build
 * identity, uniform scale and translation matrices, and the product chains them in left-to-right
 * order.
 */
using System.Numerics;

namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// A 4x4 matrix in double precision for row vectors, laid out like Matrix4x4: the translation
    /// sits in M41 to M43, and a * b applies a first, then b.
    /// </summary>
    public struct MatrixD4x4
    {
        public double M11, M12, M13, M14;
        public double M21, M22, M23, M24;
        public double M31, M32, M33, M34;
        public double M41, M42, M43, M44;

        public static MatrixD4x4 Identity => new MatrixD4x4 { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

        public static MatrixD4x4 CreateScale(double scale)
        {
            // M44 stays 1, so only x, y and z are scaled: with scale 0.001 the row [1000, 0, 0, 1]
            // becomes [1, 0, 0, 1].
            return new MatrixD4x4 { M11 = scale, M22 = scale, M33 = scale, M44 = 1 };
        }

        public static MatrixD4x4 CreateTranslation(VectorD3 translation)
        {
            var m = Identity;
            // The offset goes in the bottom row because points are row vectors [x, y, z, 1]; a
            // translation of (5, 0, 0) moves (1, 2, 3) to (6, 2, 3).
            m.M41 = translation.X;
            m.M42 = translation.Y;
            m.M43 = translation.Z;
            return m;
        }

        public static MatrixD4x4 operator *(MatrixD4x4 a, MatrixD4x4 b)
        {
            // Each entry is a row of a dotted with a column of b. For CreateScale(2) *
            // CreateTranslation(t) the diagonal is 2 and the bottom row is (t.X, t.Y, t.Z, 1), so
            // a point is scaled first and moved after.
            return new MatrixD4x4
            {
                M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
                M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
                M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
                M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
                M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
                M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
                M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
                M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
                M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44
            };
        }

        public static explicit operator Matrix4x4(MatrixD4x4 m)
        {
            // Each entry is rounded to float, about seven significant digits, so large
            // translations lose precision; the argument order matches the field order.
            return new Matrix4x4(
                (float)m.M11, (float)m.M12, (float)m.M13, (float)m.M14,
                (float)m.M21, (float)m.M22, (float)m.M23, (float)m.M24,
                (float)m.M31, (float)m.M32, (float)m.M33, (float)m.M34,
                (float)m.M41, (float)m.M42, (float)m.M43, (float)m.M44);
        }
    }
}

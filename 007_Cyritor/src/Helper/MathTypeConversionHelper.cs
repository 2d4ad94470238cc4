namespace Cyritor.Helper;

/// <summary>
/// Converts between System.Numerics and the engine's math types. Both use row vectors, so matrices
/// copy element by element.
/// </summary>
public static class MathTypeConversionHelper
{
    public static Stride.Core.Mathematics.Vector3 ToStrideVector(this System.Numerics.Vector3 vector)
        => new(vector.X, vector.Y, vector.Z);

    public static System.Numerics.Quaternion ToSystemQuaternion(Stride.Core.Mathematics.Quaternion quaternion)
        => new(quaternion.X, quaternion.Y, quaternion.Z, quaternion.W);

    public static Stride.Core.Mathematics.Matrix ToStrideMatrix(System.Numerics.Matrix4x4 m)
        => new(m.M11, m.M12, m.M13, m.M14,
               m.M21, m.M22, m.M23, m.M24,
               m.M31, m.M32, m.M33, m.M34,
               m.M41, m.M42, m.M43, m.M44);
}

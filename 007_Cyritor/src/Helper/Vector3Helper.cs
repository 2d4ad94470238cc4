/*
 * Provides per-axis approximate equality for both System.Numerics and Stride vectors.
 */
namespace Cyritor.Helper;

public static class Vector3Helper
{
    public const float EPSILON = 0.001f;

    /// <summary>
    /// Each axis must differ by strictly less than epsilon. With the default 0.001, X values 1.0
    /// and 1.0005 match, while a difference of 0.002 on any axis fails.
    /// </summary>
    public static bool NearlyEqual(this System.Numerics.Vector3 left, System.Numerics.Vector3 right, float epsilon = EPSILON)
    {
        return Math.Abs(left.X - right.X) < epsilon &&
            Math.Abs(left.Y - right.Y) < epsilon &&
            Math.Abs(left.Z - right.Z) < epsilon;
    }

    public static bool NearlyEqual(this Stride.Core.Mathematics.Vector3 left, Stride.Core.Mathematics.Vector3 right, float epsilon = EPSILON)
    {
        return Math.Abs(left.X - right.X) < epsilon &&
            Math.Abs(left.Y - right.Y) < epsilon &&
            Math.Abs(left.Z - right.Z) < epsilon;
    }
}

using System.Numerics;
using Cyritor.Shared;

namespace Cyritor.Helper;

/// <summary>
/// IFC is Z-up, the client (engine) is Y-up, both right-handed: a point (x, y, z) in IFC is
/// (x, z, -y) in client coordinates, so IFC north (+Y) looks along client -Z.
/// </summary>
public static class CoordinateSystemHelper
{
    /// <summary>
    /// Row-vector matrix taking IFC to client coordinates.
    /// </summary>
    private static readonly Matrix4x4 IFC_TO_CLIENT = new(
        1, 0, 0, 0,
        0, 0, -1, 0,
        0, 1, 0, 0,
        0, 0, 0, 1);

    private static readonly Matrix4x4 CLIENT_TO_IFC = Matrix4x4.Transpose(IFC_TO_CLIENT);

    public static Vector3 ConvertVectorFromIfcToClientCoordinates(Vector3 vector)
        => new(vector.X, vector.Z, -vector.Y);

    /// <summary>
    /// A transform from local to world space in IFC becomes the same transform in client
    /// coordinates, for local and world points both given in client coordinates.
    /// </summary>
    public static Matrix4x4 ConvertTransformationMatrixFromIfcToClientCoordinates(Matrix4x4 transform)
        => CLIENT_TO_IFC * transform * IFC_TO_CLIENT;

    public static Bounds ConvertBoundingBoxFromIfcToClientCoordinates(Bounds bounds)
        => new(ConvertVectorFromIfcToClientCoordinates(bounds.Center),
               new Vector3(bounds.Size.X, bounds.Size.Z, bounds.Size.Y));
}

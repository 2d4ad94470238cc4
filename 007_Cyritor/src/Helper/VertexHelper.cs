/*
 * Converts mesh data into Stride vertex arrays for rendering and collision. It also computes a
 * world-space axis-aligned bounding box from local vertices and a world matrix.
 */
using Stride.Core.Mathematics;
using Cyritor.Rendering;
using Cyritor.Shared;

namespace Cyritor.Helper;

public static class VertexHelper
{
    public static VertexPositionNormal[] CreateRenderVertices(this MeshDto meshDto)
    {
        var rtn = new VertexPositionNormal[meshDto.Vertices.Length];
        for (int i = 0; i < rtn.Length; i++)
        {
            // Missing normals become zero vectors, so a mesh with fewer normals than vertices
            // still yields one render vertex per position.
            Vector3 vertex = meshDto.Vertices[i].ToStrideVector(),
                    normal = meshDto.Normals.Length > i ? meshDto.Normals[i].ToStrideVector() : Vector3.Zero;
            rtn[i] = new VertexPositionNormal(vertex, normal);
        }
        return rtn;
    }

    public static BoundingBox CreateBoundingBox(IReadOnlyList<System.Numerics.Vector3> localVertices, Matrix worldMatrix)
    {
        // Init minimum bounds
        if (localVertices.Count == 0)
        {
            // An empty list returns a default box rather than one left with inverted MaxValue and
            // MinValue bounds.
            return new BoundingBox();
        }
        Vector3 min = new(float.MaxValue);
        Vector3 max = new(float.MinValue);
        // Each vertex is transformed to world space before comparison, so the box bounds the
        // transformed mesh. For example, local points (0,0,0) and (1,2,0) with a translation of
        // (5,0,0) give min (5,0,0) and max (6,2,0).
        for (int i = 0; i < localVertices.Count; i++)
        {
            // Bring vertex coordinate to entity's world space
            var worldVertex = Vector3.TransformCoordinate(localVertices[i].ToStrideVector(), worldMatrix);
            // Update minimum and maximum values with this vertex
            for (int dim = 0; dim < 3; dim++)
            {
                if (worldVertex[dim] < min[dim]) { min[dim] = worldVertex[dim]; }
                if (worldVertex[dim] > max[dim]) { max[dim] = worldVertex[dim]; }
            }
        }
        return new BoundingBox(min, max);
    }

    public static Vector3[] CreateColliderVertices(this MeshDto meshDto)
    {
        var rtn = new Vector3[meshDto.Vertices.Length];
        for (int i = 0; i < rtn.Length; i++)
        {
            rtn[i] = meshDto.Vertices[i].ToStrideVector();
        }
        return rtn;
    }
}

using System.Runtime.InteropServices;
using Stride.Core.Mathematics;
using Stride.Graphics;

namespace Cyritor.Rendering;

/// <summary>
/// Vertex of the batched geometry: position and normal, nothing else.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct VertexPositionNormal
{
    /// <summary>
    /// Vertex layout for the vertex buffer bindings.
    /// </summary>
    public static readonly VertexDeclaration Layout = new VertexDeclaration(
        VertexElement.Position<Vector3>(),
        VertexElement.Normal<Vector3>());

    public VertexPositionNormal(Vector3 position, Vector3 normal)
    {
        Position = position;
        Normal = normal;
    }

    public Vector3 Position;

    public Vector3 Normal;
}

using System.Numerics;
using MessagePack;

namespace Cyritor.Shared
{
    /// <summary>
    /// Geometry of one shape in its local space: one triangle index list per style, and the
    /// wireframe as index pairs. Normals are matched to vertices by index.
    /// </summary>
    [MessagePackObject]
    public class MeshDto
    {
        [Key(0)]
        public Vector3[] Vertices { get; set; } = [];

        [Key(1)]
        public Vector3[] Normals { get; set; } = [];

        [Key(2)]
        public int[][] Triangles { get; set; } = [];

        [Key(3)]
        public int[] Wireframe { get; set; } = [];
    }
}

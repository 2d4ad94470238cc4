/*
 * Turns one item of a model into render-ready arrays: positions, normals and per-vertex colours,
 * triangle indices grouped by colour, and a deduplicated wireframe edge list. CreateGeometry first
 * changes state on the Model (output format, world-space bit, translation) and the item's circle
 * segments, then has Core calculate the item, copies its vertex and index buffers, and reads them
 * through VertexCollection and FaceCollection. The constructor calls it at once. Empty, or a shape
 * whose item yields no vertices and no faces, keeps every array null, so VertexCount and
 * TriangleCount are 0.
 */
namespace Cyritor.Bim.Ifc.Engine
{
    public struct Shape
    {
        public static readonly Shape Empty;

        public Shape(Model model, Item item, VectorD3 offset, bool worldSpace = true)
        {
            Model = model;
            Item = item;
            Meshes = null;
            Positions = null;
            Normals = null;
            Colors = null;
            Wireframe = null;
            Offset = offset;

            CreateGeometry(offset, worldSpace);
        }

        public Model Model
        {
            get;
            private set;
        }

        public Item Item
        {
            get;
            private set;
        }

        public VectorD3 Offset
        {
            get;
            private set;
        }

        public VectorF3[]? Positions
        {
            get;
            private set;
        }

        public VectorF3[]? Normals
        {
            get;
            private set;
        }

        public VertexColor[]? Colors
        {
            get;
            private set;
        }

        public Dictionary<VertexColor, int[]>? Meshes
        {
            get;
            private set;
        }
        public int[]? Wireframe
        {
            get;
            private set;
        }

        public int VertexCount
            => Positions != null ? Positions.Length : 0;

        /// <summary>
        /// Every mesh list holds whole triangles of three indices, so 12 indices across all colours
        /// count as 4 triangles.
        /// </summary>
        public int TriangleCount
            => Meshes != null ? Meshes.Values.Sum(m => m.Length) / 3 : 0;

        public void CreateGeometry(VectorD3 offset, bool worldSpace = true)
        {
            var format = new Format
            {
                DoublePrecision = false,
                Int64Index = false,
                Position = true,
                Normals = true,
                Triangles = true,
                Lines = true,
                Points = true,
                Wireframe = true,
                Ambient = true,
                Diffuse = true,
                Emmisive = true,
                Specular = true
            };

            // These settings stay on the Model after this call, so later geometry read from the
            // same model uses this format, world-space bit and translation.
            Model.SetFormat(format);
            Item.SetCircleSegments();
            Model.SetWorldSpace(worldSpace);
            // The offset is negated, so geometry is shifted by minus the offset.
            Model.SetTranslation(-offset);

            long nrFaces = 0;
            long nrVertices = 0;
            long nrMaterials = 0;

            Core.CalculateInstance(Item, out nrVertices, out nrFaces, out nrMaterials);

            // Nothing to read: the properties keep the null values set by the constructor.
            if (nrVertices == 0 && nrFaces == 0)
                return;

            // Each vertex takes format.VertexSize floats; nrFaces is used directly as the length
            // of the index buffer.
            float[] tmpVertexBuffer = new float[nrVertices * format.VertexSize];
            int[] tmpIndexBuffer = new int[nrFaces];

            Core.UpdateInstanceVertexBuffer(Item, tmpVertexBuffer);
            Core.UpdateInstanceIndexBuffer(Item, tmpIndexBuffer);

            var vertices = new VertexCollection(format, tmpVertexBuffer);
            var faces = new FaceCollection(format, this, tmpIndexBuffer);

            var positions = new VectorF3[vertices.Count];
            var normals = new VectorF3[vertices.Count];
            var colors = new VertexColor[vertices.Count];
            // positionsCheck keeps the first vertex index seen at each position, compared after
            // rounding to 3 decimals.
            var positionsCheck = new Dictionary<VectorF3, int>(new VectorF3Comparer());
            var indexMap = new Dictionary<int, int>();

            foreach (var vertex in vertices)
            {
                if (!positionsCheck.ContainsKey(vertex.Position))
                {
                    positionsCheck.Add(vertex.Position, vertex.Index);
                }

                // indexMap sends each vertex to that first index: if vertices 0 and 5 both sit at
                // (1,0,0), indexMap[5] is 0. The arrays below still keep every vertex, so
                // triangles use the original indices and only the wireframe uses merged ones.
                indexMap[vertex.Index] = positionsCheck[vertex.Position];

                positions[vertex.Index] = vertex.Position;
                normals[vertex.Index] = vertex.Normal;
                // Argument order here is ambient, diffuse, specular, emissive.
                colors[vertex.Index] = new VertexColor(vertex.Ambient, vertex.Diffuse, vertex.Specular, vertex.Emmisive);
            }

            var meshes = new Dictionary<VertexColor, List<int>>();
            var edgeChecksum = new HashSet<Face.Edge>(new EdgeComparer());

            foreach (var face in faces)
            {
                var triangles = face.GetTriangles();

                if (triangles.Length != 0)
                {
                    // A whole face goes into the mesh keyed by the colour of its first triangle
                    // vertex, so faces with equal colours share one index list.
                    var color = colors[triangles[0]];

                    if (!meshes.ContainsKey(color))
                    {
                        meshes[color] = new List<int>();
                    }

                    meshes[color].AddRange(triangles);
                }

                foreach (var edge in face.GetEdges())
                {
                    // Edges are remapped to merged indices before insertion, so an edge shared by
                    // two faces with split vertices, or drawn in opposite directions, is stored
                    // once.
                    edgeChecksum.Add(new Face.Edge(indexMap[edge.Start], indexMap[edge.End]));
                }
            }

            Meshes = meshes.ToDictionary(m => m.Key, m => m.Value.ToArray());
            Positions = positions;
            Normals = normals;
            Colors = colors;
            // Each kept edge is flattened through its IEnumerable<int> form into one int array.
            Wireframe = edgeChecksum.SelectMany(e => (IEnumerable<int>)e)
            .ToArray();

            Model.CleanMemmory();
        }

        private class VectorF3Comparer : IEqualityComparer<VectorF3>
        {
            /// <summary>
            /// 1.0001 and 1.0004 both round to 1.000 and match; 1.0004 and 1.0006 round to 1.000
            /// and 1.001 and do not.
            /// </summary>
            private const int PRECISION = 3;

            public bool Equals(VectorF3 a, VectorF3 b)
            {
                return
                    MathF.Round(a.X, PRECISION) == MathF.Round(b.X, PRECISION) &&
                    MathF.Round(a.Y, PRECISION) == MathF.Round(b.Y, PRECISION) &&
                    MathF.Round(a.Z, PRECISION) == MathF.Round(b.Z, PRECISION);
            }

            public int GetHashCode(VectorF3 obj)
            {
                // Hashing the rounded values keeps positions that Equals matches in the same
                // bucket.
                return HashCode.Combine
                    (
                        MathF.Round(obj.X, PRECISION),
                        MathF.Round(obj.Y, PRECISION),
                        MathF.Round(obj.Z, PRECISION)
                    );
            }
        }

        private class EdgeComparer : IEqualityComparer<Face.Edge>
        {
            public bool Equals(Face.Edge a, Face.Edge b)
            {
                // Edges are undirected: (2,3) equals (3,2).
                return a.Start == b.Start && a.End == b.End || a.End == b.Start && a.Start == b.End;
            }

            public int GetHashCode(Face.Edge obj)
            {
                // Putting the smaller index first gives (2,3) and (3,2) the same hash, matching
                // Equals.
                if(obj.Start < obj.End)
                    return HashCode.Combine(obj.Start, obj.End);
                else
                    return HashCode.Combine(obj.End, obj.Start);
            }
        }
    }
}

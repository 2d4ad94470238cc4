/*
 * Describes one conceptual face of a shape as offsets and counts into an index buffer shared by
 * its FaceCollection. The constructor fills these ranges from a single Core call, and the methods
 * slice the shared buffer: GetTriangles copies the triangle indices, and GetEdges turns the
 * polygon index run into vertex-pair edges.
 */
using System.Collections;
using System.Collections.Generic;

namespace Cyritor.Bim.Ifc.Engine
{
    public struct Face
    {
        public Face(FaceCollection collection, int index)
        {
            long
                trianglesStart = 0,
                triangleCnt = 0,
                linesStart = 0,
                linesCnt = 0,
                pointsStart = 0,
                pointsCnt = 0,
                polygonsStart = 0,
                polygonsCnt = 0,
                uvStart = 0,
                uvCnt = 0;

            // Core fills all ten out values for this face index; the uv range is requested but not
            // stored on the struct.
            Core.GetConceptualFaceEx(collection.Shape.Item, index,
                ref trianglesStart,
                ref triangleCnt,
                ref linesStart,
                ref linesCnt,
                ref pointsStart,
                ref pointsCnt,
                ref polygonsStart,
                ref polygonsCnt,
                ref uvStart,
                ref uvCnt);

            TrianglesStart = trianglesStart;
            TriangleCount = triangleCnt;
            LinesStart = linesStart;
            LinesCount = linesCnt;
            PointsStart = pointsStart;
            PointsCount = pointsCnt;
            PolygonsStart = polygonsStart;
            PolygonsCount = polygonsCnt;
            // The array reference is shared with the collection, so every Face of one collection
            // reads the same buffer.
            Indices = collection.Indices;
            VertexSize = collection.Format.VertexSize;
        }

        public int[] Indices { get; private set; }
        public int VertexSize { get; private set; }

        public long TrianglesStart { get; private set; }
        public long TriangleCount { get; private set; }

        public long LinesStart { get; private set; }
        public long LinesCount { get; private set; }

        public long PointsStart { get; private set; }
        public long PointsCount { get; private set; }

        public long PolygonsStart { get; private set; }
        public long PolygonsCount { get; private set; }

        /// <summary>
        /// Counts whole triangles from the index count, for example 12 triangle indices give 4
        /// primitives.
        /// </summary>
        public long PrimitiveCount => TriangleCount / 3;

        /// <summary>
        /// Returns a new array, so changes to the result leave the shared Indices untouched.
        /// </summary>
        public int[] GetTriangles()
        {
            int[] result = new int[TriangleCount];
            for (int i=0; i< TriangleCount; i++)
            {
                result[i] = Indices[TrianglesStart + i];
            }
            return result;
        }
        /// <summary>
        /// Walks the polygon range as consecutive pairs. Pairs with a negative index or the same
        /// index twice are skipped, so [0,1,2,-1,3,4] yields (0,1), (1,2) and (3,4). This is lazy
        /// and reads Indices only while being enumerated.
        /// </summary>
        public IEnumerable<Edge> GetEdges()
        {
            for (int i = 1; i < PolygonsCount; i++)
            {
                var vertexA = Indices[PolygonsStart + i-1];
                var vertexB = Indices[PolygonsStart + i];
                if (vertexA < 0 || vertexB < 0 || vertexA == vertexB) continue;
                yield return new Edge(vertexA, vertexB);
            }
        }

        /// <summary>
        /// A vertex-index pair that also enumerates as Start then End, so it can be used as a
        /// two-item int sequence.
        /// </summary>
        public struct Edge : IEnumerable<int>
        {
            public Edge(int start, int end)
            {
                Start = start;
                End = end;
            }

            public int Start { get; set; }
            public int End { get; set; }

            public IEnumerator<int> GetEnumerator()
            {
                yield return Start;
                yield return End;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}

/*
 * Lists the conceptual faces of a Shape. The face count is read once from Core at construction,
 * and each Face built by Get receives this collection's index buffer and vertex Format.
 */
namespace Cyritor.Bim.Ifc.Engine
{
    using System.Collections;
    using System.Collections.Generic;

    public struct FaceCollection : IEnumerable<Face>
    {

        public FaceCollection(Format format, Shape shape, int[] indices)
        {
            Shape = shape;
            // Count is cached here, unlike EntityCollection.Count, which asks Core on every read.
            Count = Core.GetConceptualFaceCnt(shape.Item);
            Indices = indices;
            Format = format;
        }

        public Format Format { get; private set; }
        public long Count { get; private set; }
        public Shape Shape { get; private set; }
        public int[] Indices { get; private set; }

        public Face Get(int index)
        {
            // Indices at or above Count throw before any call to Core is made.
            if (index >= Count) throw new System.IndexOutOfRangeException();
            return new Face(this, index);
        }

        public IEnumerator<Face> GetEnumerator()
        {
            for (int i=0; i<Count; i++)
            {
                yield return Get(i);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

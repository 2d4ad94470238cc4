/*
 * Presents a flat float buffer as a sequence of vertices, each Format.VertexSize floats long,
 * creating each VertexF on demand from the collection and an index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyritor.Bim.Ifc.Engine
{
    public struct VertexCollection : IEnumerable<VertexF>
    {
        public float[] Buffer
        {
            get;
            private set;
        }

        public Format Format
        {
            get;
            private set;
        }

        public VertexCollection(Format format, float[] vertices)
        {
            Format = format;
            Buffer = vertices;
        }

        public VertexF this[int index]
            => Get(index);

        public VertexF Get(int index)
        {
            if(index >= Count)
                throw new IndexOutOfRangeException();

            return new VertexF(this, index);
        }

        public IEnumerator<VertexF> GetEnumerator()
        {
            // Enumeration is lazy and yields vertices in buffer order, from index 0 up to Count
            // minus one.
            for(int i = 0; i < Count; i++)
            {
                yield return Get(i);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
            => GetEnumerator();

        /// <summary>
        /// Count is the whole number of vertices: 24 floats at VertexSize 6 give 4, and 25 floats
        /// also give 4 because the remainder is dropped. A null buffer or a zero VertexSize gives
        /// 0, so enumeration yields nothing.
        /// </summary>
        public int Count
        {
            get
            {
                if(Buffer == null)
                    return 0;

                if(Format.VertexSize == 0)
                    return 0;

                return Buffer.Length / Format.VertexSize;
            }
        }
    }
}

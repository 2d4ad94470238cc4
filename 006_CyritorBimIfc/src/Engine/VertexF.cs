namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// One vertex of a VertexCollection, read from its buffer on access. The slots follow the
    /// order of Format.VertexSize: position, normal, then ambient, diffuse, emissive and specular
    /// colour, each present only if its flag is set. A colour slot holds the packed 32-bit colour.
    /// </summary>
    public struct VertexF
    {
        public VertexF(VertexCollection collection, int index)
        {
            Collection = collection;
            Index = index;
        }

        public VertexCollection Collection { get; private set; }

        public int Index { get; private set; }

        private Format Format => Collection.Format;

        private int Start => Index * Format.VertexSize;

        private int NormalSlot => Format.Position ? 3 : 0;

        private int AmbientSlot => NormalSlot + (Format.Normals ? 3 : 0);

        private int DiffuseSlot => AmbientSlot + (Format.Ambient ? 1 : 0);

        private int EmissiveSlot => DiffuseSlot + (Format.Diffuse ? 1 : 0);

        private int SpecularSlot => EmissiveSlot + (Format.Emmisive ? 1 : 0);

        public VectorF3 Position => Format.Position ? Vector(0) : default;

        public VectorF3 Normal => Format.Normals ? Vector(NormalSlot) : default;

        public uint Ambient => Format.Ambient ? Color(AmbientSlot) : 0;

        public uint Diffuse => Format.Diffuse ? Color(DiffuseSlot) : 0;

        public uint Emmisive => Format.Emmisive ? Color(EmissiveSlot) : 0;

        public uint Specular => Format.Specular ? Color(SpecularSlot) : 0;

        private VectorF3 Vector(int slot)
        {
            var buffer = Collection.Buffer;
            return new VectorF3(buffer[Start + slot], buffer[Start + slot + 1], buffer[Start + slot + 2]);
        }

        private uint Color(int slot)
        {
            return BitConverter.SingleToUInt32Bits(Collection.Buffer[Start + slot]);
        }
    }
}

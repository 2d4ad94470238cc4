namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// A colour as the engine packs it into 32 bits: red in the highest byte, alpha in the lowest.
    /// </summary>
    public record struct ColorRgba(byte R, byte G, byte B, byte A = 255)
    {
        public uint ColorUInt => (uint)(R << 24 | G << 16 | B << 8 | A);
    }
}

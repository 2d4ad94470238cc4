namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// An axis-aligned box from its lower corner Start to its upper corner End.
    /// </summary>
    public record struct BoundingBox(VectorD3 Start, VectorD3 End)
    {
        public VectorD3 Center => (Start + End) * 0.5;
    }
}

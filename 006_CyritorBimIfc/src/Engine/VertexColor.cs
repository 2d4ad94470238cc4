namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// The four packed colours of a vertex; equal colours make one mesh in a Shape.
    /// </summary>
    public record struct VertexColor(uint Ambient, uint Diffuse, uint Specular, uint Emmisive);
}

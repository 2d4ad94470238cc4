namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// A vertex position or normal as the engine's single precision buffer holds it.
    /// </summary>
    public record struct VectorF3(float X, float Y, float Z);
}

namespace Cyritor.Viewer.Classes;

/// <summary>
/// Modifier keys held while a mouse button changes; several can be combined.
/// </summary>
[Flags]
public enum VisoModifiers
{
    None = 0,
    Shift = 1,
    Control = 2,
    Alt = 4,
    Windows = 8,
}

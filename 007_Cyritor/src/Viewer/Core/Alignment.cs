namespace Cyritor.Viewer.Core;

/// <summary>
/// Vertical placement of an overlay; same order as the engine's vertical alignment.
/// </summary>
public enum Vertical
{
    Top,
    Center,
    Bottom,
    Stretch,
}

/// <summary>
/// Horizontal placement of an overlay; same order as the engine's horizontal alignment.
/// </summary>
public enum Horizontal
{
    Left,
    Center,
    Right,
    Stretch,
}

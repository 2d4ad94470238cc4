namespace Cyritor.Classes;

/// <summary>
/// Uses <see cref="bool?"/>,
/// allowing a third, unset state
/// </summary>
public class VisualScope
{
    public bool? Transparent { get; set; }
    public bool? Hidden { get; set; }
    public string Color { get; set; }

    public VisualScope()
    {
        Reset();
    }

    /// <summary>
    /// Null in all three means nothing is set, and the constructor starts from the same state.
    /// </summary>
    public void Reset()
    {
        Transparent = null;
        Hidden = null;
        Color = null;
    }
}

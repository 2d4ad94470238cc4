using Cyritor.Interfaces;

namespace Cyritor.Classes;

/// <summary>
/// The visual state a node starts with; an empty or null colour means not coloured.
/// </summary>
internal class InitialState(string? color, bool hidden, bool transparent) : IVisualState
{
    public bool Transparent { get; } = transparent;

    public bool Hidden { get; } = hidden;

    public bool Colored => !string.IsNullOrEmpty(Color);

    public bool Selected { get; set; }

    public bool Highlighted { get; set; }

    public string Color { get; } = color!;

    public bool RenderOnTop => false;
}

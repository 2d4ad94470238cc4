/*
 * Exposes an element's display flags and color; only Selected and Highlighted can be changed by
 * callers.
 */
namespace Cyritor.Interfaces;

public interface IVisualState
{
    public bool Transparent { get; }

    public bool Hidden { get; }

    public bool Colored { get; }

    public bool Selected { get; set; }

    public bool Highlighted { get; set; }

    public string Color { get; }

    public bool RenderOnTop { get; }
}

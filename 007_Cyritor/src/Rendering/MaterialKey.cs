using Stride.Rendering;

namespace Cyritor.Rendering;

/// <summary>
/// Groups meshes by material; the same material drawn normally and drawn on top falls into separate
/// groups.
/// </summary>
internal struct MaterialKey
{
    /// <summary>The material.</summary>
    public Material Material { get; set; }

    /// <summary>Whether or not the object is rendered on top of all other objects.</summary>
    public bool RenderOnTop { get; set; }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        if (obj is MaterialKey comp)
        {
            return comp.Material == Material && comp.RenderOnTop == RenderOnTop;
        }

        return false;
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Must combine exactly the fields Equals compares, or equal keys would hash to different
        // buckets.
        return HashCode.Combine(Material, RenderOnTop);
    }
}

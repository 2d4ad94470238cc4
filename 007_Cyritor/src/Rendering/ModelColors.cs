using Stride.Core.Mathematics;

namespace Cyritor.Rendering;

/// <summary>The model colors of solid and wireframe modes.</summary>
public static class ModelColors
{
    /// <summary>The solid transparent color.</summary>
    public static readonly Color4 SOLID_TRANSPARENT_COLOR = new(
        0.5f, 0.5f, 0.5f, 0.5f
    );

    /// <summary>The solid selected color.</summary>
    public static readonly Color4 SOLID_SELECTED_COLOR = new(
        0.572f, 0.666f, 1f, 0.799999f
    );

    /// <summary>The solid over color.</summary>
    public static readonly Color4 SOLID_OVER_COLOR = new(
        0.576f, 0.91f, 0.961f, 1f
    );

    /// <summary>The solid issue node color.</summary>
    public static readonly Color4 SOLID_ISSUE_NODE_COLOR = new(
        0.572f, 0.666f, 1f, 0.799999f
    );

    /// <summary>The wireframe color.</summary>
    public static readonly Color4 WIREFRAME_COLOR = new(
        1f, 1f, 1f, 0.08f
    );

    /// <summary>The wireframe transparent color.</summary>
    public static readonly Color4 WIREFRAME_TRANSPARENT_COLOR = new(
        0.5f, 0.5f, 0.5f, 0.5f
    );

    /// <summary>The wireframe selected color.</summary>
    public static readonly Color4 WIREFRAME_SELECTED_COLOR = new(
        0f, 0f, 1f, 1f
    );

    /// <summary>The wireframe over color.</summary>
    public static readonly Color4 WIREFRAME_OVER_COLOR = new(
        0.576f, 0.91f, 0.961f, 1f
    );

    /// <summary>The wireframe issue node color.</summary>
    public static readonly Color4 WIREFRAME_ISSUE_NODE_COLOR = new(
        0f, 0f, 1f, 1f
    );

    /// <summary>The missing material color.</summary>
    public static readonly Color4 MISSING_MATERIAL_COLOR = new(
        0f, 1f, 1f, 1f
    );

    /// <summary>The fallback color.</summary>
    public static readonly Color4 FALLBACK_COLOR = new(
        0.5f, 0.5f, 0.5f, 1f
    );

    /// <summary>The measure color.</summary>
    public static readonly Color4 MEASURE_COLOR = new(
        1f, 1f, 1f, 1f
    );

    /// <summary>The measure over color.</summary>
    public static readonly Color4 MEASURE_OVER_COLOR = new(
        0.576f, 0.91f, 0.961f, 1f
    );

    /// <summary>The measure selected color.</summary>
    public static readonly Color4 MEASURE_SELECTED_COLOR = new(
        0.372f, 0.366f, 0.5f, 1f
    );
}

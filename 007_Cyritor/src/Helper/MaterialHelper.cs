using Stride.Core.Mathematics;
using Stride.Graphics;
using Stride.Rendering;
using Stride.Rendering.Materials;
using Stride.Rendering.Materials.ComputeColors;
using Cyritor.Rendering;

namespace Cyritor.Helper;

/// <summary>
/// Builds the single-colour materials of the viewer.
/// </summary>
internal static class MaterialHelper
{
    /// <summary>
    /// Back faces, seen where a section plane cuts a shape open, are drawn in this share of the
    /// front colour.
    /// </summary>
    private const float BACK_FACE_SHADE = 0.6f;

    public static Material CreateOpaqueMaterial(GraphicsDevice graphicsDevice, Color4 color)
    {
        var descriptor = new MaterialDescriptor();
        descriptor.Attributes.Diffuse = new MaterialDiffuseMapFeature(new ComputeColor(new Color4(color.R, color.G, color.B, 1f)));
        descriptor.Attributes.DiffuseModel = new MaterialDiffuseLambertModelFeature();

        return Material.New(graphicsDevice, descriptor);
    }

    /// <summary>
    /// Material that the section planes cut; a colour with alpha below 1 is blended as transparent.
    /// </summary>
    public static Material CreateSectionAwareMaterial(GraphicsDevice graphicsDevice, Color4 color, bool specular = true)
    {
        var backFaceColor = new Color4(color.R * BACK_FACE_SHADE, color.G * BACK_FACE_SHADE, color.B * BACK_FACE_SHADE, color.A);

        var descriptor = new MaterialDescriptor();
        descriptor.Attributes.Diffuse = new MaterialDiffuseMapSectionFeature(new ComputeColor(color), new ComputeColor(backFaceColor));
        descriptor.Attributes.DiffuseModel = new MaterialDiffuseLambertModelFeature();
        // both sides are drawn, so the inside shows where a section cuts
        descriptor.Attributes.CullMode = CullMode.None;

        if (specular)
        {
            descriptor.Attributes.Specular = new MaterialMetalnessMapFeature(new ComputeFloat(0f));
            descriptor.Attributes.SpecularModel = new MaterialSpecularMicrofacetModelFeature();
            descriptor.Attributes.MicroSurface = new MaterialGlossinessMapFeature(new ComputeFloat(0.4f));
        }

        if (color.A < 1f)
        {
            descriptor.Attributes.Transparency = new MaterialTransparencyBlendFeature();
        }

        return Material.New(graphicsDevice, descriptor);
    }
}

/*
 * Builds a diffuse material feature whose color comes from the "SectionComputeColor" mixin, fed by
 * a front color and a back-face color. During shader generation it also makes the depth pass use
 * the pixel shader and registers a final pixel-stage callback that appends "SectionDiscard".
 */
using Stride.Core;
using Stride.Rendering.Materials;
using Stride.Rendering.Materials.ComputeColors;
using Cyritor.Classes;

namespace Cyritor.Rendering;

internal class MaterialDiffuseMapSectionFeature : MaterialDiffuseMapFeature
{
    private static readonly PropertyKey<bool> s_hasFinalCallback = new("MaterialDiffuseMapSectionFeature.HasFinalCallback", typeof(MaterialDiffuseMapSectionFeature));

    public MaterialDiffuseMapSectionFeature(IComputeColor diffuseMap, IComputeColor backFaceMap) :
        base(WrapInSectionFeature(diffuseMap, backFaceMap))
    { }


    public override void GenerateShader(MaterialGeneratorContext context)
    {
        base.GenerateShader(context);

        context.MaterialPass.Parameters.Set(MaterialKeys.UsePixelShaderWithDepthPass, true);

        // The tag is stored on the shared generator context, so only the first call in a context
        // registers the callback and the discard shader is added once.
        if (context.Tags.Get(s_hasFinalCallback)) return;

        context.Tags.Set(s_hasFinalCallback, true);
        context.AddFinalCallback(MaterialShaderStage.Pixel, AddSectionDiscard);
    }

    public void AddSectionDiscard(MaterialShaderStage stage, MaterialGeneratorContext context)
    {
        context.AddShaderSource(MaterialShaderStage.Pixel, new Stride.Shaders.ShaderClassSource("SectionDiscard"));
    }

    private static IComputeColor WrapInSectionFeature(IComputeColor diffuseMap, IComputeColor backFaceMap)
    {
        var compute = new ComputeShaderClassColor
        {
            MixinReference = "SectionComputeColor"
        };

        // These keys are the composition names the mixin reads its two inputs by.
        compute.CompositionNodes.Add("Color", diffuseMap);
        compute.CompositionNodes.Add("BackFaceColor", backFaceMap);

        return compute;
    }
}

// A stand-in for the Stride engine (Stride.Rendering, its materials, sprites and shader sources), so the viewer's code runs.
// Models, meshes and materials hold what they are given; no shader is compiled and nothing is drawn.
using System;
using System.Collections.Generic;
using Stride.Core;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Graphics;
using Stride.Rendering.Materials;
using Stride.Rendering.Materials.ComputeColors;
using Stride.Shaders;

namespace Stride.Rendering
{
    public abstract class ParameterKey
    {
        protected ParameterKey(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public abstract class ParameterKey<T> : ParameterKey
    {
        protected ParameterKey(string name, T defaultValue) : base(name)
        {
            DefaultValue = defaultValue;
        }

        public T DefaultValue { get; }
    }

    public sealed class ValueParameterKey<T> : ParameterKey<T>
    {
        public ValueParameterKey(string name, T defaultValue = default) : base(name, defaultValue)
        {
        }
    }

    public static class ParameterKeys
    {
        public static ValueParameterKey<T> NewValue<T>(T defaultValue = default, string name = null) where T : struct
            => new(name, defaultValue);
    }

    /// <summary>
    /// Values by key; a key never set reads as its default value.
    /// </summary>
    public class ParameterCollection
    {
        private readonly Dictionary<ParameterKey, object> m_values = [];

        public void Set<T>(ParameterKey<T> parameter, T value)
        {
            lock (m_values)
            {
                m_values[parameter] = value;
            }
        }

        public T Get<T>(ParameterKey<T> parameter)
        {
            lock (m_values)
            {
                return m_values.TryGetValue(parameter, out var value) ? (T)value : parameter.DefaultValue;
            }
        }
    }

    public class MaterialPass
    {
        public ParameterCollection Parameters { get; } = new();
    }

    public class Material : ComponentBase
    {
        public MaterialDescriptor Descriptor { get; private set; }

        public List<MaterialPass> Passes { get; } = [];

        /// <summary>
        /// One pass, whose parameters the descriptor's features set while they generate their (uncompiled) shaders.
        /// </summary>
        public static Material New(GraphicsDevice device, MaterialDescriptor descriptor)
        {
            var material = new Material { Descriptor = descriptor };
            var pass = new MaterialPass();
            material.Passes.Add(pass);
            // The context is dropped once New returns, so the shader sources the features add are
            // not kept on the pass, and only values they Set on the pass parameters survive;
            // Stride instead stores the generated shaders in the pass parameters.
            var context = new MaterialGeneratorContext(pass);
            descriptor?.Attributes?.Visit(context);
            context.RunFinalCallbacks();
            return material;
        }
    }

    public class MeshDraw
    {
        public PrimitiveType PrimitiveType;

        public int DrawCount;

        public int StartLocation;

        public VertexBufferBinding[] VertexBuffers;

        public IndexBufferBinding IndexBuffer;
    }

    public class Mesh
    {
        public MeshDraw Draw { get; set; }

        public int MaterialIndex { get; set; }
    }

    public class Model
    {
        public List<Mesh> Meshes { get; } = [];

        public List<Material> Materials { get; } = [];
    }

    public enum RenderGroup
    {
        Group0 = 0,
        Group1 = 1,
    }

    public class VisibilityGroup
    {
        /// <summary>
        /// False when the box lies wholly outside one of the frustum's planes (the near and far planes are skipped on request).
        /// </summary>
        public static bool FrustumContainsBox(ref BoundingFrustum frustum, ref BoundingBoxExt boundingBoxExt, bool ignoreDepthPlanes)
        {
            Plane[] planes = [frustum.LeftPlane, frustum.RightPlane, frustum.TopPlane, frustum.BottomPlane, frustum.NearPlane, frustum.FarPlane];
            var count = ignoreDepthPlanes ? 4 : 6;
            for (var i = 0; i < count; i++)
            {
                var plane = planes[i];
                if (Vector3.Dot(boundingBoxExt.Center, plane.Normal)
                    + boundingBoxExt.Extent.X * Math.Abs(plane.Normal.X)
                    + boundingBoxExt.Extent.Y * Math.Abs(plane.Normal.Y)
                    + boundingBoxExt.Extent.Z * Math.Abs(plane.Normal.Z)
                    <= -plane.D)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

namespace Stride.Rendering.Materials
{
    public enum MaterialShaderStage
    {
        Vertex,
        Domain,
        Pixel,
    }

    public static class MaterialKeys
    {
        public static readonly ValueParameterKey<bool> UsePixelShaderWithDepthPass = ParameterKeys.NewValue(false, "Material.UsePixelShaderWithDepthPass");
    }

    public class MaterialGeneratorContext
    {
        private readonly List<(MaterialShaderStage Stage, Action<MaterialShaderStage, MaterialGeneratorContext> Callback)> m_finalCallbacks = [];

        public PropertyContainer Tags;

        internal MaterialGeneratorContext(MaterialPass pass)
        {
            MaterialPass = pass;
        }

        public MaterialPass MaterialPass { get; }

        /// <summary>
        /// Shader sources added per stage; they are kept, not compiled.
        /// </summary>
        internal List<(MaterialShaderStage Stage, ShaderSource Source)> ShaderSources { get; } = [];

        public void AddShaderSource(MaterialShaderStage stage, ShaderSource shaderSource) => ShaderSources.Add((stage, shaderSource));

        public void AddFinalCallback(MaterialShaderStage stage, Action<MaterialShaderStage, MaterialGeneratorContext> callback)
            => m_finalCallbacks.Add((stage, callback));

        internal void RunFinalCallbacks()
        {
            foreach (var (stage, callback) in m_finalCallbacks)
            {
                callback(stage, this);
            }
        }
    }

    public interface IMaterialFeature
    {
        void Visit(MaterialGeneratorContext context);
    }

    public abstract class MaterialFeature : IMaterialFeature
    {
        public void Visit(MaterialGeneratorContext context) => GenerateShader(context);

        /// <summary>
        /// Nothing is generated here; a feature of the project's own adds its shader sources.
        /// </summary>
        public virtual void GenerateShader(MaterialGeneratorContext context)
        {
        }
    }

    public interface IMaterialDiffuseFeature : IMaterialFeature
    {
    }

    public class MaterialDiffuseMapFeature : MaterialFeature, IMaterialDiffuseFeature
    {
        public MaterialDiffuseMapFeature(IComputeColor diffuseMap)
        {
            DiffuseMap = diffuseMap;
        }

        public IComputeColor DiffuseMap { get; set; }
    }

    public interface IMaterialDiffuseModelFeature : IMaterialFeature
    {
    }

    public interface IMaterialSpecularFeature : IMaterialFeature
    {
    }

    public interface IMaterialSpecularModelFeature : IMaterialFeature
    {
    }

    public interface IMaterialMicroSurfaceFeature : IMaterialFeature
    {
    }

    public interface IMaterialTransparencyFeature : IMaterialFeature
    {
    }

    public class MaterialDiffuseLambertModelFeature : MaterialFeature, IMaterialDiffuseModelFeature
    {
    }

    public class MaterialMetalnessMapFeature : MaterialFeature, IMaterialSpecularFeature
    {
        public MaterialMetalnessMapFeature(IComputeScalar metalnessMap)
        {
            MetalnessMap = metalnessMap;
        }

        public IComputeScalar MetalnessMap { get; set; }
    }

    public class MaterialSpecularMicrofacetModelFeature : MaterialFeature, IMaterialSpecularModelFeature
    {
    }

    public class MaterialGlossinessMapFeature : MaterialFeature, IMaterialMicroSurfaceFeature
    {
        public MaterialGlossinessMapFeature(IComputeScalar glossinessMap)
        {
            GlossinessMap = glossinessMap;
        }

        public IComputeScalar GlossinessMap { get; set; }
    }

    public class MaterialTransparencyBlendFeature : MaterialFeature, IMaterialTransparencyFeature
    {
    }

    public class MaterialAttributes
    {
        public IMaterialDiffuseFeature Diffuse { get; set; }

        public IMaterialDiffuseModelFeature DiffuseModel { get; set; }

        public IMaterialSpecularFeature Specular { get; set; }

        public IMaterialSpecularModelFeature SpecularModel { get; set; }

        public IMaterialMicroSurfaceFeature MicroSurface { get; set; }

        public IMaterialTransparencyFeature Transparency { get; set; }

        public CullMode CullMode { get; set; } = CullMode.Back;

        internal void Visit(MaterialGeneratorContext context)
        {
            IMaterialFeature[] features = [MicroSurface, Diffuse, DiffuseModel, Specular, SpecularModel, Transparency];
            foreach (var feature in features)
            {
                feature?.Visit(context);
            }
        }
    }

    public class MaterialDescriptor
    {
        public MaterialAttributes Attributes { get; set; } = new();
    }
}

namespace Stride.Rendering.Materials.ComputeColors
{
    public interface IComputeColor
    {
    }

    public interface IComputeScalar
    {
    }

    public class ComputeFloat : IComputeScalar
    {
        public ComputeFloat(float value)
        {
            Value = value;
        }

        public float Value { get; set; }
    }

    public class ComputeColor : IComputeColor
    {
        public ComputeColor(Color4 value)
        {
            Value = value;
        }

        public Color4 Value { get; set; }
    }

    public class ComputeShaderClassColor : IComputeColor
    {
        public string MixinReference { get; set; }

        public Dictionary<string, IComputeColor> CompositionNodes { get; } = [];
    }
}

namespace Stride.Rendering.Compositing
{
    /// <summary>
    /// How a frame would be rendered; the stand-in renders nothing, so it holds no settings.
    /// </summary>
    public class GraphicsCompositor
    {
    }

    public static class GraphicsCompositorHelper
    {
        /// <summary>
        /// Every argument is ignored and an empty compositor comes back, whereas Stride's helper
        /// builds a forward renderer for the given camera and clear colour.
        /// </summary>
        public static GraphicsCompositor CreateDefault(bool enablePostEffects, string modelEffectName = "StrideForwardShadingEffect", CameraComponent camera = null, Color4? clearColor = null)
            => new();
    }
}

namespace Stride.Rendering.Lights
{
    public interface ILight
    {
    }

    public class LightDirectional : ILight
    {
    }

    public class LightAmbient : ILight
    {
    }
}

namespace Stride.Rendering.Sprites
{
    public interface ISpriteProvider
    {
    }

    public class SpriteFromTexture : ISpriteProvider
    {
        public Texture Texture { get; set; }
    }
}

namespace Stride.Shaders
{
    public abstract class ShaderSource
    {
    }

    public sealed class ShaderClassSource : ShaderSource
    {
        public ShaderClassSource(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
    }
}

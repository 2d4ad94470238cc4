/*
 * Declares Stride shader parameter keys and a set of script components that hold references for
 * scene handles. SectionComputeColorKeys exposes ten numbered slots, each made of a Vector3
 * position key, a Vector3 normal key and a bool enabled key, which callers use to read or write
 * values in a parameter collection. PlaneHandleDefinition gathers one translation handle and one
 * rotation handle per axis. Both handle kinds inherit a physics collider reference from
 * TransformHandleDefinition. StartupManager carries references to the player, the camera, a handle
 * prefab and a texture.
 */
using Stride.Core;
using Stride.Core.Annotations;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Graphics;
using Stride.Rendering;
namespace Cyritor.Shaders
{
    /// <summary>
    /// Every field is a static readonly key created once when the type is loaded. Each NewValue
    /// call yields a separate key object, so the ten slots never alias each other even though they
    /// share value types.
    /// </summary>
    public static class SectionComputeColorKeys
    {
        /// <summary>
        /// Slot 0; slots 1 through 9 repeat the same position, normal and enabled triple. The
        /// number in each name is the only link between a position, its normal and its enabled
        /// flag, so a slot must be set through keys with the same number.
        /// </summary>
        public static readonly ValueParameterKey<Vector3> position0 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal0 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled0 = ParameterKeys.NewValue<bool>();
        public static readonly ValueParameterKey<Vector3> position1 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal1 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled1 = ParameterKeys.NewValue<bool>();
        public static readonly ValueParameterKey<Vector3> position2 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal2 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled2 = ParameterKeys.NewValue<bool>();
        public static readonly ValueParameterKey<Vector3> position3 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal3 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled3 = ParameterKeys.NewValue<bool>();
        public static readonly ValueParameterKey<Vector3> position4 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal4 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled4 = ParameterKeys.NewValue<bool>();
        public static readonly ValueParameterKey<Vector3> position5 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal5 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled5 = ParameterKeys.NewValue<bool>();
        public static readonly ValueParameterKey<Vector3> position6 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal6 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled6 = ParameterKeys.NewValue<bool>();
        public static readonly ValueParameterKey<Vector3> position7 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal7 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled7 = ParameterKeys.NewValue<bool>();
        public static readonly ValueParameterKey<Vector3> position8 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal8 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled8 = ParameterKeys.NewValue<bool>();
        public static readonly ValueParameterKey<Vector3> position9 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<Vector3> normal9 = ParameterKeys.NewValue<Vector3>();
        public static readonly ValueParameterKey<bool> enabled9 = ParameterKeys.NewValue<bool>();
    }
}
namespace Cyritor.Engine
{
    /// <summary>
    /// Holds one translation handle and one rotation handle for each of the X, Y and Z axes. The
    /// properties are plain references with no checks, so each stays null until the editor or other
    /// code assigns it.
    /// </summary>
    public class PlaneHandleDefinition : ScriptComponent
    {
        public TranslationHandleDefinition TranslationHandleX { get; set; }
        public TranslationHandleDefinition TranslationHandleY { get; set; }
        public TranslationHandleDefinition TranslationHandleZ { get; set; }
        public RotationHandleDefiniton RotationHandleX { get; set; }
        public RotationHandleDefiniton RotationHandleY { get; set; }
        public RotationHandleDefiniton RotationHandleZ { get; set; }
        public PlaneHandleDefinition() : base()
        {
        }
    }
    /// <summary>
    /// Adds a circle model and two tip transforms to the collider inherited from the base class.
    /// Nothing here relates tip A to tip B.
    /// </summary>
    public class RotationHandleDefiniton : TransformHandleDefinition
    {
        public ModelComponent CircleModel { get; set; }
        public TransformComponent TipTransformComponentA { get; set; }
        public TransformComponent TipTransformComponentB { get; set; }
        public RotationHandleDefiniton() : base()
        {
        }
    }
    /// <summary>
    /// Abstract, so it is only created through a derived handle type. It supplies the Collider
    /// reference that both translation and rotation handles carry.
    /// </summary>
    public abstract class TransformHandleDefinition : ScriptComponent
    {
        public PhysicsComponent Collider { get; set; }
        protected TransformHandleDefinition() : base()
        {
        }
    }
    /// <summary>
    /// Pairs the tip and cylinder transforms of one translation handle with the inherited collider.
    /// </summary>
    public class TranslationHandleDefinition : TransformHandleDefinition
    {
        public TransformComponent TipTransformComponent { get; set; }
        public TransformComponent CylinderTransformComponent { get; set; }
        public TranslationHandleDefinition() : base()
        {
        }
    }
    /// <summary>
    /// As a StartupScript it receives a single Start call when it enters the scene rather than a
    /// per-frame update, and Cancel when it is removed.
    /// </summary>
    public class StartupManager : StartupScript
    {
        // Declared public member fields and properties will show in the game studio
        public Entity Player;
        public Entity Camera;
        public Prefab SplitPlaneHandlePrefab;
        public Texture RenderTexture;
        public override void Start()
        {
        }
        public override void Cancel()
        {
        }
    }
}

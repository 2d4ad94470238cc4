/*
 * Thin helpers that reach into a script's physics simulation, scene, graphics device and content
 * manager, so callers use IScriptWrapper instead of the engine types directly.
 */
using System.Collections.Generic;
using Cyritor.Interfaces;
using Stride.Engine;
using Stride.Core.Mathematics;
using Stride.Physics;
using Stride.Core.Collections;
using Stride.Rendering;
using Stride.Graphics;
using Stride.Graphics.GeometricPrimitives;
using Stride.Extensions;

namespace Cyritor.Wrappers;

internal class ScriptWrapper : IScriptWrapper
{
    /// <summary>
    /// Collects every hit along the segment from the start point to the end point, limited to the
    /// static and CustomFilter2 groups. When the script has no simulation, an empty list is
    /// returned.
    /// </summary>
    public List<HitResult> RayCastResults(ScriptComponent script, Vector3 from, Vector3 to)
    {
        var results = new List<HitResult>();

        script.GetSimulation()?.RaycastPenetrating(
            from,
            to,
            results,
            CollisionFilterGroups.StaticFilter | CollisionFilterGroups.CustomFilter2,
            CollisionFilterGroupFlags.StaticFilter | CollisionFilterGroupFlags.CustomFilter2);

        return results;
    }

    public TrackingCollection<Entity> GetRootSceneEntities(ScriptComponent script)
        => script.SceneSystem.SceneInstance.RootScene.Entities;

    public Scene GetRootScene(ScriptComponent script)
        => script.SceneSystem.SceneInstance.RootScene;

    public GraphicsDevice GraphicsDevice(ScriptComponent script)
        => script.GraphicsDevice;

    /// <summary>
    /// Width and height come from the presenter's back buffer, in pixels.
    /// </summary>
    public int BackBufferWidth(ScriptComponent script)
        => script.GraphicsDevice.Presenter.BackBuffer.Width;

    public int BackBufferHeight(ScriptComponent script)
        => script.GraphicsDevice.Presenter.BackBuffer.Height;

    /// <summary>
    /// The sphere uses tessellation 16 and unit UV scales.
    /// </summary>
    public MeshDraw GetNewSphere(ScriptComponent script, float radius)
        => GeometricPrimitive.Sphere.New(
            script.GraphicsDevice,
            radius, // size
            16, // tesellation
            1f, // uv scale of 1
            1f,  // uv scale of 1
            false // invert faces : back faces will be visible
        )
        .ToMeshDraw();

    /// <summary>
    /// Height comes before radius, and the cylinder uses tessellation 32.
    /// </summary>
    public MeshDraw GetNewCylinder(ScriptComponent script, float height, float radius)
        => GeometricPrimitive.Cylinder.New(
            script.GraphicsDevice,
            height,
            radius,
            32,
            1f, // uv scale of 1
            1f,  // uv scale of 1
            false // invert faces : back faces will be visible
        )
        .ToMeshDraw();

    /// <summary>
    /// Loads the font through the script's content manager by its content name.
    /// </summary>
    public SpriteFont LoadFont(ScriptComponent script, string fontName)
        => script.Content.Load<SpriteFont>(fontName);
}

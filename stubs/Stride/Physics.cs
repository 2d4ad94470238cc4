// A stand-in for the Stride engine (Stride.Physics: colliders and the simulation), so the viewer's code runs.
// Colliders keep their settings; nothing is simulated, so ray casts and sweeps hit nothing.
using System.Collections.Generic;
using Stride.Core;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Games;
using Stride.Physics;

namespace Stride.Physics
{
    public enum CollisionFilterGroups
    {
        DefaultFilter = 0x1,
        StaticFilter = 0x2,
        CustomFilter2 = 0x80,
    }

    [System.Flags]
    public enum CollisionFilterGroupFlags
    {
        DefaultFilter = 0x1,
        StaticFilter = 0x2,
        CustomFilter2 = 0x80,
        AllFilter = 0xFFFF,
    }

    public enum ShapeOrientation
    {
        UpX,
        UpY,
        UpZ,
    }

    public abstract class ColliderShape
    {
    }

    public class SphereColliderShape : ColliderShape
    {
        public SphereColliderShape(bool is2D, float radiusParam)
        {
        }
    }

    public class CapsuleColliderShape : ColliderShape
    {
        public CapsuleColliderShape(bool is2D, float radius, float length, ShapeOrientation orientation)
        {
            Length = length;
        }

        public float Length { get; }
    }

    /// <summary>
    /// The three-argument form (vertices, indices, scaling) that the viewer calls.
    /// </summary>
    public class StaticMeshColliderShape : ColliderShape
    {
        public StaticMeshColliderShape(IReadOnlyList<Vector3> vertices, IReadOnlyList<int> indices, Vector3 scaling)
        {
        }
    }

    public class CompoundColliderShape : ColliderShape
    {
        private readonly List<ColliderShape> m_children = [];

        public void AddChildShape(ColliderShape shape) => m_children.Add(shape);
    }

    public struct HitResult
    {
        public Vector3 Normal;

        public Vector3 Point;

        public float HitFraction;

        public bool Succeeded;

        public PhysicsComponent Collider;
    }

    /// <summary>
    /// Nothing is simulated: casts and sweeps add no hit.
    /// </summary>
    public class Simulation
    {
        internal Simulation()
        {
        }

        public void RaycastPenetrating(Vector3 from, Vector3 to, IList<HitResult> resultsOutput,
            CollisionFilterGroups filterGroup = CollisionFilterGroups.DefaultFilter,
            CollisionFilterGroupFlags filterFlags = CollisionFilterGroupFlags.AllFilter)
        {
        }

        public void ShapeSweepPenetrating(ColliderShape shape, Matrix from, Matrix to, IList<HitResult> resultsOutput,
            CollisionFilterGroups filterGroup = CollisionFilterGroups.DefaultFilter,
            CollisionFilterGroupFlags filterFlags = CollisionFilterGroupFlags.AllFilter)
        {
        }
    }

    public interface IPhysicsSystem
    {
    }

    /// <summary>
    /// The game's physics system, holding the one simulation.
    /// </summary>
    public class Bullet2PhysicsSystem : GameSystem, IPhysicsSystem
    {
        public Bullet2PhysicsSystem(IServiceRegistry registry) : base(registry)
        {
        }

        public Simulation Simulation { get; } = new();
    }

    public static class PhysicsScriptComponentExtensions
    {
        public static Simulation GetSimulation(this ScriptComponent scriptComponent)
            => (scriptComponent.Services?.GetService<IPhysicsSystem>() as Bullet2PhysicsSystem)?.Simulation;
    }
}

namespace Stride.Engine
{
    public abstract class PhysicsComponent : ActivableEntityComponent
    {
        public ColliderShape ColliderShape { get; set; }

        public CollisionFilterGroups CollisionGroup { get; set; } = CollisionFilterGroups.DefaultFilter;

        public CollisionFilterGroupFlags CanCollideWith { get; set; } = CollisionFilterGroupFlags.AllFilter;

        public bool CanSleep { get; set; }

        /// <summary>
        /// A free label; the viewer marks its transform handles with "Handle".
        /// </summary>
        public string Tag { get; set; }
    }

    public sealed class StaticColliderComponent : PhysicsComponent
    {
    }
}

using Cyritor.Classes.Engine;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Physics;

namespace Cyritor.Engine;

internal class CameraManager : StartupScript
{
    /// <summary>
    /// Sweeping a sphere of this radius means near misses also count as blocking, not only exact
    /// line hits.
    /// </summary>
    private const float SHAPE_SWEEP_COLLIDER_RADIUS = .5f;

    private Simulation m_simulation = null!;
    private SphereColliderShape m_sphereSweepColliderShape = null!;

    public override void Start()
    {
        base.Start();
        m_simulation = this.GetSimulation();
        m_sphereSweepColliderShape = new SphereColliderShape(false, SHAPE_SWEEP_COLLIDER_RADIUS);
    }

    /// <summary>
    /// Checks whether there is a vertex between <paramref name="targetPosition"/> and <paramref name="cameraPosition"/>.
    /// </summary>
    /// <param name="targetPosition">The end position of the raycast.</param>
    /// <param name="cameraPosition">The start position of the raycast.</param>
    /// <param name="colliderIdsToIgnore">Colliders that should be ignored during the check.</param>
    /// <returns>Whether there is a vertex between.</returns>
    public bool IsViewBlocked(Vector3 targetPosition, Vector3 cameraPosition, HashSet<Guid> colliderIdsToIgnore)
    {
        // The sweep runs in both directions, so a collider is also found when the sweep detects it
        // only from one side.
        if (IsBlockedByCollider(cameraPosition, targetPosition, colliderIdsToIgnore))
        {
            return true;
        }
        if (IsBlockedByCollider(targetPosition, cameraPosition, colliderIdsToIgnore))
        {
            return true;
        }
        return false;
    }

    private bool IsBlockedByCollider(Vector3 from, Vector3 to, HashSet<Guid> colliderIdsToIgnore)
    {
        var hitResults = new List<HitResult>();
        var startRotation = Matrix.Translation(from);
        var endRotation = Matrix.Translation(to);

        m_simulation.ShapeSweepPenetrating(m_sphereSweepColliderShape, startRotation, endRotation,
                                           hitResults, CollisionFilterGroups.DefaultFilter, CollisionFilterGroupFlags.AllFilter);

        foreach (var result in hitResults)
        {
            // Disabled colliders and those in the ignore list never block. Any one remaining hit
            // is enough.
            if (result.Succeeded // No exception
                && result.Collider.Enabled // Is enabled
                && !colliderIdsToIgnore.Contains(result.Collider.Id)) // Is not in ignore list
            {
                return true;
            }
        }

        return false;
    }
}

/*
 * Hides small objects that lie far from the current position, using size thresholds that grow with
 * distance. A finer table is used when the state is static and a coarser one when it is moving.
 * UpdateCanCullAsync allows a pass only after the table changes or the position has moved more
 * than three units, and it then resets the per-level counters. Cull sets DistanceCulled on both
 * the solid and the wireframe component, skipping objects that are disabled or already occlusion-
 * or frustum-culled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Numerics;
using static Cyritor.Services.CullingService;

namespace Cyritor.Rendering;

internal class DistanceCulling : Culling
{
    private const float CULLING_MIN_MOVEMENT = 3f;

    private Vector3 m_lastPosition;
    private float m_maxSize;
    private int[] m_culledCounts = Array.Empty<int>();
    private CullLevel[] m_level = Array.Empty<CullLevel>();

    /// <summary>
    /// An object is culled at the first level whose distance it exceeds while its size is below
    /// that level's size; both tables have ascending sizes, so the last entry is the largest.
    /// </summary>
    private readonly CullLevel[] m_movementLevels = new CullLevel[]
    {
        new CullLevel {Distance = 10f,   Size = 0.1f},
        new CullLevel {Distance = 30f,   Size = 0.2f},
        new CullLevel {Distance = 70f,   Size = 0.4f},
        new CullLevel {Distance = 100f,  Size = 0.5f},
        new CullLevel {Distance = 250f,  Size = 0.9f},
        new CullLevel {Distance = 500f,  Size = 1.5f}
    };

    private readonly CullLevel[] m_staticLevels = new CullLevel[]
    {
        new CullLevel {Distance = 10f,   Size = 0.04f},
        new CullLevel {Distance = 100f,  Size = 0.1f},
        new CullLevel {Distance = 250f,  Size = 0.5f},
        new CullLevel {Distance = 1500f, Size = 1.0f}
    };

    public int[] Culled => m_culledCounts;

    public override string Info => "DistanceCulling: " + string.Join(",", m_culledCounts);

    public override Task UpdateCanCullAsync(State state)
    {
        CullLevel[] levels = state.IsStatic ? m_staticLevels : m_movementLevels;
        // This is a reference comparison of the tables, and the initial empty array matches
        // neither, so the first call always permits a pass.
        CanCull = m_level != levels || Vector3.Distance(state.CurrentPosition, m_lastPosition) > CULLING_MIN_MOVEMENT;

        if (CanCull)
        {
            m_level = levels;

            if (levels.Length != m_culledCounts.Length)
            {
                m_culledCounts = new int[levels.Length];
            }
            else
            {
                Array.Clear(m_culledCounts, 0, m_culledCounts.Length);
            }

            m_maxSize = levels[levels.Length - 1].Size;
            m_lastPosition = state.CurrentPosition;
        }

        return Task.CompletedTask;
    }

    public override void Cull(State state, CachedObject cachedObject)
    {
        if (!cachedObject.Solid.Enabled && !cachedObject.Wireframe.Enabled)
        {
            return;
        }

        if (cachedObject.Solid.OcclusionCulled)
        {
            return;
        }

        if (cachedObject.Solid.FrustrumCulled)
        {
            return;
        }

        // An object larger than every level's size can never be culled by distance, so it is shown
        // without the loop.
        if (cachedObject.Size > m_maxSize)
        {
            cachedObject.Solid.DistanceCulled = false;
            cachedObject.Wireframe.DistanceCulled = false;
            return;
        }

        float size = cachedObject.Size;
        float distanceSquared = Vector3.DistanceSquared(cachedObject.Position, state.CurrentPosition);

        bool cull = false;

        for (int c = 0; c < m_level.Length; c++)
        {
            // Example with the static table: size 0.05 at distance 120 (squared 14400) fails level
            // 0 on size, then passes level 1 (14400 > 10000 and 0.05 < 0.1), so it is culled and
            // counter 1 is incremented. Size 0.3 at the same distance matches no level.
            cull = distanceSquared > m_level[c].DistanceSquared && size < m_level[c].Size;

            if (cull)
            {
                // Interlocked keeps the per-level counts correct if Cull runs for several objects
                // at once.
                Interlocked.Increment(ref m_culledCounts[c]);
                break;
            }
        }

        cachedObject.Solid.DistanceCulled = cull;
        cachedObject.Wireframe.DistanceCulled = cull;
    }

    /// <summary>
    /// Clears the flags so a removed object is not left hidden by an old distance result.
    /// </summary>
    public override void OnObjectRemoved(CachedObject cachedObject)
    {
        base.OnObjectRemoved(cachedObject);

        cachedObject.Solid.DistanceCulled = false;
        cachedObject.Wireframe.DistanceCulled = false;
    }

    /// <summary>
    /// Stores the squared distance so that Cull compares with DistanceSquared and never takes a
    /// square root.
    /// </summary>
    private struct CullLevel
    {
        public float DistanceSquared { get; set; }

        public float Size { get; set; }

        public float Distance
        {
            get => (float)Math.Sqrt(DistanceSquared);
            set => DistanceSquared = value * value;
        }
    }
}

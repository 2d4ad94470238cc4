/*
 * Marks objects whose bounding box falls outside the view frustum as culled on both components,
 * and counts them for each pass. It keeps the base CanCull, so it runs on every pass. Objects that
 * are already distance-culled or fully disabled are skipped and keep their previous frustum flag.
 */
using System.Threading;
using System.Threading.Tasks;
using Stride.Rendering;
using static Cyritor.Services.CullingService;

namespace Cyritor.Rendering;

internal class FrustrumCulling : Culling
{
    private int m_culled;

    public override string Info => "FrustrumCulling: " + m_culled;

    public override async Task UpdateCanCullAsync(State state)
    {
        await base.UpdateCanCullAsync(state);

        m_culled = 0;
    }

    public override void Cull(State state, CachedObject cachedObject)
    {
        if (cachedObject.Solid.DistanceCulled)
        {
            return;
        }

        if (!cachedObject.Solid.Enabled && !cachedObject.Wireframe.Enabled)
        {
            return;
        }

        bool frustumCulled = !VisibilityGroup.FrustumContainsBox(
            ref state.Frustum,
            ref cachedObject.BoundingBox,
            false);

        cachedObject.Solid.FrustrumCulled = frustumCulled;
        cachedObject.Wireframe.FrustrumCulled = frustumCulled;

        if (frustumCulled)
        {
            Interlocked.Increment(ref m_culled);
        }
    }

    /// <summary>
    /// Resets the frustum flags so a removed object does not stay hidden.
    /// </summary>
    public override void OnObjectRemoved(CachedObject cachedObject)
    {
        base.OnObjectRemoved(cachedObject);

        cachedObject.Solid.FrustrumCulled = false;
        cachedObject.Wireframe.FrustrumCulled = false;
    }
}

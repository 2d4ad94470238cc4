/*
 * Base for culling passes. UpdateCanCullAsync sets CanCull, which defaults to always true, while
 * Info, OnObjectAdded and OnObjectRemoved default to an empty string and no-ops.
 */
using System.Threading.Tasks;
using static Cyritor.Services.CullingService;

namespace Cyritor.Rendering;

internal abstract class Culling
{
    public bool CanCull { get; protected set; }

    public virtual async Task UpdateCanCullAsync(State state)
        => CanCull = true;

    public virtual string Info => string.Empty;

    public virtual void OnObjectAdded(CachedObject cachedObject)
    {
    }

    public virtual void OnObjectRemoved(CachedObject cachedObject)
    {
    }

    public abstract void Cull(State state, CachedObject cachedObject);
}

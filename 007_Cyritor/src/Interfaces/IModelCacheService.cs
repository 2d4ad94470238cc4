using System.Diagnostics.CodeAnalysis;
using Cyritor.DataObjects.Mapped;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Rendering;

namespace Cyritor.Interfaces;

/// <summary>
/// Caches materials by colour and recycled shape entities by shape and transform.
/// </summary>
internal interface IModelCacheService
{
    Material GetMaterialCached(Color4 color, bool specular = true);

    void ClearMaterialCache();

    Task ClearShapeCacheAsync();

    bool PopCachedShape(Node node, [NotNullWhen(true)] out Entity? solid, [NotNullWhen(true)] out Entity? wireframe);

    void RecycleShape(Node node, Entity? solid, Entity? wireframe);
}

using Cyritor.Rendering;

namespace Cyritor.Interfaces;

/// <summary>
/// Submits meshes to the engine in render batches.
/// </summary>
internal interface IBatchingService
{
    Task SubmitAsync(IEnumerable<BatchMesh> batchMeshes);

    Task ClearAsync();
}

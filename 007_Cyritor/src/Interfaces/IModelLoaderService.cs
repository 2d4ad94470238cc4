using Cyritor.DataObjects.Mapped;

namespace Cyritor.Interfaces;

/// <summary>
/// Turns nodes into engine entities and shows them in the scene.
/// </summary>
internal interface IModelLoaderService
{
    Task ShowAsync(IReadOnlyList<Node> nodes,
        IReadOnlyDictionary<string, IVisualState> initialState = null, CancellationToken cancelToken = default,
        bool useGlobalId = false);

    Task ClearAsync();
}

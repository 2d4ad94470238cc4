using Cyritor.DataObjects.Mapped;

namespace Cyritor.Interfaces;

/// <summary>
/// Loads or unloads parts of the model.
/// </summary>
internal interface IModelService
{
    Task ShowModelFilesAsync(IReadOnlyList<ModelFile> modelFiles, IReadOnlyDictionary<string, IVisualState>? initialState, CancellationToken token, bool useGlobalId = false);

    Task ClearAsync();
}

using Cyritor.DataObjects.Mapped;
using Cyritor.Interfaces;

namespace Cyritor.Services;
/// <summary>
/// Service to load or unload parts of the model
/// </summary>
internal class ModelService(IModelLoaderService modelLoaderService, IDataService dataService)
    : IModelService
{
    #region IModelService implementation
    /// <summary>
    /// Show some model files
    /// </summary>
    public async Task ShowModelFilesAsync(IReadOnlyList<ModelFile> modelFiles, IReadOnlyDictionary<string, IVisualState>? initialState, CancellationToken token, bool useGlobalId = false)
    {
        // Nodes from all files are flattened into one array, so the loader sees a single list in
        // file order. An empty file list passes an empty array.
        await modelLoaderService.ShowAsync(modelFiles.SelectMany(m => m.Nodes).ToArray(), initialState, token, useGlobalId);

    }

    /// <summary>
    /// Clear the model
    /// </summary>
    public Task ClearAsync()
    {
        return modelLoaderService.ClearAsync();
    }
    #endregion
}

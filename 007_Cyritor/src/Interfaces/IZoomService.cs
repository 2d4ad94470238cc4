using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Cyritor.DataObjects.Mapped;
using Cyritor.Shared;
using Cyritor.Shared.NonDtoTypes;

namespace Cyritor.Interfaces;

/// <summary>
/// Service that allows zooming to given positions
/// </summary>
internal interface IZoomService : IService
{
    /// <summary>
    /// Cancels ongoing zoom operation
    /// </summary>
    void Cancel();

    /// <summary>
    /// Cancels ongoing zoom operation
    /// </summary>
    Task CancelAsync();

    /// <summary>
    /// Moves the camera to the given position
    /// </summary>
    Task ZoomToPositionAsync(Vector3 center, Vector3 normal, CameraType cameraType, double cameraFactor = 1);

    /// <summary>
    /// Zooms to the selected components
    /// </summary>
    /// <param name="buildingBounds">Bounds of the building.</param>
    /// <param name="ids">IDs of the components to zoom to.</param>
    Task ZoomToComponentsAsync(Bounds buildingBounds, ICollection<string> ids, CancellationToken token = default);
    
    /// <summary>
    /// Moves the camera to center on the given model(s)
    /// </summary>
    /// <returns>Task</returns>
    Task ZoomToModels(IEnumerable<ModelFile> modelFiles);
}

using System.Runtime.CompilerServices;
using Cyritor.Engine;
using Cyritor.Interfaces.Mediators;
using Stride.Engine;
using Stride.Games;
using Stride.Graphics;
using Stride.UI.Panels;

namespace Cyritor.Interfaces;

/// <summary>
/// The viewer's access to the running engine: its scene, input scripts and the work it runs per
/// frame.
/// </summary>
internal interface IEngineService : IDisposable
{
    /// <summary>
    /// Texture the scene is rendered into, if the startup scene names one.
    /// </summary>
    Texture RenderTexture { get; }

    GraphicsDevice GraphicsDevice { get; }

    GraphicsContext GraphicsContext { get; }

    MouseManager MouseManager { get; }

    KeyManager KeyManager { get; }

    MouseMoveManager MouseMoveManager { get; }

    WASDMoveManager WASDMoveManager { get; }

    Grid UiGrid { get; }

    void Run(GameContext? gameContext = null);

    void SetMaximumFramerate(int framerate);

    int GetMaximumFramerate();

    Task InitializeAsync(IModelCacheService modelCacheService, ICameraService cameraMediator);

    Task StartExecuteAsync(Func<IEngine, Task> action,
        [CallerFilePath] string? callingFile = null,
        [CallerLineNumber] int callingLine = -1);

    Task AddBatchAsync(params Entity[] entities);

    Task AddComponentsAsync(Entity entity);

    Task RemoveComponentsAsync(IEnumerable<Entity> entities);

    bool IsViewBlocked(System.Numerics.Vector3 targetPosition, System.Numerics.Vector3 cameraPosition, HashSet<Guid> colliderIdsToIgnore);

    void StartScriptExecution();

    void StopScriptExecution();
}

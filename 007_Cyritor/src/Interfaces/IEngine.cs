using Stride.Core.MicroThreading;
using Stride.Engine;
using Stride.Games;
using Stride.Graphics;
using Stride.Physics;

namespace Cyritor.Interfaces;

/// <summary>
/// The engine's game as the viewer's services use it: running it, its scene, its scripts and the
/// work it runs between frames.
/// </summary>
internal interface IEngine : IDisposable
{
    bool TreatNotFocusedLikeMinimized { get; set; }

    bool DrawWhileMinimized { get; set; }

    GraphicsDevice GraphicsDevice { get; }

    GraphicsContext GraphicsContext { get; }

    GameWindow Window { get; }

    /// <summary>
    /// The root scene; null until the engine has started.
    /// </summary>
    Scene Scene { get; }

    IPhysicsSystem Physics { get; }

    Texture BackBuffer { get; }

    bool IsEngineWindowVisible { get; }

    /// <summary>
    /// Time since the last update.
    /// </summary>
    TimeSpan Elapsed { get; }

    void Run(GameContext? gameContext = null);

    void Tick();

    void Exit();

    void SetMaximumFramerate(int framerate);

    int GetMaximumFramerate();

    void AddScript(ScriptComponent script);

    void RemoveScript(ScriptComponent script);

    /// <summary>
    /// Runs the action as a micro-thread of the engine's script system.
    /// </summary>
    MicroThread AddTask(Func<Task> action);

    Task WhenAll(params MicroThread[] microThreads);

    /// <summary>
    /// Completes at the next frame; to be awaited inside work started by <see cref="AddTask"/>.
    /// </summary>
    Task NextFrameAsync();
}

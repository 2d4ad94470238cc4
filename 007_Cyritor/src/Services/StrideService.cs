using System.Runtime.CompilerServices;
using Stride.Engine;
using Stride.Games;
using Stride.Graphics;
using Stride.UI.Panels;
using Cyritor.Classes;
using Cyritor.Engine;
using Cyritor.Helper;
using Cyritor.Interfaces;
using Cyritor.Interfaces.Mediators;
using Cyritor.Scripts;
using Cyritor.Viewer.Core.Scripts;
using Vector3 = System.Numerics.Vector3;

namespace Cyritor.Services;

/// <summary>
/// Main service class of stride engine.
/// </summary>
internal class StrideService : IEngineService, ISceneNavigationMediatorColleague
{
    #region Constants
    /// <summary>
    /// Number of entities below the root entity
    /// </summary>
    private const int ROOT_ITEM_COUNT = 16;
    #endregion

    #region Instance Fields
    private readonly IInputMediator m_inputMediator;
    private readonly ICameraService m_cameraMediator;
    private readonly ISceneNavigationMediator m_sceneNavigationMediator;
    private readonly Entity m_ui;
    private readonly Entity[] m_models;
    private readonly Entity[] m_batches;
    private readonly HashSet<ScriptComponent> m_executingScripts = new ();
    private readonly CancellableTask m_initTask = new ();

    private Scene m_scene;
    private IEngine m_engine;
    private IScriptWrapper m_scriptWrapper;
    private CameraManager m_cameraManager;
    private int m_modelIndex;
    private int m_batchIndex;
    private Thread m_tickThread;
    #endregion

    #region Constructor
    /// <summary>
    /// Creates the service and prepares the predefined root entities
    /// </summary>
    public StrideService(IEngine engine, IScriptWrapper scriptWrapper, IInputMediator inputMediator, ICameraService cameraMediator, ISceneNavigationMediator sceneNavigationMediator)
    {
        m_scriptWrapper = scriptWrapper;
        m_inputMediator = inputMediator;
        m_engine = engine;
        m_cameraMediator = cameraMediator;
        m_sceneNavigationMediator = sceneNavigationMediator;
        // The engine keeps drawing while the window lacks focus and does not draw while minimized.
        m_engine.TreatNotFocusedLikeMinimized = false;
        m_engine.DrawWhileMinimized = false;

        m_ui = new Entity("UI");
        m_models = new Entity[ROOT_ITEM_COUNT];
        m_batches = new Entity[ROOT_ITEM_COUNT];
        // Sixteen model roots and sixteen batch roots with static transforms. Added entities are
        // spread round-robin across them rather than piled under one parent.
        for (var i = 0; i < ROOT_ITEM_COUNT; i++)
        {
            m_models[i] = new Entity("Model");
            m_models[i].GetOrCreate<TransformComponent>().IsStatic = true;
            m_batches[i] = new Entity("Batched");
            m_batches[i].GetOrCreate<TransformComponent>().IsStatic = true;
        }

        // Registration lets navigation mode and WASD changes start or stop the matching scripts on
        // this service.
        m_sceneNavigationMediator.RegisterColleague(this);
    }
    #endregion

    #region IEngineService Members
    #region Properties
    /// <inheritdoc />
    public Texture RenderTexture { get; private set; }

    /// <summary>
    /// Graphics device of the engine
    /// </summary>
    public GraphicsDevice GraphicsDevice => m_engine.GraphicsDevice;

    /// <summary>
    /// Graphics Context
    /// </summary>
    public GraphicsContext GraphicsContext => m_engine.GraphicsContext;

    /// <summary>
    /// Important component of the model for managing and observing the scene
    /// </summary>
    public MouseManager MouseManager { get; private set; }

    /// <inheritdoc />
    public KeyManager KeyManager { get; private set; }

    /// <inheritdoc />
    public MouseMoveManager MouseMoveManager { get; private set; }

    /// <inheritdoc />
    public WASDMoveManager WASDMoveManager { get; private set; }

    /// <summary>
    /// Script for working with entities that affect the transform component
    /// </summary>
    public ComponentScript ComponentScript { get; private set; }

    /// <summary>
    /// Grid for the UI
    /// </summary>
    public Grid UiGrid { get; private set; }

    /// <summary>
    /// Awaiter for the UI Task
    /// </summary>
    public Task InitTask => m_initTask.Task;

    /// <summary>
    /// The scene of the engine
    /// </summary>
    public Scene Scene => m_scene;

    /// <summary>
    /// Window of the engine
    /// </summary>
    public GameWindow Window => m_engine.Window;
    #endregion

    #region Methods
    /// <inheritdoc />
    public void Run(GameContext? gameContext = null)
    {
        m_engine.Run(gameContext);

        // The cap is set after Run returns. The value 30 matches the tick thread's target of 1/30
        // s.
        SetMaximumFramerate(30);

        //Dedicated tick thread for continuously ticking tasks
        if (gameContext is { IsUserManagingRun: true })
        {
            var (thread, tickTrigger, exitTrigger) = CreateTickThread(m_engine);
            m_tickThread = thread;
            m_tickThread.Start();
            RunMessageLoopBlocking(m_engine, tickTrigger, exitTrigger);
        }
    }

    /// <summary>
    /// Creates the tick thread together with its tick and exit triggers
    /// </summary>
    private static (Thread Thread, AutoResetEvent TickTrigger, AutoResetEvent ExitTrigger) CreateTickThread(IEngine engine)
    {
        var tickTrigger = new AutoResetEvent(false);
        var targetDeltaTime = TimeSpan.FromSeconds(1 / 30.0f);
        var exitTrigger = new AutoResetEvent(false);
        var hasExitTriggerBeenSet = false;

        return (new Thread(() =>
        {
            var stopwatch = new System.Diagnostics.Stopwatch();
            // The thread ticks at most once per message-loop frame, because it sleeps on the tick
            // trigger until the loop sets it.
            while (!hasExitTriggerBeenSet && tickTrigger.WaitOne())
            {
                stopwatch.Restart();
                engine.Tick();
                //We must ensure it consumes as close as possible to 0 CPU when ticking too fast is useless !
                var elapsed = stopwatch.Elapsed;
                // Only the milliseconds component of each TimeSpan is used. With a 33 ms target, a
                // 10 ms tick waits 23 ms, and any tick of 33 ms or more waits 0.
                var neededSleepTimeMilliseconds = elapsed < targetDeltaTime ? targetDeltaTime.Milliseconds - elapsed.Milliseconds : 0;
                // Waiting on the exit trigger doubles as the frame sleep. It returns true as soon
                // as exit is signalled, which ends the loop after the current tick.
                hasExitTriggerBeenSet = exitTrigger.WaitOne(neededSleepTimeMilliseconds);
            }
        })
        {Priority = ThreadPriority.AboveNormal}, tickTrigger, exitTrigger);
    }

    /// <summary>
    /// Start message loop blocking
    /// </summary>
    private static void RunMessageLoopBlocking(IEngine engine, EventWaitHandle tickTrigger, EventWaitHandle exitTrigger)
    {
        var messageLoop = engine.Window.CreateUserManagedMessageLoop();
        while (messageLoop.NextFrame())
        {
            tickTrigger.Set();
        }

        // Exit is signalled before the final tick trigger. The thread then wakes, ticks once, sees
        // exit already set and leaves.
        exitTrigger.Set();
        //We may have stuck waiting for a tickTrigger Set so we need to force an exit trigger set !
        tickTrigger.Set();
    }

    /// <summary>
    /// Frees resources (engine)
    /// </summary>
    public void Dispose()
    {
        // The engine is exited before it is disposed.
        if (m_engine != null)
        {
            m_engine.Exit();
            m_engine.Dispose();
        }
    }

    /// <inheritdoc />
    public void SetMaximumFramerate(int framerate)
    {
        m_engine.SetMaximumFramerate(framerate);
    }

    /// <inheritdoc />
    public int GetMaximumFramerate()
    {
        return m_engine.GetMaximumFramerate();
    }

    /// <summary>
    /// Starts the execution of the script if it was not running yet
    /// </summary>
    /// <param name="script">Script</param>
    public void StartExecute(ScriptComponent script)
    {
        // The same lock guards StopExecute. The set stops a script from being added to the engine
        // twice.
        lock (m_executingScripts)
        {
            if (m_executingScripts.Contains(script))
            {
                return;
            }
            m_engine.AddScript(script);
            m_executingScripts.Add(script);
        }
    }

    /// <summary>
    /// Copy picture from render buffer to stream
    /// </summary>
    public async Task WriteScreenshotAsync(Stream stream)
    {
        // The fuse gives 400 polls of 5 ms, about 2 s. After that the screenshot is taken whether
        // or not the window is visible.
        var infiniteLoopFuse = 400;

        while (!m_engine.IsEngineWindowVisible && infiniteLoopFuse-- > 0)
        {
            await Task.Delay(5);
        }

        await StartExecuteAsync(async (engine) =>
        {
            // Waiting one frame means the back buffer holds a rendered image before it is saved as
            // PNG into the caller's stream.
            await engine.NextFrameAsync();
            m_engine.BackBuffer.Save(m_engine.GraphicsContext.CommandList, stream, ImageFileType.Png);
        });
    }

    /// <summary>
    /// Sets up the general scene for the engine
    /// </summary>
    /// <param name="modelCacheService">ModelCacheService with a source to retrieve model location</param>
    public async Task InitializeAsync(IModelCacheService modelCacheService, ICameraService cameraMediator)
    {
        // Each call restarts the init task, so InitTask always reflects the latest initialization.
        await m_initTask.RestartAsync(token => InitAsync(modelCacheService, cameraMediator));
    }
    #endregion
    #endregion

    #region Local Methods
    /// <summary>
    /// Sets up the general scene for the engine
    /// </summary>
    /// <param name="modelCacheService">ModelCacheService with a source to retrieve model location</param>
    /// <param name="cameraMediator">Coordinates camera actions</param>
    private async Task InitAsync(IModelCacheService modelCacheService, ICameraService cameraMediator)
    {
        // The engine creates its scene asynchronously, so this polls every 100 ms until the scene
        // exists. There is no timeout.
        while (m_engine.Scene == null)
        {
            await Task.Delay(100);
        }
        m_scene = m_engine.Scene;

        var startupManager = m_scene.Entities
            .FirstOrDefault(e => e.Get<StartupManager>() != null)
            ?.Get<StartupManager>();

        // The scene must already contain an entity with a StartupManager. It supplies the player,
        // camera and render texture.
        if (startupManager == null)
            throw new NullReferenceException("StartupManager not found in scene");

        #region Init (as much usable async as possible)
        // Root entities go into the scene before any script runs, so later SetParent calls always
        // find parents that are in the scene.
        m_scene.Entities.Add(m_ui);
        for (var i = 0; i < ROOT_ITEM_COUNT; i++)
        {
            m_scene.Entities.Add(m_models[i]);
            m_scene.Entities.Add(m_batches[i]);
        }

        cameraMediator.Setup(startupManager.Player, startupManager.Camera);
        RenderTexture = startupManager.RenderTexture;
        // Physics is switched off only when the engine exposes it as a GameSystem.
        switch (m_engine.Physics)
        {
            case GameSystem gs:
                gs.Enabled = false;
                break;
        }
        KeyManager = new KeyManager(m_inputMediator);
        MouseManager = new MouseManager(m_scriptWrapper, m_inputMediator, m_cameraMediator);
        MouseMoveManager = new MouseMoveManager(m_scriptWrapper, this, m_inputMediator, m_cameraMediator, m_sceneNavigationMediator);
        WASDMoveManager = new WASDMoveManager(cameraMediator, m_inputMediator);
        m_cameraManager = new CameraManager();
        StartExecute(m_cameraManager);

        ComponentScript = new ComponentScript();
        StartExecute(ComponentScript);

        UiGrid = new Grid();
        var uiComponent = new UIComponent
        {
            Page = new UIPage
            {
                RootElement = UiGrid
            },
            IsFullScreen = true,
            IsFixedSize = true
        };
        // The UI is full screen with a fixed size, and UiSizer runs as a script.
        StartExecute(new UiSizer(uiComponent));
        m_ui.Add(uiComponent);

        var spinEntity = new Entity("Spin")
        {
            new SpinManager(m_cameraMediator, m_sceneNavigationMediator)
        };
        m_scene.Entities.Add(spinEntity);
        #endregion
    }

    /// <summary>
    /// Stops the execution of the script if it was running
    /// </summary>
    /// <param name="script">Script</param>
    public void StopExecute(ScriptComponent script)
    {
        lock (m_executingScripts)
        {
            if (!m_executingScripts.Contains(script) || m_engine == null)
            {
                return;
            }
            m_engine.RemoveScript(script);
            m_executingScripts.Remove(script);
        }
    }

    /// <summary>
    /// Execute a particular action as soon as possible, while the engine continues to run
    /// </summary>
    /// <param name="action">The action to be started</param>
    /// <param name="callingFile">Not intended to be filled, is given by Compiler</param>
    /// <param name="callingLine">Not intended to be filled, is given by Compiler</param>
    public Task StartExecuteAsync(Func<IEngine, Task> action,
        [CallerFilePath] string? callingFile = null,
        [CallerLineNumber] int callingLine = -1)
    {
        var microThread = m_engine.AddTask(async () =>
        {
            await action(m_engine);
        });
        // The returned task completes when the micro-thread finishes, not when it is queued.
        return m_engine.WhenAll(microThread);
    }

    /// <summary>
    /// Adds the entities under a random predefined entity
    /// </summary>
    /// <param name="entities">Entities to be added to the predefined entities</param>
    public async Task AddBatchAsync(params Entity[] entities)
    {
        // Parents are chosen on the calling thread, before the work is queued, advancing the index
        // once per entity. Starting at index 14 with three entities gives parents 14, 15, 0.
        var parents = new Entity[entities.Length];
        for (var i = 0; i < entities.Length; i++)
        {
            parents[i] = m_batches[m_batchIndex];
            m_batchIndex = (m_batchIndex + 1) % ROOT_ITEM_COUNT;
        }

        // Reparenting runs inside ComponentScript, not on the caller's thread.
        await ComponentScript.Enqueue(() =>
        {
            for (var i = 0; i < entities.Length; i++)
            {
                entities[i].SetParent(parents[i]);
            }
        });
    }

    /// <summary>
    /// Adds entities directly under a special entity
    /// </summary>
    /// <param name="entity">Entity that should be added under a predefined random entity</param>
    public async Task AddComponentsAsync(Entity entity)
    {
        // This shares the round-robin scheme of AddBatchAsync but uses its own index over the
        // model roots.
        var parent = m_models[m_modelIndex];

        m_modelIndex = (m_modelIndex + 1) % ROOT_ITEM_COUNT;

        await ComponentScript.Enqueue(() =>
        {
            entity.SetParent(parent);
        });
    }

    /// <summary>
    /// Remove the listed entities
    /// </summary>
    /// <param name="entities">Entities to be removed from the scene</param>
    public async Task RemoveComponentsAsync(IEnumerable<Entity> entities)
    {
        // The Select is lazy and is enumerated once by WhenAll, so each entity is queued exactly
        // once.
        var tasks = entities.Select(entity =>
            ComponentScript.Enqueue(() =>
            {
                // Clearing Scene detaches the entity from the scene.
                entity.Scene = null;
            })
        );
        await Task.WhenAll(tasks);
    }

    /// <summary>
    /// Determine whether the camera is blocked in the view of an entity
    /// </summary>
    public bool IsViewBlocked(Vector3 targetPosition, Vector3 cameraPosition, HashSet<Guid> colliderIdsToIgnore)
    {
        return m_cameraManager.IsViewBlocked(targetPosition.ToStrideVector(), cameraPosition.ToStrideVector(), colliderIdsToIgnore);
    }

    /// <inheritdoc />
    public void StartScriptExecution()
    {
        StartExecute(KeyManager);
        StartExecute(MouseManager);
        // MouseMoveManager runs only in mouse navigation mode. OnNavigationModeChanged toggles it
        // later.
        if (m_sceneNavigationMediator.NavigationMode == NavigationMode.Mouse)
        {
            StartExecute(MouseMoveManager);
        }
    }

    /// <inheritdoc />
    public void StopScriptExecution()
    {
        StopExecute(KeyManager);
        StopExecute(MouseManager);
        // Stopping a script that was never started returns early inside StopExecute.
        StopExecute(MouseMoveManager);
    }
    #endregion

    #region ISceneNavigationMediatorColleague Implementation
    void ISceneNavigationMediatorColleague.OnNavigationModeChanged()
    {
        if (m_sceneNavigationMediator.NavigationMode == NavigationMode.Mouse)
        {
            StartExecute(MouseMoveManager);
        }
        else
        {
            StopExecute(MouseMoveManager);
        }
    }

    void ISceneNavigationMediatorColleague.OnWasdNavigationStarted()
    {
        StartExecute(WASDMoveManager);
    }

    void ISceneNavigationMediatorColleague.OnWasdNavigationStopped()
    {
        StopExecute(WASDMoveManager);
    }
    #endregion
}

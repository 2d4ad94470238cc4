using Stride.Core.Mathematics;
using Stride.Core.MicroThreading;
using Stride.Engine;
using Stride.Games;
using Stride.Graphics;
using Stride.Physics;
using Stride.Rendering.Compositing;
using Stride.Rendering.Lights;
using Cyritor.Engine;
using Cyritor.Interfaces;

namespace Cyritor.Rendering;

/// <summary>
/// The viewer's engine game. There is no engine scene file, so the engine builds its startup scene
/// itself when it starts: the player, its camera and the entity with the <see cref="StartupManager"/>
/// that the engine service looks for.
/// </summary>
internal class CyritorEngine : Game, IEngine
{
    /// <summary>
    /// Eye height of the camera above the player's feet, in metres.
    /// </summary>
    private const float CAMERA_HEIGHT = 1.7f;

    private int m_maximumFramerate;

    public Scene Scene => SceneSystem.SceneInstance?.RootScene;

    public IPhysicsSystem Physics => Services.GetService<IPhysicsSystem>();

    public Texture BackBuffer => GraphicsDevice.Presenter.BackBuffer;

    public bool IsEngineWindowVisible => Window?.Visible ?? false;

    public TimeSpan Elapsed => UpdateTime.Elapsed;

    public void SetMaximumFramerate(int framerate)
    {
        m_maximumFramerate = framerate;
        WindowMinimumUpdateRate.MinimumElapsedTime = TimeSpan.FromSeconds(1d / framerate);
    }

    public int GetMaximumFramerate() => m_maximumFramerate;

    public void AddScript(ScriptComponent script) => Script.Add(script);

    public void RemoveScript(ScriptComponent script) => Script.Remove(script);

    public MicroThread AddTask(Func<Task> action) => Script.AddTask(action);

    public Task WhenAll(params MicroThread[] microThreads) => Script.WhenAll(microThreads);

    public async Task NextFrameAsync() => await Script.NextFrame();

    protected override void BeginRun()
    {
        base.BeginRun();

        if (SceneSystem.SceneInstance == null)
        {
            CreateStartupScene();
        }
    }

    /// <summary>
    /// The camera is a child of the player: the player carries position and yaw, the camera its
    /// height and pitch. A light on the camera lights what the camera looks at.
    /// </summary>
    private void CreateStartupScene()
    {
        var cameraComponent = new CameraComponent();
        var camera = new Entity("Camera")
        {
            cameraComponent,
            new LightComponent { Type = new LightDirectional() },
        };
        camera.Transform.Position = new Vector3(0, CAMERA_HEIGHT, 0);

        var player = new Entity("Player");
        player.AddChild(camera);

        var startup = new Entity("Startup")
        {
            new StartupManager { Player = player, Camera = camera },
        };

        var ambientLight = new Entity("Ambient light")
        {
            new LightComponent { Type = new LightAmbient(), Intensity = 0.5f },
        };

        var scene = new Scene();
        scene.Entities.Add(player);
        scene.Entities.Add(ambientLight);
        scene.Entities.Add(startup);

        SceneSystem.GraphicsCompositor ??= GraphicsCompositorHelper.CreateDefault(false, camera: cameraComponent);
        SceneSystem.SceneInstance = new SceneInstance(Services, scene);
    }
}

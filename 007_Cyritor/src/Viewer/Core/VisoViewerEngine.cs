using Cyritor.Classes;
using Cyritor.DataObjects.Mapped;
using Cyritor.Interfaces;
using Cyritor.Interfaces.Mediators;
using Cyritor.Viewer.Classes;
using Cyritor.Viewer.Core.Scripts;
using Cyritor.Viewer.Services;
using Cyritor.Services;
using Cyritor.Shared;
using Cyritor.ViewModels.SubViewModels;
using Cyritor.Wrappers;
using Stride;
using Stride.Engine;
using Stride.Games;
using Stride.Graphics;
using Stride.Rendering.Sprites;
using Stride.UI;
using Stride.UI.Controls;
using Stride.UI.Panels;

using VisoIfcImporter;
using VisoIfcImporter.Interfaces;

using Microsoft.Extensions.DependencyInjection;

using System.Linq;
using System.Threading;

namespace Cyritor.Viewer.Core;
/// <summary>
/// Facade over a private DI container: every service it uses is resolved once in the constructor,
/// and public methods that touch the scene or engine state wait on the init task, which only
/// completes after InitializeAsync has run.
/// </summary>
public class VisoViewerEngine : ISceneNavigationMediatorColleague
{
    #region fields
        /// <summary>
        /// for initialisation
        /// </summary>
        private readonly IServiceCollection m_services;

        /// <summary>
        /// resolved <paramref name="m_services"/>
        /// </summary>
        private readonly IServiceProvider m_serviceProvider;

        /// <summary>
        /// the service we send all the IfcObjects to<br />
        /// easiest way to get this information here
        /// </summary>
        private readonly IEngineService m_engineService;

        /// <summary>
        /// the service we send all the IfcObjects to<br />
        /// easiest way to get this information here
        /// </summary>
        private readonly IModelLoaderService m_modelLoaderService;

        /// <summary>
        /// the service that imports the ifc files<br />
        /// easiest way to get this information here
        /// </summary>
        private readonly IIfcImportService m_ifcImportService;

        /// <summary>
        /// the file service we import the IfcObjects from<br />
        /// easiest way to get this information here
        /// </summary>
        private readonly IDataService m_dataService;

        /// <summary>
        /// the model cache service <br />
        /// easiest way to get this information here
        /// </summary>
        private readonly IModelCacheService m_modelCacheService;

        /// <summary>
        /// the zoom service we call to return to overview
        /// </summary>
        private readonly IZoomService m_zoomService;

        /// <summary>
        /// the service containing the information about individual models
        /// </summary>
        private readonly IVisualNodeService m_visualNodeService;

        /// <summary>
        /// the <see cref="ICameraService"/> so we can start and stop <see cref="SpinManager"/>
        /// </summary>
        private readonly ICameraService m_cameraMediator;

        /// <summary>
        /// the <see cref="ISceneNavigationMediator"/> so we can start and stop <see cref="SpinManager"/>
        /// </summary>
        private readonly ISceneNavigationMediator m_sceneNavigationMediator;

        /// <summary>
        /// the only current viewer in the application
        /// </summary>
        private readonly SceneViewModel m_sceneViewModel;

        /// <summary>
        /// TaskCompletionSource that gets its result once everything has been initialised
        /// </summary>
        private readonly TaskCompletionSource m_initTaskCompletionSource = new();

        /// <summary>
        /// the marker for the last imported Ifc model
        /// </summary>
        private ModelFile? m_displayedModelFile;

        /// <summary>
        /// speed of the spin rotation
        /// </summary>
        private float m_spinSpeed = 1;

        /// <summary>
        /// a general Task we can await to get the last spin to stop
        /// </summary>
        private Task m_spinTask = Task.CompletedTask;
    #endregion

    #region constructor
        /// <summary>
        /// ctors
        /// </summary>
        public VisoViewerEngine()

        {
            // The container is built and owned here, so each instance of this class gets its own
            // set of singletons rather than sharing them with the host application.
            m_services =  new ServiceCollection();
            m_services.AddSingleton<IDataService, LocalDataService>();
            m_services.AddSingleton<IMappingService, LocalMappingService>();
            m_services.AddSingleton<IEngineService, StrideService>();
            m_services.AddSingleton<IVisualNodeService, VisualNodeService>();
            m_services.AddSingleton<IModelCacheService, ModelCacheService>();
            m_services.AddSingleton<IModelLoaderService, ModelLoaderService>();
            m_services.AddSingleton<IBatchingService, BatchingService>();
            m_services.AddSingleton<IIfcImportService, IfcImportService>();
            // IVisualNodeService is registered twice; with the default container the last
            // registration wins for GetRequiredService, so both lines must name the same
            // implementation.
            m_services.AddSingleton<IVisualNodeService, VisualNodeService>();
            m_services.AddSingleton<IEventSinkService, EventSinkService>();
            m_services.AddSingleton<IZoomService, ZoomService>();
            m_services.AddSingleton<IEngine, Cyritor.Rendering.CyritorEngine>();
            m_services.AddSingleton<IScriptWrapper, ScriptWrapper>();

            // Transient, so every resolution of IEventOutlet creates a new outlet that registers
            // itself with the shared event sink service.
            m_services.AddTransient<IEventOutlet, EventOutlet>();

            m_services.AddSingleton<IInputMediator, Cyritor.Mediators.InputMediator>();
            m_services.AddSingleton<ICameraService, Cyritor.Mediators.CameraService>();
            m_services.AddSingleton<ISceneNavigationMediator, Cyritor.Mediators.SceneNavigationMediator>();

            m_services.AddTransient<SceneViewModel, SceneViewModel>();

            // Building the provider here means any registration added after this line is not
            // visible to the resolutions below.
            m_serviceProvider = m_services.BuildServiceProvider();

            m_engineService = m_serviceProvider.GetRequiredService<IEngineService>();
            m_modelLoaderService = m_serviceProvider.GetRequiredService<IModelLoaderService>();
            m_ifcImportService = m_serviceProvider.GetRequiredService<IIfcImportService>();
            m_dataService = m_serviceProvider.GetRequiredService<IDataService>();
            m_modelCacheService = m_serviceProvider.GetRequiredService<IModelCacheService>();
            m_zoomService = m_serviceProvider.GetRequiredService<IZoomService>();
            m_visualNodeService = m_serviceProvider.GetRequiredService<IVisualNodeService>();
            m_cameraMediator = m_serviceProvider.GetRequiredService<ICameraService>();
            m_sceneNavigationMediator = m_serviceProvider.GetRequiredService<ISceneNavigationMediator>();
            // Resolved last so that the singletons it may depend on (camera, navigation, engine)
            // already exist; being transient, this viewer gets its own instance.
            m_sceneViewModel = m_serviceProvider.GetRequiredService<SceneViewModel>();

            // Registers this engine as a colleague so the mediator can reach it alongside the spin
            // script.
            m_sceneNavigationMediator.RegisterColleague(this);
        }
    #endregion

    #region public methods
        public void DeselectAllShapes()
        {
            m_visualNodeService.ResetSelected();
        }

        public void SelectShapesByProductGuid(IEnumerable<string> guids)
        {
            m_visualNodeService.SetSelectedByGlobalId(guids);
        }

        /// <summary>
        /// whether mouse and keyboard can be used to move in the scene
        /// </summary>
        public bool MovementEnabled
            => m_sceneNavigationMediator.NavigationMode !=  NavigationMode.None;

        /// <summary>
        /// identifies if the spin rotation is currently playing
        /// </summary>
        public bool IsSpinning
            => m_sceneNavigationMediator.IsSpinRotationInProgress;

        /// <summary>
        /// prevents all movement, used when spinning
        /// </summary>
        public void DisableMovement()
        {
            m_sceneNavigationMediator.SetNavigationMode(NavigationMode.None);
        }

        public void EnableMovement()
        {
            m_sceneNavigationMediator.SetNavigationMode(NavigationMode.Mouse);
        }

        /// <summary>
        /// spins the camera around the displayed model
        /// </summary>
        /// <param name="speed">horizontal rotations per second (default = 0.5)</param>
        /// <param name="zoom">if 1, this is the distance where the entire model fits into the field of view</param>
        public void StartSpinning(float speed = 0.5f, float zoom = 1f)

        {
            // Bounds of the displayed model are needed to place the camera; without an import
            // there is nothing to orbit.
            if (m_displayedModelFile == null) {
                throw new InvalidOperationException($"load an ifc file before calling {nameof(StartSpinning)}");
            }

            // Navigation is switched off before the spin starts so mouse and keyboard input cannot
            // move the camera while the spin script sets its position each frame.
            m_sceneNavigationMediator.SetNavigationMode(NavigationMode.None);
            m_sceneNavigationMediator.StartSpinRotation(m_displayedModelFile.Bounds, speed, zoom);
        }

        public void StopSpinning()
        {
            m_sceneNavigationMediator.StopSpinRotation();
            // Order matters: the spin is stopped first so the script no longer overwrites the
            // camera once mouse navigation is restored.
            m_sceneNavigationMediator.SetNavigationMode(NavigationMode.Mouse);
        }

        /// <summary>
        /// add UI image to scene<br />
        /// can be used as overlay when screenshotting
        /// </summary>
        /// <param name="imagePath">path to .png (or any type of image i assume)</param>
        /// <param name="width">width in pixels</param>
        /// <param name="height">height in pixels</param>
        /// <param name="vertical">vertical position</param>
        /// <param name="horizontal">horizontal position</param>
        public void AddOverlay(
            string imagePath,
            float width = 300,
            float height = 300,
            Vertical vertical = Vertical.Center,
            Horizontal horizontal = Horizontal.Center)
        {
            // The stream is disposed at the end of the method, so the texture must be fully loaded
            // from it before returning; File.OpenRead throws if the path does not exist.
            using var fileStream = File.OpenRead(imagePath);

            var imageBytes = Texture.Load(m_engineService.GraphicsDevice, fileStream);

            var image = new ImageElement
            {
                Source = new SpriteFromTexture
                {
                    Texture = imageBytes,
                },

                VerticalAlignment = (VerticalAlignment)vertical,
                HorizontalAlignment = (HorizontalAlignment)horizontal,
                Width = width,
                Height = height,

                StretchType = StretchType.Fill,
            };

            // use the execute Func to block the engine from executing its next frame until the UI element is added
            m_engineService.StartExecuteAsync(async (e) =>
            {
                // Waiting for the next frame runs the add inside the engine's script loop, so the
                // UI tree is not changed while a frame is being built.
                await e.NextFrameAsync();

                m_engineService.UiGrid.Children.Add(image);
            });
        }

        public void ClearOverlays()
        {
            m_engineService.StartExecuteAsync(async (e) =>
            {
                // use execute to make it thread-safe
                await e.NextFrameAsync();

                // Clears every child of the UI grid, not only images added by AddOverlay.
                m_engineService.UiGrid.Children.Clear();
            });
        }

        /// <summary>
        /// MouseManager and KeyManager may be null before the engine is set up; input arriving then
        /// is silently dropped.
        /// </summary>
        public void NotifyMouseButtonDown(int mouseButtonIndex, VisoModifiers visoModifiers)
            => m_engineService.MouseManager?.SetMouseButtonDown(mouseButtonIndex, visoModifiers);

        public void NotifyMouseButtonUp(int mouseButtonIndex, VisoModifiers visoModifiers)
            => m_engineService.MouseManager?.SetMouseButtonUp(mouseButtonIndex, visoModifiers);

        /// <summary>
        /// Only the vertical wheel is forwarded; the first argument is passed as 0.
        /// </summary>
        public void NotifyMouseWheel(int delta)
            => m_engineService.MouseManager?.SetWheel(0, delta);

        public void NotifyKeyPressed(VisoKey key)
           => m_engineService.KeyManager?.KeyPressed(key);

        public void NotifyKeyReleased(VisoKey key)
            => m_engineService.KeyManager?.KeyReleased(key);

        public void NotifyRawMouseMove(int deltaX, int deltaY)
           => m_engineService.MouseManager?.MouseMove(deltaX, deltaY);

        public void NotifyMousePositionChanged(int x, int y)
            => m_engineService.MouseManager?.SetMousePosition(x, y);
        #endregion

        #region public methods with async
        /// <summary>
        /// a hook for future customisation <br />
        /// highlight when hovering
        /// </summary>
        public bool EnableMouseOverHighlight
        {
            get => m_visualNodeService.EnableMouseOverHighlight;
            set => m_visualNodeService.EnableMouseOverHighlight = value;
        }

        protected void Run(GameContext gameContext)
        {
            m_engineService.Run(gameContext);
        }

        /// <summary>
        /// removes all added meshes
        /// </summary>
        /// <returns></returns>
        public async Task ClearSceneAsync()
        {
            // Waits for initialisation so a clear issued early is queued rather than running
            // against uninitialised services.
            await m_initTaskCompletionSource.Task;

            // Reset first so spin and zoom calls fail or return early instead of using bounds of a
            // model being removed.
            m_displayedModelFile = null;

            await m_modelLoaderService.ClearAsync();

            m_dataService.Clear();
        }

        /// <summary>
        /// displays ifc file contents
        /// </summary>
        /// <param name="filePath">path to .ifc file</param>
        /// <returns>Awaitable  Task for completion</returns>
        public async Task ImportIfcFileIntoSceneAsync(string filePath)
        {
            // we could just call ExecuteAsync (for now) and the Engine would do this
            // but future-proofing the initialise function is a nice thing
            // (all the other 'public methods' wait until engine is initalised)
            await m_initTaskCompletionSource.Task;

            // If the import throws, the previously displayed model reference is kept.
            m_displayedModelFile = await m_ifcImportService.ImportIfcFile(filePath);

            // The zoom is started before the nodes are shown, so the camera move and the mesh
            // loading overlap; both are awaited before returning.
            var zoomTask = m_zoomService.ZoomToModels([m_displayedModelFile]);

            if (m_displayedModelFile.Nodes != null)
            {

                await m_modelLoaderService.ShowAsync(m_displayedModelFile.Nodes);
            }

            await zoomTask;
        }

        /// <summary>
        /// zoom onto model components
        /// </summary>
        /// <param name="guids">guid of individual components</param>
        public async Task ZoomToComponentsAsync(IEnumerable<string> guids, CancellationToken token = new CancellationToken()) 
        {
            // Rejects null or empty input before any camera state changes; Any() enumerates the
            // sequence once, and it is enumerated again below.
            if ((guids == null || !guids.Any())) 
            {
                throw new ArgumentException("needs to be set, and must contain at least one guid", nameof(guids));
            }

            if (m_displayedModelFile == null) 
            {
                throw new InvalidOperationException($"an ifc file needs to be imported before calling {nameof(ZoomToComponentsAsync)}");
            }

            // A running spin would keep overwriting the camera and undo the zoom, so it is stopped
            // and mouse navigation restored first.
            if (m_sceneNavigationMediator.IsSpinRotationInProgress) 
            {
                StopSpinning();
            }

            // stop if we have a request for more guids to be worked on
            token.ThrowIfCancellationRequested();

            var nodeFaces = m_visualNodeService.GetVisualNodesByGlobalId(guids)
                .Select(n => n.Node.Id);

            // Materialised here so the lookup runs once, before the second cancellation check, and
            // not lazily inside the zoom service.
            var componentIds = nodeFaces.ToArray();

            // stop if we have a request for more guids to be worked on
            token.ThrowIfCancellationRequested();

            await m_zoomService.ZoomToComponentsAsync(m_displayedModelFile.Bounds, componentIds);
        }

        /// <summary>
        /// returns the camera to the overview position
        /// </summary>
        public async Task ResetViewAsync()
        {
            // With nothing imported there is no overview to return to, so this is a no-op instead
            // of an exception.
            if (m_displayedModelFile == null) return;
            
            if (m_sceneNavigationMediator.IsSpinRotationInProgress) 
            {
                StopSpinning();
            }
            
            await m_zoomService.ZoomToModels([m_displayedModelFile]);
        }

        /// <summary>
        /// clean up for a clean exit, releasing all resources
        /// </summary>
        public void Exit()
        {
            // Blocks the caller until initialisation has completed; if InitializeAsync never runs,
            // this never returns.
            m_initTaskCompletionSource.Task.Wait();

            m_engineService.Dispose();
        }
        #endregion

        #region protected methods
        /// <summary>
        /// once the engine game is running (essentially when the UI for this library is displayed)<br />
        /// this method has to be called before using other features of the engine
        /// </summary>
        protected async Task InitializeAsync()
        {
            // The engine needs the model cache and camera service before the view model is
            // activated, because activation also uses the camera service.
            await m_engineService.InitializeAsync(
                m_modelCacheService,
                m_cameraMediator);
            // after all the other stuff (which also uses the camera service)
            await m_sceneViewModel.OnActivatedAsync();
            // Mouse navigation is enabled only once everything is set up, just before waiting
            // callers are released.
            m_sceneNavigationMediator.SetNavigationMode(NavigationMode.Mouse);

            // SetResult throws if called a second time, so this method must run only once per
            // instance.
            m_initTaskCompletionSource.SetResult();
        }
        #endregion

        public void Resume()
        {
            // Blocking wait; calling it on the thread that drives initialisation would deadlock.
            m_initTaskCompletionSource.Task.Wait();

            m_engineService.StartScriptExecution();
        }

        public void Pause()
        {
            m_initTaskCompletionSource.Task.Wait();

            m_engineService.StopScriptExecution();
            // Clears any hover highlight so it does not stay on screen while scripts are stopped.
            m_visualNodeService.ResetMouseOver();
        }
}

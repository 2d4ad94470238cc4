/*
 * Tests the viewer's services together: selection through decomposition, mouse-over reset on
 * orbit, mouse navigation per mode, DTO mapping into Y-up client coordinates, camera framing by
 * zoom, import of an empty IFC file, and the engine's start, spin and exit. ViewerServices builds
 * the services in dependency order and runs the engine on a background thread only when a test
 * calls StartEngineAsync. Tests that feed Input must await PublishQueueTask before they read state
 * that the published events change.
 */
using Cyritor.Classes;
using Cyritor.DataObjects.Mapped;
using Cyritor.Mediators;
using Cyritor.Rendering;
using Cyritor.Services;
using Cyritor.Shared;
using Cyritor.Shared.Dto;
using Cyritor.Viewer.Core;
using Cyritor.Viewer.Services;
using Cyritor.ViewModels.SubViewModels;
using Cyritor.Wrappers;
using Stride.Engine;
using Stride.Games;
using VisoIfcImporter;
using Vector3 = System.Numerics.Vector3;
using StrideVector3 = Stride.Core.Mathematics.Vector3;

namespace Cyritor.Tests;

/// <summary>
/// The viewer's services wired as VisoViewerEngine wires them; the engine runs only when started.
/// </summary>
internal sealed class ViewerServices : IDisposable
{
    /// <summary>
    /// Bounds every wait on the engine thread or the publish queue, so a hang fails the test
    /// instead of blocking the run.
    /// </summary>
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

    public readonly InputMediator Input = new();
    public readonly SceneNavigationMediator Navigation = new();
    public readonly CameraService Camera = new();
    public readonly LocalMappingService Mapping = new();
    public readonly StrideService Engine;
    public readonly ModelCacheService ModelCache;
    public readonly VisualNodeService VisualNodes;
    public readonly ZoomService Zoom;
    private Thread? m_runThread;

    public ViewerServices()
    {
        // The order matters because each service takes the ones built before it: Engine needs
        // Input, Camera and Navigation, ModelCache needs Engine, VisualNodes needs ModelCache, and
        // Zoom needs VisualNodes and Engine.
        Engine = new StrideService(new CyritorEngine(), new ScriptWrapper(), Input, Camera, Navigation);
        ModelCache = new ModelCacheService(Engine);
        VisualNodes = new VisualNodeService(ModelCache, Input, Navigation);
        Zoom = new ZoomService(Camera, VisualNodes, Engine);
    }

    public async Task StartEngineAsync()
    {
        // Run blocks for as long as the engine runs, so it gets its own thread. IsBackground keeps
        // a thread that never stops from holding the test process open.
        m_runThread = new Thread(() => Engine.Run(new GameContextWinforms(new object(), 0, 0, true))) { IsBackground = true };
        m_runThread.Start();
        // The thread is started before the wait, and the Timeout turns an engine that never gets
        // ready into a TimeoutException.
        await Engine.InitializeAsync(ModelCache, Camera).WaitAsync(Timeout);
    }

    /// <summary>
    /// GlobalId is "G" plus the id, so node "1" is looked up as "G1". decompositionIds name other
    /// nodes by Id, and the tests map such a child before its parent.
    /// </summary>
    public Node MapNode(string id, string type, params string[] decompositionIds)
        => Mapping.Map<Node, NodeDto>(new NodeDto
        {
            Id = id,
            GlobalId = "G" + id,
            ElementType = type,
            DecompositionNodeIds = decompositionIds,
        });

    public void Dispose()
    {
        // Only a started engine is disposed and joined. The bounded Join keeps Dispose from
        // hanging on a run loop that does not end.
        if (m_runThread != null)
        {
            Engine.Dispose();
            m_runThread.Join(Timeout);
        }
    }
}

public class SelectionTests
{
    [Fact]
    public void SelectingAProductSelectsItsDecompositionButNotOthers()
    {
        using var viewer = new ViewerServices();
        // The flight is mapped before the stair, whose decomposition names it as "2".
        var stairFlight = viewer.MapNode("2", "IfcStairFlight");
        var stair = viewer.MapNode("1", "IfcStair", "2");
        var wall = viewer.MapNode("3", "IfcWall");
        foreach (var node in new[] { stair, stairFlight, wall })
        {
            viewer.VisualNodes.CreateNode(node, null);
        }

        // Selecting only G1 is expected to select G2 through the stair's decomposition as well,
        // while the unrelated wall G3 stays unselected.
        viewer.VisualNodes.SetSelectedByGlobalId(["G1"]);

        Assert.All(viewer.VisualNodes.GetVisualNodesByGlobalId(["G1", "G2"]), n => Assert.True(n.Selected));
        Assert.False(viewer.VisualNodes.GetVisualNodesByGlobalId(["G3"]).Single().Selected);

        // ResetSelected clears the selection on every node, including the one selected only
        // through decomposition.
        viewer.VisualNodes.ResetSelected();
        Assert.All(viewer.VisualNodes.GetVisualNodesByGlobalId(["G1", "G2", "G3"]), n => Assert.False(n.Selected));
    }

    [Fact]
    public async Task MouseOverHighlightIsResetWhenTheCameraStartsToOrbit()
    {
        using var viewer = new ViewerServices();
        var wall = viewer.MapNode("1", "IfcWall");
        viewer.VisualNodes.CreateNode(wall, null);
        // Highlighting is switched on before the mouse enters the node.
        viewer.VisualNodes.EnableMouseOverHighlight = true;

        viewer.Input.NotifyMouseEnteredNode(wall);
        // Input notifications are delivered through a publish queue, so MouseOver is read only
        // after the queue has drained.
        await viewer.Input.PublishQueueTask.WaitAsync(ViewerServices.Timeout);
        var visualNode = viewer.VisualNodes.GetVisualNodesByGlobalId(["G1"]).Single();
        Assert.True(visualNode.MouseOver);

        // The assertion follows this call with no queue wait, so starting the orbit must clear the
        // highlight within the call itself.
        viewer.Navigation.StartOrbitRotation(0, 0, null);
        Assert.False(visualNode.MouseOver);
    }
}

public class NavigationTests
{
    /// <summary>
    /// In Mouse mode, button 0 orbits, button 2 pans and button 1 starts neither. The modes None
    /// and Keyboard start nothing with any button.
    /// </summary>
    [Theory]
    [InlineData(NavigationMode.Mouse, 0, true, false)]
    [InlineData(NavigationMode.Mouse, 2, false, true)]
    [InlineData(NavigationMode.Mouse, 1, false, false)]
    [InlineData(NavigationMode.None, 0, false, false)]
    [InlineData(NavigationMode.Keyboard, 2, false, false)]
    public async Task DraggingAMouseButtonStartsTheNavigationOfTheMode(NavigationMode mode, int button, bool orbit, bool pan)
    {
        using var viewer = new ViewerServices();
        // The view model is created and activated before the mode is set or any button is pressed.
        // The test drives only Input and reads only Navigation, with the view model between them.
        var sceneViewModel = new SceneViewModel(viewer.Camera, viewer.Input, viewer.Navigation, viewer.Zoom);
        await sceneViewModel.OnActivatedAsync();
        viewer.Navigation.SetNavigationMode(mode);

        viewer.Input.NotifyMouseButtonDown(button);
        viewer.Input.NotifyMouseButtonDragStarted(button);
        await viewer.Input.PublishQueueTask.WaitAsync(ViewerServices.Timeout);

        Assert.Equal(orbit, viewer.Navigation.IsOrbitRotationInProgress);
        Assert.Equal(pan, viewer.Navigation.IsPanInProgress);

        viewer.Input.NotifyMouseButtonDragStopped(button);
        await viewer.Input.PublishQueueTask.WaitAsync(ViewerServices.Timeout);
        // In every case, stopping the drag leaves no mouse navigation in progress.
        Assert.False(viewer.Navigation.IsMouseNavigationInProgress);
    }
}

public class MappingTests
{
    [Fact]
    public void ModelFileDtoHydratesIntoNodesInClientCoordinates()
    {
        var mapping = new LocalMappingService();
        var opening = new NodeDto { Id = "2", GlobalId = "G2", ElementType = "IfcOpeningElement" };
        var wall = new NodeDto
        {
            Id = "1",
            GlobalId = "G1",
            ElementType = "IfcWallStandardCase",
            DecompositionNodeIds = ["2"],
            Transform = System.Numerics.Matrix4x4.CreateTranslation(1, 2, 3),
        };
        // The opening is mapped before the wall, so the wall's decomposition id "2" resolves to
        // the same Node instance that the test asserts with Same.
        mapping.Map<Node, NodeDto>(opening);
        mapping.Map<Node, NodeDto>(wall);

        var model = mapping.Map<ModelFile, ModelFileDto>(new ModelFileDto
        {
            Id = "M",
            Name = "house",
            Nodes = [wall, opening],
            Bounds = new Bounds(new Vector3(1, 2, 3), new Vector3(4, 5, 6)),
        });

        // Nodes keep the order of the DTO's list, which is wall then opening.
        Assert.Equal(["1", "2"], model.Nodes.Select(n => n.Id));
        var wallNode = model.GlobalIdNode["G1"];
        Assert.Same(model.GlobalIdNode["G2"], wallNode.DecompositionNodes.Single());
        Assert.Equal(typeof(Cyritor.IFC.IfcWallStandardCase), wallNode.IfcType);
        // IFC is Z-up, the client Y-up: (x, y, z) becomes (x, z, -y)
        Assert.Equal(new Vector3(1, 3, -2), Vector3.Transform(Vector3.Zero, wallNode.Transform));
        // Bounds here takes a centre and a size. The centre (1, 2, 3) becomes (1, 3, −2), and the
        // size (4, 5, 6) only swaps its Y and Z to (4, 6, 5), because an extent carries no sign.
        Assert.Equal(new Vector3(1, 3, -2), model.Bounds.Center);
        Assert.Equal(new Vector3(4, 6, 5), model.Bounds.Size);
    }
}

public class ZoomTests
{
    private static void AssertCameraLooksAt(ViewerServices viewer, Vector3 target)
    {
        // Compares the unit vector from the camera to the target with the camera normal, and
        // allows a distance of up to 0.01 between them.
        var toTarget = Vector3.Normalize(target - viewer.Camera.GetAbsolutCameraPositionNumerics());
        Assert.True(Vector3.Distance(toTarget, viewer.Camera.GetCameraNormalNumerics()) < 0.01f,
            $"camera looks along {viewer.Camera.GetCameraNormalNumerics()}, target lies along {toTarget}");
    }

    private static void AssertInView(ViewerServices viewer, Bounds bounds)
    {
        // Each of the eight corners is projected through view × projection. A corner is in view
        // when its X and Y both lie within ±1 in normalized device coordinates.
        var viewProjection = viewer.Camera.GetCameraViewMatrix() * viewer.Camera.GetCameraProjectionMatrix();
        foreach (var x in new[] { bounds.MinX, bounds.MaxX })
        foreach (var y in new[] { bounds.MinY, bounds.MaxY })
        foreach (var z in new[] { bounds.MinZ, bounds.MaxZ })
        {
            var projected = StrideVector3.TransformCoordinate(new StrideVector3(x, y, z), viewProjection);
            Assert.True(Math.Abs(projected.X) <= 1 && Math.Abs(projected.Y) <= 1, $"corner ({x}, {y}, {z}) is out of view");
        }
    }

    /// <summary>
    /// An entity whose BatchComponent box spans min to max, which gives the zoom the extent of a
    /// component.
    /// </summary>
    private static Entity Solid(Vector3 min, Vector3 max)
        => new() { new BatchComponent { BoundingBox = new(new StrideVector3(min.X, min.Y, min.Z), new StrideVector3(max.X, max.Y, max.Z)) } };

    [Fact]
    public async Task ZoomToComponentsLooksAtAllOfThem()
    {
        using var viewer = new ViewerServices();
        await viewer.StartEngineAsync();
        foreach (var (id, min, max) in new[] { ("1", new Vector3(0, 0, 0), new Vector3(2, 3, 1)), ("2", new Vector3(6, 0, -4), new Vector3(8, 3, -3)), ("3", new Vector3(-30, 0, 0), new Vector3(-29, 3, 1)) })
        {
            viewer.VisualNodes.CreateNode(viewer.MapNode(id, "IfcWall"), null);
            // The node gets the solid, a second entity with an empty BatchComponent, and an empty
            // list.
            viewer.VisualNodes.Update(id, Solid(min, max), new Entity { new BatchComponent() }, []);
        }

        // The outer bounds cover all three walls, but only walls 1 and 2 are asked for, so wall 3
        // at X = −30 must not be framed.
        await viewer.Zoom.ZoomToComponentsAsync(new Bounds(-30, 0, -10, 10, 3, 10), ["1", "2"]).WaitAsync(ViewerServices.Timeout);

        // The union of walls 1 and 2: (0, 0, 0)–(2, 3, 1) and (6, 0, −4)–(8, 3, −3) give the
        // minimum (0, 0, −4) and the maximum (8, 3, 1).
        var components = new Bounds(0, 0, -4, 8, 3, 1);
        AssertCameraLooksAt(viewer, components.Center);
        AssertInView(viewer, components);
    }

    [Fact]
    public async Task ZoomToModelsLooksNorthOntoAllModels()
    {
        using var viewer = new ViewerServices();
        await viewer.StartEngineAsync();
        var models = new[] { new Bounds(new Vector3(0, 0, 0), new Vector3(10, 10, 4)), new Bounds(new Vector3(20, 0, 0), new Vector3(10, 10, 4)) }
            .Select((bounds, i) => viewer.Mapping.Map<ModelFile, ModelFileDto>(new ModelFileDto { Id = $"M{i}", Nodes = [], Bounds = bounds }))
            .ToArray();

        await viewer.Zoom.ZoomToModels(models).WaitAsync(ViewerServices.Timeout);

        // Each model is given as a centre and a size and is turned to Y-up. The first becomes (−5,
        // −2, −5)–(5, 2, 5), the second, centred at X = 20, becomes (15, −2, −5)–(25, 2, 5), and
        // their union is these bounds.
        var all = new Bounds(-5, -2, -5, 25, 2, 5);
        // Zooming to models must also turn the camera to DIRECTION_TO_NORTH, not just frame the
        // models.
        Assert.True(Vector3.Distance(ZoomService.DIRECTION_TO_NORTH, viewer.Camera.GetCameraNormalNumerics()) < 0.01f);
        AssertCameraLooksAt(viewer, all.Center);
        AssertInView(viewer, all);
    }
}

public class ImporterTests
{
    [Fact]
    public async Task ImportingWithTheEngineStandInGivesAnEmptyModel()
    {
        // A random file name, so that the model's Name can be checked against the file name
        // without its extension.
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.ifc");
        // A minimal STEP file with an IFC4 schema and an empty DATA section.
        File.WriteAllText(path, "ISO-10303-21;\nHEADER;\nFILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\nENDSEC;\nEND-ISO-10303-21;\n");
        try
        {
            var importer = new IfcImportService(new LocalDataService(new LocalMappingService()));

            var model = await importer.ImportIfcFile(path);

            Assert.Empty(model.Nodes);
            Assert.Empty(model.GlobalIdNode);
            Assert.Equal(Path.GetFileNameWithoutExtension(path), model.Name);
        }
        finally
        {
            File.Delete(path);
        }
    }
}

public class EngineStartTests
{
    private sealed class TestViewerEngine : VisoViewerEngine
    {
        public async Task StartAsync(Action<Thread> started)
        {
            // The initialisation task is taken before the run thread starts and awaited only
            // afterwards. started hands the thread out before the await, so the test can still
            // join it when the wait times out.
            var initializeTask = InitializeAsync();
            var thread = new Thread(() => Run(new GameContextWinforms(new object(), 0, 0, true))) { IsBackground = true };
            thread.Start();
            started(thread);
            await initializeTask.WaitAsync(ViewerServices.Timeout);
        }
    }

    [Fact]
    public async Task StartEnablesMovementAndAnImportLetsTheViewSpin()
    {
        var viewer = new TestViewerEngine();
        Thread? runThread = null;
        var started = false;
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.ifc");
        // Holds only the first and last STEP lines.
        File.WriteAllText(path, "ISO-10303-21;\nEND-ISO-10303-21;\n");
        try
        {
            await viewer.StartAsync(t => runThread = t);
            started = true;
            Assert.True(viewer.MovementEnabled);

            await viewer.ImportIfcFileIntoSceneAsync(path).WaitAsync(ViewerServices.Timeout);
            // Spinning turns movement off, and StopSpinning turns it back on.
            viewer.StartSpinning();
            Assert.True(viewer.IsSpinning);
            Assert.False(viewer.MovementEnabled);
            viewer.StopSpinning();
            Assert.True(viewer.MovementEnabled);
            await viewer.ClearSceneAsync().WaitAsync(ViewerServices.Timeout);
        }
        finally
        {
            File.Delete(path);
            // Exit waits for the initialisation, so only a started engine is exited
            if (started)
            {
                viewer.Exit();
                // The Join result is asserted, so a run loop that does not end after Exit fails
                // the test.
                Assert.True(runThread!.Join(ViewerServices.Timeout));
            }
        }
    }
}

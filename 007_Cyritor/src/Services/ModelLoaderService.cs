/*
 * Turns a list of scene nodes into 3D entities and works out which nodes to keep, recycle, pull
 * from the shape cache or build fresh. ShowAsync runs GetContextAsync, which sorts each node into
 * reused, cached or uncached and removes nodes no longer shown, and then ShowContextAsync.
 * ShowContextAsync loads styles first and then places cached and uncached shapes concurrently.
 * Uncached shapes are fetched from the data service in batches, turned into solid and wireframe
 * entities, added to the engine and submitted for batching. The style dictionaries and m_total are
 * shared across these steps, and every step reports into one throttled progress counter.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Physics;
using Stride.Rendering;
using Cyritor.Classes;
using Cyritor.Classes.Engine;
using Cyritor.DataObjects;
using Cyritor.DataObjects.Mapped;
using Cyritor.Engine.Logging;
using Cyritor.Events;
using Cyritor.Helper;
using Cyritor.Interfaces;
using Cyritor.Rendering;
using Cyritor.Shared;

namespace Cyritor.Services;

/// <summary>
/// Shares its material and colour caches across calls, so ClearCacheAsync is the only place they
/// are emptied.
/// </summary>
internal class ModelLoaderService : IModelLoaderService
{
    /// <summary>
    /// Upper bound on how many items each segment holds, for shape and style requests and for
    /// per-frame work on cached nodes.
    /// </summary>
    private const int REQUEST_BATCH_SIZE = 140;
    /// <summary>
    /// Limit passed to each ThrottledTaskQueue for concurrently running segment tasks.
    /// </summary>
    private const int MAX_PARALLEL_TASKS = 2000;
    private readonly IDataService m_dataService;
    private readonly IEventOutlet m_eventOutlet;
    private readonly IEngineService m_engineService;
    private readonly IVisualNodeService m_visualNodeService;
    private readonly IModelCacheService m_modelCacheService;
    private readonly IBatchingService m_batchingService;
    private int m_loaded;

    /// <summary>
    /// Number of nodes that progress counts toward; set in GetContextAsync and read by the progress
    /// event delegate.
    /// </summary>
    private int m_total;

    // material
    private readonly ConcurrentDictionary<string, Material> m_cachedStyle = new();
    /// <summary>
    /// Colour per style id, kept next to its material so per-node colour arrays can be built
    /// without the material.
    /// </summary>
    private readonly ConcurrentDictionary<string, Color4> m_styleColors = new();
    private readonly CancellableTask m_loadTask = new ();
    private readonly CancellableTask m_clearCacheTask = new ();
    public Task ClearCacheTask => m_clearCacheTask.Task;

    /// <summary>
    /// When false, CreateTransformComponent skips the node's transform, so new entities keep their
    /// transform component's existing values.
    /// </summary>
    public bool UseDeduplication { get; set; } = true;

    private EventThrottle<int> m_progressEvent;

    public ModelLoaderService(
        IDataService dataService,
        IEventOutlet eventOutlet,
        IEngineService engineService,
        IVisualNodeService visualNodeService,
        IModelCacheService modelCacheService,
        IBatchingService batchingService)
    {
        m_engineService = engineService;
        m_visualNodeService = visualNodeService;
        m_modelCacheService = modelCacheService;
        m_batchingService = batchingService;
        m_dataService = dataService;
        m_eventOutlet = eventOutlet;
        // Progress goes through a throttle whose second delegate combines pushed increments by
        // adding them; each publish reports the running value against m_total.
        m_progressEvent = new EventThrottle<int>(
            loaded => m_eventOutlet.InvokeAsync<ModelProgressEvent>(this, new ModelProgressEvent(loaded, m_total)),
            (value, inc) => value + inc);
    }

    /// <summary>
    /// Only FileNotFoundException is caught and logged here; any other exception from cancelling
    /// reaches the caller.
    /// </summary>
    public async Task CancelAsync()
    {
        try
        {
            await m_loadTask.CancelAsync();
        }
        catch (FileNotFoundException e)
        {
            Log.Error(e);
        }
    }

    /// <summary>
    /// Cancels the current load and hands every shown node's entities back to the shape cache;
    /// style and shape caches are left as they are.
    /// </summary>
    public async Task ClearAsync()
    {
        await m_loadTask.CancelAsync();
        foreach (var nodeId in m_visualNodeService.CurrentNodes.Keys)
        {
            if (m_visualNodeService.Remove(nodeId, out var node, out var solidEntity, out var wireEntity))
            {
                m_modelCacheService.RecycleShape(node, solidEntity, wireEntity);
            }
        }
    }

    /// <summary>
    /// Drops both style dictionaries and the shared material, shape and batching caches once the
    /// load task has been cancelled.
    /// </summary>
    private async Task ClearCacheAsync()
    {
        await m_loadTask.CancelAsync();
        m_cachedStyle.Clear();
        m_styleColors.Clear();
        m_modelCacheService.ClearMaterialCache();
        await m_modelCacheService.ClearShapeCacheAsync();
        await m_batchingService.ClearAsync();

        // CompactOnce makes the next full collection also compact the large object heap, and the
        // GC.Collect call that follows triggers that collection.
        GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
        GC.Collect();
    }

    public async Task ShowAsync(IReadOnlyList<Node> nodes,
        IReadOnlyDictionary<string, IVisualState> initialState = null, CancellationToken cancelToken = default,
        bool useGlobalId = false)
    {
        // A running cache clear is awaited first, so a new load never starts while caches are
        // being emptied.
        await ClearCacheTask;
        await m_loadTask.RestartAsync(async token =>
        {
            token.ThrowIfCancellationRequested();
            var context = await GetContextAsync(nodes, token, initialState, useGlobalId);
            await ShowContextAsync(context, token);

            // Setting the counter to m_total at the end makes the final report show completion,
            // even for nodes that pushed nothing.
            m_progressEvent.Set(m_total);
            await m_progressEvent.PublishTask;
        }, cancelToken);
    }

    /// <summary>
    /// Returns a Context that sorts nodes into reused ids, cache hits and cache misses grouped by
    /// shape id, and also removes nodes that are no longer in the list.
    /// </summary>
    private async Task<Context> GetContextAsync(
        IReadOnlyCollection<Node> nodes,
        CancellationToken token,
        IReadOnlyDictionary<string, IVisualState> initialStates = null,
        bool useGlobalId = false)
    {
        var context = new Context();
        var newNodes = nodes.Where(node => !m_visualNodeService.CanReuseNode(node.Id)).ToDictionary(n => n.Id);

        token.ThrowIfCancellationRequested();
        var reusedNodes = nodes.Where(node => m_visualNodeService.CanReuseNode(node.Id))
            .Select(node => node.Id).ToHashSet();

        // remove previously shown nodes
        token.ThrowIfCancellationRequested();
        // Currently shown nodes that are neither new nor reused are the ones no longer wanted.
        var removeNodes = m_visualNodeService.CurrentNodes.Keys
            .Where(nodeId => !newNodes.ContainsKey(nodeId) && !reusedNodes.Contains(nodeId)).ToArray();

        token.ThrowIfCancellationRequested();
        // Removal runs through the engine after waiting one frame, and is awaited before any node
        // is created below.
        await m_engineService.StartExecuteAsync(async engine =>
        {
            await engine.NextFrameAsync();

            foreach (var nodeId in removeNodes)
            {
                if (m_visualNodeService.Remove(nodeId, out var node, out var solidEntity, out var wireEntity))
                {
                    m_modelCacheService.RecycleShape(node, solidEntity, wireEntity);
                }

                token.ThrowIfCancellationRequested();
            }
        });
        int cachedNb = 0;
        int uncachedNb = 0;
        foreach (var node in nodes)
        {
            token.ThrowIfCancellationRequested();
            // The id used to look up the initial visual state is GlobalId when useGlobalId is set,
            // and Id otherwise.
            var globalId = useGlobalId ? node.GlobalId : node.Id;

            IVisualState initialState = null;
            if (initialStates is not null && initialStates.TryGetValue(globalId, out var state))
            {
                initialState = state;
            }

            // Every node is registered, reused ones included; only the branch below decides
            // whether geometry is built.
            m_visualNodeService.CreateNode(node, initialState);

            // update changed nodes
            if (!reusedNodes.Contains(node.Id) && node.ShapeId != null)
            {
                // A cache hit hands back ready entities; a miss groups the node under its shape
                // id, so each shape is fetched once for all nodes that share it.
                if (m_modelCacheService.PopCachedShape(node, out var solidEntity, out var wireEntity))
                {
                    cachedNb += 1;
                    context.CachedNodes.Add((node, solidEntity, wireEntity));
                }
                else
                {
                    uncachedNb += 1;
                    if (context.UncachedNodes.ContainsKey(node.ShapeId))
                    {
                        context.UncachedNodes[node.ShapeId].Add(node);
                    }
                    else
                    {
                        context.UncachedNodes[node.ShapeId] = new List<Node> { node };
                    }
                }

                // Styles already in m_cachedStyle are skipped, and the HashSet stops duplicate
                // requests for the same style.
                foreach (var styleId in node.StyleIds)
                {
                    if (!m_cachedStyle.ContainsKey(styleId))
                    {
                        context.Styles.Add(styleId);
                    }
                }
            }
        }

        context.ReusedNodes = reusedNodes;
        var reused = reusedNodes.Count;
        // Example: 10 nodes with 3 reused, 4 cached and 2 uncached give m_total = 9, so
        // withoutShape is 1.
        m_total = cachedNb + uncachedNb + reused;
        m_progressEvent.Set(0);

        var withoutShape = nodes.Count - m_total; 

        Log.Information(
            $"3D Context: Removed Nodes: {removeNodes.Length} Reused Nodes: {reused}, Cached Shape Nodes: {cachedNb}, Uncached Nodes: {uncachedNb}, Nodes without Shape {withoutShape}");
        return context;
    }

    /// <summary>
    /// Runs the three display paths at the same time, but only after styles are cached, because the
    /// cached and uncached paths look up style materials and colours.
    /// </summary>
    private async Task ShowContextAsync(Context context, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        var watch = new Stopwatch();
        watch.Start();
        // apply updated nodes
        Task showReusedTask = ShowReusedNodesAsync(context.ReusedNodes, token);

        // load and cache styles
        await CacheStylesAsync(context.Styles, token);
        Log.Information($"caching all styles took: {watch.ElapsedMilliseconds} ms");

        // show cached nodes
        watch.Restart();

        Task showCachedNodesTask = ShowCachedNodesAsync(context.CachedNodes, token);
        // Shape groups are ordered by the priority of the first node's IfcType; every node in a
        // group shares that shape id.
        var uncachedNodes = context.UncachedNodes.Values
            .OrderBy(n => NodePriorityHelper.Priority(n.First().IfcType)).ToArray();

        Task showUncachedNodesTask = CacheShapesAsync(uncachedNodes, token);

        // load shapes and wait
        await Task.WhenAll(showUncachedNodesTask, showCachedNodesTask, showReusedTask);

        token.ThrowIfCancellationRequested();
        Log.Information($"showing all nodes took: {watch.ElapsedMilliseconds} ms");
    }

    /// <summary>
    /// Runs on the thread pool and pushes one progress step per reused node.
    /// </summary>
    private Task ShowReusedNodesAsync(IEnumerable<string> nodes, CancellationToken token) => Task.Run(() =>
    {
        foreach (var nodeId in nodes)
        {
            token.ThrowIfCancellationRequested();
            m_visualNodeService.UpdateReused(nodeId);
            // update progress
            token.ThrowIfCancellationRequested();
            m_progressEvent.Push(1);
        }
    }, token);

    /// <summary>
    /// First replaces each entity's SelectableComponent with one carrying the node id, on the
    /// engine, waiting a frame after each segment. Then it applies style colours and reports
    /// progress per segment.
    /// </summary>
    private Task ShowCachedNodesAsync(IEnumerable<(Node node, Entity solid, Entity wire)> nodes,
        CancellationToken token) => Task.Run(async () =>
    {
        await m_engineService.StartExecuteAsync(async engine =>
        {
            // assign selectable and update with node ID
            foreach (var segment in nodes.Segments(REQUEST_BATCH_SIZE))
            {
                foreach (var (node, entity, _) in segment)
                {
                    entity.Remove<SelectableComponent>();
                    entity.Add(new SelectableComponent(node.Id));
                }

                await engine.NextFrameAsync();
            }
        });
        
        foreach (var segment in nodes.Segments(REQUEST_BATCH_SIZE))
        {
            token.ThrowIfCancellationRequested();
            foreach (var (node, solidEntity, wireEntity) in segment)
            {
                token.ThrowIfCancellationRequested();
                // A style with no cached colour gives default(Color4), so the colour array stays
                // aligned with StyleIds.
                var colors = node.StyleIds.Select(s => m_styleColors.TryGetValue(s, out var c) ? c : default).ToArray();
                m_visualNodeService.Update(node.Id, solidEntity, wireEntity, colors);
            }

            // update progress
            token.ThrowIfCancellationRequested();
            m_progressEvent.Push(segment.Length);
        }
    }, token);

    /// <summary>
    /// Builds material and colour arrays indexed like node.StyleIds; uncached styles leave a null
    /// material and a default colour at their slot.
    /// </summary>
    private Color4[] CreateColors(Node node, BatchComponent solidComponent)
    {
        // join styles and create colors
        var outColors = new Color4[node.StyleIds.Count];
        var materials = new Material[node.StyleIds.Count];
        for (var j = 0; j < node.StyleIds.Count; j++)
        {
            var styleId = node.StyleIds[j];

            if (m_cachedStyle.ContainsKey(styleId))
                materials[j] = m_cachedStyle[styleId];

            if (m_styleColors.ContainsKey(styleId))
                outColors[j] = m_styleColors[styleId];
        }

        // Replaces the per-triangle-set material list that CreateSolidEntity assigned with one
        // material per style.
        solidComponent.Materials = materials;

        return outColors;
    }

    /// <summary>
    /// Builds the selectable solid entity: transform, batch component, bounds and static collider.
    /// A null shape skips the geometry and collider shape but still adds the collider component.
    /// </summary>
    private Entity CreateSolidEntity(Node node, Shape shape)
    {
        var solidEntity = new Entity();
        solidEntity.RemoveAll<SelectableComponent>();
        solidEntity.Add(new SelectableComponent(node.Id));

        // this entity is the Batch Entity!
        var solidTransform = CreateTransformComponent(node, solidEntity);
        var solidComponent = solidEntity.GetOrCreate<BatchComponent>();

        // Each element of Triangles is used as its own collider sub-mesh and gets its own run of
        // materials.
        var triangles = shape?.Mesh.Triangles;

        List<Material> materials = new List<Material>();
        if (triangles is not null)
        {
            // Adds one material per style for each triangle set, so 2 sets and 3 styles give 6
            // entries; styles without a cached material use the missing-material colour.
            foreach (var triangle in triangles)
            {
                foreach (var styleId in node.StyleIds)
                {
                    var material = m_cachedStyle.ContainsKey(styleId)
                        ? m_cachedStyle[styleId]
                        : m_modelCacheService.GetMaterialCached(ModelColors.MISSING_MATERIAL_COLOR, true);
                    materials.Add(material);
                }
            }

            // Bounds are computed from vertices already moved by the world matrix, so the
            // transform must be applied first.
            solidComponent.BoundingBox =
                VertexHelper.CreateBoundingBox(shape.Mesh.Vertices, solidTransform.WorldMatrix);
            solidComponent.BoundingSphere = BoundingSphere.FromBox(solidComponent.BoundingBox);
            solidComponent.Materials = materials;

            // set collider and change group
            var colliderPos = VertexHelper.CreateColliderVertices(shape.Mesh);
            // Several triangle sets become one compound collider with one child per set; a single
            // set becomes the collider shape directly.
            if (triangles.Length > 1)
            {
                var compound = new CompoundColliderShape();
                foreach (var tris in triangles)
                {
                    compound.AddChildShape(new StaticMeshColliderShape(colliderPos, tris, Vector3.One));
                }

                var collider = solidEntity.GetOrCreate<StaticColliderComponent>();
                collider.ColliderShape = compound;
                collider.CollisionGroup = CollisionFilterGroups.StaticFilter;
                collider.CanCollideWith = CollisionFilterGroupFlags.StaticFilter;
            }
            else
            {
                var collider = solidEntity.GetOrCreate<StaticColliderComponent>();
                collider.CollisionGroup = CollisionFilterGroups.StaticFilter;
                collider.CanCollideWith = CollisionFilterGroupFlags.StaticFilter;
                collider.ColliderShape = new StaticMeshColliderShape(colliderPos, triangles[0], Vector3.One);
            }
        }

        // Applied whatever the shape, so every solid entity ends up with a sleeping-capable
        // collider in the static filter group.
        var staticColliderComponent = solidEntity.GetOrCreate<StaticColliderComponent>();
        staticColliderComponent.CanSleep = true;
        staticColliderComponent.CollisionGroup = CollisionFilterGroups.StaticFilter;
        staticColliderComponent.CanCollideWith = CollisionFilterGroupFlags.StaticFilter;

        solidEntity.Name = node.Id + "<solid>";
        return solidEntity;
    }

    private TransformComponent CreateTransformComponent(Node node, Entity entity)
    {
        var transformComponent = entity.GetOrCreate<TransformComponent>();
        if (UseDeduplication)
        {
            var transform = MathTypeConversionHelper.ToStrideMatrix(node.Transform);
            // The node's matrix is split into scale, rotation and translation because the
            // component stores them separately and rebuilds its world matrix from them.
            transform.Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation);

            transformComponent.Scale = scale;
            transformComponent.Position = translation;
            transformComponent.Rotation = rotation;
        }

        transformComponent.UpdateWorldMatrix();
        return transformComponent;
    }

    /// <summary>
    /// Unlike the solid entity, the wireframe has no selectable or collider component and uses one
    /// shared wireframe material. Its shape must not be null, because shape.Mesh is read directly.
    /// </summary>
    private Entity CreateWireEntity(Node node, Shape shape)
    {
        var entity = new Entity();

        // setup transform
        var transform = CreateTransformComponent(node, entity);

        // setup geometry
        var batchComponent = entity.GetOrCreate<BatchComponent>();

        // single material for wire
        var material = m_modelCacheService.GetMaterialCached(ModelColors.WIREFRAME_COLOR, false);
        batchComponent.Materials = new[] { material };

        // setup bounding geometry
        batchComponent.BoundingBox =
            VertexHelper.CreateBoundingBox(shape.Mesh.Vertices, transform.WorldMatrix);
        batchComponent.BoundingSphere = BoundingSphere.FromBox(batchComponent.BoundingBox);

        entity.Name = node.Id + "<wire>";

        return entity;
    }

    /// <summary>
    /// Each element of nodes is a group of nodes sharing one shape id, and each segment of groups
    /// becomes one queued task.
    /// </summary>
    private async Task CacheShapesAsync(List<Node>[] nodes, CancellationToken token)
    {
        using var taskQueue = new ThrottledTaskQueue(MAX_PARALLEL_TASKS);

        foreach (var segment in nodes.Segments(REQUEST_BATCH_SIZE))
        {
            token.ThrowIfCancellationRequested();
            taskQueue.Run(async () =>
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    var count = 0;
                    // One shape id per group, so a request asks for as many shapes as there are
                    // groups in the segment.
                    var shapeIds = segment.Select(n => n.First().ShapeId).ToArray();


                    token.ThrowIfCancellationRequested();

                    // query shapes from db
                    var watch = new Stopwatch();
                    watch.Start();
                    var shapes = await m_dataService.GetDataObjectsAsync<Shape>(shapeIds, token);
                    var shapeDictionary = shapes.ToDictionary(s => s.Id);

                    token.ThrowIfCancellationRequested();

                    watch.Restart();
                    var loadTasks = new List<Task>();

                    // convert to 3d geometry
                    var meshes = new List<BatchMesh>();
                    // Builds entities for every node in every group, so one fetched shape can
                    // yield many entity pairs.
                    foreach (var node in segment.SelectMany(n => n))
                    {
                        count += 1;
                        token.ThrowIfCancellationRequested();
                        // A shape id missing from the result throws here; the catch below logs it
                        // at debug level and drops the rest of that segment.
                        var shape = shapeDictionary[node.ShapeId];
                        var mesh = new BatchMesh
                        {
                            Solid = CreateSolidEntity(node, shape),
                            Wireframe = CreateWireEntity(node, shape),
                            MeshData = shape.Mesh
                        };
                        var colors = CreateColors(node, mesh.SolidComponent);
                        m_visualNodeService.Update(node.Id, mesh.Solid, mesh.Wireframe, colors);
                        token.ThrowIfCancellationRequested();

                        // batching when finished
                        meshes.Add(mesh);
                        token.ThrowIfCancellationRequested();
                        // Engine additions are collected and awaited together before the meshes
                        // are submitted for batching.
                        loadTasks.Add(m_engineService.AddComponentsAsync(mesh.Solid));
                        loadTasks.Add(m_engineService.AddComponentsAsync(mesh.Wireframe));
                    }

                    // wait for loading finished
                    await Task.WhenAll(loadTasks);
                    token.ThrowIfCancellationRequested();
                    await m_batchingService.SubmitAsync(meshes);

                    token.ThrowIfCancellationRequested();
                    // Progress is counted in nodes, not in shape groups, matching how m_total was
                    // computed.
                    m_progressEvent.Push(count);
                }
                catch (Exception e)
                {
                    Log.Debug(e);
                }
            }, token);
        }

        await taskQueue.AwaitAsync();
    }

    /// <summary>
    /// Loads styles in segments, turns each into a colour and a cached material, and fills both
    /// style dictionaries.
    /// </summary>
    private async Task CacheStylesAsync(IEnumerable<string> cacheStyleIds, CancellationToken token)
    {
        using var taskQueue = new ThrottledTaskQueue(MAX_PARALLEL_TASKS);
        foreach (var styleIds in cacheStyleIds.Segments(REQUEST_BATCH_SIZE))
        {
            taskQueue.Run(async () =>
            {
                token.ThrowIfCancellationRequested();
                var styles = await m_dataService.GetDataObjectsAsync<Style>(styleIds);

                foreach (var style in styles)
                {
                    token.ThrowIfCancellationRequested();
                    // Null ids and styles cached by an earlier task are skipped.
                    if (style?.Id == null || m_cachedStyle.ContainsKey(style.Id))
                        continue;

                    // Channels are scaled from 0–255 down to 0–1; for example, R = 255 gives 1.0
                    // and 128 gives about 0.502.
                    var color = new Color4((float)style.Diffuse.R / 255, style.Diffuse.G / 255f,
                        style.Diffuse.B / 255f, style.Diffuse.A / 255f);

                    // A style whose ambient, diffuse, emissive and specular are all EMPTY uses the
                    // fallback colour instead of its diffuse.
                    if (style.Ambient == ColorDto.EMPTY && style.Diffuse == ColorDto.EMPTY &&
                        style.Emissive == ColorDto.EMPTY && style.Specular == ColorDto.EMPTY)
                    {
                        color = ModelColors.FALLBACK_COLOR;
                    }

                    m_cachedStyle[style.Id] = m_modelCacheService.GetMaterialCached(color, true);
                    m_styleColors[style.Id] = color;
                }
            }, token);
        }

        await taskQueue.AwaitAsync();
    }



    /// <summary>
    /// Holds GetContextAsync's sorting for ShowContextAsync: ids of reused nodes, cache hits with
    /// their entities, cache misses keyed by shape id, and style ids still to load.
    /// </summary>
    private class Context
    {
        public HashSet<string> ReusedNodes { get; set; }

        public List<(Node node, Entity solid, Entity wire)> CachedNodes { get; } = new();

        public Dictionary<string, List<Node>> UncachedNodes { get; } = new();

        public HashSet<string> Styles { get; } = new();
    }
}

/*
 * Runs a background loop while Enabled is true. The loop keeps a bounding summary for each current
 * visual node and lets an ordered list of culling passes act on those summaries. Each frame,
 * UpdateCulling syncs the tracked dictionary with the node service and tells every pass which
 * objects were added or removed. The passes then prepare against one snapshot of the camera state.
 * Each element is then handed, in parallel, to every pass whose CanCull is set. The element array
 * is rebuilt only when the node set changed, so the parallel loop reads a fixed array rather than
 * the dictionary.
 */
using Cyritor.Engine.Logging;
using Cyritor.Interfaces;
using Cyritor.Rendering;
using Stride.Core.Mathematics;
using Stride.Engine;
using System.Numerics;

using Vector3 = System.Numerics.Vector3;

namespace Cyritor.Services
{
    internal class CullingService : ICullingService
    {
        private const double MOVEMENT_CULLING_DELAY_S = 0.5;

        private const string CULLING_PROFILING_KEY = nameof(CullingService);

        private readonly IEngineService m_engineService;
        private readonly IZoomService m_zoomService;
        private readonly IVisualNodeService m_visualNodeService;
        private readonly Interfaces.Mediators.ICameraService m_cameraMediator;

        private readonly Culling[] m_cullings;
        private readonly bool[] m_canCull;

        private readonly Dictionary<string, CachedObject> m_trackedObjects = [];
        private CachedObject[] m_elements = [];

        private Vector3 m_lastPosition;
        private Vector3 m_lastNormal;

        private bool m_dirty = true;
        private bool m_enabled;

        private Task? m_update;
        private double m_timeNotMoved;

        /// <summary>
        /// Per-frame camera snapshot shared by every pass, both in UpdateCanCullAsync and in Cull
        /// for each element.
        /// </summary>
        internal class State(bool isStatic, Vector3 position, ref BoundingFrustum frustrum)
        {
            public bool IsStatic { get; } = isStatic;

            public Vector3 CurrentPosition { get; } = position;

            public BoundingFrustum Frustum = frustrum;
        }

        internal class CachedObject
        {
            /// <summary>
            /// Position is the box centre and Size the largest extent component; for example,
            /// extent (1, 3, 2) gives Size 3.
            /// </summary>
            public CachedObject(BoundingBoxExt bounds, BatchComponent solid, BatchComponent wireframe)
            {
                Position = new (bounds.Center.X, bounds.Center.Y, bounds.Center.Z);
                Size = (float)Math.Max(bounds.Extent.X,
                            Math.Max(bounds.Extent.Y, bounds.Extent.Z));

                BoundingBox = bounds;

                Solid = solid;
                Wireframe = wireframe;
            }

            public Vector3 Position { get; }

            public float Size { get; }

            public BoundingBoxExt BoundingBox;

            public BatchComponent Solid { get; }

            public BatchComponent Wireframe { get; }
        }

        public int TrackedElementCount { get; private set; }

        public bool Enabled
        {
            get => m_enabled;
            // Only a change from false to true starts the loop. Setting false lets the running
            // loop exit at its next check of Enabled, after the current frame completes.
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;

                    if (m_enabled)
                    {
                        m_update = m_engineService.StartExecuteAsync(UpdateAsync);
                    }
                }
            }
        }

        public CullingService(IEngineService engineService, IZoomService zoomService, IVisualNodeService visualNodeService, Interfaces.Mediators.ICameraService cameraMediator)
        {
            m_engineService = engineService;
            m_zoomService = zoomService;
            m_visualNodeService = visualNodeService;
            m_cameraMediator = cameraMediator;

            // put culling processes here that should run in order
            m_cullings = [
                new DistanceCulling()
            ];

            m_canCull = new bool[m_cullings.Length];
        }

        /// <summary>
        /// returns whether the camera stood still for longer than MOVEMENT_CULLING_DELAY_S
        /// </summary>
        private bool CheckMovement(IEngine engine)
        {
            // Still time builds up only while both the normal and the position stay within
            // tolerance of last call's values, and any larger change resets it. If each call adds
            // 0.016 s, the camera must hold still for 32 calls (0.512 s) before this returns true.
            if (Cyritor.Helper.Vector3Helper.NearlyEqual(m_cameraMediator.GetCameraNormalNumerics(), m_lastNormal, 0.005f) &&
                Cyritor.Helper.Vector3Helper.NearlyEqual(m_cameraMediator.GetAbsolutCameraPositionNumerics(), m_lastPosition, 0.001f))
            {
                m_timeNotMoved += engine.Elapsed.TotalSeconds;
            }
            else
            {
                m_timeNotMoved = 0;
            }

            m_lastNormal = m_cameraMediator.GetCameraNormalNumerics();
            m_lastPosition = m_cameraMediator.GetAbsolutCameraPositionNumerics();

            return m_timeNotMoved > MOVEMENT_CULLING_DELAY_S;
        }

        /// <summary>
        /// Synchronizes the tracked objects with the current nodes, returns whether anything changed
        /// </summary>
        private bool UpdateCulling()
        {
            // check for added components
            if (TrackedElementCount == m_visualNodeService.CurrentNodes.Count &&
                m_trackedObjects.Keys.All(id => m_visualNodeService.CurrentNodes.ContainsKey(id)))
            {
                // Same count and every tracked id still present, so the caller keeps its current
                // element array.
                return false;
            }
            else
            {
                // This records the node count, not the number tracked, so a node skipped below for
                // lacking a solid or wireframe is not retried until the count or key set changes
                // again.
                TrackedElementCount = m_visualNodeService.CurrentNodes.Count;
            }

            // Iterates a copy of the keys so entries can be removed inside the loop; passes are
            // notified after the entry leaves the dictionary.
            foreach (var nodeId in m_trackedObjects.Keys.ToArray())
            {
                if (!m_visualNodeService.CurrentNodes.ContainsKey(nodeId))
                {
                    var removedElement = m_trackedObjects[nodeId];

                    m_trackedObjects.Remove(nodeId);

                    foreach (var culling in m_cullings)
                    {
                        culling.OnObjectRemoved(removedElement);
                    }
                }
            }

            // add new elements
            foreach (var nodeId in m_visualNodeService.CurrentNodes.Keys)
            {
                if (!m_trackedObjects.ContainsKey(nodeId))
                {
                    var solid = m_visualNodeService.GetSolid(nodeId);
                    var wireframe = m_visualNodeService.GetWireframe(nodeId);

                    // Only nodes with both entities are tracked, and their bounds come from the
                    // solid's BatchComponent.
                    if (solid is not null && wireframe is not null)
                    {
                        var solidComponent = solid.Get<BatchComponent>();
                        var wireComponent = wireframe.Get<BatchComponent>();

                        var element = new CachedObject(new BoundingBoxExt(solidComponent.BoundingBox), solidComponent, wireComponent);

                        m_trackedObjects.Add(nodeId, element);

                        foreach (var culling in m_cullings)
                        {
                            culling.OnObjectAdded(element);
                        }
                    }
                }
            }

            return true;
        }

        private async Task UpdateAsync(IEngine engine)
        {
            Log.Information("culling enabled...");

            while (Enabled)
            {
                var isStatic = false;

                var frustum = m_cameraMediator.GetCameraFrustumRef();

                // isStatic is always false here. The frustum and position are read once, so all
                // passes and elements see the same camera state this frame.
                var state = new State(
                    isStatic,
                    m_cameraMediator.GetAbsolutCameraPositionNumerics(),
                    ref frustum
                );

                if (UpdateCulling())
                {
                    // Snapshot taken only when the node set changed.
                    m_elements = [..m_trackedObjects.Values];
                }

                // All passes prepare concurrently and must finish before any element is culled,
                // since CanCull is read below.
                await Task.WhenAll(m_cullings.Select(c => c.UpdateCanCullAsync(state)));

                Stride.Core.Threading.Dispatcher.ForEach(m_elements, (element) =>
                {
                    // Elements run in parallel, but for each element the passes run in array
                    // order.
                    foreach (var culling in m_cullings)
                    {
                        if (culling.CanCull)
                        {
                            culling.Cull(state, element);
                        }
                    }
                });

                await engine.NextFrameAsync();
            }

            Log.Information("culling disabled");
        }
    }
}

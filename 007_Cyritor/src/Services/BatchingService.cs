using System.Collections.Concurrent;
using Cyritor.Helper;
using Cyritor.Interfaces;
using Cyritor.DataObjects;
using Cyritor.Rendering;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Graphics;
using Buffer = Stride.Graphics.Buffer;

namespace Cyritor.Services
{
    /// <summary>
    /// Service for submitting mesh data to the rendering engine in bulk, instead of individually.
    /// </summary>
    /// <remarks>
    /// Wireframe and solid meshes are managed by separate batch components to allow for switching
    /// between drawing styles without overhead of recreating batches.
    /// 
    /// Additionally, this separation allows for a smarter decision making mechanism during shipping,
    /// since individually calling Draw(...) for line primitives is unusually costly.
    /// </remarks>
    internal class BatchingService : IBatchingService
    {
        /// <summary>
        /// Upper bound on meshes combined into one vertex buffer and its pair of render batches; a
        /// larger submission is split into several segments of at most this many meshes.
        /// </summary>
        private const int MAX_RENDERBATCH_SIZE = 100;

        private readonly IEngineService m_engineService;
        private readonly object m_lock = new object();

        private List<Buffer> m_buffers = [];
        private ConcurrentBag<RenderBatch> m_batches = [];

        private const string UPDATE_BATCHES_PROFILING_KEY = $"{nameof(BatchingService)}.{nameof(UpdateAsync)}()";
        private bool m_running;
        private Task? m_update;

        /// <summary>
        /// Whether any batches were added since the last frame
        /// </summary>
        public bool IsDirty { get; private set; }

        public BatchingService(IEngineService engineService)
        {
            m_engineService = engineService;

            IsDirty = true;
        }

        /// <summary>
        /// Adds a list of meshes to be rendered.
        /// The mesh instances are combined and added to as few RenderBatches as possible.
        /// </summary>
        public async Task SubmitAsync(IEnumerable<BatchMesh> batchMeshes)
        {
            // An empty enumeration would crash the app, since a renderbatch with either
            // an empty solid or wireframe buffer can't exist.
            // The caller should ensure this does not happen.
            if (!batchMeshes.Any())
            {
                throw new ArgumentException("Empty enumeration can't be submitted", nameof(batchMeshes));
            }

            // Each segment gets its own vertex buffer, two index buffers and two batches, so 250
            // meshes yield three segments of 100, 100 and 50.
            var segments = batchMeshes.Segments(MAX_RENDERBATCH_SIZE);

            foreach (var dtos in segments)
            {
                // Index counts are sums over all meshes in the segment, e.g. two meshes with 36
                // and 12 triangle indices give a solid index buffer of 48 ints.
                int numIndexes = dtos.Sum(m => m.MeshData.Triangles.Sum(t => t.Length));
                int numWireIndexes = dtos.Sum(m => m.MeshData.Wireframe.Length);
                int numVertices = dtos.Sum(m => m.MeshData.Vertices.Length);

                // collect vertex data array
                var vertices = new VertexPositionNormal[numVertices];

                // initally added meshes will just use the existing vertex array
                var vertexBuffer = Buffer.Vertex.New(
                    m_engineService.GraphicsDevice,
                    vertices,
                    GraphicsResourceUsage.Immutable
                );

                // create new index data array
                var solidIndexBuffer = Buffer.Index.New(
                    m_engineService.GraphicsDevice,
                    numIndexes * sizeof(int),
                    GraphicsResourceUsage.Default
                );

                // The wireframe batch shares the vertex buffer with the solid batch and only needs
                // its own index buffer of line indices.
                var wireIndexBuffer = Buffer.Index.New(
                    m_engineService.GraphicsDevice,
                    numWireIndexes * sizeof(int),
                    GraphicsResourceUsage.Default
                );

                IndexBufferBinding solidIndexBufferBinding = new (solidIndexBuffer, true, numIndexes);
                IndexBufferBinding wireIndexBufferBinding = new (wireIndexBuffer, true, numWireIndexes);

                VertexBufferBinding[] vertexBufferBinding = [
                    new (
                        vertexBuffer,
                        VertexPositionNormal.Layout,
                        vertexBuffer.ElementCount)
                ];

                var solidBatch = new RenderBatch(
                    m_engineService.GraphicsContext,
                    solidIndexBufferBinding,
                    vertexBufferBinding,
                    PrimitiveType.TriangleList,
                    SetDirty);
                var wireBatch = new RenderBatch(
                    m_engineService.GraphicsContext,
                    wireIndexBufferBinding,
                    vertexBufferBinding,
                    PrimitiveType.LineList,
                    SetDirty);

                // Running write position in the combined vertex array; it reaches numVertices
                // after the last mesh of the segment.
                int vertexIndex = 0;

                foreach (var dto in dtos)
                {
                    // Captured before this mesh's vertices are written, so its local indices are
                    // rebased onto its first slot in the combined array, e.g. a mesh starting at
                    // vertex 24 turns index 3 into 27.
                    int shiftOffset = vertexIndex;
                    var transform = dto.Solid.Get<TransformComponent>().WorldMatrix;

                    #region Vertices

                    for (int i = 0; i < dto.MeshData.Vertices.Length; i++)
                    {
                        // compute absolute position
                        var position = dto.MeshData.Vertices[i].ToStrideVector();
                        // Vertices are baked into world space, because all meshes of a segment
                        // share one buffer and cannot keep separate transforms.
                        position = Vector3.TransformCoordinate(position, transform);

                        // compute absolute normal
                        var normal = dto.MeshData.Normals.Length > i ?
                            dto.MeshData.Normals[i].ToStrideVector() :
                            Vector3.Zero;

                        // A mesh with fewer normals than vertices gets a zero normal for the
                        // remaining vertices rather than an index error.
                        normal = Vector3.TransformNormal(normal, transform);

                        vertices[vertexIndex++] = new VertexPositionNormal(position, normal);
                    }
                    #endregion
                    #region Triangles

                    var newTriangles = new List<int[]>(dto.MeshData.Triangles.Length);

                    foreach (var face in dto.MeshData.Triangles)
                    {
                        newTriangles.Add(face.Select((i) => i + shiftOffset).ToArray());
                    }
                    #endregion    
                    #region wireframe geometry

                    var newWireframe = dto.MeshData.Wireframe.Select((i) => i + shiftOffset).ToArray();
                    #endregion
       

                    // add solid mesh
                    solidBatch.Add(dto.SolidComponent, newTriangles);

                    // add edges
                    wireBatch.Add(dto.WireframeComponent, newWireframe);
                }

                // due to shiftOffset, all geometry was combined into one large array.
                // finally this array can be transmitted to the gpu.
                vertexBuffer.Recreate(vertices);

                // All four entities are added before the batches are registered for background
                // updates.
                await m_engineService.AddBatchAsync([
                    solidBatch.Entity,
                    solidBatch.OnTopEntity,
                    wireBatch.Entity,
                    wireBatch.OnTopEntity
                ]);

                // Marks the new batches for the update loop; it is set before the batches are
                // added under the lock.
                IsDirty = true;

                lock (m_lock)
                {
                    m_buffers.Add(vertexBuffer);
                    m_buffers.Add(solidIndexBuffer);
                    m_buffers.Add(wireIndexBuffer);

                    m_batches.Add(solidBatch);
                    m_batches.Add(wireBatch);

                    // The update loop is started only once; ClearAsync resets m_running so the
                    // next submission starts it again.
                    if(!m_running)
                    {
                        // start background process only when a batch is added
                        m_running = true;
                        m_update = m_engineService.StartExecuteAsync(UpdateAsync);
                    }
                }
            }
        }

        /// <summary>
        /// Removes all batches and stops processing in the background
        /// </summary>
        public async Task ClearAsync()
        {
            Task? update = null;
            IEnumerable<Buffer> buffers;
            IEnumerable<RenderBatch> batches;

            // The collections are swapped out under the lock so later submissions fill fresh lists
            // while the old ones are torn down outside it.
            lock (m_lock)
            {
                // stop updating batches in the background
                m_running = false;
                update = m_update;
                m_update = null;

                // remove all batches
                buffers = m_buffers;
                batches = m_batches;

                m_buffers = [];
                m_batches = [];
            }

            if(update is not null)
            {
                // wait for last background update to finish if didn't do so already,
                // so that we are sure it can't run after removing the components
                await update;
            }

            // The main and on-top entities of the solid and wireframe batches are passed for removal.
            await m_engineService.RemoveComponentsAsync(batches.SelectMany((b) => new[] { b.Entity, b.OnTopEntity }));

            // Buffers are disposed only after the update loop has finished, so no update can touch
            // a disposed buffer.
            foreach (var buffer in buffers)
            {
                buffer.Dispose();
            }

            foreach (var batch in batches)
            {
                batch.Clear();
            }
        }

        /// <summary>
        /// Background task that updates all render batches when any were added
        /// </summary>
        private async Task UpdateAsync(IEngine engine)
        {
            // Checked once per frame, so after ClearAsync clears the flag the loop can still run
            // one more iteration before ending.
            while (m_running)
            {
                await engine.NextFrameAsync();

                if (IsDirty)
                {
                    // Cleared before collecting, so a SetDirty raised while batches are updated
                    // causes another pass on the next frame.
                    IsDirty = false;

                    var batches = m_batches.Where(b => b.IsDirty).ToArray();

                    // collect data of all dirty batches in parallel
                    Stride.Core.Threading.Dispatcher.ForEach(
                        batches,
                    static (batch) =>
                    {
                        // Update runs on several threads at once; Submit below runs afterwards on
                        // the loop's own thread, one batch at a time.
                        batch.Update();
                    });

                    foreach (var batch in batches)
                    {
                        // apply data from batch onto the component
                        batch.Submit();
                    }
                }
            }
        }

        /// <summary>
        /// Whether any change occured which would require updating the batches
        /// </summary>
        private void SetDirty() => IsDirty = true;
    }
}

using Stride.Engine;
using Stride.Graphics;
using Stride.Rendering;
using Cyritor.Classes;

namespace Cyritor.Rendering;

/// <summary>A batch of meshes to render.</summary>
internal class RenderBatch
{
    #region Private Fields

    /// <summary>
    /// Static, so it is shared by every batch and serializes index uploads on the graphics command
    /// list.
    /// </summary>
    private static object s_graphicsLock = new object();

    /// <summary>The index buffer binding.</summary>
    private IndexBufferBinding m_indexBinding;

    /// <summary>The vertex buffer bindings.</summary>
    private VertexBufferBinding[] m_vertexBinding;

    /// <summary>The meshes.</summary>
    private readonly List<BatchedMesh> m_meshes = new();

    /// <summary>The dirty meshes.</summary>
    private readonly List<BatchedMesh> m_dirtyMeshes = new();

    /// <summary>The material batch.</summary>
    private readonly Dictionary<MaterialKey, HashSet<BatchedMesh>> m_materialBatch = new();

    /// <summary>The next model.</summary>
    private BatchedModel m_nextModel;

    /// <summary>The on top model.</summary>
    private BatchedModel m_nextOnTopModel;

    /// <summary>The update lock.</summary>
    private readonly object m_updateLock = new();

    /// <summary>The dirty flag.</summary>
    private bool m_dirty = true;

    /// <summary>The graphics context used within the application.</summary>
    private readonly GraphicsContext m_graphicsContext;

    /// <summary>The buffer used to render indexes.</summary>
    private readonly BlockCopyArray<int> m_buffer;

    /// <summary>
    /// Invoked only when IsDirty turns from false to true, so the owner hears once per dirty
    /// period.
    /// </summary>
    private readonly Action m_setDirty;

    #endregion

    #region Public Properties

    /// <summary>The entity of the regular model.</summary>
    public Entity Entity => m_nextModel.Entity;

    /// <summary>The entity of the model rendered on top.</summary>
    public Entity OnTopEntity => m_nextOnTopModel.Entity;

    /// <summary>The primitive type.</summary>
    public PrimitiveType Type { get; }

    /// <summary>Whether or not the batch needs an update.</summary>
    public bool IsDirty
    {
        get => m_dirty;
        set
        {
            if (m_dirty != value)
            {
                m_dirty = value;
                if (value)
                {
                    m_setDirty();
                }
            }
        }
    }

    #endregion

    #region Constructors

    /// <summary>Initializes the <see cref="RenderBatch"/> class.</summary>
    /// <param name="graphicsContext">The graphics context.</param>
    /// <param name="indexBinding">The index binding.</param>
    /// <param name="vertexBuffer">The primitive vertex data.</param>
    /// <param name="type">The type.</param>
    public RenderBatch(
        GraphicsContext graphicsContext,
        IndexBufferBinding indexBinding,
        VertexBufferBinding[] vertexBuffer,
        PrimitiveType type,
        Action setDirty
    )
    {
        Type = type;
        m_vertexBinding = vertexBuffer;
        m_indexBinding = indexBinding;
        m_buffer = new BlockCopyArray<int>(indexBinding.Count);
        m_graphicsContext = graphicsContext;
        // Both models build draws through CreateMesh; the flag marks the one rendered on top.
        m_nextModel = new BatchedModel(CreateMesh, false);
        m_nextOnTopModel = new BatchedModel(CreateMesh, true);
        m_setDirty = setDirty;
    }

    #endregion

    #region Public Methods

    /// <summary>Updates the dirty meshes and rebuilds the index buffer.</summary>
    public bool Update()
    {
        lock (m_updateLock)
        {
            // Cleared first, so a dirty mark raised while this rebuild runs schedules another one
            // instead of being lost.
            IsDirty = false;
            m_dirtyMeshes.Clear();

            // All dirty meshes are gathered before any component flag is cleared, because several
            // meshes can share one component.
            foreach (var mesh in m_meshes)
            {
                if (mesh.IsDirty) m_dirtyMeshes.Add(mesh);
            }

            foreach (var mesh in m_dirtyMeshes)
            {
                mesh.Component.IsDirty = false;
            }

            foreach (var mesh in m_dirtyMeshes)
            {
                // Removed under its current key before Update, which may change the key or hide
                // the mesh.
                if (m_materialBatch.ContainsKey(mesh.Key))
                {
                    m_materialBatch[mesh.Key].Remove(mesh);
                }

                mesh.Update();
                // Hidden meshes stay out of every group and take no index range; groups left empty
                // are kept and skipped below.
                if (mesh.Visible)
                {
                    if (!m_materialBatch.ContainsKey(mesh.Key)) m_materialBatch[mesh.Key] = new();
                    m_materialBatch[mesh.Key].Add(mesh);
                }
            }

            // Normal and on-top groups share this running offset, so their ranges follow one
            // another in the one index buffer.
            var batchStart = 0;
            // The models are emptied before being refilled from the groups.
            m_nextModel.Recycle();
            m_nextOnTopModel.Recycle();
            m_buffer.Clear();
            foreach (var batch in m_materialBatch)
            {
                if (batch.Value.Count == 0) continue;

                var model = batch.Key.RenderOnTop ? m_nextOnTopModel : m_nextModel;
                batchStart = model.Push(batchStart, m_buffer, batch.Key.Material, batch.Value);
            }

            // The whole staging array is uploaded, replacing the previous index contents.
            lock (s_graphicsLock)
                m_indexBinding.Buffer.SetData(m_graphicsContext.CommandList, m_buffer.Array);
        }

        return true;
    }

    /// <summary>Submits the models.</summary>
    public void Submit()
    {
        m_nextModel.Submit();
        m_nextOnTopModel.Submit();
    }

    /// <summary>Adds the component to the batch and registers the models.</summary>
    /// <param name="component">The component.</param>
    /// <param name="subMeshes">The sub meshes.</param>
    public void Add(BatchComponent component, IReadOnlyList<int[]> subMeshes)
    {
        lock (m_updateLock)
        {
            // A component without materials is ignored and never initialized.
            if (component.Materials == null)
                return;

            for (var m = 0; m < subMeshes.Count; m++)
            {
                // Each sub-mesh needs a material at the same index; the first one without ends the
                // method before Initialize is reached.
                if (component.Materials.Count <= m)
                    return;

                var mesh = new BatchedMesh(component, m, subMeshes[m]);
                m_meshes.Add(mesh);
            }

            component.Initialize(this);
        }
    }

    /// <summary>Adds the component to the batch and registers the models.</summary>
    /// <param name="component">The component.</param>
    /// <param name="indices">The indices.</param>
    public void Add(BatchComponent component, int[] indices)
    {
        lock (m_updateLock)
        {
            // The single index list always uses material 0.
            if (component.Materials == null || component.Materials.Count == 0)
                return;
            var mesh = new BatchedMesh(component, 0, indices);
            m_meshes.Add(mesh);
            component.Initialize(this);
        }
    }

    /// <summary>Clears this instance.</summary>
    public void Clear()
    {
        lock (m_updateLock)
        {
            m_meshes.Clear();
            m_materialBatch.Clear();
            m_nextModel.Clear();
            m_nextOnTopModel.Clear();
        }
    }

    #endregion

    /// <summary>Creates a mesh.</summary>
    /// <param name="start">The start.</param>
    /// <param name="count">The count.</param>
    /// <param name="material">The material.</param>
    private Mesh CreateMesh(int start, int count, int material)
    {
        // Every mesh draws a slice of the same index and vertex buffers; only the start, count and
        // material differ.
        return new Mesh()
        {
            Draw = new()
            {
                PrimitiveType = Type,
                DrawCount = count,
                StartLocation = start,
                IndexBuffer = m_indexBinding,
                VertexBuffers = m_vertexBinding,
            },
            MaterialIndex = material
        };
    }
}

/*
 * Tracks each entity's render state (enabled, distance, frustum and occlusion culling flags,
 * render-on-top and materials) and marks itself dirty when a value really changes. Once Initialize
 * has linked a RenderBatch, the batch is marked dirty too. BatchedMesh keeps a snapshot of one
 * submesh's material key and visibility taken from its component, and the snapshot is only
 * refreshed when Update runs. BatchedModel double-buffers a Model: Recycle empties the back model,
 * Push appends one mesh per material group into a shared index buffer, and Submit swaps the back
 * model into the ModelComponent. BatchMesh pairs a solid entity and a wireframe entity.
 */
using System;
using System.Collections.Generic;
using Stride.Core;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Rendering;

namespace Cyritor.Rendering;

internal class BatchComponent : ActivableEntityComponent
{
    private bool m_distanceCulled;
    private bool m_frustrumCulled;
    private bool m_occlusionCulled;
    private bool m_renderOnTop;
    private RenderBatch m_batch;

    public bool IsDirty { get; set; }

    /// <summary>
    /// Every setter below returns early on an unchanged value, so assigning the same flag each
    /// frame does not mark the component or its batch dirty.
    /// </summary>
    public override bool Enabled
    {
        get => m_enabled;
        set
        {
            if (m_enabled == value)
            {
                return;
            }

            m_enabled = value;
            SetDirty();
        }
    }

    public bool DistanceCulled
    {
        get => m_distanceCulled;
        set
        {
            if (m_distanceCulled == value)
            {
                return;
            }

            m_distanceCulled = value;
            SetDirty();
        }
    }

    public bool FrustrumCulled
    {
        get => m_frustrumCulled;
        set
        {
            if (m_frustrumCulled == value)
            {
                return;
            }

            m_frustrumCulled = value;
            SetDirty();
        }
    }

    public bool OcclusionCulled
    {
        get => m_occlusionCulled;
        set
        {
            if (m_occlusionCulled == value)
            {
                return;
            }

            m_occlusionCulled = value;
            SetDirty();
        }
    }

    public bool RenderOnTop
    {
        get => m_renderOnTop;
        set
        {
            if (m_renderOnTop == value)
            {
                return;
            }

            m_renderOnTop = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Needs the component to be enabled and all three culling flags to be clear; RenderOnTop and
    /// Materials play no part, so they only change the material key.
    /// </summary>
    public bool Visible
        => !m_frustrumCulled
            && !m_distanceCulled
            && !m_occlusionCulled
            && m_enabled;

    /// <summary>
    /// Null is rejected, but any non-null assignment marks the component dirty, even the same list.
    /// BatchedMesh.Update indexes this list by submesh, so it must hold an entry for every submesh
    /// index in use.
    /// </summary>
    public IReadOnlyList<Material> Materials
    {
        get => m_materials;
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            m_materials = value;
            SetDirty();
        }
    }

    public BoundingBox BoundingBox { get; set; }
    public BoundingSphere BoundingSphere { get; set; }

    /// <summary>
    /// Links the owning batch and marks both dirty, so the first rebuild picks up this component;
    /// before this call, SetDirty only flags the component itself.
    /// </summary>
    public void Initialize(RenderBatch batch)
    {
        IsDirty = true;

        m_batch = batch;
        m_batch.IsDirty = true;
    }

    private void SetDirty()
    {
        IsDirty = true;

        if (m_batch != null)
        {
            m_batch.IsDirty = true;
        }
    }

    /// <summary>
    /// Starts enabled, so a new component counts as visible until it is disabled or culled.
    /// </summary>
    private bool m_enabled = true;

    private IReadOnlyList<Material> m_materials = Array.Empty<Material>();
}

internal class BatchedMesh
{
    /// <summary>
    /// Update runs here, so Key and Visible are valid right after construction; the component's
    /// Materials must already have an entry at subMeshIndex.
    /// </summary>
    public BatchedMesh(BatchComponent component, int subMeshIndex, int[] subMesh)
    {
        SubMeshIndex = subMeshIndex;
        Component = component;
        SubMesh = subMesh;

        Update();
    }

    public void Update()
    {
        Key = new MaterialKey
        {
            Material = Component.Materials[SubMeshIndex],
            RenderOnTop = Component.RenderOnTop
        };

        Visible = Component.Visible;
    }

    /// <summary>
    /// Read live from the component, while Key and Visible keep their values from the last Update.
    /// </summary>
    public bool IsDirty => Component.IsDirty;
    public int SubMeshIndex { get; }
    public BatchComponent Component { get; }
    public int[] SubMesh { get; }
    public Material Material => Key.Material;
    public bool RenderOnTop => Key.RenderOnTop;
    public MaterialKey Key { get; private set; }
    public bool Visible { get; private set; }
}

internal class BatchedModel
{
    private Entity m_entity;
    private Model m_nextModel;
    private Func<int, int, int, Mesh> m_meshFactory;
    private ModelComponent m_modelComponent;

    public Entity Entity => m_entity;

    /// <summary>
    /// The ModelComponent starts with its own empty Model, and m_nextModel is a separate back
    /// buffer. renderOnTop puts the entity in Group1, otherwise Group0.
    /// </summary>
    public BatchedModel(Func<int, int, int, Mesh> meshFactory, bool renderOnTop)
    {
        m_nextModel = new Model();

        m_entity = new Entity();
        m_meshFactory = meshFactory;

        m_modelComponent = m_entity.GetOrCreate<ModelComponent>();
        m_modelComponent.Model = new Model();
        m_modelComponent.RenderGroup = renderOnTop ? RenderGroup.Group1 : RenderGroup.Group0;

        m_entity.GetOrCreate<TransformComponent>();
    }

    public void Recycle()
    {
        m_nextModel.Meshes.Clear();
        m_nextModel.Materials.Clear();
    }

    public void Clear()
    {
        Entity.Remove<ModelComponent>();
        m_nextModel = new Model();
    }

    /// <summary>
    /// Appends one material and one mesh covering every submesh in the group. The material index is
    /// the material count before the add. Example: indexOffset 100 with submeshes of 6 and 3
    /// indices adds 9 indices, calls the factory with (100, 9, index) and returns 109 for the next
    /// Push. Indices follow the HashSet's enumeration order.
    /// </summary>
    public int Push(int indexOffset,
        Classes.BlockCopyArray<int> indexBuffer,
        Material material,
        HashSet<BatchedMesh> group)
    {
        int materialIndex = m_nextModel.Materials.Count;
        m_nextModel.Materials.Add(material);

        int meshIndexStart = indexOffset;

        foreach (BatchedMesh batchedMesh in group)
        {
            indexBuffer.AddRange(batchedMesh.SubMesh);
            indexOffset += batchedMesh.SubMesh.Length;
        }

        int meshIndexCount = indexOffset - meshIndexStart;
        m_nextModel.Meshes.Add(m_meshFactory.Invoke(meshIndexStart, meshIndexCount, materialIndex));

        return indexOffset;
    }

    /// <summary>
    /// Swaps the buffers: the model that was shown becomes the next back buffer, and Recycle
    /// empties it before it is filled again.
    /// </summary>
    public void Submit()
    {
        Model currentmodel = m_modelComponent.Model;
        m_modelComponent.Model = m_nextModel;
        m_nextModel = currentmodel;
    }
}

internal class BatchMesh
{
    public Shared.MeshDto MeshData { get; set; }
    public Entity Solid { get; set; }
    /// <summary>
    /// Each accessor creates the BatchComponent on its entity the first time it is read.
    /// </summary>
    public BatchComponent SolidComponent => Solid.GetOrCreate<BatchComponent>();
    public Entity Wireframe { get; set; }
    public BatchComponent WireframeComponent => Wireframe.GetOrCreate<BatchComponent>();
}

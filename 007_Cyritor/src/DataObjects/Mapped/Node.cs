/*
 * Builds a client-side graph node from a NodeDto. Hydrate copies the DTO's scalar fields and id
 * lists, converts the transform into client coordinates, then resolves each relationship id list
 * into Node instances through the mapping service it is given. The referenced nodes must therefore
 * already be registered there; with LocalMappingService an unregistered id throws
 * KeyNotFoundException. The resolved lists start as empty arrays, so a node that was never
 * hydrated exposes empty relationships rather than null.
 */
using Cyritor.Helper;
using System.Numerics;
using Cyritor.Interfaces;
using Cyritor.Shared.Dto;

namespace Cyritor.DataObjects.Mapped;

class Node : MappedDataObject, IHydrateable<NodeDto>, ISelectableNode
{
    public string GlobalId { get; set; }
    public string ElementName { get; set; }
    public string ElementType { get; set; }
    public string? ShapeId { get; set; }
    public IReadOnlyList<string> StyleIds { get; set; }
    public IReadOnlyList<Style> Styles { get; private set; }
    public IReadOnlyList<string>? ContainsNodeIds { get; set; }
    public IReadOnlyList<string>? ContainedInNodeIds { get; set; }
    public IReadOnlyList<string>? DecompositionNodeIds { get; set; }
    public IReadOnlyList<string>? DecomposesNodeIds { get; set; }
    public IReadOnlyList<string>? PropertyGroupIds { get; private set; }
    public Matrix4x4 Transform { get; private set; }
    public int IfcOrderIndex { get; private set; }
    public IReadOnlyList<string>? OpeningIds { get; set; }
    public IReadOnlyList<string>? FillsVoidsIds { get; set; }

    /// <summary>
    /// Resolved counterparts of the id lists above; Hydrate replaces each one, getting an empty
    /// result when its id list is null.
    /// </summary>
    public IReadOnlyList<Node> ContainsNodes { get; private set; } = Array.Empty<Node>();

    public IReadOnlyList<Node> ContainedInNodes { get; private set; } = Array.Empty<Node>();
    public IReadOnlyList<Node> DecompositionNodes { get; private set; } = Array.Empty<Node>();
    public IReadOnlyList<Node> DecomposesNodes { get; private set; } = Array.Empty<Node>();
    public IReadOnlyList<Node> Openings { get; private set; } = Array.Empty<Node>();
    public IReadOnlyList<Node> FillsVoids { get; private set; } = Array.Empty<Node>();
    public Type? IfcType { get; set; }

    /// <summary>
    /// Derived from ShapeId alone, so it follows whatever the last Hydrate copied.
    /// </summary>
    public bool HasShape => ShapeId != null;
    public string SelectableId => Id;

    // This is here purely to differentiate between no value and no update in the IMappingService
    DateTime? IHydrateable<NodeDto>.TimeStamp { get; set; }

    void IHydrateable<NodeDto>.Hydrate(NodeDto dto, IMappingService ms, bool overrideDirty)
    {
        // A null DTO is rejected before any field is assigned, so the node keeps its previous
        // values.
        if (dto == null)
        {
            throw new NullReferenceException();
        }

        GlobalId = dto.GlobalId;
        Id = dto.Id;
        ElementName = dto.ElementName;
        ElementType = dto.ElementType;
        ShapeId = dto.ShapeId;
        StyleIds = dto.StyleIds;
        ContainsNodeIds = dto.ContainsNodeIds;
        ContainedInNodeIds = dto.ContainedInNodeIds;
        DecompositionNodeIds = dto.DecompositionNodeIds;
        DecomposesNodeIds = dto.DecomposesNodeIds;
        PropertyGroupIds = dto.PropertyGroupIds;
        // The matrix is converted at hydration time, so Transform holds client coordinates while
        // the DTO keeps IFC ones.
        Transform = CoordinateSystemHelper.ConvertTransformationMatrixFromIfcToClientCoordinates(dto.Transform);
        IfcOrderIndex = dto.IfcOrderIndex;
        OpeningIds = dto.OpeningIds;
        FillsVoidsIds = dto.FillsVoidsIds;

        // null checks are important here, we don't want to request all nodes in the list
        ContainsNodes = ms.Get<Node>(dto.ContainsNodeIds ?? Array.Empty<string>());
        ContainedInNodes = ms.Get<Node>(dto.ContainedInNodeIds ?? Array.Empty<string>());
        DecompositionNodes = ms.Get<Node>(dto.DecompositionNodeIds ?? Array.Empty<string>());
        DecomposesNodes = ms.Get<Node>(dto.DecomposesNodeIds ?? Array.Empty<string>());
        Openings = ms.Get<Node>(dto.OpeningIds ?? Array.Empty<string>());
        FillsVoids = ms.Get<Node>(dto.FillsVoidsIds ?? Array.Empty<string>());

        // Added for easier access to the type during the import process
        IfcType = Type.GetType("Cyritor.IFC." + ElementType);
    }
}

using Cyritor.Interfaces;
using Stride.Engine;

namespace Cyritor.Classes.Engine;

/// <summary>
/// Marks an entity as the shape of a node, so the mouse can select and highlight it.
/// </summary>
public class SelectableComponent : EntityComponent, ISelectableNode
{
    public SelectableComponent(string selectableId)
    {
        SelectableId = selectableId;
    }

    /// <summary>
    /// Id of the node the entity shows.
    /// </summary>
    public string SelectableId { get; }
}

namespace Cyritor.Interfaces;

/// <summary>
/// Something under the mouse that can be selected or highlighted; the id is the node id.
/// </summary>
internal interface ISelectableNode
{
    string SelectableId { get; }
}

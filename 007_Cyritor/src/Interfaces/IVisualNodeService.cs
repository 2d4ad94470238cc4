/*
 * Declares the service that holds the visual state of shown nodes. CreateNode registers a node
 * with an optional start state, Update attaches its solid, wireframe and material colours, and
 * Remove hands the node and its entities back to the caller.
 */
using System.Diagnostics.CodeAnalysis;
using Cyritor.Classes;
using Cyritor.DataObjects.Mapped;
using Stride.Core.Mathematics;
using Stride.Engine;

namespace Cyritor.Interfaces;

/// <summary>
/// Keeps the visual state of every shown node and applies it to the node's entities.
/// </summary>
internal interface IVisualNodeService
{
    IReadOnlyDictionary<string, IVisualState> CurrentNodes { get; }

    bool EnableMouseOverHighlight { get; set; }

    void CreateNode(Node node, IVisualState? state);

    bool CanReuseNode(string nodeId);

    void UpdateReused(string nodeId);

    bool Update(string nodeId, Entity solid, Entity wireframe, IReadOnlyList<Color4> colors);

    /// <summary>
    /// When Remove returns true, NotNullWhen promises a non-null node; solid and wireframe carry no
    /// such promise and may still be null.
    /// </summary>
    bool Remove(string nodeId, [NotNullWhen(true)] out Node? node, out Entity? solid, out Entity? wireframe);

    Entity? GetSolid(string nodeId);

    Entity? GetWireframe(string nodeId);

    void SetSelectedByGlobalId(IEnumerable<string> globalId);

    void ResetSelected();

    void ResetMouseOver();

    IEnumerable<VisualNode> GetVisualNodesByGlobalId(IEnumerable<string> globalIds);
}

/*
 * Keeps the visual state of each loaded model node and turns it into visibility, materials and
 * draw order on the node's solid and wireframe entities. Each node is held once as a VisualNode
 * and reached through three concurrent maps (by node id, by global id and by entity), which
 * CreateNode, Update and Remove keep in step. Public setters change node state on the calling
 * thread, then pass the touched nodes to RunUpdateVisualNode, which hands the entity work to
 * TaskHelper.Run. UpdateVisualNode applies state only when a node has both entities and is dirty
 * or forced. Calls by global id also reach the node's decomposition and contained nodes, and
 * mouse-over follows callbacks from the input and scene navigation mediators.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Rendering;
using Cyritor.Classes;
using Cyritor.DataObjects.Mapped;
using Cyritor.Engine.Helper;
using Cyritor.Helper;
using Cyritor.Interfaces;
using Cyritor.Interfaces.Mediators;
using Cyritor.Rendering;
using Cyritor.Engine.Logging;

namespace Cyritor.Services
{
    /// <summary>
    /// Service for managing visual nodes and their states.
    /// </summary>
    internal class VisualNodeService : IVisualNodeService, IService, IInputMediatorColleague, ISceneNavigationMediatorColleague
    {
        /// <summary>
        /// Injected collaborators: the cache supplies shared materials per color, and the two
        /// mediators deliver mouse and navigation callbacks.
        /// </summary>
        private readonly IModelCacheService m_modelCacheService;
        private readonly IInputMediator m_mouseMediator;
        private readonly ISceneNavigationMediator m_sceneNavigationMediator;

        /// <summary>
        /// Concurrent dictionary holding all currently active nodes by <see cref="Node.Id"/>.
        /// </summary>
        private readonly ConcurrentDictionary<string, IVisualState> m_currentNodesByNodeId = new();

        /// <summary>
        /// Concurrent dictionary holding all currently active nodes by <see cref="Node.GlobalId"/>.
        /// </summary>
        private readonly ConcurrentDictionary<string, VisualNode> m_currentNodesByGlobalId = new();

        /// <summary>
        /// Concurrent dictionary holding a map of Stride model entities to visual nodes.
        /// </summary>
        private readonly ConcurrentDictionary<Entity, IVisualState> m_nodeMap = new();

        /// <summary>
        /// Wireframe entities are enabled only while this is true and the node is not hidden;
        /// mouse-over highlighting starts disabled.
        /// </summary>
        private bool m_showWireframe = true;
        private bool m_enableMouseOverHighlight = false;

        public VisualNodeService(IModelCacheService modelCacheService,
            IInputMediator mouseMediator,
            ISceneNavigationMediator sceneNavigationMediator)
        {
            m_modelCacheService = modelCacheService;
            m_mouseMediator = mouseMediator;
            m_sceneNavigationMediator = sceneNavigationMediator;

            // Registering here means building the service subscribes it to both mediators, so the
            // explicit colleague callbacks at the end of the class start arriving at once.
            m_mouseMediator.RegisterColleague(this);
            m_sceneNavigationMediator.RegisterColleague(this);
        }

        public IReadOnlyDictionary<string, IVisualState> CurrentNodes => m_currentNodesByNodeId;

        public IReadOnlyDictionary<Entity, IVisualState> NodeMap => m_nodeMap;

        public bool ShowWireframe
        {
            get => m_showWireframe;
            set
            {
                // Nothing is done when the value is unchanged, which avoids refreshing every node
                // for a no-op set.
                if (m_showWireframe != value)
                {
                    m_showWireframe = value;

                    foreach (var node in m_currentNodesByNodeId.Values)
                    {
                        // Force is passed because this toggle changes only the service field, not
                        // any node's state, so the node's Dirty flag would otherwise cause the
                        // refresh to be skipped. Unlike the other bulk paths, this loop runs on
                        // the calling thread.
                        UpdateVisualNode((VisualNode)node, true);
                    }
                }
            }
        }

        public bool EnableMouseOverHighlight
        {
            get => m_enableMouseOverHighlight;
            set
            {
                if (m_enableMouseOverHighlight != value)
                {
                    m_enableMouseOverHighlight = value;
                    // Any change, on or off, clears mouse-over on every node so no stale hover
                    // color remains after disabling or a fresh start after enabling.
                    ResetMouseOver();
                }
            }
        }

        public void SetAllNodesHidden(Scope scope, bool hidden)
        {
            UpdateNodesByNodeId(m_currentNodesByNodeId.Keys, (nodeId, node) => node.SetHidden(hidden, scope));
        }

        public void SetNodeHiddenByNodeId(Scope scope, IEnumerable<string> nodeIds, bool hidden)
        {
            UpdateNodesByNodeId(nodeIds, (nodeId, node) => node.SetHidden(hidden, scope));
        }

        public void SetNodeTransparencyByNodeId(Scope scope, IEnumerable<string> nodeIds, bool transparent)
        {
            UpdateNodesByNodeId(nodeIds, (nodeId, node) => node.SetTransparent(transparent, scope));
        }

        /// <summary>
        /// Only the color string and scope are forwarded; SetColor on the node receives both.
        /// </summary>
        public void SetNodeColorByNodeId(Scope scope, IEnumerable<string> nodeIds, string? color, bool colored)
        {
            UpdateNodesByNodeId(nodeIds, (nodeId, node) => node.SetColor(color, scope));
        }

        public void SetNodeColorByGlobalId(Scope scope, IEnumerable<string> globalIds, string? color, bool colored)
        {
            UpdateNodesByGlobalId(globalIds, (globalId, node) => node.SetColor(color, scope));
        }

        public void SetHighlightedNodesByNodeId(IEnumerable<string> nodeIds)
        {
            // Replaces the whole highlighted set. For example, with A and B highlighted and input
            // {B, C}: A is reset, then B and C are set; B is set again because it is in both. An
            // empty input clears every highlight.
            var linkedNodeIds = new HashSet<string>(nodeIds);
            // Candidates are read from the global-id map but expressed as node ids so they can be
            // compared with the input and updated by node id.
            var toReset = m_currentNodesByGlobalId.Values
                .Where(n => n.Highlighted)
                .Select(n => n.Node.Id)
                .Where(nodeId => !linkedNodeIds.Contains(nodeId))
                .ToArray();

            if (toReset.Any())
            {
                UpdateNodesByNodeId(toReset, (nodeId, node) => node.Highlighted = false);
            }

            if (linkedNodeIds.Any())
            {
                UpdateNodesByNodeId(linkedNodeIds, (nodeId, node) => node.Highlighted = true);
            }
        }

        public void SetHighlightedNodesByGlobalId(IEnumerable<string> globalIds)
        {
            // Same replacement as the node-id variant, but both steps go through
            // UpdateNodesByGlobalId, so decomposition and contained nodes of each id are switched
            // on or off together with it.
            var linkedGlobalIds = new HashSet<string>(globalIds);
            var toReset = new HashSet<string>(m_currentNodesByGlobalId.Values
                .Where(n => n.Highlighted)
                .Select(n => n.Node.GlobalId)
                .Where(globalId => !linkedGlobalIds.Contains(globalId)));

            if (toReset.Any())
            {
                UpdateNodesByGlobalId(toReset, (globalId, node) => node.Highlighted = false);
            }

            if (linkedGlobalIds.Any())
            {
                UpdateNodesByGlobalId(linkedGlobalIds, (globalId, node) => node.Highlighted = true);
            }
        }

        public void ResetNodesByNodeId(Scope scope, IEnumerable<string> nodeIds)
        {
            UpdateNodesByNodeId(nodeIds, (nodeId, node) => node.ResetScope(scope));
        }

        public void ResetNodesByGlobalId(Scope scope, IEnumerable<string> globalIds)
        {
            UpdateNodesByGlobalId(globalIds, (globalId, node) => node.ResetScope(scope));
        }

        /// <summary>
        /// Applies to every known node; with no nodes the update list is empty and nothing is
        /// scheduled.
        /// </summary>
        public void ResetMouseOver()
        {
            UpdateNodesByNodeId(m_currentNodesByNodeId.Keys, (nodeId, node) => node.MouseOver = false);
        }

        public void ResetSelected()
        {
            UpdateNodesByNodeId(m_currentNodesByNodeId.Keys, (nodeId, node) => node.Selected = false);
        }

        public void ResetAllScopes()
        {
            UpdateNodesByNodeId(m_currentNodesByNodeId.Keys, (nodeId, node) => node.ResetAllScopes());
        }

        public bool IsNodeTransparent(string nodeId)
        {
            // An unknown id logs a warning and reports not transparent; a known entry that holds
            // null also reports false.
            if(m_currentNodesByNodeId.TryGetValue(nodeId, out var node))
            {
                return node?.Transparent ?? false;
            }
            
            Log.Warning($"querying unknown node with element id: {nodeId}");
            return false;
        }

        /// <summary>
        /// Hides, in the given scope, every node whose node id is not in the set; nodes in the set
        /// are not changed here, so any earlier hiding of them in this scope stays. Only the newly
        /// hidden nodes are refreshed.
        /// </summary>
        public void IsolateNode(Scope scope, HashSet<string> nodeIds)
        {
            // Nodes without a Node are skipped so that n.Node.Id can be read safely in the filter.
            var hiddenNodes = m_currentNodesByNodeId.Values
                .Select(n => (VisualNode)n)
                .Where(n => n.Node != null && !nodeIds.Contains(n.Node.Id))
                .ToArray();

            // State changes happen here before scheduling, so the entity refresh below sees the
            // final hidden flags.
            foreach (var node in hiddenNodes)
            {
                node.SetHidden(true, scope);
            }

            TaskHelper.Run(() =>
            {
                foreach (var node in hiddenNodes)
                {
                    UpdateVisualNode(node);
                }
            });
        }

        /// <summary>
        /// Nodes outside the set become transparent in the scope, while nodes in the set have that
        /// scope reset, so a node kept visible after an earlier isolation loses its scoped
        /// transparency. All nodes are refreshed afterwards, since either group may have changed.
        /// </summary>
        public void IsolateTransparentNode(Scope scope, HashSet<string> nodeIds)
        {
            var allnodes = m_currentNodesByNodeId.Values.Select(n => (VisualNode)n).Where(n => n.Node != null).ToArray();
            var newVisible = allnodes.Where(n => nodeIds.Contains(n.Node.Id)).ToArray();

            foreach (var hide in allnodes.Where(n => !nodeIds.Contains(n.Node.Id)).ToArray())
            {
                hide.SetTransparent(true, scope);
            }

            foreach (var show in newVisible)
            {
                show.ResetScope(scope);
            }

            TaskHelper.Run(() =>
            {
                foreach (var node in allnodes)
                {
                    UpdateVisualNode(node);
                }
            });
        }

        public void ResetAll(Scope scope)
        {
            // Same as ResetNodesByNodeId over every currently known node id.
            ResetNodesByNodeId(scope, m_currentNodesByNodeId.Keys);
        }

        /// <summary>
        /// Detaches a node and gives its model data and both entities to the caller. Returns false
        /// with all outputs null when the id is unknown.
        /// </summary>
        public bool Remove(string nodeId,
            [NotNullWhen(true)] out Node? node,
            out Entity? solid,
            out Entity? wireframe)
        {
            if (!TryGetNode(nodeId, out var currentNode))
            {
                node = null;
                solid = null;
                wireframe = null;

                return false;
            }
            // Removal from the id map comes first; the entity and global-id entries are then
            // removed using the references still held by the node.
            m_currentNodesByNodeId.TryRemove(nodeId, out _);

            if (currentNode.Solid != null)
            {
                m_nodeMap.TryRemove(currentNode.Solid, out _);
            }

            if (currentNode.Wireframe != null)
            {
                m_nodeMap.TryRemove(currentNode.Wireframe, out _);
            }

            node = currentNode.Node;
            solid = currentNode.Solid;
            wireframe = currentNode.Wireframe;

            // The global id is read from the detached Node before the node's entity references are
            // cleared below.
            m_currentNodesByGlobalId.TryRemove(node.GlobalId, out _);

            // Clearing the entities makes UpdateVisualNode return early for this node if any
            // scheduled refresh still reaches it.
            currentNode.Solid = null;
            currentNode.Wireframe = null;

            return true;
        }

        public Entity? GetSolid(string nodeId)
        {
            if (!TryGetNode(nodeId, out var visualNode))
            {
                return null;
            }

            return visualNode.Solid;
        }

        public Entity? GetWireframe(string nodeId)
        {
            if (!TryGetNode(nodeId, out var visualNode))
            {
                return null;
            }

            return visualNode.Wireframe;
        }

        public void CreateNode(Node node, IVisualState? state)
        {
            // A null state falls back to the default state for the node.
            state ??= VisualStateHelper.GetDefaultState(node);

            // A known node id reuses the existing VisualNode through ResetNode instead of creating
            // a new instance; only new nodes are added to both id maps here. Entities are attached
            // later through Update.
            if (!TryGetNode(node.Id, out var visualNode))
            {
                visualNode = new VisualNode(node, state);

                m_currentNodesByNodeId[node.Id] = visualNode;
                m_currentNodesByGlobalId[node.GlobalId] = visualNode;
            }
            else
            {
                visualNode.ResetNode(node, state);
            }
        }

        /// <summary>
        /// True only when the node exists and has both entities, which the refresh path needs
        /// before it touches materials.
        /// </summary>
        public bool CanReuseNode(string nodeId)
        {
            if (!TryGetNode(nodeId, out var visualNode))
            {
                return false;
            }

            return visualNode.Solid != null && visualNode.Wireframe != null;
        }

        /// <summary>
        /// Throws for unknown ids. The refresh runs synchronously and without force, so it only
        /// takes effect when the node is dirty.
        /// </summary>
        public void UpdateReused(string nodeId)
        {
            if (!TryGetNode(nodeId, out var visualNode))
            {
                throw new KeyNotFoundException($"no visual node for id {nodeId} found");
            }

            UpdateVisualNode(visualNode);
        }

        /// <summary>
        /// Attaches freshly built entities and their base colors to an existing node, refreshes it,
        /// then maps both entities to the node for entity lookup. Throws for unknown ids.
        /// </summary>
        public bool Update(string nodeId, Entity solid, Entity wireframe, IReadOnlyList<Color4> colors)
        {
            if (!TryGetNode(nodeId, out var visualNode))
            {
                throw new KeyNotFoundException($"no visual node for id {nodeId} found");
            }

            visualNode.Solid = solid;
            visualNode.Wireframe = wireframe;
            // Colors holds one base color per solid material; ResetMaterial and the colored path
            // index it by material position.
            visualNode.Colors = colors;

            UpdateVisualNode(visualNode);

            // Returns true only when both entities were newly mapped; because of the
            // short-circuit, the wireframe is not added when the solid was already present.
            return m_nodeMap.TryAdd(solid, visualNode) && m_nodeMap.TryAdd(wireframe, visualNode);
        }

        /// <summary>
        /// Builds a snapshot, keyed by global id, of nodes whose state differs from the default;
        /// see HasVisualState for what counts. The color is stored only while the node is colored.
        /// </summary>
        public IReadOnlyDictionary<string, IVisualState> GetChangedVisualStates()
        {
            var visualStatesByGlobalId = new Dictionary<string, IVisualState>();

            foreach (var entry in CurrentNodes)
            {
                var node = (VisualNode)entry.Value;

                if (HasVisualState(node))
                {
                    visualStatesByGlobalId[node.Node.GlobalId] = new InitialState(
                        color: node.Colored ? node.Color : null,
                        hidden: node.Hidden,
                        transparent: node.Transparent
                    );
                    visualStatesByGlobalId[node.Node.GlobalId].Selected = node.Selected;
                    visualStatesByGlobalId[node.Node.GlobalId].Highlighted = node.Highlighted;
                }
            }

            return visualStatesByGlobalId;
        }

        /// <summary>
        /// Turns each node's defined scopes into scope → global id → VisualScope. Each global id
        /// appears once in the source map, so Add cannot collide within a scope. Nodes without
        /// defined scopes are left out.
        /// </summary>
        public IReadOnlyDictionary<Scope, Dictionary<string, VisualScope>> GetDefinedVisualScopes()
        {
            var visualScopesByGlobalIdByScope = new Dictionary<Scope, Dictionary<string, VisualScope>>();

            foreach (var entry in m_currentNodesByGlobalId)
            {
                var globalId = entry.Key;
                var definedScopes = entry.Value.GetDefinedScopes();

                if (definedScopes.Count > 0)
                {
                    foreach (var (scope, visualScope) in definedScopes)
                    {
                        if (!visualScopesByGlobalIdByScope.ContainsKey(scope))
                        {
                            visualScopesByGlobalIdByScope[scope] = new Dictionary<string, VisualScope>();
                        }

                        visualScopesByGlobalIdByScope[scope].Add(globalId, visualScope);
                    }
                }
            }

            return visualScopesByGlobalIdByScope;
        }

        /// <summary>
        /// Applies each scope in turn, in the dictionary's enumeration order.
        /// </summary>
        public void ApplyVisualStatesByGlobalId(IReadOnlyDictionary<Scope, Dictionary<string, VisualScope>> visualScopesByGlobalIdByScope)
        {
            foreach (var (scope, visualScopes) in visualScopesByGlobalIdByScope)
            {
                ApplyVisualStatesByGlobalId(scope, visualScopes);
            }
        }

        /// <summary>
        /// Keys are expanded to decomposition and contained nodes; the update receives the
        /// requested id, so a contained node gets its parent's VisualScope. Example: keys {A} where
        /// A contains B gives {A→A, B→A}, and B gets visualScopes["A"].
        /// </summary>
        public void ApplyVisualStatesByGlobalId(Scope scope, IReadOnlyDictionary<string, VisualScope> visualScopes)
        {
            UpdateNodesByGlobalId(
                new HashSet<string>(visualScopes.Keys),
                (globalId, node) => node.ApplyVisualState(scope, visualScopes[globalId])
            );
        }

        /// <summary>
        /// An iterator: lookups run only when the result is enumerated, and unknown ids are skipped
        /// without a warning.
        /// </summary>
        public IEnumerable<VisualNode> GetVisualNodesByNodeId(IEnumerable<string> nodeIds)
        {
            foreach (var nodeId in nodeIds)
            {
                if (TryGetNode(nodeId, out var visualNode))
                {
                    yield return visualNode;
                }
            }
        }

        public IEnumerable<VisualNode> GetVisualNodesByGlobalId(IEnumerable<string> globalIds)
        {
            foreach (var globalId in globalIds)
            {
                if (m_currentNodesByGlobalId.ContainsKey(globalId))
                {
                    yield return m_currentNodesByGlobalId[globalId];
                }
            }
        }

        /// <summary>
        /// Hidden is compared with the node's default, so a node hidden by default and still hidden
        /// is not reported. Mouse-over is not considered.
        /// </summary>
        private bool HasVisualState(VisualNode node)
        {
            return node.Colored
                || node.Transparent
                || node.Hidden != VisualStateHelper.IsHiddenByDefault(node.Node)
                || node.Selected
                || node.Highlighted;
        }

        /// <summary>
        /// Writes a node's state to its entities. Precedence: hidden, selected, mouse-over,
        /// highlighted, colored, transparent, then base colors; the first matching state returns.
        /// Needs both entities and, unless forced, a dirty node.
        /// </summary>
        private void UpdateVisualNode(VisualNode node, bool force = false)
        {
            if (node.Solid == null || node.Wireframe == null)
            {
                return;
            }

            if (!node.Dirty && !force)
            {
                return;
            }
            // Dirty is cleared before the work, so a change made during this refresh marks the
            // node for the next one.
            node.Dirty = false;

            var solid = node.Solid.Get<BatchComponent>();
            var wireframe = node.Wireframe.Get<BatchComponent>();

            // Visibility is applied before the hidden check, so hiding disables the entities and
            // leaves their materials as they were.
            node.Solid.EnableAll(!node.Hidden);
            node.Wireframe.EnableAll(!node.Hidden && ShowWireframe);

            if (node.Hidden)
            {
                return;
            }

            if (node.Selected)
            {
                UpdateMaterial(solid, ModelColors.SOLID_SELECTED_COLOR);
                UpdateMaterial(wireframe, ModelColors.WIREFRAME_SELECTED_COLOR, false);
                solid.RenderOnTop = true;
                wireframe.RenderOnTop = true;
                return;
            }

            if (node.MouseOver)
            {
                UpdateMaterial(solid, ModelColors.SOLID_OVER_COLOR);
                UpdateMaterial(wireframe, ModelColors.WIREFRAME_OVER_COLOR, false);
                // Hover draws the wireframe on top, while the solid keeps the node's own
                // RenderOnTop.
                solid.RenderOnTop = node.RenderOnTop;
                wireframe.RenderOnTop = true;
                return;
            }
            
            if (node.Highlighted)
            {
                UpdateMaterial(solid, ModelColors.SOLID_ISSUE_NODE_COLOR);
                UpdateMaterial(wireframe, ModelColors.WIREFRAME_ISSUE_NODE_COLOR);
                solid.RenderOnTop = true;
                wireframe.RenderOnTop = true;
                return;
            }

            if (node.Colored)
            {
                // An unparsable color logs a warning and returns without changing materials,
                // leaving whatever was applied before.
                if (ColorHelper.TryParse(node.Color!, out var color))
                {
                    if (node.Transparent)
                    {
                        // Transparent plus colored keeps the parsed hue but takes its alpha from
                        // the standard transparent color.
                        color.A = ModelColors.SOLID_TRANSPARENT_COLOR.A;
                        UpdateMaterial(solid, color);
                        UpdateMaterial(wireframe, color, false);
                        solid.RenderOnTop = node.RenderOnTop;
                        wireframe.RenderOnTop = node.RenderOnTop;
                        return;
                    }
                    else
                    {
                        // Opaque coloring keeps each material's base alpha within [0.8, 1]. For
                        // example, base alphas 0.5 and 0.9 give 0.8 and 0.9. Colors must have at
                        // least as many entries as the solid has materials.
                        var materials = new Material[solid.Materials.Count];
                        for (int i = 0; i < solid.Materials.Count; i++)
                        {
                            color.A = Math.Clamp(node.Colors[i].A, 0.8f, 1.0f);
                            materials[i] = m_modelCacheService.GetMaterialCached(color);
                        }
                        solid.Materials = materials;
                        UpdateMaterial(wireframe, color, false);
                        solid.RenderOnTop = node.RenderOnTop;
                        wireframe.RenderOnTop = node.RenderOnTop;
                        return;
                    }
                }

                Log.Warning($"{node.Color} is not a valid color code for node {node.Node.Id}");
                return;
            }

            if (node.Transparent)
            {
                UpdateMaterial(solid, ModelColors.SOLID_TRANSPARENT_COLOR);
                UpdateMaterial(wireframe, ModelColors.WIREFRAME_TRANSPARENT_COLOR, false);
                solid.RenderOnTop = node.RenderOnTop;
                wireframe.RenderOnTop = node.RenderOnTop;
                return;
            }

            // No state applies, so the solid returns to its per-material base colors and the
            // wireframe to the standard wireframe color.
            ResetMaterial(solid, node.Colors);
            UpdateMaterial(wireframe, ModelColors.WIREFRAME_COLOR, false);
            solid.RenderOnTop = node.RenderOnTop;
            wireframe.RenderOnTop = node.RenderOnTop;
        }

        /// <summary>
        /// Rebuilds each material from its base color at the same position; the existing array is
        /// reused when Materials is already a Material[], otherwise a new one is allocated.
        /// </summary>
        private void ResetMaterial(BatchComponent model, IReadOnlyList<Color4> colors, bool specular = true)
        {
            var materials = model.Materials as Material[] ?? new Material[model.Materials.Count];

            for (int i = 0; i < model.Materials.Count; i++)
            {
                materials[i] = m_modelCacheService.GetMaterialCached(colors[i], specular);
            }

            model.Materials = materials;
        }

        /// <summary>
        /// Puts one cached material, built from the color, into every slot, reusing the existing
        /// array when possible, and then assigns it back.
        /// </summary>
        private void UpdateMaterial(BatchComponent model, Color4 color, bool specular = true)
        {
            var material = m_modelCacheService.GetMaterialCached(color, specular);
            var materials = model.Materials as Material[] ?? new Material[model.Materials.Count];

            for (int i = 0; i < materials.Length; i++)
            {
                materials[i] = material;
            }

            model.Materials = materials;
        }

        /// <summary>
        /// Maps each global id to be updated to the requested global id it came from. A requested
        /// id maps to itself and replaces any earlier mapping from a parent; a decomposition or
        /// contained node is added only when it is loaded and not yet mapped. Example: request [A,
        /// B] with B inside A gives A→A, B→B.
        /// </summary>
        private Dictionary<string, string> GetDecompositionGlobalIds(IEnumerable<string> globalIds)
        {
            var nodeMap = new Dictionary<string, string>();

            foreach(var globalId in globalIds)
            {
                if (m_currentNodesByGlobalId.ContainsKey(globalId))
                {
                    var node = m_currentNodesByGlobalId[globalId];

                    if(nodeMap.ContainsKey(globalId))
                    {
                        nodeMap.Remove(globalId);
                    }

                    nodeMap.Add(globalId, globalId);

                    foreach (var containedNode in node.Node.DecompositionNodes)
                    {
                        // Presence is checked by node id, while the entry is keyed by global id;
                        // UpdateNodesByGlobalId then reads the global-id map, so both maps must
                        // stay in step for loaded nodes.
                        if (CurrentNodes.ContainsKey(containedNode.Id)
                            && !nodeMap.ContainsKey(containedNode.GlobalId))
                        {
                            nodeMap.Add(containedNode.GlobalId, globalId);
                        }
                    }

                    foreach (var containedNode in node.Node.ContainsNodes)
                    {
                        if (CurrentNodes.ContainsKey(containedNode.Id)
                            && !nodeMap.ContainsKey(containedNode.GlobalId))
                        {
                            nodeMap.Add(containedNode.GlobalId, globalId);
                        }
                    }
                }
            }

            return nodeMap;
        }

        /// <summary>
        /// Each update receives the source id from the mapping rather than the node's own id, which
        /// lets callers look up data for the requested parent.
        /// </summary>
        private void UpdateNodesByGlobalId(IEnumerable<string> globalIds, Action<string, VisualNode> update)
        {
            var nodesToUpdate = GetDecompositionGlobalIds(globalIds);
            List<VisualNode> nodes = new();

            foreach ((var nodeGlobalId, var except) in nodesToUpdate)
            {
                var node = m_currentNodesByGlobalId[nodeGlobalId];
                update(except, node);
                nodes.Add(node);
            }

            RunUpdateVisualNode(nodes);
        }

        /// <summary>
        /// Unknown ids are collected and reported in one warning with the count and only the first
        /// id; known nodes are updated in input order.
        /// </summary>
        private void UpdateNodesByNodeId(IEnumerable<string> nodeIds, Action<string, VisualNode> update)
        {
            List<VisualNode> nodes = new();
            List<string> unknownIds = new();
            foreach (var nodeId in nodeIds)
            {
                if (TryGetNode(nodeId, out var currentNode))
                {
                    update(nodeId, currentNode);
                    nodes.Add(currentNode);
                }
                else
                {
                    unknownIds.Add(nodeId);
                }
            }

            if(unknownIds.Count > 0)
            {
                Log.Warning($"updating {unknownIds.Count} unknown node with element ids: {unknownIds.FirstOrDefault()}, ...");
            }

            RunUpdateVisualNode(nodes);
        }

        /// <summary>
        /// The nodes' state is already set when this runs; only the entity refresh is handed to
        /// TaskHelper.Run as one batch.
        /// </summary>
        private void RunUpdateVisualNode(IReadOnlyList<VisualNode> nodes)
        {
            if (!nodes.Any())
            {
                return; // avoid UI flicker
            }

            TaskHelper.Run(() =>
            {
                foreach (var node in nodes)
                {
                    UpdateVisualNode(node);
                }
            });
        }

        /// <summary>
        /// The cast holds for entries added by CreateNode, which only stores VisualNode instances.
        /// </summary>
        private bool TryGetNode(string nodeId, out VisualNode visualNode)
        {
            visualNode = null!;

            if (!m_currentNodesByNodeId.TryGetValue(nodeId, out var node))
            {
                return false;
            }

            visualNode = (VisualNode)node;
            return true;
        }

        /// <summary>
        /// Only sets selection, including on contained nodes; ResetSelected clears it.
        /// </summary>
        public void SetSelectedByGlobalId(IEnumerable<string> globalId)
        {
            this.UpdateNodesByGlobalId(globalId, (_, vn) => vn.Selected = true);
        }

        /// <summary>
        /// Ignored while highlighting is off or the view is moving. No await is used, so the update
        /// is scheduled synchronously.
        /// </summary>
        async Task IInputMediatorColleague.OnMouseEnteredNodeAsync(ISelectableNode enteredNode)
        {
            if (!EnableMouseOverHighlight || m_sceneNavigationMediator.IsNavigationInProgress)
            {
                return;
            }

            UpdateNodesByNodeId([enteredNode.SelectableId], (_, vn) => vn.MouseOver = true);
        }

        async Task IInputMediatorColleague.OnMouseLeftNodeAsync(ISelectableNode leftNode)
        {
            if (!EnableMouseOverHighlight || m_sceneNavigationMediator.IsNavigationInProgress)
            {
                return;
            }

            UpdateNodesByNodeId([leftNode.SelectableId], (_, vn) => vn.MouseOver = false);
        }

        /// <summary>
        /// Each start of camera navigation clears hover state, and the enter/leave handlers are
        /// ignored until navigation ends.
        /// </summary>
        void ISceneNavigationMediatorColleague.OnOrbitRotationStarted(int posX, int posY, Stride.Physics.HitResult? mouseToComponentRaycastResult)
        {
            ResetMouseOver();
        }

        void ISceneNavigationMediatorColleague.OnPanStarted(int posX, int posY, Stride.Physics.HitResult? mouseToComponentRaycastResult)
        {
            ResetMouseOver();
        }

        void ISceneNavigationMediatorColleague.OnWasdNavigationStarted()
        {
            ResetMouseOver();
        }
    }
}

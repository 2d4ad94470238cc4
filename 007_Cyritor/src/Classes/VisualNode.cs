using Cyritor.DataObjects.Mapped;
using Cyritor.Interfaces;
using Stride.Core.Mathematics;
using Stride.Engine;

namespace Cyritor.Classes;

/// <summary>
/// Visual state of one shown node and its solid and wireframe entities. Every change marks the
/// node dirty, so the next refresh applies it to the entities.
/// </summary>
internal class VisualNode : IVisualState
{
    private readonly Dictionary<Scope, VisualScope> m_scopes = new();
    private IVisualState m_initialState = null!;
    private bool m_selected;
    private bool m_highlighted;
    private bool m_mouseOver;

    public VisualNode(Node node, IVisualState state)
    {
        ResetNode(node, state);
    }

    public Node Node { get; private set; } = null!;

    public Entity? Solid { get; set; }

    public Entity? Wireframe { get; set; }

    /// <summary>
    /// Base colour of each material of the solid.
    /// </summary>
    public IReadOnlyList<Color4> Colors { get; set; } = Array.Empty<Color4>();

    public bool Dirty { get; set; } = true;

    public bool Selected
    {
        get => m_selected;
        set => SetFlag(ref m_selected, value);
    }

    public bool Highlighted
    {
        get => m_highlighted;
        set => SetFlag(ref m_highlighted, value);
    }

    public bool MouseOver
    {
        get => m_mouseOver;
        set => SetFlag(ref m_mouseOver, value);
    }

    public bool Hidden => GetScopeValue(s => s.Hidden) ?? m_initialState.Hidden;

    public bool Transparent => GetScopeValue(s => s.Transparent) ?? m_initialState.Transparent;

    public string Color
    {
        get
        {
            lock (m_scopes)
            {
                // The latest scope that names a colour wins.
                foreach (var scope in m_scopes.Keys.OrderByDescending(s => s))
                {
                    if (m_scopes[scope].Color != null)
                    {
                        return m_scopes[scope].Color;
                    }
                }
            }

            return string.IsNullOrEmpty(m_initialState.Color) ? null! : m_initialState.Color;
        }
    }

    public bool Colored => Color != null;

    public bool RenderOnTop => m_initialState.RenderOnTop;

    /// <summary>
    /// Takes a new node and start state; the entities are kept, the scopes and mouse-over are
    /// cleared.
    /// </summary>
    public void ResetNode(Node node, IVisualState state)
    {
        Node = node;
        m_initialState = state;

        lock (m_scopes)
        {
            m_scopes.Clear();
        }

        m_selected = state.Selected;
        m_highlighted = state.Highlighted;
        m_mouseOver = false;
        Dirty = true;
    }

    public void SetHidden(bool hidden, Scope scope)
        => ChangeScope(scope, s => s.Hidden = hidden);

    public void SetTransparent(bool transparent, Scope scope)
        => ChangeScope(scope, s => s.Transparent = transparent);

    public void SetColor(string? color, Scope scope)
        => ChangeScope(scope, s => s.Color = color!);

    public void ResetScope(Scope scope)
    {
        lock (m_scopes)
        {
            if (m_scopes.Remove(scope))
            {
                Dirty = true;
            }
        }
    }

    public void ResetAllScopes()
    {
        lock (m_scopes)
        {
            if (m_scopes.Count > 0)
            {
                m_scopes.Clear();
                Dirty = true;
            }
        }
    }

    /// <summary>
    /// Copies the settings of the given scope onto this node.
    /// </summary>
    public void ApplyVisualState(Scope scope, VisualScope visualScope)
        => ChangeScope(scope, s =>
        {
            s.Hidden = visualScope.Hidden;
            s.Transparent = visualScope.Transparent;
            s.Color = visualScope.Color;
        });

    /// <summary>
    /// Scopes that set at least one value.
    /// </summary>
    public IReadOnlyDictionary<Scope, VisualScope> GetDefinedScopes()
    {
        lock (m_scopes)
        {
            return m_scopes
                .Where(s => s.Value.Hidden.HasValue || s.Value.Transparent.HasValue || s.Value.Color != null)
                .ToDictionary(s => s.Key, s => s.Value);
        }
    }

    private void ChangeScope(Scope scope, Action<VisualScope> change)
    {
        lock (m_scopes)
        {
            if (!m_scopes.TryGetValue(scope, out var visualScope))
            {
                visualScope = new VisualScope();
                m_scopes[scope] = visualScope;
            }

            change(visualScope);
            Dirty = true;
        }
    }

    private bool? GetScopeValue(Func<VisualScope, bool?> value)
    {
        lock (m_scopes)
        {
            // The latest scope that sets the value wins.
            foreach (var scope in m_scopes.Keys.OrderByDescending(s => s))
            {
                var scopeValue = value(m_scopes[scope]);
                if (scopeValue.HasValue)
                {
                    return scopeValue;
                }
            }
        }

        return null;
    }

    private void SetFlag(ref bool flag, bool value)
    {
        if (flag != value)
        {
            flag = value;
            Dirty = true;
        }
    }
}

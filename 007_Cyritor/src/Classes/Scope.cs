namespace Cyritor.Classes;

/// <summary>
/// Who set a visual state (hidden, transparent, colour) on a node. Each scope keeps its own
/// settings; where several scopes set a value, the later scope in this list wins.
/// </summary>
public enum Scope
{
    Default,
    Isolation,
}

/*
 * Decides the initial visibility of model nodes from their element type, hiding a fixed set of
 * types.
 */
using Cyritor.Classes;
using Cyritor.DataObjects.Mapped;

namespace Cyritor.Helper;

internal static class VisualStateHelper
{
    public static InitialState GetDefaultState(this Node node)
        => GetDefaultState(node.ElementType);

    public static bool IsHiddenByDefault(this Node node)
        => IsHiddenByDefault(node.ElementType);

    /// <summary>
    /// Lookups match the exact, case-sensitive type name.
    /// </summary>
    private static readonly HashSet<string> HIDDEN_ELEMENTS =
      [ "IfcSpace"
      , "IfcOpeningElement"
      ];

    public static InitialState GetDefaultState(string elementType)
        => new(string.Empty, IsHiddenByDefault(elementType), false);

    public static bool IsHiddenByDefault(string elementType)
        => HIDDEN_ELEMENTS.Contains(elementType);
}

namespace Cyritor.Interfaces;

/// <summary>
/// Result of a hydration request: await SubsequentTask when the result of ImmediateTask is needed.
/// </summary>
internal interface IHydrateState
{
    Task ImmediateTask { get; }

    Task SubsequentTask { get; }
}

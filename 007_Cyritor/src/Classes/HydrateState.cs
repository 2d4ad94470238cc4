using System.Runtime.CompilerServices;
using Cyritor.Interfaces;

namespace Cyritor.Classes;

/// <summary>
/// For use with <see cref="IHydration"/>.
/// <para>
/// <see cref="SubsequentTask"/> is a task you <see langword="await"/>
/// if you need the result of <see cref="ImmediateTask"/>.
/// </para>
/// </summary>
record HydrateState : IHydrateState
{
    /// <summary>
    /// Both tasks default to completed, so a new state can be awaited straight away.
    /// </summary>
    public Task ImmediateTask { get; set; } = Task.CompletedTask;
    public Task SubsequentTask { get; set; } = Task.CompletedTask;

    public static HydrateState CompletedState = new HydrateState()
    {
        ImmediateTask = Task.CompletedTask,
        SubsequentTask = Task.CompletedTask,
    };

    /// <summary>
    /// Awaiting a HydrateState waits only for SubsequentTask, and ImmediateTask is never observed
    /// here.
    /// </summary>
    public TaskAwaiter GetAwaiter() => SubsequentTask.GetAwaiter();
}

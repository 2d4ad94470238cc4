namespace Cyritor.Classes;

/// <summary>
/// One piece of work at a time: a restart cancels the running work, waits for it to end, and then
/// starts the new work.
/// </summary>
internal class CancellableTask
{
    private readonly object m_lock = new();
    private CancellationTokenSource m_cancellation = new();

    /// <summary>
    /// The latest work; completed when nothing was started yet.
    /// </summary>
    public Task Task { get; private set; } = Task.CompletedTask;

    /// <summary>
    /// Cancels the running work and starts <paramref name="action"/> once it has ended. Work that is
    /// cancelled by a later restart ends quietly; a cancelled <paramref name="token"/> is passed on
    /// as an exception.
    /// </summary>
    public async Task RestartAsync(Func<CancellationToken, Task> action, CancellationToken token = default)
    {
        Task task;
        CancellationTokenSource cancellation;

        lock (m_lock)
        {
            m_cancellation.Cancel();

            cancellation = CancellationTokenSource.CreateLinkedTokenSource(token);
            m_cancellation = cancellation;
            task = RunAfterAsync(Task, action, cancellation.Token);
            Task = task;
        }

        try
        {
            await task;
        }
        catch (OperationCanceledException) when (cancellation.IsCancellationRequested && !token.IsCancellationRequested)
        {
        }
    }

    /// <summary>
    /// Cancels the running work without waiting for it.
    /// </summary>
    public void Cancel()
    {
        lock (m_lock)
        {
            m_cancellation.Cancel();
        }
    }

    /// <summary>
    /// Cancels the running work and waits until it has ended.
    /// </summary>
    public async Task CancelAsync()
    {
        Task task;

        lock (m_lock)
        {
            m_cancellation.Cancel();
            task = Task;
        }

        try
        {
            await task;
        }
        catch (OperationCanceledException)
        {
        }
    }

    private static async Task RunAfterAsync(Task previous, Func<CancellationToken, Task> action, CancellationToken token)
    {
        try
        {
            await previous;
        }
        catch (Exception)
        {
            // the previous work reports its own failure to whoever awaited it
        }

        token.ThrowIfCancellationRequested();
        await action(token);
    }
}

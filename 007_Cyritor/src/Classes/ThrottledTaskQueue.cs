/*
 * Runs async work on the thread pool with at most max items executing at once, keeping each
 * wrapper task for AwaitAsync; Run throws once AwaitAsync was called.
 */
namespace Cyritor.Classes;

/// <summary>
/// Used to limit concurrent geometry building to avoid high memory usage.
/// </summary>
public class ThrottledTaskQueue : IDisposable
{
    private SemaphoreSlim m_throttle;
    private bool m_await;
    private List<Task> m_tasks = new ();

    public ThrottledTaskQueue(int max)
    {
        m_throttle = new SemaphoreSlim(max);
    }

    public void Run(Func<Task> task, CancellationToken token = default)
    {
        if (m_await) throw new NotSupportedException("you can't add task while already awaiting");

        m_tasks.Add(Task.Run(async () =>
        {
            try
            {
                await m_throttle.WaitAsync();
                // Checked after a slot is acquired, so a cancelled item waits its turn, then
                // faults.
                token.ThrowIfCancellationRequested();
                await task.Invoke();
            }
            finally
            {
                // Runs even on failure, freeing the slot.
                m_throttle.Release();
            }
        }));
    }

    public Task AwaitAsync()
    {
        // Prevents later Run calls that WhenAll would miss.
        m_await = true;

        return Task.WhenAll(m_tasks.ToArray());
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool finalize)
    {
        m_throttle.Dispose();
    }
}

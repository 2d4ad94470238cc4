using Cyritor.Helper;

namespace Cyritor.Classes;

/// <summary>
/// Collects values and publishes the latest one at most once per interval, instead of once per
/// change.
/// </summary>
internal class EventThrottle<T>
{
    private readonly object m_lock = new();
    private readonly Func<T, Task> m_publish;
    private readonly Func<T, T, T> m_accumulate;
    private readonly TimeSpan m_interval;
    private T m_value = default!;
    private bool m_scheduled;

    /// <param name="publish">sends a value</param>
    /// <param name="accumulate">adds a pushed increment to the current value</param>
    /// <param name="intervalMilliseconds">least time between two publications</param>
    public EventThrottle(Func<T, Task> publish, Func<T, T, T> accumulate, int intervalMilliseconds = TaskHelper.PROGRESS_INTERVAL)
    {
        m_publish = publish;
        m_accumulate = accumulate;
        m_interval = TimeSpan.FromMilliseconds(intervalMilliseconds);
    }

    /// <summary>
    /// Completes once the last scheduled publication is sent.
    /// </summary>
    public Task PublishTask { get; private set; } = Task.CompletedTask;

    public void Set(T value)
    {
        lock (m_lock)
        {
            m_value = value;
            Schedule();
        }
    }

    public void Push(T increment)
    {
        lock (m_lock)
        {
            m_value = m_accumulate(m_value, increment);
            Schedule();
        }
    }

    private void Schedule()
    {
        // A pending publication sends the latest value, so one is enough.
        if (m_scheduled)
        {
            return;
        }

        m_scheduled = true;
        PublishTask = PublishAsync(PublishTask);
    }

    private async Task PublishAsync(Task previous)
    {
        await previous;
        await Task.Delay(m_interval);

        T value;
        lock (m_lock)
        {
            m_scheduled = false;
            value = m_value;
        }

        try
        {
            await m_publish(value);
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "publishing a throttled event failed");
        }
    }
}

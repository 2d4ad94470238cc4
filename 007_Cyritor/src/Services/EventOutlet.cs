/*
 * Forwards events to a shared sink service and also keeps its own handlers, grouped by the exact
 * event-args type. The constructor registers the outlet with that service, and the finalizer
 * removes it. Subscribe and Unsubscribe change the local dictionary, while Invoke, InvokeAsync and
 * the last-event methods pass straight through to the service. PublishAsync takes a copy of the
 * handlers for T, starts each one, and waits for all of them. Every read or write of the
 * dictionary takes a lock on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cyritor.Helper;
using Cyritor.Interfaces;

namespace Cyritor.Services;
/// <summary>
/// forwards events to the <see cref="IEventSinkService"/> and
/// keeps its own subscribers per type of event args
/// </summary>
internal class EventOutlet : IEventOutlet
                           , IEventSink
{
    #region fields
    /// <summary>
    /// central access to original delegates
    /// </summary>
    readonly IEventSinkService m_sinkService;

    /// <summary>
    /// test target for functions,
    /// all of them will be invoked in <see cref="PublishAsync{T}"/>,
    /// even those that subsequently throw an exception
    /// </summary>
    readonly Dictionary<Type, HashSet<Delegate>> m_subscribers = [];
    #endregion
    #region constructor
    public EventOutlet(IEventSinkService eventSinkService)
    {
        m_sinkService = eventSinkService;
        m_sinkService.Add(this);
    }

    ~EventOutlet()
    {
        m_sinkService.Remove(this);
    }
    #endregion
    #region IEventSink implementation

    /// <inheritdoc />
    public Func<object?, T, Task> Subscribe<T>(Func<object?, T, Task> handler)
        where T : EventArgs
    {
        // The store is a HashSet, so subscribing an equal delegate twice for the same T keeps a
        // single entry. The handler is returned so the caller can keep it for Unsubscribe or
        // IsSubscribed.
        SubscribeDelegate<T>(handler);
        return handler;
    }

    /// <inheritdoc />
    public T? GetLastEvent<T>()
        where T : EventArgs
        => m_sinkService.GetLastEvent<T>();

    /// <inheritdoc />
    public void RemoveLastEvent<T>()
        where T : EventArgs
        => m_sinkService.RemoveLastEvent<T>();

    /// <inheritdoc />
    public Action<object?, T> Subscribe<T>(Action<object?, T> handler)
        where T : EventArgs
    {
        SubscribeDelegate<T>(handler);
        return handler;
    }

    /// <inheritdoc />
    public void Unsubscribe<T>(Func<object?, T, Task> handler)
        where T : EventArgs
        => UnsubscribeDelegate<T>(handler);

    /// <inheritdoc />
    public void Unsubscribe<T>(Action<object?, T> handler)
        where T : EventArgs
        => UnsubscribeDelegate<T>(handler);

    /// <inheritdoc />
    public void UnsubscribeAll()
    {
        lock (m_subscribers)
        {
            // This removes the keys themselves, so PublishAsync returns early for every type until
            // someone subscribes again.
            m_subscribers.Clear();
        }
    }

    /// <inheritdoc />
    public bool IsSubscribed<T>(Action<object?, T> handler)
        where T : EventArgs
            => IsDelegateSubscribed<T>(handler);

    /// <inheritdoc />
    public bool IsSubscribed<T>(Func<object?, T, Task> handler)
        where T : EventArgs
            => IsDelegateSubscribed<T>(handler);

    /// <inheritdoc />
    public async Task InvokeAsync<T>(object sender, T args)
        where T : EventArgs
            => await m_sinkService.InvokeAsync(sender, args);

    /// <inheritdoc />
    public async Task InvokeAsync<T>(object sender)
        where T : EventArgs, new()
            => await m_sinkService.InvokeAsync(sender, new T());

    /// <inheritdoc />
    public void Invoke<T>(object sender, T args)
        where T : EventArgs
    {
        // Invoke does not wait for the result: the local function awaits the service, and
        // TaskHelper.Run starts it without the caller awaiting it.
        async Task AsyncInvoke()
        => await m_sinkService.InvokeAsync(sender, args);

        TaskHelper.Run(AsyncInvoke);
    }

    /// <inheritdoc />
    public void Invoke<T>(object sender)
        where T : EventArgs, new()
    {
        // The EventArgs instance is created inside the local function, so it only exists once the
        // started task runs.
        async Task AsyncInvoke()
            => await m_sinkService.InvokeAsync(sender, new T());

        TaskHelper.Run(AsyncInvoke);
    }

    /// <inheritdoc />
    public async Task PublishAsync<T>(object? sender, T args)
        where T : EventArgs
    {
        var type = typeof(T);

        Delegate[]? subs = null;
        lock (m_subscribers)
        {
            // The key is the exact typeof(T). For example, a handler subscribed for EventArgs is
            // not found when publishing a derived args type.
            if (!m_subscribers.ContainsKey(type))
                return;

            // The handlers are copied while the lock is held, so they can subscribe or unsubscribe
            // during publishing without changing the set being looped over. Handlers added after
            // this copy miss the current event.
            subs = [.. m_subscribers[type]];
        }

        var tasks = new List<Task>();

        foreach (var sub in subs)
        {
            if (sub is Func<object?, T, Task> safeSub)
            {
                tasks.Add(safeSub(sender, args));
            }
            else if (sub is Action<object?, T> unsafeSub)
            {
                // A synchronous handler runs on the thread pool, so a slow one does not hold up
                // the start of the others.
                tasks.Add(Task.Run(() => unsafeSub(sender, args)));
            }
            else
            {
                throw new NotSupportedException($"Unsupported event handler Delegate {sub.GetType()}");
            }
        }

        // This completes only after every started handler finishes. If any handler faulted, the
        // await rethrows one of those exceptions.
        await Task.WhenAll(tasks);
    }
    #endregion
    #region private methods
    bool IsDelegateSubscribed<T>(Delegate handler)
            where T : EventArgs
    {
        lock (m_subscribers)
        {
            var type = typeof(T);

            return m_subscribers.ContainsKey(type)
                && m_subscribers[type].Contains(handler);
        }
    }

    void SubscribeDelegate<T>(Delegate handler)
        where T : EventArgs
    {
        lock (m_subscribers)
        {
            var type = typeof(T);

            if (!m_subscribers.ContainsKey(type))
                m_subscribers[type] = [];

            m_subscribers[type].Add(handler);
        }
    }

    void UnsubscribeDelegate<T>(Delegate handler)
        where T : EventArgs
    {
        lock (m_subscribers)
        {
            var type = typeof(T);

            // Unsubscribing from an unknown type does nothing. Removing the last handler leaves an
            // empty set under the key, so PublishAsync passes the check and then starts nothing.
            if (!m_subscribers.ContainsKey(type))
                return;

            m_subscribers[type].Remove(handler);
        }
    }
    #endregion
}

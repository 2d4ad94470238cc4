/*
 * Broadcasts events to registered sinks held through weak references, so a collected sink drops
 * out without an explicit Remove. It also remembers the last argument published for each event
 * type, for later lookup.
 */
using System.Collections.Concurrent;
using Cyritor.Interfaces;

namespace Cyritor.Services
{
    internal class EventSinkService : IEventSinkService
    {
        /// <summary>
        /// WeakReference does not override equality, so adding one sink twice stores two entries;
        /// Remove clears every entry for that sink.
        /// </summary>
        private readonly HashSet<WeakReference<IEventSink>>  m_sinks = [];
        private readonly ConcurrentDictionary<Type, EventArgs> m_lastEvents = [];

        public void Add(IEventSink sink)
        {
            lock (m_sinks)
            {
                m_sinks.Add(new WeakReference<IEventSink>(sink));
            }
        }

        public T? GetLastEvent<T>() where T : EventArgs
        {
            // Null when no event of exactly type T was published or it was removed.
            m_lastEvents.TryGetValue(typeof(T), out var e);
            return e as T;
        }

        public void RemoveLastEvent<T>() where T : EventArgs
        {
            if (m_lastEvents.ContainsKey(typeof(T)))
            {
                m_lastEvents.TryRemove(typeof(T), out _);
            }
        }

        public void Remove(IEventSink sink)
        {
            lock (m_sinks)
            {
                foreach (var weakReference in m_sinks.ToArray())
                {
                    // Also prunes references whose target was collected.
                    if (!weakReference.TryGetTarget(out var target) || target == sink)
                    {
                        lock (m_sinks)
                        {
                            m_sinks.Remove(weakReference);
                        }
                    }
                }
            }
        }

        public bool Contains(IEventSink sink)
        {
            lock (m_sinks)
            {
                foreach (var weakReference in m_sinks.ToArray())
                {
                    if (weakReference.TryGetTarget(out var target) && target == sink)
                    {
                        return true;
                    }
                }



                return false;
            }
        }

        /// <summary>
        /// sends event, which gets send to subscribed sinks for the specific type
        /// </summary>
        /// <typeparam name="T">event arg type</typeparam>
        /// <param name="args">event data</param>
        public async Task InvokeAsync<T>(object sender, T args) where T : EventArgs
        {
            // save last event
            m_lastEvents[typeof(T)] = args;

            WeakReference<IEventSink>[] sinks;

            // The last event is keyed by the generic T, not the runtime type of args. Sinks are
            // copied under the lock and published to outside it, so a handler can add or remove
            // sinks without blocking.
            lock (m_sinks)
            {
                sinks = m_sinks.ToArray();
            }

            List<Task> tasks = [];
            foreach (var weakReference in sinks)
            {
                if (weakReference.TryGetTarget(out var target))
                {
                    tasks.Add(target.PublishAsync(sender, args));
                }
                else
                {
                    // Dead references found while publishing are pruned here.
                    lock (m_sinks)
                    {
                        m_sinks.Remove(weakReference);
                    }
                }
            }

            // Publishes run concurrently; a failure in any sink surfaces from this await once all
            // have finished.
            await Task.WhenAll(tasks);
        }
    }
}

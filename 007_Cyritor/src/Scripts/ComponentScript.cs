/*
 * Lets any thread queue an action to run inside this script's per-frame Update, and returns a task
 * that finishes when the action has run. The ConcurrentQueue is the only state shared between
 * Enqueue callers and Update.
 */
using System;
using Stride.Engine;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Cyritor.Scripts;

internal class ComponentScript : SyncScript
{
    private readonly ConcurrentQueue<ComponentAction> m_queue = new ConcurrentQueue<ComponentAction>();

    public override void Update()
    {
        // Drains the whole queue each frame, including items added while draining. An action that
        // throws faults its task and the drain goes on.
        while (!m_queue.IsEmpty)
        {
            if (m_queue.TryDequeue(out ComponentAction item))
            {
                try
                {
                    item.Action();
                }
                catch (Exception ex)
                {
                    item.TaskCompletionSource.SetException(ex);
                    continue;
                }
                // This is reached only when the action returned normally; the continue above skips
                // it for faulted items.
                item.TaskCompletionSource.SetResult();
            }
        }
    }

    public Task Enqueue(Action action)
    {
        ComponentAction componentAction = new ComponentAction(action);

        m_queue.Enqueue(componentAction);

        return componentAction.TaskCompletionSource.Task;
    }

    internal class ComponentAction
    {
        public TaskCompletionSource TaskCompletionSource;
        public Action Action;

        public ComponentAction(Action action)
        {
            Action = action;
            // Created with default options, so continuations on the returned task may run inline
            // on the update thread when the result is set.
            TaskCompletionSource = new TaskCompletionSource();
        }
    }
}

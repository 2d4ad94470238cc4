/*
 * Runs delegates on the thread pool through a shared ITaskRunner. Cancellations and exceptions are
 * logged with the caller's file, member and line instead of being allowed to escape. The static
 * Run and RunAsync overloads capture caller information through compiler attributes and forward to
 * Runner, which is created lazily or replaced through its setter. WhenAllWithProgress awaits a
 * list of tasks while reporting the fraction completed.
 */
using System.Runtime.CompilerServices;
using Serilog;
using Cyritor.Interfaces;

namespace Cyritor.Helper;

public static class TaskHelper
{
    public const int PROGRESS_INTERVAL = 100;

    private static readonly object s_lock = new();
    private static ITaskRunner? s_taskRunner;

    /// <summary>
    /// Double-checked locking creates a single default runner even if several threads read it
    /// first. The setter replaces the runner without taking the lock.
    /// </summary>
    public static ITaskRunner Runner
    {
        get
        {
            if (s_taskRunner == null)
            {
                lock (s_lock)
                {
                    if (s_taskRunner == null)
                    {
                        s_taskRunner = new TaskRunner();
                    }
                }
            }
            return s_taskRunner;
        }
        set => s_taskRunner = value;
    }

    /// <summary>
    /// Run discards the returned task, so callers cannot await it, and failures show up only in the
    /// log.
    /// </summary>
    public static void Run(Func<Task> action, [CallerFilePath] string callingFile = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int callingLine = -1)
        => Runner.RunAsync(action, callingFile, callerMember, callingLine);
    public static void Run(Action action, [CallerFilePath] string callingFile = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int callingLine = -1)
        => Runner.RunAsync(action, callingFile, callerMember, callingLine);
    public static Task RunAsync(Func<Task> action, [CallerFilePath] string callingFile = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int callingLine = -1)
        => Runner.RunAsync(action, callingFile, callerMember, callingLine);
    /// <summary>
    /// Returns default(TResult) when the delegate throws or is canceled, which is why the result
    /// type is nullable.
    /// </summary>
    public static Task<TResult?> RunAsync<TResult>(Func<Task<TResult>> action, [CallerFilePath] string callingFile = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int callingLine = -1)
        => Runner.RunAsync(action, callingFile, callerMember, callingLine);
    public static Task RunAsync(Action action, [CallerFilePath] string callingFile = "", [CallerMemberName] string callerMember = "", [CallerLineNumber] int callingLine = -1)
        => Runner.RunAsync(action, callingFile, callerMember, callingLine);

    /// <summary>
    /// Removes completed tasks from the caller's list as it goes, so the list is empty afterwards.
    /// An empty list skips the loop and reports 1 directly, which avoids dividing by zero.
    /// </summary>
    public static async Task WhenAllWithProgress(this List<Task> tasks, IProgress<double> progress)
    {
        int total = tasks.Count;
        while (!tasks.TrueForAll(task => task.IsCompleted))
        {
            await Task.WhenAny(tasks);

            // total is fixed at the start, so the fraction stays right as the list shrinks. With 4
            // tasks, after the first finishes it is (4 - 3) / 4 = 0.25, and after the second (4 -
            // 2) / 4 = 0.5.
            double fractionComplete = (double) (total - tasks.Count(t => !t.IsCompleted)) / total;
            progress.Report(fractionComplete);
            tasks.RemoveAll(task => task.IsCompleted);
        }
        // Ends with a final report of 1 once every task has completed, whether faulted or not,
        // since WhenAny does not rethrow.
        progress.Report(1);
    }

    /// <summary>
    /// Each overload wraps the delegate in Task.Run and catches inside it, so the returned task
    /// completes normally even when the delegate fails.
    /// </summary>
    private class TaskRunner : ITaskRunner
    {
        public Task RunAsync(Func<Task> action, string callingFile = "", string callerMember = "", int callingLine = -1)
        {
            return Task.Run(async () =>
            {
                try
                {
                    await action();
                }
                catch (OperationCanceledException ex)
                {
                    Log.Information("{callingFile}:{callingLine} task canceled: {ex}", ex, callerMember, callingFile, callingLine);
                }
                catch (Exception ex)
                {
                    Log.Error("{callingFile}:{callingLine} unhandled exception occured in task-helper: {ex}", ex, callerMember, callingFile, callingLine);
                }
            });
        }

        public Task<TResult?> RunAsync<TResult>(Func<Task<TResult>> action, string callingFile = "", string callerMember = "", int callingLine = -1)
            => Task.Run(async () =>
            {
                var rtn = default(TResult);
                try
                {
                    rtn = await action();
                }
                catch (OperationCanceledException ex)
                {
                    Log.Information("{callingFile}:{callingLine} task canceled: {ex}", ex, callerMember, callingFile, callingLine);
                }
                catch (Exception ex)
                {
                    Log.Error("{callingFile}:{callingLine} unhandled exception occured in task-helper: {ex}", ex, callerMember, callingFile, callingLine);
                }
                return rtn;
            });

        public Task RunAsync(Action action, string callingFile = "", string callerMember = "", int callingLine = -1)
            => Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (OperationCanceledException ex)
                {
                    // The message template names the caller location, and the exception is logged with it.
                    Log.Information(ex, "{callerMember} {callingFile}:{callingLine} task canceled", callerMember, callingFile, callingLine);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "{callerMember} {callingFile}:{callingLine} unhandled exception occured in task-helper", callerMember, callingFile, callingLine);
                }
            });
    }
}

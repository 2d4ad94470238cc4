namespace Cyritor.Interfaces;

/// <summary>
/// Runs background work for <see cref="Helper.TaskHelper"/>; failures are logged with the caller's location.
/// </summary>
public interface ITaskRunner
{
    Task RunAsync(Func<Task> action, string callingFile = "", string callerMember = "", int callingLine = -1);

    Task<TResult?> RunAsync<TResult>(Func<Task<TResult>> action, string callingFile = "", string callerMember = "", int callingLine = -1);

    Task RunAsync(Action action, string callingFile = "", string callerMember = "", int callingLine = -1);
}

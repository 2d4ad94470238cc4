namespace Cyritor.Interfaces;

/// <summary>
/// Central register of event sinks; keeps the last event of each type.
/// </summary>
internal interface IEventSinkService
{
    void Add(IEventSink sink);

    void Remove(IEventSink sink);

    T? GetLastEvent<T>() where T : EventArgs;

    void RemoveLastEvent<T>() where T : EventArgs;

    Task InvokeAsync<T>(object sender, T args) where T : EventArgs;
}

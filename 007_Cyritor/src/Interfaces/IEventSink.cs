namespace Cyritor.Interfaces;

/// <summary>
/// Receives the events sent through the <see cref="IEventSinkService"/>.
/// </summary>
internal interface IEventSink
{
    Task PublishAsync<T>(object? sender, T args) where T : EventArgs;
}

namespace Cyritor.Interfaces;

/// <summary>
/// A service's outlet for sending events to every registered sink.
/// </summary>
internal interface IEventOutlet
{
    Task InvokeAsync<T>(object sender, T args) where T : EventArgs;
}

namespace Cyritor.Interfaces.Mediators;

/// <summary>
/// Defines a mediator that colleagues can register with.
/// </summary>
/// <typeparam name="TMediatorColleague">Type of the colleagues.</typeparam>
internal interface IMediator<TMediatorColleague>
{
    /// <summary>
    /// Registers the colleague.
    /// </summary>
    /// <param name="colleague">The colleague.</param>
    void RegisterColleague(TMediatorColleague colleague);

    /// <summary>
    /// Unregisters the colleague.
    /// </summary>
    /// <param name="colleague">The colleague.</param>
    void UnregisterColleague(TMediatorColleague colleague);
}

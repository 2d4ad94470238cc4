namespace Cyritor.Interfaces;

/// <summary>
/// A view model that is switched on and off with its view.
/// </summary>
internal interface IViewModel
{
    Task OnActivatedAsync();

    Task OnDeactivatedAsync();
}

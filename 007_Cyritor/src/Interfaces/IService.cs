namespace Cyritor.Interfaces;

/// <summary>
/// Marks a service of the viewer's service collection.
/// </summary>
internal interface IService
{
}

namespace Cyritor.Shared.Interfaces;

/// <summary>
/// Interface provided for cacheable objects.
/// </summary>
public interface ICacheable
{
    /// <summary>
    /// Key under which the object is cached.
    /// </summary>
    public string Id { get; }
}

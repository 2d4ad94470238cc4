namespace Cyritor.Interfaces;

/// <summary>
/// Plain data object stored by id in the mapping service, such as a shape or a style.
/// </summary>
public interface IDataObject
{
    string Id { get; }
}

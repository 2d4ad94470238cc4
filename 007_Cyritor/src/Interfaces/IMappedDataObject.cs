namespace Cyritor.Interfaces;

/// <summary>
/// Object built from a dto by the mapping service and stored under its id.
/// </summary>
public interface IMappedDataObject
{
    string Id { get; }
}

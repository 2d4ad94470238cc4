namespace Cyritor.Interfaces;

/// <summary>
/// A mapped object that takes its state from a dto; referenced objects are resolved through the
/// mapping service.
/// </summary>
internal interface IHydrateable<TDto>
{
    DateTime? TimeStamp { get; set; }

    void Hydrate(TDto dto, IMappingService ms, bool overrideDirty);
}

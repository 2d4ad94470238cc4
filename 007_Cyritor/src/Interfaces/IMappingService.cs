/*
 * Declares the store behind the viewer's model data, with the same Map, Get, Clear and
 * GetDataObjectAsync members as IDataService plus dto-taking Get overloads and Hydrate overloads.
 * Data objects and mapped objects are stored under their ids, mapped objects are created from
 * dtos, and data objects are fetched asynchronously. Hydrate returns an IHydrateState instead of a
 * task, so a caller can await the immediate or the subsequent part as it needs.
 */
using Cyritor.Shared.Interfaces.Dto;

namespace Cyritor.Interfaces;

/// <summary>
/// Id-keyed store of data objects and of mapped objects hydrated from dtos.
/// </summary>
internal interface IMappingService
{
    void Map(IEnumerable<IDataObject> dataObjects);

    void Map(IEnumerable<IMappedDataObject> mappedDataObjects);

    void Map(IDataObject dataObject);

    void Map(IMappedDataObject mappedDataObject);

    IReadOnlyList<THydrateable> Map<THydrateable, TDto>(IReadOnlyList<TDto> dtos)
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new()
        where TDto : IGetDto, new();

    THydrateable Map<THydrateable, TDto>(TDto dto)
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new()
        where TDto : IGetDto, new();

    void Clear();

    IReadOnlyList<TMappedDataObject> Get<TMappedDataObject>(IEnumerable<string> ids)
        where TMappedDataObject : IMappedDataObject, new();

    TMappedDataObject Get<TMappedDataObject>(string id)
        where TMappedDataObject : IMappedDataObject, new();

    /// <summary>
    /// Get with a dto returns an object of THydrateable under the same constraints as the
    /// dto-taking Map; both flags default to false, so a plain call sets neither.
    /// </summary>
    THydrateable Get<THydrateable, TDto>(TDto dto, bool forceHydrate = false, bool overrideDirty = false)
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new()
        where TDto : IGetDto, new();

    /// <summary>
    /// The batch form takes an IReadOnlyCollection, while the batch Map takes an IReadOnlyList.
    /// </summary>
    IReadOnlyList<THydrateable> Get<THydrateable, TDto>(IReadOnlyCollection<TDto> dtos, bool forceHydrate = false, bool overrideDirty = false)
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new()
        where TDto : IGetDto, new();

    /// <summary>
    /// Every Hydrate overload takes a cancellation token, and both flags default to false;
    /// overrideDirty shares its name with the flag of IHydrateable.Hydrate.
    /// </summary>
    IHydrateState Hydrate<TMappedDataObject>(TMappedDataObject mappedDataObject, CancellationToken token = default, bool forceHydration = false, bool overrideDirty = false)
        where TMappedDataObject : IMappedDataObject;

    IHydrateState Hydrate<TMappedDataObject>(IEnumerable<TMappedDataObject> mappedDataObjects, CancellationToken token = default, bool forceHydration = false, bool overrideDirty = false)
        where TMappedDataObject : IMappedDataObject;

    /// <summary>
    /// Hydrates the extra data of type <typeparamref name="TExtraDto"/> that belongs to the object.
    /// </summary>
    IHydrateState Hydrate<TMappedDataObject, TExtraDto>(TMappedDataObject mappedDataObject, CancellationToken token = default, bool forceHydration = false, bool overrideDirty = false)
        where TMappedDataObject : IMappedDataObject
        where TExtraDto : IGetDto;

    /// <summary>
    /// For extra data, TExtraDto only has to implement IGetDto and needs no parameterless
    /// constructor, unlike the dto types of the dto-taking Map and Get.
    /// </summary>
    IHydrateState Hydrate<TMappedDataObject, TExtraDto>(IEnumerable<TMappedDataObject> mappedDataObject, CancellationToken token = default, bool forceHydration = false, bool overrideDirty = false)
        where TMappedDataObject : IMappedDataObject
        where TExtraDto : IGetDto;

    Task<TDataObject> GetDataObjectAsync<TDataObject>(string id, CancellationToken token = default)
        where TDataObject : class, IDataObject;

    Task<IReadOnlyList<TDataObject>> GetDataObjectsAsync<TDataObject>(IEnumerable<string> ids, CancellationToken token = default)
        where TDataObject : class, IDataObject;
}

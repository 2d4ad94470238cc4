/*
 * In-memory mapping service with two concurrent stores keyed by id: one for plain data objects
 * such as Shape and Style, and one for hydrated objects such as Node. Map adds or replaces
 * entries, so a later object with the same id overwrites the earlier one, and Get casts stored
 * entries back to the requested type. Hydrating a DTO passes this service to the object, which
 * resolves its references through Get, so referenced objects must be mapped first. The Hydrate
 * overloads do no work and report completion at once.
 */
using Cyritor.Interfaces;
using System.Collections.Concurrent;
using Cyritor.Classes;

namespace Cyritor.Viewer.Services;

class LocalMappingService : IMappingService
{
    private ConcurrentDictionary<string, IDataObject> m_dataObjects = new();
    private ConcurrentDictionary<string, IMappedDataObject> m_mappedDataObjects = new();

    public void Map(IEnumerable<IDataObject> dataObjects)
    {
        foreach (var dataObject in dataObjects)
        {
            Map(dataObject);
        }
    }

    public void Map(IEnumerable<IMappedDataObject> mappedDataObjects)
    {
        foreach (var mappedDataObject in mappedDataObjects)
        {
            Map(mappedDataObject);
        }
    }

    /// <summary>
    /// Indexer assignment inserts or overwrites, so mapping an id a second time never throws for a
    /// duplicate.
    /// </summary>
    public void Map(IDataObject dataObject) => m_dataObjects[dataObject.Id] = dataObject;
    public void Map(IMappedDataObject mappedDataObject) => m_mappedDataObjects[mappedDataObject.Id] = mappedDataObject;

    public IReadOnlyList<THydrateable> Map<THydrateable, TDto>(IReadOnlyList<TDto> dtos) 
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new() 
        where TDto : Shared.Interfaces.Dto.IGetDto, new() 
        => dtos.Select(dto => Map<THydrateable, TDto>(dto)).ToArray();

    /// <summary>
    /// The object is hydrated before it is stored, so during Hydrate it cannot find itself through
    /// Get. The entry is keyed by the DTO's id, which must not be null.
    /// </summary>
    public THydrateable Map<THydrateable, TDto>(TDto dto) 
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new() 
        where TDto : Shared.Interfaces.Dto.IGetDto, new()
    {
        var hydrateable = new THydrateable();
        hydrateable.Hydrate(dto, this, false);
        m_mappedDataObjects[dto.Id!] = hydrateable;
        return hydrateable;
    }

    public void Clear()
    {
        m_dataObjects.Clear();
        m_mappedDataObjects.Clear();
    }

    public IReadOnlyList<TMappedDataObject> Get<TMappedDataObject>(IEnumerable<string> ids) where TMappedDataObject : IMappedDataObject, new()
    {
        // A missing id throws KeyNotFoundException and an entry of another type throws
        // InvalidCastException. The array is built eagerly, so both errors surface here.
        return ids.Select(id => (TMappedDataObject)m_mappedDataObjects[id]).ToArray();
    }

    public TMappedDataObject Get<TMappedDataObject>(string id) where TMappedDataObject : IMappedDataObject, new()
    {
        return (TMappedDataObject)m_mappedDataObjects[id];
    }

    public THydrateable Get<THydrateable, TDto>(TDto dto, bool forceHydrate = false, bool overrideDirty = false)
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new()
        where TDto : Shared.Interfaces.Dto.IGetDto, new()
    {
        // A DTO with an id returns the stored object as is, ignoring forceHydrate, overrideDirty
        // and the DTO's contents. A DTO without an id is hydrated into a new object that is not
        // stored.
        if (dto.Id != null)
        {
            return (THydrateable)m_mappedDataObjects[dto.Id];
        }

        var hydrateable = new THydrateable();
        hydrateable.Hydrate(dto, this, false);
        return hydrateable;
    }

    public IReadOnlyList<THydrateable> Get<THydrateable, TDto>(IReadOnlyCollection<TDto> dtos, bool forceHydrate = false, bool overrideDirty = false)
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new()
        where TDto : Shared.Interfaces.Dto.IGetDto, new()
    {
        return dtos.Select(dto => Get<THydrateable, TDto>(dto, forceHydrate, overrideDirty)).ToArray();
    }

    /// <summary>
    /// Reports completion immediately without touching the object.
    /// </summary>
    public IHydrateState Hydrate<TMappedDataObject>(TMappedDataObject mappedDataObject, CancellationToken token = default, bool forceHydration = false, bool overrideDirty = false) where TMappedDataObject : IMappedDataObject
    {
        return HydrateState.CompletedState;
    }

    public IHydrateState Hydrate<TMappedDataObject>(IEnumerable<TMappedDataObject> mappedDataObjects, CancellationToken token = default, bool forceHydration = false, bool overrideDirty = false) where TMappedDataObject : IMappedDataObject
    {
        return HydrateState.CompletedState;
    }

    IHydrateState IMappingService.Hydrate<TMappedDataObject, TExtraDto>(TMappedDataObject mappedDataObject, CancellationToken token, bool forceHydration, bool overrideDirty)
    {
        return HydrateState.CompletedState;
    }

    IHydrateState IMappingService.Hydrate<TMappedDataObject, TExtraDto>(IEnumerable<TMappedDataObject> mappedDataObject, CancellationToken token, bool forceHydration, bool overrideDirty)
    {
        return HydrateState.CompletedState;
    }

    /// <summary>
    /// Nothing is awaited, so the task completes synchronously, and a missing id surfaces as a
    /// faulted task.
    /// </summary>
    public async Task<TDataObject> GetDataObjectAsync<TDataObject>(string id, CancellationToken token) where TDataObject : class, IDataObject
    {
        return (TDataObject)m_dataObjects[id];
    }

    public async Task<IReadOnlyList<TDataObject>> GetDataObjectsAsync<TDataObject>(IEnumerable<string> ids, CancellationToken token) where TDataObject : class, IDataObject
    {
        return ids.Select(GetDataObject<TDataObject>).ToArray();
    }

    private TDataObject GetDataObject<TDataObject>(string id) where TDataObject : class, IDataObject
    {
        return (TDataObject)m_dataObjects[id];
    }
}

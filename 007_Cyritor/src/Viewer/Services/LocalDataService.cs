/*
 * Data service for the viewer that keeps no state of its own. Each call is forwarded unchanged to
 * the IMappingService passed to the constructor, so storage, lookup and hydration, including what
 * happens on a missing id, come entirely from that service. With LocalMappingService, everything
 * lives in memory and the async getters complete synchronously.
 */
using Cyritor.Interfaces;

namespace Cyritor.Viewer.Services;

class LocalDataService : IDataService
{
    /// <summary>
    /// Set once in the constructor and shared by every forwarding member. A null argument is not
    /// checked and would fail only at the first call.
    /// </summary>
    private IMappingService m_mappingService;

    public LocalDataService(IMappingService mappingService)
    {
        m_mappingService = mappingService;
    }

    public void Map(IEnumerable<IDataObject> dataObjects) => m_mappingService.Map(dataObjects);

    public void Map(IDataObject dataObject) => m_mappingService.Map(dataObject);

    public void Map(IEnumerable<IMappedDataObject> mappedDataObjects) => m_mappingService.Map(mappedDataObjects);

    public void Map(IMappedDataObject mappedDataObject) => m_mappingService.Map(mappedDataObject);

    public THydrateable Map<THydrateable, TDto>(TDto dto) 
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new() 
        where TDto : Shared.Interfaces.Dto.IGetDto, new() 
        => m_mappingService.Map<THydrateable, TDto>(dto);

    public IReadOnlyList<THydrateable> Map<THydrateable, TDto>(IReadOnlyList<TDto> dtos) 
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new() 
        where TDto : Shared.Interfaces.Dto.IGetDto, new() 
        => m_mappingService.Map<THydrateable, TDto>(dtos);

    public void Clear() => m_mappingService.Clear();

    public IReadOnlyList<TMappedDataObject> Get<TMappedDataObject>(IEnumerable<string> ids) where TMappedDataObject : IMappedDataObject, new() => m_mappingService.Get<TMappedDataObject>(ids);

    public TMappedDataObject Get<TMappedDataObject>(string id) where TMappedDataObject : IMappedDataObject, new() => m_mappingService.Get<TMappedDataObject>(id);

    /// <summary>
    /// The token defaults here and is passed through, so cancellation depends on the mapping
    /// service.
    /// </summary>
    public Task<TDataObject> GetDataObjectAsync<TDataObject>(string id, CancellationToken token = default) where TDataObject : class, IDataObject => m_mappingService.GetDataObjectAsync<TDataObject>(id, token);

    public Task<IReadOnlyList<TDataObject>> GetDataObjectsAsync<TDataObject>(IEnumerable<string> ids, CancellationToken token = default) where TDataObject : class, IDataObject => m_mappingService.GetDataObjectsAsync<TDataObject>(ids, token);
}

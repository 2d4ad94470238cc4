/*
 * Declares the viewer's id-keyed store of model data. Data objects and mapped objects go in
 * through the Map overloads, mapped objects are read back synchronously by Get, and data objects
 * are fetched asynchronously with an optional cancellation token.
 */
using Cyritor.Shared.Interfaces.Dto;

namespace Cyritor.Interfaces;

/// <summary>
/// The viewer's source of model data: shapes, styles and mapped nodes by id.
/// </summary>
internal interface IDataService
{
    void Map(IEnumerable<IDataObject> dataObjects);

    void Map(IDataObject dataObject);

    void Map(IEnumerable<IMappedDataObject> mappedDataObjects);

    void Map(IMappedDataObject mappedDataObject);

    /// <summary>
    /// The dto-taking Map overloads return objects of THydrateable, which needs a parameterless
    /// constructor and must take its state from TDto through IHydrateable.
    /// </summary>
    THydrateable Map<THydrateable, TDto>(TDto dto)
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new()
        where TDto : IGetDto, new();

    IReadOnlyList<THydrateable> Map<THydrateable, TDto>(IReadOnlyList<TDto> dtos)
        where THydrateable : IHydrateable<TDto>, IMappedDataObject, new()
        where TDto : IGetDto, new();

    void Clear();

    IReadOnlyList<TMappedDataObject> Get<TMappedDataObject>(IEnumerable<string> ids)
        where TMappedDataObject : IMappedDataObject, new();

    TMappedDataObject Get<TMappedDataObject>(string id)
        where TMappedDataObject : IMappedDataObject, new();

    Task<TDataObject> GetDataObjectAsync<TDataObject>(string id, CancellationToken token = default)
        where TDataObject : class, IDataObject;

    Task<IReadOnlyList<TDataObject>> GetDataObjectsAsync<TDataObject>(IEnumerable<string> ids, CancellationToken token = default)
        where TDataObject : class, IDataObject;
}

/*
 * Read-only copy of a ShapeDto's id, timestamp and mesh, taken in the constructor, which assumes
 * the id is not null.
 */
using Cyritor.Interfaces;
using Cyritor.Shared;

namespace Cyritor.DataObjects;

public class Shape : IDataObject
{
    public Shape(ShapeDto dto)
    {
        this.Id = dto.Id!;
        this.TimeStamp = dto.TimeStamp;
        this.Mesh = dto.Mesh;
    }

    public string Id { get; }
    public DateTime TimeStamp { get; }
    public MeshDto Mesh { get; }
}

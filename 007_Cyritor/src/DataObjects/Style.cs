/*
 * Holds a StyleDto's id, timestamp and four lighting colours, copied in the constructor, which
 * assumes a non-null id; unlike Shape, every property stays settable afterwards.
 */
using Cyritor.Interfaces;
using Cyritor.Shared;
using Cyritor.Shared.Interfaces.Dto;

namespace Cyritor.DataObjects;

public class Style : IDataObject
{
    public Style(StyleDto dto)
    {
        this.Id = dto.Id!;
        this.TimeStamp = dto.TimeStamp;
        this.Ambient = dto.Ambient;
        this.Specular = dto.Specular;
        this.Diffuse = dto.Diffuse;
        this.Emissive = dto.Emissive;
    }

    public string Id { get; set; }
    public DateTime TimeStamp { get; set; }
    public ColorDto Ambient { get; set; }
    public ColorDto Specular { get; set; }
    public ColorDto Diffuse { get; set; }
    public ColorDto Emissive { get; set; }
}

using Cyritor.Helper;
using Cyritor.Interfaces;
using Cyritor.Shared;
using Cyritor.Shared.Dto;

namespace Cyritor.DataObjects.Mapped;

/// <summary>
/// Built by the mapping service through the parameterless constructor. Its state exists only after
/// Hydrate runs.
/// </summary>
class ModelFile : MappedDataObject, IHydrateable<ModelFileDto>
{
    public string Name { get; private set; }
    public string? FileName { get; private set; }
    public Bounds Bounds { get; private set; }
    public DateTime CreationDate { get; private set; }
    public int Version { get; private set; }

    // This is here purely to differentiate between no value and no update in the IMappingService
    DateTime? IHydrateable<ModelFileDto>.TimeStamp { get; set; }

    public Dictionary<string, Node> GlobalIdNode { get; internal set; } = new();

    // This is only set internally after hydration, so we can silence the non-nullable warning
    // It's still thread-safe since internal setting the value in a readonly manner
    public IReadOnlyList<Node> Nodes { get; internal set; } = null!;

    void IHydrateable<ModelFileDto>.Hydrate(ModelFileDto dto, IMappingService ms, bool overrideDirty)
    {
        if (dto == null)
        {
            throw new NullReferenceException();
        }

        Name = dto.Name;
        FileName = dto.FileName;
        CreationDate = dto.CreationDate;
        Version = dto.Version;
        // Bounds arrive in IFC coordinates and are converted here, once, for the client.
        Bounds = CoordinateSystemHelper.ConvertBoundingBoxFromIfcToClientCoordinates(dto.Bounds);

        // Every listed node dto is resolved through the mapping service, so a dto with an id must
        // already be mapped or the lookup throws.
        Nodes = ms.Get<Node, NodeDto>(dto.Nodes);

        // Built from Nodes after they resolve. The distinct variant suggests repeated global ids
        // do not throw.
        GlobalIdNode = Nodes.ToDistinctDictionary(n => n.GlobalId);
    }
}

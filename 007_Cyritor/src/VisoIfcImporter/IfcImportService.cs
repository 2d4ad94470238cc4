using System.Numerics;
using Cyritor.Api.Bl.Helpers;
using Cyritor.Bim.Ifc;
using Cyritor.Bim.Ifc.Engine;
using Cyritor.DataObjects;
using Cyritor.DataObjects.Mapped;
using Cyritor.Helper;
using Cyritor.Interfaces;
using Cyritor.Shared;
using Cyritor.Shared.Dto;
using VisoIfcImporter.Interfaces;
using Shape = Cyritor.DataObjects.Shape;

namespace VisoIfcImporter;

/// <summary>
/// Reads an IFC file through the IFC engine: one node per product with its decomposition,
/// containment and openings, one shape per distinct geometry (in the product's local space, placed
/// by the node's transform) and one style per distinct colour of a shape. The result is mapped into
/// the data service, from where the model loader takes shapes and styles by id.
/// </summary>
internal class IfcImportService : IIfcImportService
{
    private readonly IDataService m_dataService;

    public IfcImportService(IDataService dataService)
    {
        m_dataService = dataService;
    }

    public Task<ModelFile> ImportIfcFile(string filePath)
        => Task.Run(() => Import(filePath));

    private ModelFile Import(string filePath)
    {
        var idGenerator = new IdGenerator();
        var timeStamp = DateTime.UtcNow;

        using var ifcFile = new IfcFile();
        ifcFile.OpenModel(filePath);

        // Geometry in metres, as the camera and navigation expect. A file without a length unit
        // keeps its own units.
        try
        {
            ifcFile.SetScale(ifcFile.GetScale(IfcUnitEnum.LengthUnit, IfcUnitName.Metre));
        }
        catch (EngineException)
        {
        }

        var products = ifcFile.Items;
        BoundsHelper.GetBoundsAndOffset(products, out var bounds, out var offset);

        var nodeIds = new Dictionary<Item, string>();
        foreach (var product in products)
        {
            nodeIds[product] = idGenerator.Encode(product.GlobalId);
        }

        var shapes = new Dictionary<string, IReadOnlyList<string>>();
        var styles = new HashSet<string>();
        var nodeDtos = new List<NodeDto>();

        for (var i = 0; i < products.Length; i++)
        {
            var product = products[i];
            var nodeDto = new NodeDto
            {
                Id = nodeIds[product],
                GlobalId = product.GlobalId,
                ElementName = product.Name,
                ElementType = product.TypeName,
                IfcOrderIndex = i,
                TimeStamp = timeStamp,
                StyleIds = Array.Empty<string>(),
                DecompositionNodeIds = RelatedIds(product.IsDecomposedBy, rel => rel.RelatedObjects, nodeIds),
                DecomposesNodeIds = RelatedIds(product.Decomposes, rel => [rel.RelatingObject], nodeIds),
                ContainsNodeIds = RelatedIds(product.ContainsElements, rel => rel.RelatedElements, nodeIds),
                ContainedInNodeIds = RelatedIds(product.ContainedInStructure, rel => [rel.RelatingStructure], nodeIds),
                OpeningIds = RelatedIds(product.HasOpenings, rel => [rel.RelatedOpeningElement], nodeIds),
                FillsVoidsIds = RelatedIds(product.FillsVoids, rel => [rel.RelatingOpeningElement], nodeIds),
            };

            // Products that share a geometry share one shape; their transforms place it.
            var shapeId = idGenerator.GenerateId(product);
            if (!shapes.TryGetValue(shapeId, out var styleIds))
            {
                styleIds = MapShape(product, shapeId, offset, idGenerator, styles, timeStamp);
                shapes[shapeId] = styleIds;
            }

            if (styleIds != null)
            {
                nodeDto.ShapeId = shapeId;
                nodeDto.StyleIds = styleIds;
                nodeDto.Transform = product.GetTransform(ifcFile.Scale, offset);
            }

            nodeDtos.Add(nodeDto);
        }

        // A node is hydrated only once the nodes it refers to are mapped: first every node without
        // its relations, then every node with them.
        m_dataService.Map<Node, NodeDto>(nodeDtos.Select(WithoutRelations).ToArray());
        m_dataService.Map<Node, NodeDto>(nodeDtos);

        return m_dataService.Map<ModelFile, ModelFileDto>(new ModelFileDto
        {
            Id = idGenerator.Encode(filePath),
            TimeStamp = timeStamp,
            Name = Path.GetFileNameWithoutExtension(filePath),
            FileName = Path.GetFileName(filePath),
            CreationDate = timeStamp,
            Version = 1,
            Nodes = nodeDtos,
            Bounds = bounds,
        });
    }

    /// <summary>
    /// Maps the shape of the product and the styles of its triangle lists; returns the style ids,
    /// one per triangle list, or null for a product without geometry.
    /// </summary>
    private IReadOnlyList<string>? MapShape(Item product, string shapeId, VectorD3 offset, IdGenerator idGenerator, HashSet<string> styles, DateTime timeStamp)
    {
        var shape = product.GetShape(offset, false);
        if (shape.VertexCount == 0 || shape.Meshes == null || shape.Meshes.Count == 0)
        {
            return null;
        }

        var styleIds = new List<string>();
        foreach (var color in shape.Meshes.Keys)
        {
            var ambient = ToColorDto(color.Ambient);
            var specular = ToColorDto(color.Specular);
            var diffuse = ToColorDto(color.Diffuse);
            var emissive = ToColorDto(color.Emmisive);
            var styleId = idGenerator.GenerateId(ambient, specular, diffuse, emissive);

            if (styles.Add(styleId))
            {
                m_dataService.Map(new Style(new StyleDto
                {
                    Id = styleId,
                    TimeStamp = timeStamp,
                    Ambient = ambient,
                    Specular = specular,
                    Diffuse = diffuse,
                    Emissive = emissive,
                }));
            }

            styleIds.Add(styleId);
        }

        m_dataService.Map(new Shape(new ShapeDto
        {
            Id = shapeId,
            TimeStamp = timeStamp,
            Mesh = new MeshDto
            {
                Vertices = shape.Positions!.Select(ToClientVector).ToArray(),
                Normals = shape.Normals!.Select(ToClientVector).ToArray(),
                Triangles = shape.Meshes.Values.ToArray(),
                Wireframe = shape.Wireframe ?? Array.Empty<int>(),
            },
        }));

        return styleIds;
    }

    /// <summary>
    /// Ids of the products that the relations of a product lead to; other related objects are not
    /// nodes and are left out.
    /// </summary>
    private static IReadOnlyList<string> RelatedIds(ItemCollection relations, Func<Item, IEnumerable<Item>> related, Dictionary<Item, string> nodeIds)
        => relations
            .SelectMany(related)
            .Where(nodeIds.ContainsKey)
            .Select(item => nodeIds[item])
            .Distinct()
            .ToArray();

    private static NodeDto WithoutRelations(NodeDto dto)
        => new()
        {
            Id = dto.Id,
            GlobalId = dto.GlobalId,
            ElementName = dto.ElementName,
            ElementType = dto.ElementType,
            ShapeId = dto.ShapeId,
            StyleIds = dto.StyleIds,
            Transform = dto.Transform,
            IfcOrderIndex = dto.IfcOrderIndex,
            TimeStamp = dto.TimeStamp,
        };

    private static Vector3 ToClientVector(VectorF3 vector)
        => CoordinateSystemHelper.ConvertVectorFromIfcToClientCoordinates(new Vector3(vector.X, vector.Y, vector.Z));

    /// <summary>
    /// The engine packs a colour as 0xRRGGBBAA.
    /// </summary>
    private static ColorDto ToColorDto(uint color)
        => new((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color);
}

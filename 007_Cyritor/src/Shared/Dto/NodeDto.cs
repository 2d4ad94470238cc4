/*
 * MessagePack wire format for a node. Each property is serialized by its integer key rather than
 * by name, so keys 0 to 16 fix the layout and must stay stable for data written earlier. The three
 * shape-related members are marked obsolete in favour of ShapeInstanceId, but Node.Hydrate still
 * reads them.
 */
using MessagePack;
using System.Numerics;
using Cyritor.Shared.Interfaces.Dto;
using System;

namespace Cyritor.Shared.Dto;

[MessagePackObject]
public class NodeDto : IGetDto
{
    [Key(0)]
    public string? GlobalId { get; set; }

    [Key(1)]
    public string? Id { get; set; }

    [Key(2)]
    public string? ElementName { get; set; }

    [Key(3)]
    public string? ElementType { get; set; }

    /// <summary>
    /// Keys 4, 5 and 11 belong to the obsolete members. Giving those numbers to new properties
    /// would make older payloads be read into the wrong fields.
    /// </summary>
    [Key(4), Obsolete("Do not access shape information via the Node entity directly. Shape information was moved to ShapeInstance, please use that instead. Shape information will be removed from the Node entity in a future refactoring.")]
    public string? ShapeId { get; set; }

    [Key(5), Obsolete("Do not access shape information via the Node entity directly. Shape information was moved to ShapeInstance, please use that instead. Shape information will be removed from the Node entity in a future refactoring.")]
    public IReadOnlyList<string>? StyleIds { get; set; }

    [Key(6)]
    public IReadOnlyList<string>? ContainsNodeIds { get; set; }

    [Key(7)]
    public IReadOnlyList<string>? ContainedInNodeIds { get; set; }

    [Key(8)]
    public IReadOnlyList<string>? DecompositionNodeIds { get; set; }

    [Key(9)]
    public IReadOnlyList<string>? DecomposesNodeIds { get; set; }

    [Key(10)]
    public IReadOnlyList<string>? PropertyGroupIds { get; set; }

    [Key(11), Obsolete("Do not access shape information via the Node entity directly. Shape information was moved to ShapeInstance, please use that instead. Shape information will be removed from the Node entity in a future refactoring.")]
    public Matrix4x4 Transform { get; set; }

    [Key(12)]
    public int IfcOrderIndex { get; set; }

    [Key(13)]
    public IReadOnlyList<string>? OpeningIds { get; set; }

    [Key(14)]
    public IReadOnlyList<string>? FillsVoidsIds { get; set; }

    [Key(15)]
    public DateTime TimeStamp { get; set; }

    [Key(16)]
    public string? ShapeInstanceId { get; set; }
}

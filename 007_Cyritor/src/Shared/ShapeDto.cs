/*
 * A MessagePack-serialized mesh with an ID and timestamp, stored under integer keys 0 to 2 that
 * must stay stable for data written earlier.
 */
using MessagePack;
using Cyritor.Shared.Interfaces;
using Cyritor.Shared.Interfaces.Dto;

namespace Cyritor.Shared
{
    [MessagePackObject]
    public class ShapeDto: IGetDto, ICacheable
    {
        [Key(0)]
        public string Id { get; set; }

        [Key(1)]
        public DateTime TimeStamp { get; set; }

        [Key(2)]
        public MeshDto Mesh { get; set; }
    }
}

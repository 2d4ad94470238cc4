/*
 * MessagePack-serialized material colors with an ID and timestamp. The keys skip 2, so in array
 * form that slot is written as nil and the four colors take positions 3 to 6. The keys must stay
 * stable for data written earlier.
 */
using MessagePack;
using Cyritor.Shared.Interfaces;
using Cyritor.Shared.Interfaces.Dto;

namespace Cyritor.Shared
{
    [MessagePackObject]
    public class StyleDto : IGetDto, ICacheable
    {
        [Key(0)]
        public string Id { get; set; }
        
        [Key(1)]
        public DateTime TimeStamp { get; set; }

        [Key(3)]
        public ColorDto Ambient { get; set; }

        [Key(4)]
        public ColorDto Specular { get; set; }

        [Key(5)]
        public ColorDto Diffuse { get; set; }

        [Key(6)]
        public ColorDto Emissive { get; set; }
    }
}

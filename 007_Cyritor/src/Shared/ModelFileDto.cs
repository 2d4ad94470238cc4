/*
 * A MessagePack-serialized record of a model file, with each property written under its integer
 * key. The keys must stay unchanged and unique for data written earlier to read back. The record
 * carries identity and timestamp, file and metadata references, author, creation date, version,
 * group IDs, nodes and the model bounds.
 */
using MessagePack;
using Cyritor.Shared.Dto;
using Cyritor.Shared.Interfaces;
using Cyritor.Shared.Interfaces.Dto;

namespace Cyritor.Shared
{
    [MessagePackObject]
    public class ModelFileDto: IGetDto, ICacheable
    {
        [Key(0)]
        public string Id { get; set; }

        [Key(1)]
        public DateTime TimeStamp { get; set; }

        [Key(2)]
        public string Name { get; set; }

        [Key(3)]
        public string FileId { get; set; }

        [Key(4)] 
        public string FileName { get; set; }
        
        [Key(5)]
        public string DisciplineMetaDataId { get; set; }

        [Key(6)]
        public string BuildingMetaDataId { get; set; }

        [Key(7)]
        public string FloorMetaDataId { get; set; }

        [Key(8)]
        public string AuthorUserId { get; set; }

        [Key(9)]
        public DateTime CreationDate { get; set; }

        [Key(10)]
        public int Version { get; set; }


        [Key(11)]
        public IReadOnlyList<string> GroupIds { get; set; }

        [Key(12)]
        public IReadOnlyList<NodeDto> Nodes { get; set; }

        [Key(13)]
        public Bounds Bounds { get; set; }
    }
}

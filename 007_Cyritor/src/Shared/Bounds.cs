using System.Numerics;
using MessagePack;

namespace Cyritor.Shared
{
    /// <summary>
    /// Axis-aligned box given by its center and its size. The MessagePack keys set the cached
    /// layout; the corner values are worked out and not stored.
    /// </summary>
    [MessagePackObject]
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            Center = center;
            Size = size;
        }

        public Bounds(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
            : this(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, (minZ + maxZ) * 0.5f),
                  new Vector3(maxX - minX, maxY - minY, maxZ - minZ))
        {
        }

        [Key(0)]
        public Vector3 Center { get; set; }

        [Key(1)]
        public Vector3 Size { get; set; }

        [IgnoreMember]
        public float MinX => Center.X - Size.X * 0.5f;

        [IgnoreMember]
        public float MinY => Center.Y - Size.Y * 0.5f;

        [IgnoreMember]
        public float MinZ => Center.Z - Size.Z * 0.5f;

        [IgnoreMember]
        public float MaxX => Center.X + Size.X * 0.5f;

        [IgnoreMember]
        public float MaxY => Center.Y + Size.Y * 0.5f;

        [IgnoreMember]
        public float MaxZ => Center.Z + Size.Z * 0.5f;
    }
}

/*
 * Carries one RGBA colour as four bytes for MessagePack, in key order R, G, B, A. It has value
 * equality over all four channels, so colours can be compared directly and used in sets and
 * dictionaries.
 */
using MessagePack;

namespace Cyritor.Shared
{
    /// <summary>
    /// One colour with byte channels (0 to 255). <see cref="EMPTY"/>, all channels 0, means no
    /// colour was given.
    /// </summary>
    [MessagePackObject]
    public struct ColorDto : IEquatable<ColorDto>
    {
        public static readonly ColorDto EMPTY = default;

        public ColorDto(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        [Key(0)]
        public byte R { get; set; }

        [Key(1)]
        public byte G { get; set; }

        [Key(2)]
        public byte B { get; set; }

        [Key(3)]
        public byte A { get; set; }

        /// <summary>
        /// Equal only when all four channels match; GetHashCode combines the same four channels, so
        /// equal colours hash alike, as sets and dictionaries need.
        /// </summary>
        public bool Equals(ColorDto other)
            => R == other.R && G == other.G && B == other.B && A == other.A;

        public override bool Equals(object? obj)
            => obj is ColorDto other && Equals(other);

        public override int GetHashCode()
            => HashCode.Combine(R, G, B, A);

        public static bool operator ==(ColorDto left, ColorDto right) => left.Equals(right);

        public static bool operator !=(ColorDto left, ColorDto right) => !left.Equals(right);
    }
}

/*
 * Holds a geometry format setting as bits of a long Value, with named properties for single flags,
 * the two-bit Mode and the four-bit Version. Each setter also sets the matching bits in Mask, so
 * Mask records which bits were written explicitly, as opposed to those left from the initial
 * value. VertexSize derives the per-vertex component count from the position, normal and colour
 * flags.
 */
using System;

using _u_int64_t_ = System.IntPtr;
using _u_int_t_ = System.IntPtr;
#pragma warning disable CA1051 // Do not declare visible instance fields
#pragma warning disable CS1570 // ignore "warning CS1570: XML comment has badly formed XML"
#pragma warning disable CA1001 // Types that own disposable fields should be disposable
#pragma warning disable CA1401 // P/Invokes should not be visible
#pragma warning disable CA1720 // Identifier contains type name
#pragma warning disable CA1716 // Identifiers should not match keywords
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable CA1028 // Enum Storage should be Int32

namespace Cyritor.Bim.Ifc.Engine
{
    public struct Format
    {
        public Format(long value)
        {
            // Mask starts empty, so the bits already in value are not counted as explicitly set.
            Value = value;
            Mask = 0;
        }

        public long Value { get; set; }
        public long Mask { get; set; }

        /// <summary>
        /// Writes one bit in the range 0 to 31 and marks it in Mask whether it was set or cleared.
        /// A cleared bit is therefore told apart from one never touched.
        /// </summary>
        public void SetBit (byte index, bool value)
        {
            if (value)
            {
                Value |= (uint)(1 << index);
            } else
            {
                Value &= ~(uint)(1 << index);
            }
            Mask |= (uint)(1 << index);
        }

        public int VertexSize
        {
            // Adds 3 for Position, 3 for Normals and 1 for each colour flag. Position, Normals and
            // Diffuse together give 7, which Face stores as its VertexSize.
            get
            {
                int count = 0;
                if (Position) count += 3;
                if (Normals) count += 3;
                if (Ambient) count += 1;
                if (Diffuse) count += 1;
                if (Emmisive) count += 1;
                if (Specular) count += 1;
                return count;
            }
        }

        /// <summary>
        /// Uses a 64-bit shift so the mask is built in long arithmetic.
        /// </summary>
        public bool GetBit(int index) => (Value & (1L << index)) == (1L << index);

        public Engine.Mode Mode
        {
            // Mode occupies bits 0 and 1 of Value.
            get => (Mode)((int)Value & 0b11);
            set
            {
                // -1 ^ 0b11 has every bit set except bits 0 and 1, so this clears the old mode
                // before the new one is ORed in.
                Value &= -1 ^ 0b11;
                Value |= (int)value;
                Mask |= 0b11;
            }
        }

        public bool DoublePrecision
        {
            get
            {
                return GetBit(2);
            }
            set
            {
                SetBit(2, value);
            }
        }

        public bool Int64Index
        {
            get => GetBit(3);
            set => SetBit(3, value);
        }

        public bool Position
        {
            get => GetBit(4);
            set => SetBit(4, value);
        }

        public bool Normals
        {
            get => GetBit(5);
            set => SetBit(5, value);
        }

        public bool Uv1
        {
            get => GetBit(6);
            set => SetBit(6, value);
        }

        public bool Uv2
        {
            get => GetBit(7);
            set => SetBit(7, value);
        }

        public bool Triangles
        {
            get => GetBit(8);
            set => SetBit(8, value);
        }

        public bool Lines
        {
            get => GetBit(9);
            set => SetBit(9, value);
        }

        public bool Points
        {
            get =>  GetBit(10);
            set => SetBit(10, value);
        }

        public bool Wireframe
        {
            get => GetBit(12);
            set => SetBit(12, value);
        }

        public bool WireframeCnceptual
        {
            get => GetBit(13);
            set => SetBit(13, value);
        }

        public bool LineTuples
        {
            get => GetBit(14);
            set => SetBit(14, value);
        }

        public bool OriginalNormals
        {
            get => GetBit(15);
            set => SetBit(15, value);
        }

        public bool DirectXCompatibility
        {
            get => GetBit(16);
            set => SetBit(16, value);
        }

        public bool OpenGLCompatibility
        {
            get => GetBit(17);
            set => SetBit(17, value);
        }

        public byte Version
        {
            // Version occupies bits 20 to 23, so a Value of 0x500000 reads as 5.
            get => (byte)((Value >> 20 & 0b1111));
            set
            {
                // Clears bits 20 to 23 before ORing the new value; only its low four bits are
                // kept, so 18 is stored as 2.
                Value &= 0xff0fffff;
                Value |= (uint)((value & 0b1111) << 20);
                Mask |= 0xf00000;
            }
        }

        /// <summary>
        /// Bits 24 to 27 are the colour flags that VertexSize counts, 1 component each.
        /// </summary>
        public bool Ambient
        {
            get => GetBit(24);
            set => SetBit(24, value);
        }

        public bool Diffuse
        {
            get => GetBit(25);
            set => SetBit(25, value);
        }

        public bool Emmisive
        {
            get => GetBit(26);
            set => SetBit(26, value);
        }

        public bool Specular
        {
            get => GetBit(27);
            set => SetBit(27, value);
        }

        public bool Uv1Tangent
        {
            get => GetBit(28);
            set => SetBit(28, value);
        }
        public bool Uv1Binormal
        {
            get => GetBit(29);
            set => SetBit(29, value);
        }

        public bool Uv2Tangent
        {
            get => GetBit(30);
            set => SetBit(30, value);
        }

        public bool Uv2Binormal
        {
            get => GetBit(31);
            set => SetBit(31, value);
        }
    }
}

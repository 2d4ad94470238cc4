using System.Collections;
using System.Numerics;

namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// A geometry-side instance built by the engine; it enumerates its properties, and the values
    /// of instance properties are instances again.
    /// </summary>
    public struct OwlInstance : IEnumerable<OwlProperty>
    {
        public OwlInstance(IntPtr handle)
            : this((long)handle)
        {
        }

        public OwlInstance(long handle)
        {
            Handle = handle;
        }

        public long Handle { get; private set; }

        public IEnumerator<OwlProperty> GetEnumerator() => new OwlPropertyEnumerator(this);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// The engine fills GetBoundingBox's matrix argument with twelve values, the 3x3 part and
        /// then the translation row, the layout Model.UpdateTransformation sends.
        /// </summary>
        public unsafe MatrixD4x4 GetUnscaledTransform()
        {
            var v = new double[12];
            fixed (double* matrix = v)
            {
                Core.GetBoundingBox((IntPtr)Handle, (IntPtr)matrix, out _, out _);
            }

            return new MatrixD4x4
            {
                M11 = v[0], M12 = v[1], M13 = v[2],
                M21 = v[3], M22 = v[4], M23 = v[5],
                M31 = v[6], M32 = v[7], M33 = v[8],
                M41 = v[9], M42 = v[10], M43 = v[11], M44 = 1
            };
        }

        /// <summary>
        /// Scale and offset are applied after the placement as in the model's vertex transformation,
        /// with the offset subtracted as Shape does.
        /// </summary>
        public Matrix4x4 GetTransform(double scale, VectorD3 offset)
        {
            return (Matrix4x4)(GetUnscaledTransform() * MatrixD4x4.CreateScale(scale) * MatrixD4x4.CreateTranslation(-offset));
        }
    }
}

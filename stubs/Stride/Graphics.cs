// A stand-in for the Stride engine (Stride.Graphics: device, buffers, textures, vertex layout, primitives), so the viewer's code runs.
// There is no GPU: buffers and textures keep the bytes they are given, and nothing is drawn.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Stride.Core;
using Stride.Core.Mathematics;
using Stride.Graphics;
using Stride.Graphics.GeometricPrimitives;
using Stride.Rendering;

namespace Stride.Graphics
{
    public class GraphicsDevice : ComponentBase
    {
        private GraphicsDevice()
        {
        }

        public GraphicsPresenter Presenter { get; set; }

        public static GraphicsDevice New()
        {
            var device = new GraphicsDevice();
            // Stride's GraphicsDevice.New leaves Presenter null until one is assigned, but this
            // stub presets a 1280x720 one, which Run then replaces with one of the requested size.
            device.Presenter = new GraphicsPresenter(device, 1280, 720);
            return device;
        }
    }

    public class GraphicsPresenter
    {
        internal GraphicsPresenter(GraphicsDevice device, int width, int height)
        {
            BackBuffer = new Texture(device, width, height);
        }

        public Texture BackBuffer { get; }
    }

    public class CommandList
    {
        internal CommandList()
        {
        }
    }

    public class GraphicsContext
    {
        public GraphicsContext(GraphicsDevice device)
        {
            CommandList = new CommandList();
        }

        public CommandList CommandList { get; set; }
    }

    public abstract class GraphicsResource : ComponentBase
    {
        protected GraphicsResource(GraphicsDevice device)
        {
            GraphicsDevice = device;
        }

        public GraphicsDevice GraphicsDevice { get; }
    }

    public enum GraphicsResourceUsage
    {
        Default = 0,
        Immutable = 1,
        Dynamic = 2,
        Staging = 3,
    }

    public enum CullMode
    {
        None,
        Front,
        Back,
    }

    public enum PrimitiveType
    {
        Undefined = 0,
        LineList = 2,
        TriangleList = 4,
    }

    /// <summary>
    /// Keeps its contents in memory; SetData copies as much as fits.
    /// </summary>
    public class Buffer : GraphicsResource
    {
        private byte[] m_data;

        private Buffer(GraphicsDevice device, int sizeInBytes, int structureByteStride) : base(device)
        {
            m_data = new byte[sizeInBytes];
            StructureByteStride = structureByteStride;
        }

        public int SizeInBytes => m_data.Length;

        public int StructureByteStride { get; }

        public int ElementCount => StructureByteStride > 0 ? SizeInBytes / StructureByteStride : SizeInBytes;

        public void SetData<TData>(CommandList commandList, TData[] fromData, int offsetInBytes = 0) where TData : unmanaged
        {
            var bytes = MemoryMarshal.AsBytes(fromData.AsSpan());
            var count = Math.Min(bytes.Length, Math.Max(0, m_data.Length - offsetInBytes));
            bytes.Slice(0, count).CopyTo(m_data.AsSpan(offsetInBytes));
        }

        public void Recreate<TData>(TData[] dataPointer) where TData : unmanaged
        {
            m_data = MemoryMarshal.AsBytes(dataPointer.AsSpan()).ToArray();
        }

        public static class Vertex
        {
            /// <summary>
            /// The usage argument is ignored, so unlike an Immutable buffer in Stride, this one
            /// still accepts SetData and Recreate.
            /// </summary>
            public static Buffer New<T>(GraphicsDevice device, T[] value, GraphicsResourceUsage usage = GraphicsResourceUsage.Immutable) where T : unmanaged
            {
                var buffer = new Buffer(device, 0, Unsafe.SizeOf<T>());
                buffer.Recreate(value);
                return buffer;
            }
        }

        public static class Index
        {
            public static Buffer New(GraphicsDevice device, int bufferSize, GraphicsResourceUsage usage = GraphicsResourceUsage.Default)
                => new(device, bufferSize, sizeof(int));
        }
    }

    public class IndexBufferBinding
    {
        public IndexBufferBinding(Buffer indexBuffer, bool is32Bit, int count, int indexOffset = 0)
        {
            Buffer = indexBuffer;
            Is32Bit = is32Bit;
            Count = count;
            Offset = indexOffset;
        }

        public Buffer Buffer { get; }

        public bool Is32Bit { get; }

        public int Count { get; }

        public int Offset { get; }
    }

    public struct VertexBufferBinding
    {
        public VertexBufferBinding(Buffer vertexBuffer, VertexDeclaration vertexDeclaration, int vertexCount, int vertexStride = -1, int vertexOffset = 0)
        {
            Buffer = vertexBuffer;
            Declaration = vertexDeclaration;
            Count = vertexCount;
            Stride = vertexStride == -1 ? vertexDeclaration.VertexStride : vertexStride;
            Offset = vertexOffset;
        }

        public Buffer Buffer { get; }

        public VertexDeclaration Declaration { get; }

        public int Count { get; }

        public int Stride { get; }

        public int Offset { get; }
    }

    public struct VertexElement
    {
        private VertexElement(string semanticName, int semanticIndex, int sizeInBytes)
        {
            SemanticName = semanticName;
            SemanticIndex = semanticIndex;
            SizeInBytes = sizeInBytes;
        }

        public string SemanticName { get; }

        public int SemanticIndex { get; }

        internal int SizeInBytes { get; }

        public static VertexElement Position<T>(int semanticIndex = 0) where T : unmanaged
            => new("POSITION", semanticIndex, Unsafe.SizeOf<T>());

        public static VertexElement Normal<T>(int semanticIndex = 0) where T : unmanaged
            => new("NORMAL", semanticIndex, Unsafe.SizeOf<T>());
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(params VertexElement[] elements)
        {
            VertexElements = elements;
            foreach (var element in elements)
            {
                VertexStride += element.SizeInBytes;
            }
        }

        public VertexElement[] VertexElements { get; }

        public int VertexStride { get; }
    }

    public enum ImageFileType
    {
        Png = 2,
    }

    /// <summary>
    /// Keeps the bytes it was loaded from and writes them back on Save; the back buffer holds none, as nothing is drawn.
    /// </summary>
    public class Texture : GraphicsResource
    {
        private byte[] m_image = [];

        internal Texture(GraphicsDevice device, int width, int height) : base(device)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Unlike Stride, nothing is decoded: the bytes are kept as they are, and only a PNG yields
        /// a Width and Height, while any other format gives 0 by 0.
        /// </summary>
        public static Texture Load(GraphicsDevice device, Stream stream)
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            var bytes = copy.ToArray();
            // A PNG keeps its size in the IHDR chunk, big-endian, at bytes 16 to 23.
            var isPng = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
            var width = isPng ? bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19] : 0;
            var height = isPng ? bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23] : 0;
            return new Texture(device, width, height) { m_image = bytes };
        }

        /// <summary>
        /// Stride encodes to the requested format, but here fileType is ignored: the bytes go out
        /// as they were loaded, and a texture not made by Load, such as the back buffer, writes
        /// nothing.
        /// </summary>
        public void Save(CommandList commandList, Stream stream, ImageFileType fileType)
        {
            stream.Write(m_image, 0, m_image.Length);
        }
    }

    public class SpriteFont : ComponentBase
    {
    }

    public struct Viewport
    {
        public float X, Y, Width, Height, MinDepth, MaxDepth;

        public Viewport(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            MinDepth = 0;
            MaxDepth = 1;
        }

        /// <summary>
        /// Screen point (pixels, depth 0..1) back into the space before world, view and projection.
        /// </summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            var matrix = Matrix.Invert(world * view * projection);
            source.X = (source.X - X) / Width * 2f - 1f;
            source.Y = -((source.Y - Y) / Height * 2f - 1f);
            source.Z = (source.Z - MinDepth) / (MaxDepth - MinDepth);
            return Vector3.TransformCoordinate(source, matrix);
        }
    }
}

namespace Stride.Graphics.GeometricPrimitives
{
    /// <summary>
    /// A primitive without vertices: nothing is drawn, so no geometry is generated.
    /// </summary>
    public class GeometricPrimitive : ComponentBase
    {
        private GeometricPrimitive(GraphicsDevice device)
        {
            GraphicsDevice = device;
        }

        public GraphicsDevice GraphicsDevice { get; }

        public static class Sphere
        {
            /// <summary>
            /// Every size and tessellation argument is ignored here, whereas Stride generates the
            /// tessellated sphere from them, and the cylinder below is the same.
            /// </summary>
            public static GeometricPrimitive New(GraphicsDevice device, float radius = 0.5f, int tessellation = 16, float uScale = 1.0f, float vScale = 1.0f, bool toLeftHanded = false)
                => new(device);
        }

        public static class Cylinder
        {
            public static GeometricPrimitive New(GraphicsDevice device, float height = 1.0f, float radius = 0.5f, int tessellation = 32, float uScale = 1.0f, float vScale = 1.0f, bool toLeftHanded = false)
                => new(device);
        }
    }
}

namespace Stride.Extensions
{
    public static class GeometricPrimitiveExtensions
    {
        /// <summary>
        /// The MeshDraw has no vertex or index buffers and a DrawCount of 0, unlike Stride's, which
        /// binds the primitive's generated buffers.
        /// </summary>
        public static MeshDraw ToMeshDraw(this GeometricPrimitive primitive)
            => new() { PrimitiveType = PrimitiveType.TriangleList };
    }
}

/*
 * Derives content-based IDs by writing values as semicolon-separated UTF-8 text and hashing that
 * text with SHA-1. The ID is the Base64 form of the prefix bytes followed by the 20-byte digest.
 * One overload serializes a product's instance graph and the other writes four colors in a fixed
 * order, so equal input gives equal IDs.
 */
using System.Security.Cryptography;
using System.Text;
using Cyritor.Bim.Ifc.Engine;
using Cyritor.Shared;

namespace Cyritor.Api.Bl.Helpers;

internal class IdGenerator
{
    const int ID_LENGTH = 18;

    /// <summary>
    /// Copied in front of the digest; its 4 bytes plus the 20-byte digest make 24 bytes, which
    /// Base64-encode to 32 characters.
    /// </summary>
    private byte[] m_prefix = new byte[4];

    public string GenerateId(Cyritor.Bim.Ifc.Engine.Item product)
    {
        return CreateHash(m_prefix, writer =>
        {
            product.Model.SetWorldSpace(false);
            var productOwlInstance = product.OwlInstance;

            // Depth-first walk: referenced instances are pushed instead of written, so only their
            // own properties reach the hash, and each popped instance restarts its property
            // numbering at 0.
            var stack = new Stack<OwlInstance>();
            stack.Push(productOwlInstance);

            while (stack.Count > 0)
            {
                var eoi = stack.Pop();
                var index = 0;
                foreach (var prop in eoi)
                {
                    writer.Write(index++); writer.Write(';');

                    switch (prop.Type)
                    {
                        case OwlProperty.OwlPropertyType.INSTANCE:
                            var oi = (OwlInstance[])prop.Value;
                            foreach (var i in oi)
                            {
                                stack.Push(i);
                            }
                            break;
                        case OwlProperty.OwlPropertyType.DOUBLEARY:
                            // Array values are narrowed to float, so differences below float
                            // precision give the same ID.
                            var value = (double[])prop.Value;
                            foreach (var vec in value)
                            {
                                writer.Write((float)vec); writer.Write(';');
                            }
                            break;
                        // Property types not listed here contribute only their index.
                        case OwlProperty.OwlPropertyType.STRING:
                        case OwlProperty.OwlPropertyType.DOUBLE:
                        case OwlProperty.OwlPropertyType.BOOLEAN:
                            writer.Write(prop.Value); writer.Write(';');
                            break;
                    }
                }
            }

            product.Model.CleanMemmory();
        });
    }

    public string GenerateId(
        ColorDto ambient,
        ColorDto specular,
        ColorDto diffuse,
        ColorDto emissive)
    {
        return CreateHash(m_prefix, writer =>
        {
            // The order is part of the hash: swapping the values of two colors gives a different
            // ID.
            writer.Write(ambient.A); writer.Write(';');
            writer.Write(ambient.R); writer.Write(';');
            writer.Write(ambient.G); writer.Write(';');
            writer.Write(ambient.B); writer.Write(';');

            writer.Write(specular.A); writer.Write(';');
            writer.Write(specular.R); writer.Write(';');
            writer.Write(specular.G); writer.Write(';');
            writer.Write(specular.B); writer.Write(';');

            writer.Write(diffuse.A); writer.Write(';');
            writer.Write(diffuse.R); writer.Write(';');
            writer.Write(diffuse.G); writer.Write(';');
            writer.Write(diffuse.B); writer.Write(';');

            writer.Write(emissive.A); writer.Write(';');
            writer.Write(emissive.R); writer.Write(';');
            writer.Write(emissive.G); writer.Write(';');
            writer.Write(emissive.B); writer.Write(';');
        });
    }

    private static string CreateHash(byte[] prefix, Action<StreamWriter> dataAction)
    {
        using var memoryStream = new MemoryStream();
        using var writer = new StreamWriter(memoryStream, Encoding.UTF8);

        dataAction.Invoke(writer);

        // Flush moves the writer's buffered text into the stream; without it the hashed range
        // could be short or empty.
        writer.Flush();

        using var hashProvider = new SHA1Managed();

        var hashSize = hashProvider.HashSize / 8;
        var hash = new byte[prefix.Length + hashSize];
        // Write the prefix into the first bytes of the hash
        Buffer.BlockCopy(prefix, 0, hash, 0, prefix.Length);
        // GetBuffer may be longer than the data written, so Position bounds the hashed range.
        var bufferSpan = new ReadOnlySpan<byte>(memoryStream.GetBuffer(), 0, (int)memoryStream.Position);
        var hashSpan = new Span<byte>(hash, prefix.Length, hashSize);
        hashProvider.ComputeHash(memoryStream.GetBuffer(), 0, (int)memoryStream.Position);

        // The digest is written straight into the hash array after the prefix.
        if (hashProvider.TryComputeHash(bufferSpan, hashSpan, out var writtenBytes) == false)
        {
            throw new InvalidOperationException("calculating id lead to an unexpected result");
        }

        var id = Convert.ToBase64String(hash);

        return id;
    }

    public string Encode(string input)
    {
        // Null input encodes as empty; otherwise the Base64 text has '=' turned into ',' and '+'
        // into '-', e.g. "a" gives "YQ==" and then "YQ,,".
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(input ?? "")).Replace("=", ",").Replace("+", "-").Replace("_", "/");
    }
}

// Stand-in for DevExpress.Xpf.Utils (not the maker's code): reads a stream (from its current
// position) into a byte array; the stream is left open.
using System.IO;

namespace DevExpress.Xpf.Utils;

public static class StreamHelper
{
    public static byte[] CopyAllBytes(Stream stream)
    {
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        return buffer.ToArray();
    }
}

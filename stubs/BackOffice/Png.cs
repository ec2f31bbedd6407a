// A plain PNG for the login "QR code": not a real QR symbol, just a 25 x 25 grid of black and
// white cells taken from a hash of the ticket, with three corner squares so it looks the part.
// Written by hand (8-bit grey, zlib-compressed rows, CRC-32 per chunk): no imaging package needed.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

static class Png
{
    const int Cells = 25, Border = 4;

    public static byte[] Pattern(string text, int size)
    {
        var n = Cells + 2 * Border;
        var cell = Math.Max(1, size / n);
        var width = n * cell;
        var bits = new List<bool>();
        for (var i = 0; bits.Count < Cells * Cells; i++)
            foreach (var b in SHA256.HashData(Encoding.UTF8.GetBytes(text + "#" + i)))
                for (var k = 0; k < 8; k++) bits.Add((b >> k & 1) == 1);

        bool Dark(int x, int y)
        {
            foreach (var (cx, cy) in new[] { (0, 0), (Cells - 7, 0), (0, Cells - 7) })
                if (x >= cx && x < cx + 7 && y >= cy && y < cy + 7)
                {
                    var (dx, dy) = (x - cx, y - cy);
                    var ring = Math.Min(Math.Min(dx, dy), Math.Min(6 - dx, 6 - dy));
                    return ring != 1;
                }
            return bits[y * Cells + x];
        }

        var raw = new byte[width * (width + 1)];
        for (var y = 0; y < width; y++)
        {
            raw[y * (width + 1)] = 0; // filter: none
            for (var x = 0; x < width; x++)
            {
                int cx = x / cell - Border, cy = y / cell - Border;
                var dark = cx >= 0 && cy >= 0 && cx < Cells && cy < Cells && Dark(cx, cy);
                raw[y * (width + 1) + 1 + x] = dark ? (byte)0 : (byte)255;
            }
        }

        using var zipped = new MemoryStream();
        using (var z = new ZLibStream(zipped, CompressionLevel.Optimal)) z.Write(raw);

        using var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
        var header = new byte[13];
        BigEndian(header, 0, (uint)width);
        BigEndian(header, 4, (uint)width);
        header[8] = 8; // bit depth; colour type 0 (grey), compression 0, filter 0, interlace 0
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", zipped.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var head = new byte[8];
        BigEndian(head, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        s.Write(head);
        s.Write(data);
        var crc = new byte[4];
        BigEndian(crc, 0, Crc32(head.AsSpan(4).ToArray().Concat(data)));
        s.Write(crc);
    }

    static void BigEndian(byte[] b, int at, uint v)
    {
        b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
    }

    static uint Crc32(IEnumerable<byte> bytes)
    {
        var c = 0xFFFFFFFFu;
        foreach (var b in bytes)
        {
            c ^= b;
            for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
        }
        return c ^ 0xFFFFFFFFu;
    }
}

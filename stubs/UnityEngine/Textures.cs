// Stand-in for the engine's textures and sprites: Texture2D keeps its pixels (row 0 at the bottom), LoadImage
// decodes a PNG and EncodeToPNG writes a real one; a render texture holds nothing, as nothing is rendered.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_RGBA_4x4 = 54 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7, DefaultHDR = 9 }

    public class Texture : Object
    {
        internal int w = 1, h = 1;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
    }

    /// <summary>A texture whose pixels are kept (blank white until written); pixel (0, 0) is the bottom-left one.</summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;
        static readonly Color32 Blank = new Color32(255, 255, 255, 255);

        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }
        /// <summary>
        /// The linear flag is ignored here; in Unity it makes the texture skip sRGB conversion.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            w = Math.Max(1, width); h = Math.Max(1, height);
            this.format = format;
            mipmapCount = mipChain ? 1 + (int)Math.Log2(Math.Max(w, h)) : 1;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public int mipmapCount { get; private set; } = 1;
        public override int width { get => w; set => throw new InvalidOperationException("Texture2D.width is read-only; use Resize"); }
        public override int height { get => h; set => throw new InvalidOperationException("Texture2D.height is read-only; use Resize"); }
        static Color32[] Fill(int n, Color32 c) { var a = new Color32[n]; Array.Fill(a, c); return a; }

        Color32[] Pixels => pixels ??= Fill(w * h, Blank);
        bool HasAlpha => format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1 && format != TextureFormat.ETC_RGB4;

        /// <summary>
        /// Coordinates outside the texture are ignored here, whereas Unity clamps or repeats them
        /// according to the wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < w && y < h) Pixels[y * w + x] = color;
        }
        /// <summary>
        /// Does nothing here, because SetPixel writes straight into the kept pixels; in Unity it
        /// uploads the changes to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Reads from the active render texture: nothing is rendered, so the area becomes opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
        }

        /// <summary>Decodes a PNG into the pixels; of a JPEG only the size is read (its pixels stay blank).</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            if (Png.Decode(data, out int pw, out int ph, out var px))
            {
                w = pw; h = ph; pixels = px;
                format = TextureFormat.RGBA32;
                return true;
            }
            // A PNG that Decode rejects, such as an interlaced one, still passes ReadSize here.
            // LoadImage then returns true with the header's size and blank white pixels, unlike
            // Unity, which decodes interlaced PNGs.
            if (!Png.ReadSize(data, out pw, out ph) && !Jpeg.ReadSize(data, out pw, out ph)) return false;
            w = pw; h = ph; pixels = null;
            return true;
        }

        /// <summary>A real PNG of the pixels: RGBA, or RGB for a format without alpha.</summary>
        public byte[] EncodeToPNG() => Png.Encode(w, h, Pixels, HasAlpha);

        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.pixels = (Color32[])pixels?.Clone();
            return t;
        }
    }

    /// <summary>A render target: it has a size and holds nothing, as nothing is rendered.</summary>
    public class RenderTexture : Texture
    {
        RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            w = width; h = height; this.depth = depth; this.format = format;
        }
        /// <summary>
        /// Setting active only stores the texture here; in Unity it makes that texture the current
        /// render target.
        /// </summary>
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public bool generateMips { get => autoGenerateMips; set => autoGenerateMips = value; }
        public bool isCubemap { get; set; }
        bool created;
        /// <summary>
        /// Release frees nothing here, as no GPU memory is held; in Unity it releases the texture's
        /// hardware resources.
        /// </summary>
        public void Release() => created = false;
    }

    /// <summary>A rectangle of a texture; pivot is in pixels from the rect's bottom-left corner.</summary>
    public class Sprite : Object
    {
        Sprite() : this(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(50, 50), 100) { }
        Sprite(Texture2D texture, Rect rect, Vector2 pivotPixels, float pixelsPerUnit)
        {
            this.texture = texture; this.rect = rect; pivot = pivotPixels; this.pixelsPerUnit = pixelsPerUnit;
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
                                           new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
    }

    /// <summary>A compact PNG codec: 8- and 16-bit grey, RGB, palette, grey+alpha and RGBA images, not interlaced.</summary>
    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] crcTable = MakeCrcTable();

        static uint[] MakeCrcTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        /// <summary>The CRC-32 of PNG and zip (also the engine's Animator.StringToHash).</summary>
        internal static uint Crc32(byte[] data, int start, int count)
        {
            uint c = 0xFFFFFFFF;
            for (int i = start; i < start + count; i++) c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            return ~c;
        }

        static uint BE(byte[] b, int i) => (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

        static bool HasSignature(byte[] b) => b.Length >= 33 && b.AsSpan(0, 8).SequenceEqual(Signature);

        public static bool ReadSize(byte[] b, out int w, out int h)
        {
            bool ok = HasSignature(b);
            w = ok ? (int)BE(b, 16) : 0; h = ok ? (int)BE(b, 20) : 0;
            return ok;
        }

        public static byte[] Encode(int w, int h, Color32[] px, bool alpha)
        {
            int bpp = alpha ? 4 : 3;
            var raw = new byte[h * (1 + w * bpp)];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    var c = px[y * w + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b;
                    if (alpha) raw[o++] = c.a;
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);

            var png = new MemoryStream();
            png.Write(Signature);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
            ihdr.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 });
            WriteChunk(png, "IHDR", ihdr.ToArray());
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            WriteBE(s, (uint)data.Length);
            s.Write(body);
            WriteBE(s, Crc32(body, 0, body.Length));
        }

        public static bool Decode(byte[] b, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            if (!HasSignature(b)) return false;
            int depth = 0, type = 0, interlace = 0;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= b.Length;)
            {
                int len = (int)BE(b, p);
                string t = System.Text.Encoding.ASCII.GetString(b, p + 4, 4);
                int d = p + 8;
                if (len < 0 || d + len > b.Length) return false;
                if (t == "IHDR") { w = (int)BE(b, d); h = (int)BE(b, d + 4); depth = b[d + 8]; type = b[d + 9]; interlace = b[d + 12]; }
                else if (t == "PLTE") palette = b.AsSpan(d, len).ToArray();
                else if (t == "tRNS") trns = b.AsSpan(d, len).ToArray();
                else if (t == "IDAT") idat.Write(b, d, len);
                else if (t == "IEND") break;
                p = d + len + 4;
            }
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (w <= 0 || h <= 0 || channels == 0 || interlace != 0 || (type == 3 && palette == null)) return false;

            int bitsPerPixel = channels * depth, stride = (w * bitsPerPixel + 7) / 8, step = Math.Max(1, bitsPerPixel / 8);
            var data = new byte[h * (stride + 1)];
            try
            {
                idat.Position = 0;
                using var zs = new ZLibStream(idat, CompressionMode.Decompress);
                int read = 0, n;
                while (read < data.Length && (n = zs.Read(data, read, data.Length - read)) > 0) read += n;
                if (read < data.Length) return false;
            }
            catch (InvalidDataException) { return false; }

            var prev = new byte[stride];
            var row = new byte[stride];
            px = new Color32[w * h];
            int max = (1 << Math.Min(depth, 8)) - 1;
            for (int y = 0; y < h; y++)
            {
                int f = data[y * (stride + 1)];
                Array.Copy(data, y * (stride + 1) + 1, row, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= step ? row[i - step] : 0, up = prev[i], c = i >= step ? prev[i - step] : 0;
                    int pred = f switch { 1 => a, 2 => up, 3 => (a + up) / 2, 4 => Paeth(a, up, c), _ => 0 };
                    row[i] = (byte)(row[i] + pred);
                }
                int Sample(int k) => depth == 16 ? row[k * 2] : depth == 8 ? row[k] : (row[k * depth / 8] >> (8 - depth - k * depth % 8)) & max;
                byte Scale(int v) => (byte)(depth >= 8 ? v : v * 255 / max);
                for (int x = 0; x < w; x++)
                {
                    int s = x * channels;
                    Color32 col;
                    switch (type)
                    {
                        case 0: { byte g = Scale(Sample(s)); col = new Color32(g, g, g, 255); break; }
                        case 2: col = new Color32((byte)Sample(s), (byte)Sample(s + 1), (byte)Sample(s + 2), 255); break;
                        case 3:
                            {
                                int i = Sample(s);
                                col = 3 * i + 2 < palette.Length
                                    ? new Color32(palette[3 * i], palette[3 * i + 1], palette[3 * i + 2], trns != null && i < trns.Length ? trns[i] : (byte)255)
                                    : new Color32(0, 0, 0, 255);
                                break;
                            }
                        case 4: { byte g = (byte)Sample(s); col = new Color32(g, g, g, (byte)Sample(s + 1)); break; }
                        default: col = new Color32((byte)Sample(s), (byte)Sample(s + 1), (byte)Sample(s + 2), (byte)Sample(s + 3)); break;
                    }
                    px[(h - 1 - y) * w + x] = col;
                }
                (prev, row) = (row, prev);
            }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }

    /// <summary>Reads a JPEG's size from its start-of-frame marker (its pixels are not decoded).</summary>
    internal static class Jpeg
    {
        public static bool ReadSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            for (int p = 2; p + 9 < b.Length;)
            {
                if (b[p] != 0xFF) { p++; continue; }
                int m = b[p + 1], len = b[p + 2] << 8 | b[p + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = b[p + 5] << 8 | b[p + 6]; w = b[p + 7] << 8 | b[p + 8];
                    return w > 0 && h > 0;
                }
                p += 2 + (m == 0xD8 || (m >= 0xD0 && m <= 0xD7) || m == 0x01 ? 0 : len);
            }
            return false;
        }
    }
}

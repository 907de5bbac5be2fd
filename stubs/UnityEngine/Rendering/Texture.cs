// Engine stand-in: textures keep their size and pixels; nothing is uploaded or drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        /// <summary>Width and height a blank texture asset (loaded without a file behind it) reports.</summary>
        public const int BlankSize = 64;

        internal int mWidth = BlankSize;
        internal int mHeight = BlankSize;

        protected Texture() { }

        public int width { get { return mWidth; } }
        public int height { get { return mHeight; } }
    }

    public class Texture2D : Texture
    {
        /// <summary>The pixels, rows from the bottom; shared with a copy made by Instantiate until either side touches them.</summary>
        sealed class Pixels
        {
            public Texture2D Owner;
            public Color[] Data;
        }

        Pixels mPixels;
        TextureFormat mFormat = TextureFormat.RGBA32;

        /// <summary>A blank texture asset.</summary>
        internal Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipChain argument is ignored here and no mip levels are kept, unlike Unity, where it
        /// decides whether the texture gets a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture size cannot be negative.");
            mWidth = width;
            mHeight = height;
            mFormat = format;
            name = "";
        }

        public TextureFormat format { get { return mFormat; } }

        /// <summary>Number of times Apply was called (the stand-in has nothing to upload).</summary>
        public int ApplyCount { get; private set; }

        Color[] Data
        {
            get
            {
                if (mPixels == null)
                {
                    mPixels = new Pixels { Owner = this, Data = new Color[mWidth * mHeight] };
                }
                else if (!ReferenceEquals(mPixels.Owner, this))
                {
                    mPixels = new Pixels { Owner = this, Data = (Color[])mPixels.Data.Clone() };
                }
                return mPixels.Data;
            }
        }

        /// <summary>The pixel at (x, y) from the bottom-left; coordinates outside the texture are clamped to its edge.</summary>
        public Color GetPixel(int x, int y)
        {
            if (mWidth == 0 || mHeight == 0) return Color.clear;
            x = x < 0 ? 0 : (x >= mWidth ? mWidth - 1 : x);
            y = y < 0 ? 0 : (y >= mHeight ? mHeight - 1 : y);
            return Data[y * mWidth + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= mWidth || y >= mHeight) return;
            Data[y * mWidth + x] = color;
        }

        public Color[] GetPixels() { return (Color[])Data.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] data = Data;
            Color[] result = new Color[Math.Max(0, blockWidth) * Math.Max(0, blockHeight)];
            for (int row = 0; row < blockHeight; row++)
                for (int col = 0; col < blockWidth; col++)
                {
                    int tx = x + col, ty = y + row;
                    if (tx >= 0 && ty >= 0 && tx < mWidth && ty < mHeight) result[row * blockWidth + col] = data[ty * mWidth + tx];
                }
            return result;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, mWidth, mHeight, colors); }

        /// <summary>Writes a block of pixels; the part of the block outside the texture, or past the end of the array, is left out.</summary>
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            Color[] data = Data;
            for (int row = 0; row < blockHeight; row++)
                for (int col = 0; col < blockWidth; col++)
                {
                    int src = row * blockWidth + col;
                    if (src >= colors.Length) return;
                    int tx = x + col, ty = y + row;
                    if (tx >= 0 && ty >= 0 && tx < mWidth && ty < mHeight) data[ty * mWidth + tx] = colors[src];
                }
        }

        public void Apply() { ApplyCount++; }

        /// <summary>Reads from the screen; with nothing drawn, the screen is the main camera's background colour.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Camera cam = Camera.main;
            Color fill = cam != null ? cam.backgroundColor : Color.black;
            // Only the size of source is used and its x and y are ignored, unlike Unity, which
            // reads the pixels at that position of the screen or the active render texture.
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    SetPixel(destX + x, destY + y, fill);
        }

        /// <summary>A PNG file of the pixels (8-bit RGBA, not filtered, deflated).</summary>
        public byte[] EncodeToPNG()
        {
            Color[] data = Data;
            int w = mWidth, h = mHeight;
            // The file is always 8-bit RGBA, whatever the texture's format, unlike Unity, which
            // leaves out the alpha channel for formats that have none, such as RGB24.
            byte[] raw = new byte[h * (1 + w * 4)];
            int i = 0;
            for (int row = h - 1; row >= 0; row--)
            {
                raw[i++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color c = data[row * w + x];
                    raw[i++] = ToByte(c.r);
                    raw[i++] = ToByte(c.g);
                    raw[i++] = ToByte(c.b);
                    raw[i++] = ToByte(c.a);
                }
            }
            byte[] compressed;
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
                compressed = ms.ToArray();
            }
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                byte[] header = new byte[13];
                WriteBE(header, 0, (uint)w);
                WriteBE(header, 4, (uint)h);
                header[8] = 8;  // bit depth
                header[9] = 6;  // colour type: RGBA
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static byte ToByte(float v)
        {
            if (v <= 0f || float.IsNaN(v)) return 0;
            if (v >= 1f) return 255;
            return (byte)(v * 255f + 0.5f);
        }

        static void WriteBE(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteBE(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = StandInCrc32.Update(StandInCrc32.Update(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteBE(crcBytes, 0, crc);
            s.Write(crcBytes, 0, 4);
        }
    }

    /// <summary>The render target a camera may draw into; here only its size is kept.</summary>
    public class RenderTexture : Texture
    {
        internal RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            mWidth = width;
            mHeight = height;
            this.depth = depth;
            name = "";
        }

        public int depth { get; set; }
    }

    /// <summary>CRC-32 (the one PNG and zip use), also behind Animator.StringToHash.</summary>
    static class StandInCrc32
    {
        static readonly uint[] sTable = BuildTable();

        static uint[] BuildTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        public static uint Update(uint crc, byte[] data)
        {
            for (int i = 0; i < data.Length; i++) crc = sTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        public static uint Of(string text)
        {
            return Update(0xFFFFFFFFu, System.Text.Encoding.UTF8.GetBytes(text ?? "")) ^ 0xFFFFFFFFu;
        }
    }
}

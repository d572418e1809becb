// Stand-in for UnityEngine: Texture, Texture2D and RenderTexture. A Texture2D keeps its pixels in memory;
// EncodeToPNG writes a real PNG and LoadImage reads one back (8-bit RGB/RGBA; other images give their size only).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        internal Texture()
        {
        }

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] pixels;

        // A blank asset: 2x2 white.
        internal Texture2D()
            : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(Math.Max(0, width), Math.Max(0, height));
        }

        private void Resize(int w, int h)
        {
            m_Width = w;
            m_Height = h;
            pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color(1f, 1f, 1f, 1f);
            }
        }

        public Color[] GetPixels(int miplevel)
        {
            return (Color[])pixels.Clone();
        }

        // Rows from the bottom, as in Unity.
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    block[row * blockWidth + col] = pixels[Index(x + col, y + row)];
                }
            }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    pixels[Index(x + col, y + row)] = colors[row * blockWidth + col];
                }
            }
        }

        private int Index(int x, int y)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
            {
                throw new ArgumentException("Texture2D pixel (" + x + ", " + y + ") is outside " + m_Width + "x" + m_Height);
            }
            return y * m_Width + x;
        }

        // Nothing is ever rendered: the pixels read from the screen are black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int row = 0; row < (int)source.height; row++)
            {
                for (int col = 0; col < (int)source.width; col++)
                {
                    int x = destX + col;
                    int y = destY + row;
                    if (x < m_Width && y < m_Height)
                    {
                        pixels[y * m_Width + x] = new Color(0f, 0f, 0f, 1f);
                    }
                }
            }
        }

        public void Apply()
        {
        }

        // Packs the textures side by side in one row, resizing this one to hold them; the rects are their UV areas.
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            int w = 0, h = 0;
            foreach (Texture2D texture in textures)
            {
                w += texture.width + padding;
                h = Math.Max(h, texture.height);
            }
            Resize(Math.Max(1, w - padding), Math.Max(1, h));

            Rect[] rects = new Rect[textures.Length];
            int x = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D texture = textures[i];
                SetPixels(x, 0, texture.width, texture.height, texture.pixels);
                rects[i] = new Rect((float)x / m_Width, 0f, (float)texture.width / m_Width, (float)texture.height / m_Height);
                x += texture.width + padding;
            }
            return rects;
        }

        public byte[] EncodeToPNG()
        {
            return Png.Encode(m_Width, m_Height, pixels);
        }

        // There is no JPEG encoder here: the image is written as PNG, which LoadImage reads as Unity does either.
        public byte[] EncodeToJPG()
        {
            return EncodeToPNG();
        }

        public bool LoadImage(byte[] data)
        {
            int w, h;
            Color[] decoded;
            if (data == null || !Png.TryDecode(data, out w, out h, out decoded))
            {
                return false;
            }
            Resize(w, h);
            if (decoded != null)
            {
                pixels = decoded;
            }
            return true;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }

        public RenderTextureFormat format { get; set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    // PNG: 8-bit RGBA written without filters; 8-bit RGB/RGBA (any filter, not interlaced) read.
    internal static class Png
    {
        private static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static byte[] Encode(int width, int height, Color[] pixels)
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int p = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[p++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw[p++] = c.r;
                    raw[p++] = c.g;
                    raw[p++] = c.b;
                    raw[p++] = c.a;
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(signature, 0, signature.Length);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", Zlib(raw));
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data.Length < 33)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (data[i] != signature[i])
                {
                    return false;
                }
            }
            width = ReadInt(data, 16);
            height = ReadInt(data, 20);
            int depth = data[24], colorType = data[25], interlace = data[28];
            MemoryStream idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int length = ReadInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IDAT")
                {
                    idat.Write(data, pos + 8, length);
                }
                pos += 12 + length;
            }
            int channels = colorType == 6 ? 4 : colorType == 2 ? 3 : 0;
            if (depth != 8 || channels == 0 || interlace != 0 || idat.Length < 2)
            {
                return true;
            }
            byte[] raw;
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(idat.ToArray(), 2, (int)idat.Length - 2), CompressionMode.Decompress))
            {
                MemoryStream output = new MemoryStream();
                inflate.CopyTo(output);
                raw = output.ToArray();
            }
            int stride = width * channels;
            if (raw.Length < height * (stride + 1))
            {
                return true;
            }
            byte[] previous = new byte[stride];
            byte[] line = new byte[stride];
            pixels = new Color[width * height];
            for (int row = 0; row < height; row++)
            {
                int filter = raw[row * (stride + 1)];
                Array.Copy(raw, row * (stride + 1) + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= channels ? line[i - channels] : 0;
                    int up = previous[i];
                    int upLeft = i >= channels ? previous[i - channels] : 0;
                    int add = filter == 1 ? left : filter == 2 ? up : filter == 3 ? (left + up) / 2 : filter == 4 ? Paeth(left, up, upLeft) : 0;
                    line[i] = (byte)(line[i] + add);
                }
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    int o = x * channels;
                    pixels[y * width + x] = new Color32(line[o], line[o + 1], line[o + 2], channels == 4 ? line[o + 3] : (byte)255);
                }
                byte[] swap = previous;
                previous = line;
                line = swap;
            }
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static byte[] Zlib(byte[] raw)
        {
            MemoryStream output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(raw, 0, raw.Length);
            }
            uint a = 1, b = 0;
            foreach (byte value in raw)
            {
                a = (a + value) % 65521;
                b = (b + a) % 65521;
            }
            byte[] adler = new byte[4];
            WriteInt(adler, 0, (int)((b << 16) | a));
            output.Write(adler, 0, 4);
            return output.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteInt(length, 0, data.Length);
            stream.Write(length, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            stream.Write(typeAndData, 0, typeAndData.Length);
            byte[] crc = new byte[4];
            WriteInt(crc, 0, (int)Crc(typeAndData));
            stream.Write(crc, 0, 4);
        }

        private static uint Crc(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte value in data)
            {
                crc ^= value;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc ^ 0xFFFFFFFF;
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static int ReadInt(byte[] buffer, int offset)
        {
            return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
        }
    }
}

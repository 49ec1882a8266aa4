// Stands in for Unity's asset types: TextAsset (a file's bytes and text), Texture, Texture2D (blank
// pixels; EncodeToPNG writes a real PNG of them), RenderTexture (temporary pool bookkeeping only),
// Sprite, Material and Shader. Nothing is drawn or read from the GPU: ReadPixels leaves the pixels blank.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;

        public virtual int height { get; set; } = 1;

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        private Texture2D()
        {
        }

        /// <summary>
        /// format and mipmap are ignored, and EncodeToPNG always writes 8-bit RGB whatever format
        /// was asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        // Black RGB pixels: a PNG signature, IHDR, one zlib IDAT and IEND.
        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 3 + 1) * height];
            var zlib = new MemoryStream();
            using (var z = new ZLibStream(zlib, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width,
                (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 2, 0, 0, 0 });
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteInt(png, (uint)data.Length);
            png.Write(typeAndData, 0, typeAndData.Length);
            WriteInt(png, ~crc);
        }

        private static void WriteInt(Stream s, uint value)
        {
            s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTextureFormat format { get; set; }

        /// <summary>
        /// Always a new texture, and depthBuffer is ignored; Unity hands back a released temporary
        /// of the same size and format when it has one.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture { width = width, height = height, format = format };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            Object.Destroy(temp);
        }
    }

    // A placeholder from Resources is 100 x 100 pixels at 100 pixels per unit.
    public class Sprite : Object
    {
        public Rect rect { get; private set; } = new Rect(0f, 0f, 100f, 100f);
        public Texture2D texture { get; private set; }

        public Bounds bounds
        {
            // Centred on the origin whatever pivot was passed to Create; Unity offsets a sprite's
            // bounds by its pivot.
            get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = "", texture = texture };
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
        }

        public void SetVector(string name, Vector4 value)
        {
        }
    }
}

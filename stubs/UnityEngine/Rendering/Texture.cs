// Stands in for Unity's Texture, Texture2D and TextureFormat. A texture keeps only its size:
// LoadImage reads the width and height from a PNG (IHDR) or JPEG (SOF) header; pixels are
// neither decoded nor drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField]
        protected int m_Width;
        [SerializeField]
        protected int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
            : this(width, height)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height)
        {
        }

        /// <summary>
        /// Takes the image size from PNG or JPEG bytes; false (size unchanged) for other data.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ReadPngSize(data, out w, out h) && !ReadJpegSize(data, out w, out h))
            {
                return false;
            }
            m_Width = w;
            m_Height = h;
            return true;
        }

        public void Apply()
        {
        }

        private static bool ReadPngSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G'
                || data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R')
            {
                return false;
            }
            w = ReadBigEndian(data, 16, 4);
            h = ReadBigEndian(data, 20, 4);
            return true;
        }

        private static bool ReadJpegSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int pos = 2;
            while (pos + 9 < data.Length && data[pos] == 0xFF)
            {
                int marker = data[pos + 1];
                int length = ReadBigEndian(data, pos + 2, 2);
                // Start-of-frame markers (C0-CF except C4, C8, CC) carry the height and width.
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = ReadBigEndian(data, pos + 5, 2);
                    w = ReadBigEndian(data, pos + 7, 2);
                    return true;
                }
                pos += 2 + length;
            }
            return false;
        }

        private static int ReadBigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }
}

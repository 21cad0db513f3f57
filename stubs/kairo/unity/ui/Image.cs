// Stand-in for the framework's Image: a blank placeholder of the asked size whose pixels are a
// real ARGB int buffer (get/set, bilinear sampling, resize). Nothing is ever decoded: Load takes
// the size from a PNG header when there is one.
using System;

namespace kairo.unity.ui
{
    /// <summary>
    /// Pixel reads clamp coordinates to the nearest edge pixel through Index, so bilinear sampling
    /// at the last row or column repeats that pixel, while SetPixel, and so SetPixels, drops writes
    /// outside the image. Colors convert to and from the packed ARGB ints with each channel clamped
    /// to 0..1 and rounded to 0..255. Dispose leaves a blank buffer of the same size and clears the
    /// use count, and Use and Unuse only count, never going below zero.
    /// </summary>
    public class Image
    {
        public enum Format
        {
            NONE = -1,
            ARGB = 0,
            ARGB8888 = 0,
            ARGB_8888 = 0,
            ARGB_DIRECT8888 = 1,
            ARGB8888_OPAQUE = 2,
            FORMAT_RGBA4444 = 4,
        }

        public enum Filter
        {
            NONE = -1,
            DEFAULT = 0,
            POINT = 1,
            Nearest = 1,
            FILTER_NEAREST = 1,
        }

        private const int PLACEHOLDER_SIZE = 16;

        private int width_;
        private int height_;
        private int[] pixels_;
        private Format format_;
        private Filter filter_;
        private int transparentColor_;
        private bool transparentEnabled_;
        private int useCount_;

        private Image(int width, int height, Format format, Filter filter)
        {
            width_ = Math.Max(width, 1);
            height_ = Math.Max(height, 1);
            pixels_ = new int[width_ * height_];
            format_ = format;
            filter_ = filter;
        }

        public static Image CreateImage(int width, int height, Format format)
        {
            return new Image(width, height, format, Filter.DEFAULT);
        }

        public static Image CreateImage(int width, int height, Format format, Filter filter)
        {
            return new Image(width, height, format, filter);
        }

        // The image data is not decoded; a PNG header gives the placeholder its size.
        public static Image Load(byte[] data, Format format, Filter filter)
        {
            int width = PLACEHOLDER_SIZE, height = PLACEHOLDER_SIZE;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P'
                && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return new Image(width, height, format, filter);
        }

        // Optimisation data for the loaded image; the placeholder has nothing to apply it to.
        public void LoadOptimize(byte[] data, object option)
        {
        }

        public int GetWidth()
        {
            return width_;
        }

        public int GetHeight()
        {
            return height_;
        }

        public Graphics GetGraphics()
        {
            return new Graphics(this);
        }

        public void Dispose()
        {
            pixels_ = new int[width_ * height_];
            useCount_ = 0;
        }

        public void Use()
        {
            useCount_++;
        }

        public void Unuse()
        {
            if (useCount_ > 0) useCount_--;
        }

        public void SetTransparentColor(int color)
        {
            transparentColor_ = color;
        }

        public void SetTransparentEnabled()
        {
            transparentEnabled_ = true;
        }

        public int GetRGBPixel(int x, int y)
        {
            return pixels_[Index(x, y)];
        }

        public UnityEngine.Color GetPixel(int x, int y)
        {
            return ToColor(pixels_[Index(x, y)]);
        }

        public void SetPixel(int x, int y, UnityEngine.Color color)
        {
            if (x < 0 || y < 0 || x >= width_ || y >= height_) return;
            pixels_[y * width_ + x] = ToArgb(color);
        }

        // Samples at pixel coordinates, blending the four nearest pixels.
        public UnityEngine.Color GetPixelBilinear(float x, float y)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            UnityEngine.Color c00 = GetPixel(x0, y0), c10 = GetPixel(x0 + 1, y0);
            UnityEngine.Color c01 = GetPixel(x0, y0 + 1), c11 = GetPixel(x0 + 1, y0 + 1);
            UnityEngine.Color top = c00 * (1 - fx) + c10 * fx;
            UnityEngine.Color bottom = c01 * (1 - fx) + c11 * fx;
            return top * (1 - fy) + bottom * fy;
        }

        // Row by row, top row first, starting at offset in the result.
        public UnityEngine.Color[] GetPixels(int x, int y, int width, int height, UnityEngine.Color[] dst, int offset)
        {
            if (dst == null) dst = new UnityEngine.Color[offset + width * height];
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    dst[offset + row * width + col] = GetPixel(x + col, y + row);
                }
            }
            return dst;
        }

        public void SetPixels(int x, int y, int width, int height, UnityEngine.Color[] src, int offset)
        {
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    SetPixel(x + col, y + row, src[offset + row * width + col]);
                }
            }
        }

        // Nearest-neighbour rescale of the pixels to the new size.
        public void Resize(int width, int height)
        {
            width = Math.Max(width, 1);
            height = Math.Max(height, 1);
            int[] resized = new int[width * height];
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    resized[row * width + col] = pixels_[(row * height_ / height) * width_ + col * width_ / width];
                }
            }
            width_ = width;
            height_ = height;
            pixels_ = resized;
        }

        internal void Fill(int argb)
        {
            for (int i = 0; i < pixels_.Length; i++) pixels_[i] = argb;
        }

        private int Index(int x, int y)
        {
            x = Math.Min(Math.Max(x, 0), width_ - 1);
            y = Math.Min(Math.Max(y, 0), height_ - 1);
            return y * width_ + x;
        }

        private static UnityEngine.Color ToColor(int argb)
        {
            return new UnityEngine.Color(((argb >> 16) & 0xff) / 255f, ((argb >> 8) & 0xff) / 255f,
                (argb & 0xff) / 255f, ((argb >> 24) & 0xff) / 255f);
        }

        private static int ToArgb(UnityEngine.Color c)
        {
            return (Channel(c.a) << 24) | (Channel(c.r) << 16) | (Channel(c.g) << 8) | Channel(c.b);
        }

        private static int Channel(float v)
        {
            return (int)Math.Round(Math.Min(Math.Max(v, 0f), 1f) * 255f);
        }
    }
}

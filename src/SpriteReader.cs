using System.Drawing;

namespace LegendOfFaerghailViewer
{
    /// <summary>
    /// Turns bitplane data into a Bitmap through a palette.
    /// </summary>
    public static class SpriteReader
    {
        // Planar: the planes one after another, each height rows of width / 8 bytes, the leftmost
        // pixel in the high bit; plane k gives bit k of the colour index.
        public enum ModesEnum { Planar }

        // Opaque: every pixel is drawn in its palette colour.
        public enum MasksEnum { Opaque }

        public static Bitmap CreateBitmap(byte[] buffer, int offset, int width, int height, int nbPlanes, ModesEnum mode, int transparentColor, Palette palette, int paletteOffset, MasksEnum mask)
        {
            Bitmap bitmap = new Bitmap(width, height);
            int bytesPerRow = width / 8;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int colorIndex = 0;
                    for (int plane = 0; plane < nbPlanes; plane++)
                    {
                        int value = buffer[offset + plane * bytesPerRow * height + y * bytesPerRow + x / 8];
                        colorIndex |= (value >> (7 - x % 8) & 1) << plane;
                    }
                    bitmap.SetPixel(x, y, palette._colors[paletteOffset + colorIndex]);
                }
            }
            return bitmap;
        }
    }
}

using System.Drawing;

namespace LegendOfFaerghailViewer
{
    public static class BitmapExtension
    {
        // The region as a new Bitmap.
        public static Bitmap ExtractBitmap(this Bitmap bitmap, int x, int y, int width, int height)
        {
            return bitmap.Clone(new Rectangle(x, y, width, height), bitmap.PixelFormat);
        }

        // Compares content: the same size and the same colour at every pixel.
        public static bool IsSame(this Bitmap bitmap, Bitmap other)
        {
            if (bitmap.Width != other.Width || bitmap.Height != other.Height)
                return false;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (bitmap.GetPixel(x, y).ToArgb() != other.GetPixel(x, y).ToArgb())
                        return false;
            return true;
        }
    }
}

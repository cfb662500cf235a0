using System.Drawing;
using System.Drawing.Drawing2D;

namespace LegendOfFaerghailViewer
{
    public static class GraphicsExtension
    {
        // Draws the image at (x, y) scaled by zoom, each source pixel a zoom x zoom square.
        public static void DrawImage(this Graphics graphics, Image image, int x, int y, int zoom)
        {
            graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            graphics.PixelOffsetMode = PixelOffsetMode.Half;
            graphics.DrawImage(image, new Rectangle(x, y, image.Width * zoom, image.Height * zoom));
        }
    }
}

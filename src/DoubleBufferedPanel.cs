/*
 * A Panel whose constructor turns on double-buffered, user-drawn painting, done entirely in
 * WM_PAINT, and a full repaint on every resize.
 */
using System.Windows.Forms;

namespace LegendOfFaerghailViewer
{
    public class DoubleBufferedPanel : Panel
    {
        public DoubleBufferedPanel()
        {
            this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.UpdateStyles();
        }
    }
}

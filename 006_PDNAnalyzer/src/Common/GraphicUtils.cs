using System;
using System.Drawing;

namespace PDNAnalyzer.Common
{
    /// <summary>
    /// Drawing helpers: anchor points of rectangles and packed colours.
    /// </summary>
    static class GraphicUtils
    {
        /// <summary>
        /// The point of the rectangle named by one RectPoint flag, e.g. TopCenter is the middle of
        /// the top edge.
        /// </summary>
        public static Point GetRectPoint(Rectangle rect, RectPoint rectPoint)
        {
            int row = (int)rectPoint >= 0x100 ? 2 : (int)rectPoint >= 0x10 ? 1 : 0;
            int column = ((int)rectPoint >> (4 * row)) == 4 ? 2 : ((int)rectPoint >> (4 * row)) - 1;
            return new Point(rect.Left + rect.Width * column / 2, rect.Top + rect.Height * row / 2);
        }

        /// <summary>
        /// Packs red, green and blue in 0..1 as an opaque ARGB colour.
        /// </summary>
        public static uint ToUIntColor(float r, float g, float b)
        {
            return 0xFF000000u | ((uint)Math.Round(r * 255) << 16) | ((uint)Math.Round(g * 255) << 8) | (uint)Math.Round(b * 255);
        }
    }
}

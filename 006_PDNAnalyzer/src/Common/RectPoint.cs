/*
 * Nine rectangle anchor points, each a distinct bit, with one hex digit per row.
 */
namespace PDNAnalyzer.Common
{
    internal enum RectPoint
    {
        TopLeft = 0x1,
        TopCenter = 0x2,
        TopRight = 0x4,
        MiddleLeft = 0x10,
        MiddleCenter = 0x20,
        MiddleRight = 0x40,
        BottomLeft = 0x100,
        BottomCenter = 0x200,
        BottomRight = 0x400
    }
}

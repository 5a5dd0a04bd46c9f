/*
 * Result view with position, size and visibility, flags for enabling the result and passing
 * criteria, and an image refresh.
 */
using System.Drawing;

namespace PDNAnalyzer.Interfaces.View
{
    public interface IResultView
    {
        Point Location { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        bool EnableResult { get; set; }

        bool IsPassCriteria { get; set; }

        bool Visible { get; set; }

        void UpdateImage();
    }
}

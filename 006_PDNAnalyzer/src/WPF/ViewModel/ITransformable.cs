/*
 * Implemented by view models that apply a given WPF Transform to themselves.
 */
using System.Windows.Media;

namespace PDNAnalyzer.WPF.ViewModel
{
    public interface ITransformable
    {
        void ApplyTransform(Transform transform);
    }
}

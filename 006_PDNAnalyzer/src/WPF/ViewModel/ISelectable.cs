/*
 * Exposes a read-write Selected flag for items that can be selected.
 */
namespace PDNAnalyzer.WPF.ViewModel
{
    public interface ISelectable
    {
        bool Selected { get; set; }
    }
}

/*
 * Result view that adds the resulting voltage as text.
 */
namespace PDNAnalyzer.Interfaces.View
{
    public interface ILoadResultView : IResultView
    {
        string ResultVoltageText { get; set; }
    }
}

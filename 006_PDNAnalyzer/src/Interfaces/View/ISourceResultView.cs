/*
 * Source result view adding total, power-pin and ground-pin current texts to a result view, each
 * text with its own pass flag.
 */
namespace PDNAnalyzer.Interfaces.View
{
    public interface ISourceResultView : IResultView
    {
        string ResultCurrentText { get; set; }

        string ResultPwrPinCurrentText { get; set; }

        string ResultGndPinCurrentText { get; set; }

        bool IsPassCurrentCriteria { get; set; }

        bool IsPassPwrPinCurrentCriteria { get; set; }

        bool IsPassGndPinCurrentCriteria { get; set; }
    }
}

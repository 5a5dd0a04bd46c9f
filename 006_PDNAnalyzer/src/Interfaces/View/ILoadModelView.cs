/*
 * Load pin model view with a passive flag plus resistance, current and minimum-voltage texts.
 */
using PDNAnalyzer.Common;

namespace PDNAnalyzer.Interfaces.View
{
    public interface ILoadModelView : IPinModelView
    {
        bool IsPassive { get; set; }

        string ResistanceText { get; set; }

        string CurrentText { get; set; }

        string MinVoltageText { get; set; }
    }
}

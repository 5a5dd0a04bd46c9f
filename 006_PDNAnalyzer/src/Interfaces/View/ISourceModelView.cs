/*
 * Source pin model view adding texts for voltage, resistance, and the total, power-pin and
 * ground-pin current maximums.
 */
using PDNAnalyzer.Common;

namespace PDNAnalyzer.Interfaces.View
{
    public interface ISourceModelView : IPinModelView
    {
        string VoltageText { get; set; }

        string ResistanceText { get; set; }

        string MaxCurrentText { get; set; }

        string MaxPwrPinCurrentText { get; set; }

        string MaxGndPinCurrentText { get; set; }
    }
}

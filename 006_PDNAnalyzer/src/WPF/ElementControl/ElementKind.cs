/*
 * Kinds of circuit element an element control can stand for; Battery is the default.
 */
namespace PDNAnalyzer.WPF.ElementControl
{
    public enum ElementKind
    {
        Battery,

        Resister,

        Vrm,

        Diode,

        CurrentSink,
    }
}

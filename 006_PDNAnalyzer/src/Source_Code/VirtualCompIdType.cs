/*
 * Kinds a VirtualCompId can be tagged with, plus Unknown; Source is the default.
 */
namespace PDNAnalyzer.Source_Code
{
    public enum VirtualCompIdType
    {
        Source,
        Current,
        Resistor,
        Vrm,
        Unknown,
    }
}

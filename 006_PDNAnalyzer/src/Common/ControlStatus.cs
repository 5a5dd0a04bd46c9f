/*
 * Status values for views' CurrentStatus; Undefined is the default (zero).
 */
namespace PDNAnalyzer.Common
{
    public enum ControlStatus
    {
        Undefined,
        Disabled,
        Defined,
    }
}

/*
 * Quantity kinds, from voltage to length, that set parameter values apart in the WPF converters.
 */
namespace PDNAnalyzer.WPF.Converters
{
    enum ParameterValueType
    {
        Voltage,
        Current,
        Resistance,
        Power,
        Temperature,
        Percent,
        Length,
    }

}

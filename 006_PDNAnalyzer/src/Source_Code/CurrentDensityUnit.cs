/*
 * Lists three current density units, amperes per square metre, square millimetre or square mil,
 * with fixed values 0 to 2.
 */
namespace PDNAnalyzer.Source_Code
{
    public enum CurrentDensityUnit
    {
        APerM2 = 0,

        APerMM2 = 1,

        APerMil2 = 2
    }
}

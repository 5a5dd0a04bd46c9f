/*
 * Updates component, net and pin objects passed by ref, so an implementation may replace the
 * caller's object.
 */
using PDNA.DataModel;

namespace PDNAnalyzer.Serialization
{
    internal interface IPdnaObjectUpdateService
    {
        void UpdateComponentObject(ref ComponentObject component);
        void UpdateNetObject(ref NetObject netObject);
        void UpdatePinObject(ref PinObject pinObject);
    }
}

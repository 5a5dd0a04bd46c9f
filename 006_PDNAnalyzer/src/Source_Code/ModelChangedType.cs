/*
 * Which model part changed: a net, source, load, conductivity or via wall thickness.
 */
namespace PDNAnalyzer.Source_Code
{
    public enum ModelChangedType
    {
        SourcePowerNet,
        LoadPowerNet,
        GroundNet,
        Source,
        Load,
        Conductivity,
        ViaWallThickness
    }
}

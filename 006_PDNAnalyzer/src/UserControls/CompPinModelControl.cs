/*
 * Defines two enums with explicit values: a model type that is source or load, and a pin select
 * mode that is auto, multi or single.
 */
namespace PDNAnalyzer.UserControls
{
    public enum ModelType
    {
        SourceModel = 0,
        LoadModel = 1
    }

    public enum PinSelectMode
    {
        eAutoSelect = 0,
        eMultiSelect = 1,
        eSingleSelct = 2
    }
}

namespace PDNAnalyzer.Common
{
    class GraphicUtils { }
}

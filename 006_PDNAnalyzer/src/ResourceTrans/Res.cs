namespace PDNAnalyzer.ResourceTrans
{
    public class CopperMaterial { }
}

namespace PDNAnalyzer
{
    enum MarkType { eNormal, eCorrect, eError, eSetup }
}

namespace PDNAnalyzer
{
    /// <summary>
    /// How a result box is framed: normal, passed, failed, or set up.
    /// </summary>
    enum MarkType { eNormal, eCorrect, eError, eSetup }
}

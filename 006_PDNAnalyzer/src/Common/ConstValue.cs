namespace PDNAnalyzer.Common
{
    /// <summary>
    /// Names shared by the module, its panel and the views.
    /// </summary>
    public static class ConstValue
    {
        public const string PDNServerPanelName = "PDNAnalyzerPanel";
        public const string PDNServerPanelCaption = "PDN Analyzer";

        /// <summary>
        /// Part of the file name of the plug-in's own scratch board; documents with it are not
        /// analysed.
        /// </summary>
        public const string DummyFileName = "PDNAnalyzer_Dummy";
    }
}

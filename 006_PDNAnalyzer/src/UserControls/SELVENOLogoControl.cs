namespace PDNAnalyzer.UserControls
{
    /// <summary>
    /// The logo in the result panel: a blank placeholder, its image is missing.
    /// </summary>
    public class SELVENOLogoControl : System.Windows.Forms.UserControl { }
}

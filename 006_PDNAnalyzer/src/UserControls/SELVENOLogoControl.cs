namespace PDNAnalyzer.UserControls
{
    public class SELVENOLogoControl : System.Windows.Forms.UserControl { }
}

namespace PDNAnalyzer.Dialogs
{
    public class SourcePropertyDialog : System.Windows.Forms.Form { }
    public class LoadPropertyDialog : System.Windows.Forms.Form { }
    public class ComponentPropertyDialog : System.Windows.Forms.Form { }
}

namespace PDNAnalyzer.Source_Code
{
    public class BatchItemModel { }
    public class BatchProcessModel { }
    public class BatchProcessPanel : DXP.ServerPanelForm { }
    public class BaseNotifyPropertyChanged { }
}

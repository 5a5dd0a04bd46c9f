// Declared for the build only: issue 6 (batch panel) gives these their behaviour and the panel its
// form.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PDNAnalyzer.Source_Code
{
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            throw new NotImplementedException();
        }
    }

    public class BatchItemModel : BaseNotifyPropertyChanged
    {
        public bool Enabled { get; set; }
        public string ConfigFilePath { get; set; }
        public string ConfigFileName { get { throw new NotImplementedException(); } }
        public SimulatorManager Simulator { get; set; }
        public string MeshFile { get; set; }
        public string CsvFile { get; set; }
        public string ResultString { get; set; }
        public bool ResultFileExisted { get { throw new NotImplementedException(); } }
        public bool IsValidSimulator(ref string message) { throw new NotImplementedException(); }
    }

    public class BatchProcessModel : BaseNotifyPropertyChanged
    {
        public List<BatchItemModel> BatchItemModels { get; } = new List<BatchItemModel>();
        public string ResultFolder { get; set; }
    }

    public class BatchProcessPanel : DXP.ServerPanelForm
    {
        public BatchProcessView ViewModel { get; set; }
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace PDNAnalyzer.Source_Code
{
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Stores the value and raises its change; an equal value raises nothing.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            RaisePropertyChanged(propertyName);
        }
    }

    /// <summary>
    /// One set-up file of a batch, with its own simulator and the result files of its last run.
    /// </summary>
    public class BatchItemModel : BaseNotifyPropertyChanged
    {
        private bool enabled;
        private string configFilePath;
        private SimulatorManager simulator;
        private string meshFile;
        private string csvFile;
        private string resultString;

        public bool Enabled { get { return enabled; } set { SetProperty(ref enabled, value, "Enabled"); } }

        public string ConfigFilePath { get { return configFilePath; } set { SetProperty(ref configFilePath, value, "ConfigFilePath"); } }

        /// <summary>
        /// The set-up file's name without its extension; its results go in a folder of this name.
        /// </summary>
        public string ConfigFileName { get { return Path.GetFileNameWithoutExtension(ConfigFilePath); } }

        public SimulatorManager Simulator { get { return simulator; } set { SetProperty(ref simulator, value, "Simulator"); } }

        public string MeshFile { get { return meshFile; } set { SetProperty(ref meshFile, value, "MeshFile"); } }

        public string CsvFile { get { return csvFile; } set { SetProperty(ref csvFile, value, "CsvFile"); } }

        public string ResultString { get { return resultString; } set { SetProperty(ref resultString, value, "ResultString"); } }

        /// <summary>
        /// True when both the mesh and the CSV result of the last run are on disk.
        /// </summary>
        public bool ResultFileExisted { get { return File.Exists(MeshFile) && File.Exists(CsvFile); } }

        /// <summary>
        /// Whether the set-up can be simulated; when not, message says why.
        /// </summary>
        public bool IsValidSimulator(ref string message)
        {
            if (!Simulator.HasSourceAndLoad())
            {
                message = ConfigFileName + " sets no source or no load.";
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// The batch: its items and the folder their results go in.
    /// </summary>
    public class BatchProcessModel : BaseNotifyPropertyChanged
    {
        private string resultFolder;

        public List<BatchItemModel> BatchItemModels { get; } = new List<BatchItemModel>();

        public string ResultFolder { get { return resultFolder; } set { SetProperty(ref resultFolder, value, "ResultFolder"); } }
    }
}

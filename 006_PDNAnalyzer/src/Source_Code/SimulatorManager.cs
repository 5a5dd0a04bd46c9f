namespace PDNAnalyzer.Source_Code
{
    public class SimulatorManager { }
    public class SimulationProgressChangedEventArgs : System.ComponentModel.ProgressChangedEventArgs { public SimulationProgressChangedEventArgs(int p, object s) : base(p, s) { } }
    public class VirtualCompId { }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace PDNAnalyzer.Source_Code
{
    /// <summary>
    /// The solver's settings as JSON: the exported board, the result files to write, the simulated
    /// nets (by the names the export gave them) and one virtual component per model.
    /// </summary>
    class SolverSettingsGenerator : ISolverSettingsGenerator
    {
        private readonly SimulatorManager simulator;

        public SolverSettingsGenerator(SimulatorManager simulator)
        {
            this.simulator = simulator;
        }

        /// <summary>Sources hold their voltage, loads draw their current, passives are resistors; ids count from 1.</summary>
        public IEnumerable<VirtualCompId> BuildVirtualCompIds()
        {
            return simulator.SolverModels().Select((m, i) => new VirtualCompId
            {
                Id = i + 1,
                Name = simulator.GetCorrectedString(m.VirtualCompName),
                Type = m is Data.PassiveModel ? VirtualCompIdType.Resistor
                    : simulator.SourceCompModels.Contains(m) ? VirtualCompIdType.Source : VirtualCompIdType.Current,
                Value = m is Data.PassiveModel ? m.GetPassiveValue() : simulator.SourceCompModels.Contains(m) ? m.Voltage : m.Current,
                PowerPins = m.SelectedPowerPins.Count,
            }).ToList();
        }

        public void GenerateSettingsFile(string fileName)
        {
            var settings = new
            {
                OdbFile = simulator.OdbFile,
                simulator.CsvFile,
                simulator.MeshFile,
                RefNet = simulator.GetCorrectedString(simulator.RefNet.Name),
                Nets = simulator.PowerNets.Concat(new[] { simulator.RefNet }).Select(n => simulator.GetCorrectedString(n.Name)).ToList(),
                Components = BuildVirtualCompIds(),
            };
            File.WriteAllText(fileName, JsonConvert.SerializeObject(settings, Formatting.Indented));
        }
    }
}

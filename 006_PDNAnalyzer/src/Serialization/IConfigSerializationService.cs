/*
 * Loads a SimulatorManager from a file against a board, or imports a file into an existing
 * simulator, returning success.
 */
using PCB;
using PDNAnalyzer.Source_Code;

namespace PDNAnalyzer.Serialization
{
    internal interface IConfigSerializationService
    {
        SimulatorManager LoadFromFile(string fileName, IPCB_Board board);
        bool ImportConfigFile(SimulatorManager simulator, string fileName);
    }
}

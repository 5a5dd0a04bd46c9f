/*
 * Writes solver settings to a named file and builds a set of virtual component ids.
 */
using System.Collections.Generic;

namespace PDNAnalyzer.Source_Code
{
    interface ISolverSettingsGenerator
    {
        void GenerateSettingsFile(string fileName);
        IEnumerable<VirtualCompId> BuildVirtualCompIds();
    }
}

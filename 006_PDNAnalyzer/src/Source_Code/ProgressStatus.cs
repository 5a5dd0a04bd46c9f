/*
 * Run stages in declaration order: start/finish pairs for ODB, settings and solver, then InProcess
 * and three end states.
 */
namespace PDNAnalyzer.Source_Code
{
    public enum ProgressStatus
    {
        NotStart,
        StartODB,
        FinishODB,
        StartSettings,
        FinishSettings,
        StartSolver,
        FinishSolver,
        InProcess,
        Cancelled,
        EndFailed,
        EndSuccessfullly
    }
}

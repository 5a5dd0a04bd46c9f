/*
 * Wraps the DXP status-bar progress calls: Start sets the phase count, each ProgressStep advances
 * by one, and Finish closes it.
 */
using DXP;

namespace Melnotro.Ansys.Exporter
{
    public static class ProgressReportingService
    {
        public static void Start(string statusBarText, int phaseCount)
        {
            Utils.PercentInit(statusBarText, phaseCount);
        }

        public static void ProgressStep()
        {
            Utils.PercentUpdateByNumber(1);
        }

        public static void Finish()
        {
            Utils.PercentFinish();
        }
    }
}

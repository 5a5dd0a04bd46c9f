/*
 * Receives a timer tick through OnTick, which returns a bool to the caller.
 */
namespace PDNAnalyzer.Data.Common
{
    public interface ISynchronousTimerListener
    {
        bool OnTick();
    }
}

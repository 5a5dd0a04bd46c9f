/*
 * Defines five message classes, implicitly numbered 0 to 4: error, fatal error, warning, hint and
 * info.
 */
namespace PDNAnalyzer.AD
{
    public enum MessageClass
    {
        eMessage_Error,
        eMessage_FatalError,
        eMessage_Warning,
        eMessage_Hint,
        eMessage_Info
    }
}

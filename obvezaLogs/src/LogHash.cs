/*
 * Static flag that makes the log classes tolerate some failures.
 */
namespace obveza.Logs
{
    public static class LogHash
    {
        public static bool IsAIBRecoveryState { get; set; }
    }
}

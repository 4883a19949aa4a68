namespace Tasks.Automation.Common
{
    /// <summary>
    /// Zero means success and every failure is negative, so callers can test the sign alone.
    /// </summary>
    public enum ExitCodes
    {
        Success = 0,
        InvalidInstanceID = -1,
        ExecutionError = -2,
        UnknownError = -3
    }
}

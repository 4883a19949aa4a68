namespace Tasks.Automation.Common
{
    /// <summary>
    /// Enumerations shared by the test-manager records (imported by the TEST_* classes; none defined yet).
    /// </summary>
    public static class Enums
    {
    }
}

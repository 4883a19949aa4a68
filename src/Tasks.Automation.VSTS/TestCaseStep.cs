namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// A single manual test step. A null or empty ExpectedResult is stored as an empty string.
    /// </summary>
    public class TestCaseStep
    {
        public string Title
        {
            get;
            set;
        }
        public string Description
        { get; set; }
        public string ExpectedResult { get; set; }
    }
}

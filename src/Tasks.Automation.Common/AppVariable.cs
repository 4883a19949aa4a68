namespace Tasks.Automation.Common
{
    /// <summary>
    /// Plain string holder; every property starts null and nothing is validated.
    /// </summary>
    public class AppVariable
    {
        public string VariableName { get; set; }
        public string VariableType { get; set; }
        public string VariableValue { get; set; }
        public string Scope { get; set; }
    }
}

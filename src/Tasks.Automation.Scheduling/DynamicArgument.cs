namespace Tasks.Automation.Scheduling
{
    /// <summary>
    /// A named flow argument: carries an input value into a scheduled flow, or one of its output values back out
    /// </summary>
    public class DynamicArgument
    {
        public string ArgumentName { get; set; }

        /// <summary>
        /// Kept as object so a value of any type can pass between flows.
        /// </summary>
        public object ArgumentValue { get; set; }
    }
}

namespace Tasks.Automation.BackendManagement
{
    using System;
    
    public class FlowVariable
    {
        public int VariableID { get; set; }
        /// <summary>
        /// Nullable, so a variable need not belong to a flow.
        /// </summary>
        public Nullable<int> FlowID { get; set; }
        public string VariableName { get; set; }
        public string VariableType { get; set; }
        public string VariableDefaultValue { get; set; }
    
        public virtual Flow Flow { get; set; }
    }
}

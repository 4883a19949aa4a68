namespace Tasks.Automation.BackendManagement
{
    using System;
    using System.Collections.Generic;
    
    public class Flow
    {
        /// <summary>
        /// Collections start empty, never null, so callers can add items without a null check.
        /// </summary>
        public Flow()
        {
            this.FlowAssemblyMappings = new HashSet<FlowAssemblyMapping>();
            this.FlowVariables = new HashSet<FlowVariable>();
        }
    
        public int FlowId { get; set; }
        public string FlowName { get; set; }
        public int VersionId { get; set; }
        public string FlowXaml { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public string FlowImage { get; set; }
    
        public virtual ICollection<FlowAssemblyMapping> FlowAssemblyMappings { get; set; }
        /// <summary>
        /// Inside this namespace, Version means this project's Version class, not System.Version.
        /// </summary>
        public virtual Version Version { get; set; }
        public virtual ICollection<FlowVariable> FlowVariables { get; set; }
    }
}

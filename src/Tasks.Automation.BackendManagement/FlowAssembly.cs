namespace Tasks.Automation.BackendManagement
{
    using System;
    using System.Collections.Generic;
    
    public class FlowAssembly
    {
        /// <summary>
        /// The set starts empty and compares mappings by reference, so two objects with equal ids
        /// are both kept.
        /// </summary>
        public FlowAssembly()
        {
            this.FlowAssemblyMappings = new HashSet<FlowAssemblyMapping>();
        }
    
        public int FlowAssemblyId { get; set; }
        public string FlowAssemblyName { get; set; }
        public string FlowAssemblyBinary { get; set; }
        public System.DateTime LastUpdateDate { get; set; }
    
        public virtual ICollection<FlowAssemblyMapping> FlowAssemblyMappings { get; set; }
    }
}

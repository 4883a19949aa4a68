namespace Tasks.Automation.BackendManagement
{
    /// <summary>
    /// Joins one Flow to one FlowAssembly, giving a many-to-many link.
    /// </summary>
    public class FlowAssemblyMapping
    {
        public int FlowAssemblyMappingId { get; set; }
        public int FlowId { get; set; }
        public int FlowAssemblyId { get; set; }
    
        public virtual FlowAssembly FlowAssembly { get; set; }
        public virtual Flow Flow { get; set; }
    }
}

namespace Tasks.Automation.BackendManagement
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Named like System.Version; code in this namespace resolves Version to this class.
    /// </summary>
    public class Version
    {
        public Version()
        {
            this.Flows = new HashSet<Flow>();
        }
    
        public int VersionId { get; set; }
        public string VersionName { get; set; }
        public int ProjectId { get; set; }
    
        public virtual ICollection<Flow> Flows { get; set; }
        public virtual Project Project { get; set; }
    }
}

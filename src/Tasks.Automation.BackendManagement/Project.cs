namespace Tasks.Automation.BackendManagement
{
    using System;
    using System.Collections.Generic;
    
    public class Project
    {
        /// <summary>
        /// Versions starts as an empty, non-null set, so versions can be added directly.
        /// </summary>
        public Project()
        {
            this.Versions = new HashSet<Version>();
        }
    
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
    
        public virtual ICollection<Version> Versions { get; set; }
    }
}

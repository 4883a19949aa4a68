namespace Tasks.Automation.BackendManagement
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    /// <summary>
    /// Model and mappings come from the "Entities" connection string, not from code.
    /// </summary>
    public class Entities : DbContext
    {
        public Entities()
            : base("name=Entities")
        {
        }

        public Entities(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Thrown if EF tries to build the model by Code First, which happens when the
            // connection string carries no model metadata.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<FlowAssembly> FlowAssemblies { get; set; }
        public virtual DbSet<FlowAssemblyMapping> FlowAssemblyMappings { get; set; }
        public virtual DbSet<Flow> Flows { get; set; }
        public virtual DbSet<FlowVariable> FlowVariables { get; set; }
        public virtual DbSet<Project> Projects { get; set; }
        public virtual DbSet<Version> Versions { get; set; }
    }
}
